/*
 * Users come from the loadUsers callback and are shown by their userNameField property. Ok reads
 * the chosen user's userIdField property by reflection, converts it to int, and passes it with the
 * typed password to loginUser. Only a true result sets DialogResult.OK. OnFormClosed exits the
 * process with code 1 whenever the form closes in any other state, whether by Cancel or by the
 * window's close box.
 */
using System;
using System.Windows.Forms;

namespace Utils.Service
{
    /// <summary>
    /// Lists the users by their name field and takes a password. Ok closes the form only when
    /// loginUser accepts the user's id and password; a refusal is said on the form, which stays.
    /// Authentificate returns nothing its caller could check, so leaving without a successful login
    /// ends the program.
    /// </summary>
    public class LoginForm : Form
    {
        private Button button2;
        private Button button1;
        private ComboBox cbUser;
        private TextBox tbPassword;
        private Label lblMessage;
        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        Login.LoginUserMethod loginUser_;
        string userIdField_;

        public LoginForm(Login.LoadUsersMethod loadUsers, Login.LoginUserMethod loginUser, string userIdField, string userNameField)
        {
            InitializeComponent();
            loginUser_ = loginUser;
            userIdField_ = userIdField;
            cbUser.DisplayMember = userNameField;
            // loadUsers is called only once, here. An empty result leaves no user selected, and Ok
            // then shows the refusal message.
            cbUser.Items.AddRange(loadUsers().ToArray());
            if (cbUser.Items.Count > 0) cbUser.SelectedIndex = 0;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            var user = cbUser.SelectedItem;
            // The id property is found by name on the item's runtime type. Convert.ToInt32 accepts
            // any convertible value; for example, long 7 and string "7" both give 7.
            if (user != null && loginUser_(Convert.ToInt32(user.GetType().GetProperty(userIdField_).GetValue(user, null)), tbPassword.Text))
            {
                // Setting DialogResult closes a modal form. button1 has no DialogResult of its
                // own, so a refused login leaves the form open.
                DialogResult = DialogResult.OK;
            }
            else
            {
                lblMessage.Text = "Wrong user or password";
                // The password text is selected, so the next keystrokes replace it.
                tbPassword.SelectAll();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // base runs first, so FormClosed handlers still run before Environment.Exit(1) ends
            // the process.
            if (DialogResult != DialogResult.OK) Environment.Exit(1);
        }

        /// <summary>
        /// clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.cbUser = new System.Windows.Forms.ComboBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(231, 96);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(49, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(13, 96);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Ok";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // cbUser
            // 
            this.cbUser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUser.Location = new System.Drawing.Point(13, 13);
            this.cbUser.Name = "cbUser";
            this.cbUser.Size = new System.Drawing.Size(267, 21);
            this.cbUser.TabIndex = 0;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(13, 42);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.Size = new System.Drawing.Size(267, 20);
            this.tbPassword.TabIndex = 1;
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.ForeColor = System.Drawing.Color.Red;
            this.lblMessage.Location = new System.Drawing.Point(13, 71);
            this.lblMessage.Name = "lblMessage";
            // 
            // LoginForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(293, 131);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.cbUser);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
