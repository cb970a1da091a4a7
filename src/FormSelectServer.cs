/*
 * Asks for a server name, prefilled with the local machine's name, and exposes it through Server.
 * OK and Cancel only set DialogResult, and no input is checked.
 */
namespace Ralviro.Crm.Tools
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class FormSelectServer : Form
    {
        public FormSelectServer()
        {
            this.InitializeComponent();

            this.serverTextBox.Text = Environment.MachineName;
        }

        public string Server
        {
            // The text is returned untrimmed and may be empty.
            get { return this.serverTextBox.Text; }
        }

        #region Windows Form Designer generated code

        private Label serverLabel;
        private TextBox serverTextBox;
        private Button okButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.serverLabel = new Label();
            this.serverTextBox = new TextBox();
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
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(116, 45);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(197, 45);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            //
            // FormSelectServer
            //
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(284, 80);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.serverTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectServer";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select CRM Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
