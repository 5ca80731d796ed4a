namespace TelroVex
{
    partial class Autification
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

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Autification));
			this.AuthTable = new System.Windows.Forms.TableLayoutPanel();
			this.LogTable = new System.Windows.Forms.TableLayoutPanel();
			this.lab_pas = new System.Windows.Forms.Label();
			this.text_pas = new System.Windows.Forms.TextBox();
			this.text_log = new System.Windows.Forms.TextBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.reg = new System.Windows.Forms.LinkLabel();
			this.lab_log = new System.Windows.Forms.Label();
			this.log_con_table = new System.Windows.Forms.TableLayoutPanel();
			this.Login = new System.Windows.Forms.Button();
			this.btnSkip = new System.Windows.Forms.Button();
			this.lblTextF = new System.Windows.Forms.Label();
			this.log_err = new System.Windows.Forms.Label();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.Link_pass = new System.Windows.Forms.LinkLabel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
			this.log_exit = new System.Windows.Forms.Button();
			this.auth_login = new System.Windows.Forms.Label();
			this.lblTextS = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.AuthTable.SuspendLayout();
			this.LogTable.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.log_con_table.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// AuthTable
			// 
			this.AuthTable.BackColor = System.Drawing.SystemColors.Window;
			this.AuthTable.ColumnCount = 3;
			this.AuthTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.AuthTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 326F));
			this.AuthTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.AuthTable.Controls.Add(this.LogTable, 1, 3);
			this.AuthTable.Controls.Add(this.log_con_table, 1, 6);
			this.AuthTable.Controls.Add(this.lblTextF, 1, 1);
			this.AuthTable.Controls.Add(this.log_err, 1, 4);
			this.AuthTable.Controls.Add(this.tableLayoutPanel3, 1, 5);
			this.AuthTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.AuthTable.Location = new System.Drawing.Point(0, 0);
			this.AuthTable.Name = "AuthTable";
			this.AuthTable.RowCount = 8;
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 18F));
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 0F));
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.AuthTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
			this.AuthTable.Size = new System.Drawing.Size(384, 360);
			this.AuthTable.TabIndex = 6;
			// 
			// LogTable
			// 
			this.LogTable.ColumnCount = 1;
			this.LogTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.LogTable.Controls.Add(this.lab_pas, 0, 2);
			this.LogTable.Controls.Add(this.text_pas, 0, 3);
			this.LogTable.Controls.Add(this.text_log, 0, 1);
			this.LogTable.Controls.Add(this.tableLayoutPanel1, 0, 0);
			this.LogTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogTable.Location = new System.Drawing.Point(39, 189);
			this.LogTable.Margin = new System.Windows.Forms.Padding(10, 2, 10, 2);
			this.LogTable.Name = "LogTable";
			this.LogTable.RowCount = 4;
			this.LogTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.LogTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.LogTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.LogTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.LogTable.Size = new System.Drawing.Size(306, 88);
			this.LogTable.TabIndex = 0;
			// 
			// lab_pas
			// 
			this.lab_pas.AutoSize = true;
			this.lab_pas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lab_pas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (204)));
			this.lab_pas.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lab_pas.Location = new System.Drawing.Point(0, 44);
			this.lab_pas.Margin = new System.Windows.Forms.Padding(0);
			this.lab_pas.Name = "lab_pas";
			this.lab_pas.Size = new System.Drawing.Size(306, 20);
			this.lab_pas.TabIndex = 2;
			this.lab_pas.Text = "Пароль";
			this.lab_pas.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// text_pas
			// 
			this.text_pas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.text_pas.ForeColor = System.Drawing.SystemColors.WindowText;
			this.text_pas.Location = new System.Drawing.Point(3, 67);
			this.text_pas.Name = "text_pas";
			this.text_pas.PasswordChar = '*';
			this.text_pas.Size = new System.Drawing.Size(300, 20);
			this.text_pas.TabIndex = 4;
			this.text_pas.TextChanged += new System.EventHandler(this.text_pas_TextChanged);
			this.text_pas.Enter += new System.EventHandler(this.text_pas_Enter);
			this.text_pas.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Autification_KeyDown);
			this.text_pas.Leave += new System.EventHandler(this.text_pas_Leave);
			// 
			// text_log
			// 
			this.text_log.Dock = System.Windows.Forms.DockStyle.Fill;
			this.text_log.ForeColor = System.Drawing.SystemColors.WindowText;
			this.text_log.Location = new System.Drawing.Point(3, 23);
			this.text_log.Name = "text_log";
			this.text_log.Size = new System.Drawing.Size(300, 20);
			this.text_log.TabIndex = 3;
			this.text_log.TextChanged += new System.EventHandler(this.text_log_TextChanged);
			this.text_log.Enter += new System.EventHandler(this.text_log_Enter);
			this.text_log.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Autification_KeyDown);
			this.text_log.Leave += new System.EventHandler(this.text_log_Leave);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 102F));
			this.tableLayoutPanel1.Controls.Add(this.reg, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.lab_log, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(306, 20);
			this.tableLayoutPanel1.TabIndex = 8;
			// 
			// reg
			// 
			this.reg.AutoSize = true;
			this.reg.Dock = System.Windows.Forms.DockStyle.Fill;
			this.reg.Location = new System.Drawing.Point(207, 0);
			this.reg.Name = "reg";
			this.reg.Size = new System.Drawing.Size(96, 20);
			this.reg.TabIndex = 2;
			this.reg.TabStop = true;
			this.reg.Text = "Регистрация";
			this.reg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lab_log
			// 
			this.lab_log.AutoSize = true;
			this.lab_log.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lab_log.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (204)));
			this.lab_log.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lab_log.Location = new System.Drawing.Point(0, 0);
			this.lab_log.Margin = new System.Windows.Forms.Padding(0);
			this.lab_log.Name = "lab_log";
			this.lab_log.Size = new System.Drawing.Size(102, 20);
			this.lab_log.TabIndex = 1;
			this.lab_log.Text = "Email / Телефон:";
			this.lab_log.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// log_con_table
			// 
			this.log_con_table.ColumnCount = 3;
			this.log_con_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.log_con_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.log_con_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.log_con_table.Controls.Add(this.Login, 0, 0);
			this.log_con_table.Controls.Add(this.btnSkip, 2, 0);
			this.log_con_table.Dock = System.Windows.Forms.DockStyle.Fill;
			this.log_con_table.Location = new System.Drawing.Point(39, 303);
			this.log_con_table.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.log_con_table.Name = "log_con_table";
			this.log_con_table.RowCount = 1;
			this.log_con_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.log_con_table.Size = new System.Drawing.Size(306, 25);
			this.log_con_table.TabIndex = 1;
			// 
			// Login
			// 
			this.Login.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Login.Location = new System.Drawing.Point(0, 0);
			this.Login.Margin = new System.Windows.Forms.Padding(0);
			this.Login.Name = "Login";
			this.Login.Size = new System.Drawing.Size(100, 25);
			this.Login.TabIndex = 0;
			this.Login.Text = "Войти";
			this.Login.UseVisualStyleBackColor = true;
			this.Login.Click += new System.EventHandler(this.Log_In_Click);
			// 
			// btnSkip
			// 
			this.btnSkip.Dock = System.Windows.Forms.DockStyle.Fill;
			this.btnSkip.Location = new System.Drawing.Point(206, 0);
			this.btnSkip.Margin = new System.Windows.Forms.Padding(0);
			this.btnSkip.Name = "btnSkip";
			this.btnSkip.Size = new System.Drawing.Size(100, 25);
			this.btnSkip.TabIndex = 1;
			this.btnSkip.Text = "Пропустить";
			this.btnSkip.UseVisualStyleBackColor = true;
			this.btnSkip.Visible = false;
			// 
			// lblTextF
			// 
			this.lblTextF.AutoSize = true;
			this.lblTextF.BackColor = System.Drawing.SystemColors.Window;
			this.lblTextF.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTextF.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lblTextF.Location = new System.Drawing.Point(34, 21);
			this.lblTextF.Margin = new System.Windows.Forms.Padding(5);
			this.lblTextF.Name = "lblTextF";
			this.lblTextF.Size = new System.Drawing.Size(316, 143);
			this.lblTextF.TabIndex = 4;
			this.lblTextF.Text = resources.GetString("lblTextF.Text");
			this.lblTextF.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// log_err
			// 
			this.log_err.AutoSize = true;
			this.log_err.Dock = System.Windows.Forms.DockStyle.Fill;
			this.log_err.Location = new System.Drawing.Point(39, 279);
			this.log_err.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.log_err.Name = "log_err";
			this.log_err.Size = new System.Drawing.Size(306, 1);
			this.log_err.TabIndex = 2;
			this.log_err.Text = "Ошибка";
			this.log_err.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.log_err.Visible = false;
			this.log_err.TextChanged += new System.EventHandler(this.log_err_TextChanged);
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.ColumnCount = 2;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Controls.Add(this.checkBox1, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.Link_pass, 1, 0);
			this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel3.Location = new System.Drawing.Point(29, 279);
			this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 1;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Size = new System.Drawing.Size(326, 24);
			this.tableLayoutPanel3.TabIndex = 10;
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.checkBox1.Location = new System.Drawing.Point(10, 0);
			this.checkBox1.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(143, 24);
			this.checkBox1.TabIndex = 9;
			this.checkBox1.Text = "Запомнить";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// Link_pass
			// 
			this.Link_pass.AutoSize = true;
			this.Link_pass.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Link_pass.Location = new System.Drawing.Point(166, 0);
			this.Link_pass.Margin = new System.Windows.Forms.Padding(3, 0, 15, 0);
			this.Link_pass.Name = "Link_pass";
			this.Link_pass.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
			this.Link_pass.Size = new System.Drawing.Size(145, 24);
			this.Link_pass.TabIndex = 7;
			this.Link_pass.TabStop = true;
			this.Link_pass.Text = "Забыли пароль?";
			this.Link_pass.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Window;
			this.tableLayoutPanel2.ColumnCount = 3;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 346F));
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel6, 1, 3);
			this.tableLayoutPanel2.Controls.Add(this.lblTextS, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.label1, 1, 2);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 5;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 78F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(384, 360);
			this.tableLayoutPanel2.TabIndex = 7;
			// 
			// tableLayoutPanel6
			// 
			this.tableLayoutPanel6.ColumnCount = 2;
			this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
			this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel6.Controls.Add(this.log_exit, 1, 0);
			this.tableLayoutPanel6.Controls.Add(this.auth_login, 0, 0);
			this.tableLayoutPanel6.Location = new System.Drawing.Point(19, 260);
			this.tableLayoutPanel6.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			this.tableLayoutPanel6.RowCount = 1;
			this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel6.Size = new System.Drawing.Size(346, 20);
			this.tableLayoutPanel6.TabIndex = 104;
			// 
			// log_exit
			// 
			this.log_exit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.log_exit.Location = new System.Drawing.Point(246, 0);
			this.log_exit.Margin = new System.Windows.Forms.Padding(0);
			this.log_exit.Name = "log_exit";
			this.log_exit.Size = new System.Drawing.Size(100, 20);
			this.log_exit.TabIndex = 0;
			this.log_exit.Text = "Выйти";
			this.log_exit.UseVisualStyleBackColor = true;
			this.log_exit.Click += new System.EventHandler(this.log_exit_Click);
			// 
			// auth_login
			// 
			this.auth_login.AutoSize = true;
			this.auth_login.Dock = System.Windows.Forms.DockStyle.Fill;
			this.auth_login.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (204)));
			this.auth_login.ForeColor = System.Drawing.SystemColors.ControlText;
			this.auth_login.Location = new System.Drawing.Point(0, 0);
			this.auth_login.Margin = new System.Windows.Forms.Padding(0);
			this.auth_login.Name = "auth_login";
			this.auth_login.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.auth_login.Size = new System.Drawing.Size(246, 20);
			this.auth_login.TabIndex = 1;
			this.auth_login.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblTextS
			// 
			this.lblTextS.AutoSize = true;
			this.lblTextS.BackColor = System.Drawing.SystemColors.Window;
			this.lblTextS.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTextS.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.lblTextS.Location = new System.Drawing.Point(24, 21);
			this.lblTextS.Margin = new System.Windows.Forms.Padding(5);
			this.lblTextS.Name = "lblTextS";
			this.lblTextS.Size = new System.Drawing.Size(336, 156);
			this.lblTextS.TabIndex = 4;
			this.lblTextS.Text = resources.GetString("lblTextS.Text");
			this.lblTextS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label1.Location = new System.Drawing.Point(22, 182);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(340, 78);
			this.label1.TabIndex = 105;
			this.label1.Text = "Вы авторизованы";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Autification
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 360);
			this.Controls.Add(this.AuthTable);
			this.Controls.Add(this.tableLayoutPanel2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(400, 425);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 380);
			this.Name = "Autification";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TelroVex - Авторизация";
			this.TopMost = true;
			this.Shown += new System.EventHandler(this.Autification_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Autification_KeyDown);
			this.AuthTable.ResumeLayout(false);
			this.AuthTable.PerformLayout();
			this.LogTable.ResumeLayout(false);
			this.LogTable.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.log_con_table.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel6.ResumeLayout(false);
			this.tableLayoutPanel6.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
		private System.Windows.Forms.TableLayoutPanel AuthTable;
        private System.Windows.Forms.Label log_err;
        private System.Windows.Forms.TableLayoutPanel LogTable;
        private System.Windows.Forms.Label lab_log;
        private System.Windows.Forms.Label lab_pas;
        private System.Windows.Forms.TextBox text_log;
        private System.Windows.Forms.TextBox text_pas;
        private System.Windows.Forms.TableLayoutPanel log_con_table;
        private System.Windows.Forms.LinkLabel Link_pass;
        private System.Windows.Forms.LinkLabel reg;
		private System.Windows.Forms.Button Login;
		private System.Windows.Forms.Label lblTextF;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label lblTextS;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
		private System.Windows.Forms.Button log_exit;
		private System.Windows.Forms.Label auth_login;
		private System.Windows.Forms.Button btnSkip;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.Label label1;
	}
}
