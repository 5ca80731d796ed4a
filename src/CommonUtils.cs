using Autodesk.AutoCAD.DatabaseServices;

namespace TelroVex
{
    /// <summary>
    /// General drawing helpers shared by the base utilities (imported there as General).
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// Puts new text into the caption object (a text or multiline text) whose handle is given;
        /// an empty or unknown handle changes nothing.
        /// </summary>
        public static void ChangeCaption(Database db, Transaction tr, string CaptionHandle, string NewCaption)
        {
            if (string.IsNullOrEmpty(CaptionHandle))
                return;
            ObjectId id = BaseUtils.GetObjectIDByHandle(db, CaptionHandle);
            if (id.IsNull || id.IsErased)
                return;
            DBObject obj = tr.GetObject(id, OpenMode.ForWrite);
            if (obj is DBText text)
                text.TextString = NewCaption;
            else if (obj is MText mtext)
                mtext.Contents = NewCaption;
        }
    }

    /// <summary>
    /// Imported statically by the base utilities; nothing of it is used there.
    /// </summary>
    public static class DB
    {
    }
}
