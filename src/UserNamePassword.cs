using System.Windows.Forms;

namespace MivaVan
{
	/// <summary>
	/// Asks for the online site's user name (the prompt's own box) and password (a second,
	/// masked box).
	/// </summary>
	public class UserNamePassword : elensCom.Prompt
	{
		private Label l_Password;
		private TextBox tb_Password;

		public UserNamePassword(string user, string password) : base("User name:", "Online login", user)
		{
			InitializeComponent();
			tb_Password.Text = password;
		}

		public string GetUserName()
		{
			return GetResult();
		}

		public string GetPassword()
		{
			return tb_Password.Text;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.l_Password = new System.Windows.Forms.Label();
			this.tb_Password = new System.Windows.Forms.TextBox();
			// 
			// l_Password
			// 
			this.l_Password.Location = new System.Drawing.Point(12, 60);
			this.l_Password.Name = "l_Password";
			this.l_Password.Size = new System.Drawing.Size(270, 17);
			this.l_Password.Text = "Password:";
			// 
			// tb_Password
			// 
			this.tb_Password.Location = new System.Drawing.Point(12, 80);
			this.tb_Password.Name = "tb_Password";
			this.tb_Password.PasswordChar = '*';
			this.tb_Password.Size = new System.Drawing.Size(270, 20);
			this.tb_Password.TabIndex = 1;
			// 
			// UserNamePassword
			// 
			this.b_OK.TabIndex = 2;
			this.b_Cancel.TabIndex = 3;
			this.Controls.Add(this.l_Password);
			this.Controls.Add(this.tb_Password);
			this.Name = "UserNamePassword";
			// OK and Cancel are anchored to the bottom, so growing the form moves them below the new
			// box (under Mono only while layout is not suspended).
			this.ClientSize = new System.Drawing.Size(294, 149);
		}
		#endregion
	}
}
