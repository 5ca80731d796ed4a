namespace TelroVex
{
    /// <summary>
    /// One drawing in the close-project list: the list box shows FileName, FullPath identifies
    /// the open document.
    /// </summary>
    public class CFileDataRecord
    {
        public string FileName = "";
        public string FullPath = "";

        public override string ToString()
        {
            return FileName;
        }
    }
}
