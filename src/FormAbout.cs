/*
 * Shows a fixed About dialog with the product name and the assembly version. Its single OK button
 * both accepts and cancels the dialog.
 */
namespace Ralviro.Crm.Tools
{
    using System.Drawing;
    using System.Windows.Forms;

    public class FormAbout : Form
    {
        public FormAbout()
        {
            this.InitializeComponent();

            this.labelProductName.Text = Application.ProductName;
            this.labelVersion.Text = "Version " + this.GetType().Assembly.GetName().Version;
        }

        #region Windows Form Designer generated code

        private Label labelProductName;
        private Label labelVersion;
        private Button okButton;

        private void InitializeComponent()
        {
            this.labelProductName = new Label();
            this.labelVersion = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            //
            // labelProductName
            //
            this.labelProductName.AutoSize = true;
            this.labelProductName.Font = new Font("Tahoma", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelProductName.Location = new Point(12, 12);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.TabIndex = 0;
            //
            // labelVersion
            //
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(12, 40);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.TabIndex = 1;
            //
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(197, 70);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            //
            // FormAbout
            //
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(284, 105);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
