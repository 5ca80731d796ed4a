/*
 * Lets the user sign in, and shows the signed-in panel once Globals.hash_code is set. Both
 * full-window tables sit in the same client area, and AuthTable lies on top, so hiding AuthTable
 * reveals the signed-in panel with the name and the Выйти button. The log_err text drives the
 * error row: log_err_TextChanged grows the window and the row by 20 px for any non-empty text, and
 * er_hide shrinks them back and clears the text. Sign-in results go to Globals and are saved
 * through Globals.Save_Settings.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelroVex
{
    public partial class Autification : Form
    {
		private string log_t = "Телефон / почта";
		private string pas_t = "Пароль";

		/// <summary>
		/// When auto is true, the Пропустить button is shown.
		/// </summary>
		public Autification(bool auto=false)
		{
			InitializeComponent();
			// Mono stretches the AutoSize row of the sign-in fields far past the 92 px .NET gives it,
			// which pushed the Войти button and the error line below the window.
			if (Type.GetType("Mono.Runtime") != null)
				AuthTable.RowStyles[3] = new RowStyle(SizeType.Absolute, 92F);
			if (auto)
			{
				btnSkip.Visible = true;
			}
			lblTextF.Text = "Авторизация нужна для обновления TelroVex, для отображения расширенных данных об оборудовании (фотографии, сертификаты, схемы подключения и т.д.), формирования \"Коммерческого предложения\" с возможностью оформления заказа на поставку.\n\nНабор опций и функционалов для авторизованных пользователей в дальнейшем будет расширяться.\n\nПеред дальнейшей работой убедитесь в наличии доступа в интернет.";
			lblTextS.Text = "Авторизация нужна для обновления TelroVex, для отображения расширенных данных об оборудовании (фотографии, сертификаты, схемы подключения и т.д.), формирования \"Коммерческого предложения\" с возможностью оформления заказа на поставку.\n\nНабор опций и функционалов для авторизованных пользователей в дальнейшем будет расширяться.\n\nПеред дальнейшей работой убедитесь в наличии доступа в интернет.";
			// A non-empty hash means a session is already saved, so the form opens on the
			// signed-in panel.
			if (Globals.hash_code != "")
			{
				log_err.Visible = false;
				AuthTable.Enabled = false;
				AuthTable.Visible = false;
				auth_login.Text = Globals.FIO;
			}
			else
			{
				// A stored login pre-ticks "Запомнить", so signing in again keeps the saved
				// password.
				text_log.Text = Globals.login;
				if (Globals.login != "")
				{
					checkBox1.Checked = true;
				}

				text_log.ForeColor = SystemColors.WindowText;
			}
			Link_pass.LinkClicked += (s, e) =>
			{
				System.Diagnostics.Process.Start(Globals.ShellStartInfo("https://partners.vendor.example/registration/recoverypassword/"));
			};
			reg.LinkClicked += (s, e) =>
			{
				System.Diagnostics.Process.Start(Globals.ShellStartInfo("https://partners.vendor.example/registration/"));
			};
		}


		/// <summary>
		/// Clears a connection error only once Globals.Connection_successful is true. Any other
		/// non-empty error is cleared on the first edit.
		/// </summary>
		private void text_log_TextChanged(object sender, EventArgs e)
		{
			if (log_err.Text == "Ошибка соединения" && Globals.Connection_successful || 
				(log_err.Text != "Ошибка соединения" && log_err.Text != ""))
			{
				er_hide();
			}
		}

		private void text_pas_TextChanged(object sender, EventArgs e)
		{
			if (log_err.Text == "Ошибка соединения" && Globals.Connection_successful ||
				(log_err.Text != "Ошибка соединения" && log_err.Text != ""))
			{
				er_hide();
			}
		}
		/// <summary>
		/// Does nothing when the text is already empty, so repeated calls never shrink the window
		/// twice. Clearing the text raises log_err_TextChanged, which ignores empty text.
		/// </summary>
		public void er_hide()
		{
			if (log_err.Text != "")
			{
				this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width,this.MinimumSize.Height-20);
				this.Height-=20;
				log_err.Visible = false;
				AuthTable.RowStyles[4].Height=0;
				log_err.ForeColor = System.Drawing.Color.Black;
				log_err.Text = "";
			}
		}
		/// <summary>
		/// The network is only called when the connection flag is set and both fields are
		/// non-empty. Otherwise the matching error text is set, which shows the error row.
		/// </summary>
		private void Log_In_Click(object sender, EventArgs e)
		{
			if (Globals.Connection_successful)
			{
				User my = new User();
				if (text_log.Text != "" && text_pas.Text != "")
				{
					my.AuthPhase = "";
					my.AUTH_USER = text_log.Text;
					my.AUTH_PW = text_pas.Text;
					// Task.Run keeps the async call off the UI context, but .Result still blocks
					// the form until the reply arrives. A null reply is treated like a rejected
					// sign-in.
					var t = Task.Run(() => Site_json.CrJsAsync(my));
					var b = t.Result;
					if (b != null)
					{
						if (b.status == "ok")
						{
							Globals.hash_code = b.hash;
							log_err.Visible = false;
							AuthTable.Enabled = false;
							AuthTable.Visible = false;
							Globals.login = text_log.Text;
							// The login is always kept, but the password is stored only when
							// "Запомнить" is ticked. Otherwise it is erased before saving.
							if (checkBox1.Checked)
							{
								Globals.password = text_pas.Text;
							}
							else
							{
								Globals.password = "";
							}
							Globals.FIO = b.FIO;
							auth_login.Text = Globals.FIO;
							Globals.Save_Settings();
						}
						else if (b.status == "error")
						{
							log_err.Text = "Ошибка авторизации, попробуйте еще раз";
						}
					}
					else
					{
						log_err.Text = "Ошибка авторизации, попробуйте еще раз";
					}
				}
				else
				{
					log_err.Text = "Ошибка ввода данных";
				}
			}
			else {
				log_err.Text = "Ошибка соединения";
			}
		}

		/// <summary>
		/// Signs out by clearing the password and hash and saving them. This shows the sign-in
		/// fields again, filled with the remembered login.
		/// </summary>
		private void log_exit_Click(object sender, EventArgs e)
		{
			AuthTable.Enabled = true;
			AuthTable.Visible = true;
			text_pas.Text = "";
			text_pas.PasswordChar = '*';
			text_log.Text = Globals.login;
			er_hide();
			Globals.password = "";
			Globals.hash_code = "";
			Globals.Save_Settings();
		}

		/// <summary>
		/// Shared by the form, which has KeyPreview set, and both text boxes. Enter submits only
		/// while focus is in a field. Escape always closes the form.
		/// </summary>
		private void Autification_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Enter) && (this.ActiveControl == text_log || this.ActiveControl == text_pas))
				Log_In_Click(null, null);
			if (e.KeyCode == Keys.Escape)
				Close();
		}


		/// <summary>
		/// Each change to non-empty text adds 20 px to the height and the minimum height, and opens
		/// row 4 to 20 px.
		/// </summary>
		private void log_err_TextChanged(object sender, EventArgs e)
		{
			if (log_err.Text != "")
			{
				this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, this.MinimumSize.Height + 20);
				this.Height += 20;
				log_err.Visible = true;

				AuthTable.RowStyles[4].Height= 20;

				log_err.ForeColor = System.Drawing.Color.Red;

			}
		}

		private void text_log_Enter(object sender, EventArgs e)
		{
		}

		private void text_log_Leave(object sender, EventArgs e)
		{
		}

		private void text_pas_Enter(object sender, EventArgs e)
		{
		}

		private void text_pas_Leave(object sender, EventArgs e)
		{
		}




		/// <summary>
		/// Runs after the form first appears, so an automatic sign-in happens with the form already
		/// on screen.
		/// </summary>
		private void Autification_Shown(object sender, EventArgs e)
		{
			Icon = TelroVex.Properties.Resources.favicon;
			if (Globals.hash_code == "")
			{
				text_log.Text = Globals.login;
				if (Globals.login != "")
				{
					checkBox1.Checked = true;

				}
				if (Globals.password != "")
				{
					text_pas.Text = Globals.password;
				}
				// With no stored login or password, this attempt ends in the input-error message,
				// or in the connection error if the connection flag is false.
				Log_In_Click(null, null);
			}
		}
	}
}
