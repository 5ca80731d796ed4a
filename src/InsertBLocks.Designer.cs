namespace TelroVex
{
    partial class InsertBLocks
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        private System.Windows.Forms.DataGridView ListDevices;
        private System.Windows.Forms.DataGridView ListFavoriteDevices;
        private System.Windows.Forms.PictureBox UGOImage;
        private System.Windows.Forms.DataGridViewTextBoxColumn name;
        private System.Windows.Forms.DataGridView ListLastDevices;
        private System.Windows.Forms.CheckBox fake_space;
        #endregion
    }
}
