// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime), written for this project.

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Status codes the stand-in reports in its exceptions.</summary>
    public enum ErrorStatus
    {
        OK,
        NotImplementedYet,
        NotApplicable,
        InvalidInput,
        InvalidIndex,
        InvalidKey,
        KeyNotFound,
        NullObjectId,
        InvalidExtents,
        NotInDatabase,
        NoDatabase,
        DuplicateKey,
        OutOfRange,
        InvalidDxfCode,
        WasErased,
        WasOpenForRead,
        WasOpenForWrite,
        NotOpenForWrite,
        NotApplicableToThisEntity,
        DuplicateRecordName,
        InvalidSymbolTableName,
        FileNotFound,
        CannotBeErasedByCaller,
        FileAccessErr,
        DwgNeedsRecovery,
        LockViolation,
        NoActiveTransactions,
        InvalidLayer,
        NullPtr,
        WrongObjectType,
        InvalidContext,
        NotTopTransaction,
    }

    /// <summary>Error raised by the API, carrying its ErrorStatus.</summary>
    public class Exception : System.Exception
    {
        public Exception() : this(ErrorStatus.NotApplicable) { }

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
