// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime), written for this project.

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Status codes the stand-in reports in its exceptions.</summary>
    public enum ErrorStatus
    {
        OK,
        DuplicateRecordName,
        DwgNeedsRecovery,
        FileAccessErr,
        FileNotFound,
        InvalidExtents,
        InvalidIndex,
        InvalidInput,
        InvalidKey,
        InvalidLayer,
        InvalidSymbolTableName,
        KeyNotFound,
        NoActiveTransactions,
        NoDatabase,
        NotApplicable,
        NotInDatabase,
        NullObjectId,
        OutOfRange,
        WasErased,
        WrongObjectType,
    }

    /// <summary>Error raised by the API, carrying its ErrorStatus.</summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString())
        {
            ErrorStatus = errorStatus;
        }

        public Exception(ErrorStatus errorStatus, string message) : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; private set; }
    }
}
