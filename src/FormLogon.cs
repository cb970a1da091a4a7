/*
 * Shows a modal logon dialog. After OK succeeds, the caller reads CrmService and WhoAmI. Both stay
 * null when the dialog is cancelled, or when no logon attempt has succeeded before it closes.
 */
namespace Ralviro.Crm.Tools
{
    using System;
    using System.Net;
    using System.Drawing;
    using System.Windows.Forms;

    using Ralviro.Crm.Tools.CrmService3;

    /// <summary>
    /// Logs on to a CRM server: OK asks the server who the user is and closes only when it
    /// answers. An empty user name logs on with the current Windows credentials.
    /// </summary>
    public class FormLogon : Form
    {
        public FormLogon()
        {
            this.InitializeComponent();
        }

        public CrmService CrmService { get; private set; }

        public WhoAmIResponse WhoAmI { get; private set; }

        private void okButton_Click(object sender, EventArgs e)
        {
            string server = this.serverTextBox.Text.Trim();
            if (server.Length == 0)
            {
                // The method returns early without setting DialogResult, so the dialog stays open
                // for the user to correct the input.
                MessageBox.Show(this, "Please enter the name of the CRM server.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                CrmService service = new CrmService();
                // The server text is used as typed, after trimming, as the host part of the URL.
                // It may therefore include a port.
                service.Url = "http://" + server + "/mscrmservices/2006/crmservice.asmx";
                // When the user name is empty, the password and domain fields are ignored.
                service.Credentials = (this.userNameTextBox.Text.Length == 0)
                    ? CredentialCache.DefaultCredentials
                    : new NetworkCredential(this.userNameTextBox.Text, this.passwordTextBox.Text, this.domainTextBox.Text);

                // This call is the actual logon check. If it throws, neither property changes and
                // the dialog stays open.
                this.WhoAmI = (WhoAmIResponse)service.Execute(new WhoAmIRequest());
                this.CrmService = service;
                // The OK button has no DialogResult of its own, so setting it here is the only way
                // OK closes the form.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(this, ex);
            }
        }

        #region Windows Form Designer generated code

        private Label serverLabel;
        private TextBox serverTextBox;
        private Label userNameLabel;
        private TextBox userNameTextBox;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Label domainLabel;
        private TextBox domainTextBox;
        private Button okButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.serverLabel = new Label();
            this.serverTextBox = new TextBox();
            this.userNameLabel = new Label();
            this.userNameTextBox = new TextBox();
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.domainLabel = new Label();
            this.domainTextBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            //
            // serverLabel
            //
            this.serverLabel.AutoSize = true;
            this.serverLabel.Location = new Point(12, 15);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.TabIndex = 0;
            this.serverLabel.Text = "&Server:";
            //
            // serverTextBox
            //
            this.serverTextBox.Location = new Point(90, 12);
            this.serverTextBox.Name = "serverTextBox";
            this.serverTextBox.Size = new Size(182, 21);
            this.serverTextBox.TabIndex = 1;
            //
            // userNameLabel
            //
            this.userNameLabel.AutoSize = true;
            this.userNameLabel.Location = new Point(12, 42);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.TabIndex = 2;
            this.userNameLabel.Text = "&User name:";
            //
            // userNameTextBox
            //
            this.userNameTextBox.Location = new Point(90, 39);
            this.userNameTextBox.Name = "userNameTextBox";
            this.userNameTextBox.Size = new Size(182, 21);
            this.userNameTextBox.TabIndex = 3;
            //
            // passwordLabel
            //
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new Point(12, 69);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 4;
            this.passwordLabel.Text = "&Password:";
            //
            // passwordTextBox
            //
            this.passwordTextBox.Location = new Point(90, 66);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new Size(182, 21);
            this.passwordTextBox.TabIndex = 5;
            this.passwordTextBox.UseSystemPasswordChar = true;
            //
            // domainLabel
            //
            this.domainLabel.AutoSize = true;
            this.domainLabel.Location = new Point(12, 96);
            this.domainLabel.Name = "domainLabel";
            this.domainLabel.TabIndex = 6;
            this.domainLabel.Text = "&Domain:";
            //
            // domainTextBox
            //
            this.domainTextBox.Location = new Point(90, 93);
            this.domainTextBox.Name = "domainTextBox";
            this.domainTextBox.Size = new Size(182, 21);
            this.domainTextBox.TabIndex = 7;
            //
            // okButton
            //
            this.okButton.Location = new Point(116, 127);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(197, 127);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            //
            // FormLogon
            //
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(284, 162);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.serverTextBox);
            this.Controls.Add(this.userNameLabel);
            this.Controls.Add(this.userNameTextBox);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.domainLabel);
            this.Controls.Add(this.domainTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLogon";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Log on to Microsoft CRM";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
