/*
 * Shows a password prompt that checks one typed entry against an expected value given by the
 * caller. Pressing Enter in the text box or clicking OK trims the text, hashes it with the nested
 * clsPassword when the hash flag is set, and compares it with that value. A match sets
 * DialogResult.OK and closes the form. A mismatch shows a message and leaves the text selected for
 * another try. Escape sets DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using Galviren;
using Galviren.Properties;

namespace Wrap.Desktop.Forms
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class frmCheckPassword : System.Windows.Forms.Form
	{
		public System.Windows.Forms.Button btnCancel;
		public System.Windows.Forms.Label lblPassword;
		public System.Windows.Forms.Button btnLogin;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox txtPassword;
		/// <summary>
		/// Compared as-is with the processed input, so when isHashPassword is true it must be in
		/// the exact string form that GetHashPassword returns.
		/// </summary>
		private string successfulPassword;
		private bool isHashPassword = true;

		public frmCheckPassword(string successfulPassword, bool isHashPassword)
		{
			this.isHashPassword = isHashPassword;
			this.successfulPassword = successfulPassword;
			InitializeComponent();
			lblPassword.Text = Resources.Password;
			btnLogin.Text = Resources.OK;
			btnCancel.Text = Resources.Close;
			Text = Resources.PasswordCheck;
		}

		/// <summary>
		/// Only the label text is replaced here, so the title and button captions keep the values
		/// set in InitializeComponent.
		/// </summary>
		public frmCheckPassword(string successfulPassword, string passwordTitle, bool isHashPassword)
		{
			this.isHashPassword = isHashPassword;
			this.successfulPassword = successfulPassword;
			InitializeComponent();
			lblPassword.Text = passwordTitle;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			lblPassword = new System.Windows.Forms.Label();
			txtPassword = new System.Windows.Forms.TextBox();
			btnLogin = new System.Windows.Forms.Button();
			btnCancel = new System.Windows.Forms.Button();
			SuspendLayout();
			// 
			// lblPassword
			// 
			lblPassword.Location = new System.Drawing.Point(8, 11);
			lblPassword.Name = "lblPassword";
			lblPassword.Size = new System.Drawing.Size(72, 24);
			lblPassword.TabIndex = 2;
			lblPassword.Text = "Heslo";
			// 
			// txtPassword
			// 
			txtPassword.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			txtPassword.Location = new System.Drawing.Point(50, 8);
			txtPassword.Name = "txtPassword";
			txtPassword.PasswordChar = '*';
			txtPassword.Size = new System.Drawing.Size(159, 20);
			txtPassword.TabIndex = 1;
			txtPassword.KeyPress += new KeyPressEventHandler(component_KeyPress);
			// 
			// btnLogin
			// 
			btnLogin.ForeColor = System.Drawing.SystemColors.ControlText;
			btnLogin.Location = new System.Drawing.Point(147, 40);
			btnLogin.Name = "btnLogin";
			btnLogin.Size = new System.Drawing.Size(65, 21);
			btnLogin.TabIndex = 3;
			btnLogin.Text = "OK";
			btnLogin.Click += new System.EventHandler(btnLogin_Click);
			btnLogin.KeyPress += new KeyPressEventHandler(component_KeyPress);
			// 
			// btnCancel
			// 
			btnCancel.Location = new System.Drawing.Point(137, 122);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(56, 21);
			btnCancel.TabIndex = 4;
			btnCancel.Text = "Zrušiť";
			btnCancel.Visible = false;
			btnCancel.Click += new System.EventHandler(btnCancel_Click);
			btnCancel.KeyPress += new KeyPressEventHandler(component_KeyPress);
			// 
			// frmCheckPassword
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(212, 64);
			Controls.Add(this.txtPassword);
			Controls.Add(btnCancel);
			Controls.Add(btnLogin);
			Controls.Add(lblPassword);
			Cursor = System.Windows.Forms.Cursors.Default;
			MaximizeBox = false;
			MaximumSize = new System.Drawing.Size(228, 103);
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(228, 98);
			Name = "frmCheckPassword";
			ShowIcon = false;
			ShowInTaskbar = false;
			SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Overenie užívateľa";
			Load += new System.EventHandler(frmLoginAdmin_Load);
			KeyPress += new KeyPressEventHandler(component_KeyPress);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		private void LoadForm()
		{

		}

		private void LoginAdmin(string password)
		{
			try
			{
				if (isHashPassword == true)
				{
					clsPassword passClass = new clsPassword();
					password = passClass.GetHashPassword(password);
				}

				// This is a plain string equality, so case and every hash digit must match
				// exactly.
				if (password == successfulPassword)
				{
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
				else
				{
                    MessageBox.Show(this, Galviren.Properties.Resources.PasswordInvalid, Galviren.GlobalGalviren.ProductName);
                    // Selecting the whole entry means the next keystrokes replace the wrong
                    // password instead of adding to it.
                    txtPassword.SelectAll();
					txtPassword.Focus();
				}
			}
			catch (System.Exception ex)
			{
				Galviren.GlobalGalviren.HandleException(ex, true);
			}
		}

		[System.Runtime.InteropServices.ComVisible(false)]
		public class clsPassword
		{
			public const string EmptyPass = "2122914021714301784233128915223624866126";

			public clsPassword() { }

			/// <summary>
			/// Hashes the plain text with the same routine as the dialog, so hashPassword must come
			/// from GetHashPassword.
			/// </summary>
			public bool CheckPassword(string hashPassword, string normalPassword)
			{
				bool bRetVal = false;
				if (GetHashPassword(normalPassword) == hashPassword)
				{
					bRetVal = true;
				}
				return bRetVal;
			}

			public string GetCodePassword(string password)
			{
				// Only coding trims the input; decoding does not, so decoding the coded text gives
				// back the trimmed original.
				return CodePassword(password.Trim());
			}

			public string GetDecodePassword(string password)
			{
				return DecodePassword(password);
			}

			public string GetHashPassword(string password)
			{
				return ComputeHashMD5(password);
			}

			/// <summary>
			/// Lowers each character code by 20, so 'A' (65) becomes '-' (45); DecodePassword adds
			/// 20 back.
			/// </summary>
			private string CodePassword(string password)
			{
				string retVal = "";
				for (int i = 0; i < password.Length; i++)
				{
					int index = (int)(password[i] - 20);
					retVal += ((char)index).ToString();
				}
				return retVal;
			}

			private string DecodePassword(string password)
			{
				string retVal = "";
				for (int i = 0; i < password.Length; i++)
				{
					int index = (int)(password[i] + 20);
					retVal += ((char)index).ToString();
				}
				return retVal;
			}

			private string ComputeHashMD5(string password)
			{
				// If every character is below 256, each one adds a single byte; otherwise each one
				// adds two, so "ab" hashes the bytes 97,98 while "aČ" (Č = 268) hashes 97,0,12,1.
				int length = password.Length;
				for (int index = 0; index < password.Length; index++)
				{
					int actualChar = (int)password[index];
					int intL = 0;
					int intH = 0;
					GetLowHighInt(actualChar, ref intL, ref intH);
					if (intH != 0)
					{
						length = length * 2;
						break;
					}
				}
				byte[] inData = new byte[length];
				int counter = 0;
				for (int index = 0; index < password.Length; index++)
				{
					int actualChar = (int)password[index];
					int intL = 0;
					int intH = 0;
					GetLowHighInt(actualChar, ref intL, ref intH);

					inData[counter++] = Convert.ToByte(intL);
					// This is true only when the first loop doubled the length, so then the high
					// byte follows the low byte.
					if (length == password.Length * 2)
					{
						inData[counter++] = Convert.ToByte(intH);
					}
				}
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				byte[] outData = md5.ComputeHash(inData);
				string theResult = "";
				// Digest bytes are written as unpadded decimal numbers with no separator, so bytes
				// 2,12 give "212" and the result is 16 to 48 digits long.
				for (int i = 0; i < outData.Length; i++)
				{
					theResult += outData[i];
				}
				return theResult;
			}

			private bool GetLowHighInt(int number, ref int intL, ref int intH)
			{
				bool bRetVal = false;
				if (number >= 0 & number <= 65535)
				{
					bRetVal = true;
				}
				else
				{
					return false;
				}
				// For 268 this gives a low part of 12 and a high part of 1.
				intL = number % 256;
				intH = (number - intL) / 256;

				return bRetVal;
			}
		}

		private void btnLogin_Click(object sender, System.EventArgs e)
		{
			// The input is trimmed, so a stored hash must have been made from trimmed text.
			this.LoginAdmin(this.txtPassword.Text.Trim());
		}

		/// <summary>
		/// This handler is attached to the text box, both buttons and the form. Escape cancels from
		/// any of them, but Enter logs in only from the text box.
		/// </summary>
		private void component_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Escape)
			{
				this.Cancel();
			}
			else
			{
				if (e.KeyChar == (char)Keys.Enter)
				{
					if (sender == this.txtPassword)
					{
						this.LoginAdmin(this.txtPassword.Text.Trim());
					}
				}
			}
		}

		private void frmLoginAdmin_Load(object sender, System.EventArgs e)
		{
			LoadForm();
		}

		/// <summary>
		/// Setting DialogResult on a form shown with ShowDialog closes it, and that call returns
		/// Cancel.
		/// </summary>
		private void Cancel()
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Cancel();
		}
	}
}
