using TelroVex.Properties;
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace TelroVex
{
    partial class FrmLineType
    {
        /// <summary>
        /// Требуется переменная конструктора.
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

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLineType));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.BtnAdd = new System.Windows.Forms.Button();
            this.CmbTemplate = new System.Windows.Forms.ComboBox();
            this.lblTemplate = new System.Windows.Forms.Label();
            this.lblCabelName = new System.Windows.Forms.Label();
            this.edtCabelName = new System.Windows.Forms.TextBox();
            this.edtGroupCount = new System.Windows.Forms.TextBox();
            this.lblGroupCount = new System.Windows.Forms.Label();
            this.edtCoreCount = new System.Windows.Forms.TextBox();
            this.lblCoreCount = new System.Windows.Forms.Label();
            this.cmbCoreArea = new System.Windows.Forms.ComboBox();
            this.cmbCabelArea = new System.Windows.Forms.ComboBox();
            this.edtCoreArea = new System.Windows.Forms.TextBox();
            this.edtCabelArea = new System.Windows.Forms.TextBox();
            this.edtBrend = new System.Windows.Forms.TextBox();
            this.lblBrend = new System.Windows.Forms.Label();
            this.edtManufacturer = new System.Windows.Forms.TextBox();
            this.lblManufacturer = new System.Windows.Forms.Label();
            this.edtStandard = new System.Windows.Forms.TextBox();
            this.lblStandard = new System.Windows.Forms.Label();
            this.edtArticle = new System.Windows.Forms.TextBox();
            this.lblArticle = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.BtnAdd);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 385);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(598, 37);
            this.panel1.TabIndex = 37;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(476, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(107, 27);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Отмена";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // BtnAdd
            // 
            this.BtnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnAdd.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnAdd.Enabled = false;
            this.BtnAdd.Location = new System.Drawing.Point(363, 5);
            this.BtnAdd.Name = "BtnAdd";
            this.BtnAdd.Size = new System.Drawing.Size(107, 27);
            this.BtnAdd.TabIndex = 0;
            this.BtnAdd.Text = "Добавить";
            this.BtnAdd.UseVisualStyleBackColor = true;
            this.BtnAdd.Click += new System.EventHandler(this.BtnAdd_Click);
            // 
            // CmbTemplate
            // 
            this.CmbTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.CmbTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmbTemplate.FormattingEnabled = true;
            this.CmbTemplate.Location = new System.Drawing.Point(169, 12);
            this.CmbTemplate.Name = "CmbTemplate";
            this.CmbTemplate.Size = new System.Drawing.Size(415, 21);
            this.CmbTemplate.Sorted = true;
            this.CmbTemplate.TabIndex = 44;
            this.CmbTemplate.SelectedIndexChanged += new System.EventHandler(this.CmbTemplate_SelectedIndexChanged);
            // 
            // lblTemplate
            // 
            this.lblTemplate.AutoSize = true;
            this.lblTemplate.Location = new System.Drawing.Point(12, 15);
            this.lblTemplate.Name = "lblTemplate";
            this.lblTemplate.Size = new System.Drawing.Size(85, 13);
            this.lblTemplate.TabIndex = 43;
            this.lblTemplate.Text = "Шаблон кабеля";
            // 
            // lblCabelName
            // 
            this.lblCabelName.AutoSize = true;
            this.lblCabelName.ForeColor = System.Drawing.Color.Blue;
            this.lblCabelName.Location = new System.Drawing.Point(12, 52);
            this.lblCabelName.Name = "lblCabelName";
            this.lblCabelName.Size = new System.Drawing.Size(87, 13);
            this.lblCabelName.TabIndex = 45;
            this.lblCabelName.Text = "*Наименование";
            // 
            // edtCabelName
            // 
            this.edtCabelName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtCabelName.Location = new System.Drawing.Point(169, 49);
            this.edtCabelName.Name = "edtCabelName";
            this.edtCabelName.Size = new System.Drawing.Size(415, 20);
            this.edtCabelName.TabIndex = 46;
            this.edtCabelName.TextChanged += new System.EventHandler(this.Common_TextChanged);
            // 
            // edtGroupCount
            // 
            this.edtGroupCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtGroupCount.Location = new System.Drawing.Point(169, 85);
            this.edtGroupCount.Name = "edtGroupCount";
            this.edtGroupCount.Size = new System.Drawing.Size(415, 20);
            this.edtGroupCount.TabIndex = 48;
            // 
            // lblGroupCount
            // 
            this.lblGroupCount.AutoSize = true;
            this.lblGroupCount.Location = new System.Drawing.Point(12, 88);
            this.lblGroupCount.Name = "lblGroupCount";
            this.lblGroupCount.Size = new System.Drawing.Size(97, 13);
            this.lblGroupCount.TabIndex = 47;
            this.lblGroupCount.Text = "Количество групп";
            // 
            // edtCoreCount
            // 
            this.edtCoreCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtCoreCount.Location = new System.Drawing.Point(169, 120);
            this.edtCoreCount.Name = "edtCoreCount";
            this.edtCoreCount.Size = new System.Drawing.Size(415, 20);
            this.edtCoreCount.TabIndex = 50;
            this.edtCoreCount.TextChanged += new System.EventHandler(this.Common_TextChanged);
            // 
            // lblCoreCount
            // 
            this.lblCoreCount.AutoSize = true;
            this.lblCoreCount.ForeColor = System.Drawing.Color.Blue;
            this.lblCoreCount.Location = new System.Drawing.Point(12, 123);
            this.lblCoreCount.Name = "lblCoreCount";
            this.lblCoreCount.Size = new System.Drawing.Size(139, 13);
            this.lblCoreCount.TabIndex = 49;
            this.lblCoreCount.Text = "*Количество жил в группе";
            // 
            // cmbCoreArea
            // 
            this.cmbCoreArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCoreArea.ForeColor = System.Drawing.Color.Blue;
            this.cmbCoreArea.FormattingEnabled = true;
            this.cmbCoreArea.Items.AddRange(new object[] {
            "*Сечение жилы, мм2",
            "*Диаметр жилы, мм"});
            this.cmbCoreArea.Location = new System.Drawing.Point(12, 155);
            this.cmbCoreArea.Name = "cmbCoreArea";
            this.cmbCoreArea.Size = new System.Drawing.Size(145, 21);
            this.cmbCoreArea.TabIndex = 52;
            // 
            // cmbCabelArea
            // 
            this.cmbCabelArea.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCabelArea.FormattingEnabled = true;
            this.cmbCabelArea.Items.AddRange(new object[] {
            "Сечение кабеля, мм2",
            "Диаметр кабеля, мм"});
            this.cmbCabelArea.Location = new System.Drawing.Point(12, 191);
            this.cmbCabelArea.Name = "cmbCabelArea";
            this.cmbCabelArea.Size = new System.Drawing.Size(145, 21);
            this.cmbCabelArea.TabIndex = 53;
            // 
            // edtCoreArea
            // 
            this.edtCoreArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtCoreArea.Location = new System.Drawing.Point(169, 155);
            this.edtCoreArea.Name = "edtCoreArea";
            this.edtCoreArea.Size = new System.Drawing.Size(415, 20);
            this.edtCoreArea.TabIndex = 54;
            this.edtCoreArea.TextChanged += new System.EventHandler(this.Common_TextChanged);
            // 
            // edtCabelArea
            // 
            this.edtCabelArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtCabelArea.Location = new System.Drawing.Point(169, 191);
            this.edtCabelArea.Name = "edtCabelArea";
            this.edtCabelArea.Size = new System.Drawing.Size(415, 20);
            this.edtCabelArea.TabIndex = 55;
            // 
            // edtBrend
            // 
            this.edtBrend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtBrend.Location = new System.Drawing.Point(169, 227);
            this.edtBrend.Name = "edtBrend";
            this.edtBrend.Size = new System.Drawing.Size(415, 20);
            this.edtBrend.TabIndex = 57;
            this.edtBrend.TextChanged += new System.EventHandler(this.Common_TextChanged);
            // 
            // lblBrend
            // 
            this.lblBrend.AutoSize = true;
            this.lblBrend.ForeColor = System.Drawing.Color.Blue;
            this.lblBrend.Location = new System.Drawing.Point(12, 230);
            this.lblBrend.Name = "lblBrend";
            this.lblBrend.Size = new System.Drawing.Size(44, 13);
            this.lblBrend.TabIndex = 56;
            this.lblBrend.Text = "*Марка";
            // 
            // edtManufacturer
            // 
            this.edtManufacturer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtManufacturer.Location = new System.Drawing.Point(169, 263);
            this.edtManufacturer.Name = "edtManufacturer";
            this.edtManufacturer.Size = new System.Drawing.Size(415, 20);
            this.edtManufacturer.TabIndex = 59;
            this.edtManufacturer.TextChanged += new System.EventHandler(this.Common_TextChanged);
            // 
            // lblManufacturer
            // 
            this.lblManufacturer.AutoSize = true;
            this.lblManufacturer.ForeColor = System.Drawing.Color.Blue;
            this.lblManufacturer.Location = new System.Drawing.Point(12, 266);
            this.lblManufacturer.Name = "lblManufacturer";
            this.lblManufacturer.Size = new System.Drawing.Size(90, 13);
            this.lblManufacturer.TabIndex = 58;
            this.lblManufacturer.Text = "*Производитель";
            // 
            // edtStandard
            // 
            this.edtStandard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtStandard.Location = new System.Drawing.Point(169, 298);
            this.edtStandard.Name = "edtStandard";
            this.edtStandard.Size = new System.Drawing.Size(415, 20);
            this.edtStandard.TabIndex = 61;
            // 
            // lblStandard
            // 
            this.lblStandard.AutoSize = true;
            this.lblStandard.Location = new System.Drawing.Point(12, 301);
            this.lblStandard.Name = "lblStandard";
            this.lblStandard.Size = new System.Drawing.Size(54, 13);
            this.lblStandard.TabIndex = 60;
            this.lblStandard.Text = "Стандарт";
            // 
            // edtArticle
            // 
            this.edtArticle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edtArticle.Location = new System.Drawing.Point(169, 333);
            this.edtArticle.Name = "edtArticle";
            this.edtArticle.Size = new System.Drawing.Size(415, 20);
            this.edtArticle.TabIndex = 63;
            // 
            // lblArticle
            // 
            this.lblArticle.AutoSize = true;
            this.lblArticle.Location = new System.Drawing.Point(12, 333);
            this.lblArticle.Name = "lblArticle";
            this.lblArticle.Size = new System.Drawing.Size(48, 13);
            this.lblArticle.TabIndex = 62;
            this.lblArticle.Text = "Артикул";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(12, 366);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(263, 13);
            this.label1.TabIndex = 64;
            this.label1.Text = "Поля, помеченные*, обязательны для заполнения";
            // 
            // FrmLineType
            // 
            this.AcceptButton = this.BtnAdd;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(598, 422);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.edtArticle);
            this.Controls.Add(this.lblArticle);
            this.Controls.Add(this.edtStandard);
            this.Controls.Add(this.lblStandard);
            this.Controls.Add(this.edtManufacturer);
            this.Controls.Add(this.lblManufacturer);
            this.Controls.Add(this.edtBrend);
            this.Controls.Add(this.lblBrend);
            this.Controls.Add(this.edtCabelArea);
            this.Controls.Add(this.edtCoreArea);
            this.Controls.Add(this.cmbCabelArea);
            this.Controls.Add(this.cmbCoreArea);
            this.Controls.Add(this.edtCoreCount);
            this.Controls.Add(this.lblCoreCount);
            this.Controls.Add(this.edtGroupCount);
            this.Controls.Add(this.lblGroupCount);
            this.Controls.Add(this.edtCabelName);
            this.Controls.Add(this.lblCabelName);
            this.Controls.Add(this.CmbTemplate);
            this.Controls.Add(this.lblTemplate);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 460);
            this.Name = "FrmLineType";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TelroVex - Добавление нового кабеля";
            this.Shown += new System.EventHandler(this.FrmCabelType_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmCabelType_KeyDown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Panel panel1;
        private Button btnClose;
        private Button BtnAdd;
        private ComboBox CmbTemplate;
        private Label lblTemplate;
        private Label lblCabelName;
        private TextBox edtCabelName;
        private TextBox edtGroupCount;
        private Label lblGroupCount;
        private TextBox edtCoreCount;
        private Label lblCoreCount;
        private ComboBox cmbCoreArea;
        private ComboBox cmbCabelArea;
        private TextBox edtCoreArea;
        private TextBox edtCabelArea;
        private TextBox edtBrend;
        private Label lblBrend;
        private TextBox edtManufacturer;
        private Label lblManufacturer;
        private TextBox edtStandard;
        private Label lblStandard;
        private TextBox edtArticle;
        private Label lblArticle;
        private Label label1;
    }
}
