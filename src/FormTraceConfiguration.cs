/*
 * Shows the trace settings of the configuration it is given and lets the user edit them. The
 * caller must save that same object after OK. On Cancel the object is left untouched, because its
 * properties are set only in the OK click handler.
 */
namespace Ralviro.Crm.Tools
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Edits a server's trace settings; OK puts the edited values into the configuration, which
    /// the caller then saves, and Cancel changes nothing.
    /// </summary>
    public class FormTraceConfiguration : Form
    {
        /// <summary>
        /// This is the caller's instance, so the changes made on OK are visible to the caller
        /// without being copied back.
        /// </summary>
        private readonly CrmTraceConfiguration _traceKey;

        public FormTraceConfiguration(string serverName, CrmTraceConfiguration traceKey)
        {
            this.InitializeComponent();

            _traceKey = traceKey;
            this.Text = "Configure Tracing - " + serverName;
            this.enabledCheckBox.Checked = traceKey.TraceEnabled;
            this.directoryTextBox.Text = traceKey.TraceDirectory;
            // The combo box accepts free text. Any stored value shows as typed, even if it is not
            // one of the preset choices.
            this.categoriesComboBox.Text = traceKey.TraceCategories;
            this.callStackCheckBox.Checked = traceKey.TraceCallStack;
        }

        /// <summary>
        /// Click runs before the button's DialogResult closes the form, so the values are already
        /// stored when ShowDialog returns OK.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            _traceKey.TraceEnabled = this.enabledCheckBox.Checked;
            _traceKey.TraceDirectory = this.directoryTextBox.Text;
            _traceKey.TraceCategories = this.categoriesComboBox.Text;
            _traceKey.TraceCallStack = this.callStackCheckBox.Checked;
        }

        #region Windows Form Designer generated code

        private CheckBox enabledCheckBox;
        private Label directoryLabel;
        private TextBox directoryTextBox;
        private Label categoriesLabel;
        private ComboBox categoriesComboBox;
        private CheckBox callStackCheckBox;
        private Button okButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.enabledCheckBox = new CheckBox();
            this.directoryLabel = new Label();
            this.directoryTextBox = new TextBox();
            this.categoriesLabel = new Label();
            this.categoriesComboBox = new ComboBox();
            this.callStackCheckBox = new CheckBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            //
            // enabledCheckBox
            //
            this.enabledCheckBox.AutoSize = true;
            this.enabledCheckBox.Location = new Point(12, 12);
            this.enabledCheckBox.Name = "enabledCheckBox";
            this.enabledCheckBox.TabIndex = 0;
            this.enabledCheckBox.Text = "Tracing &enabled";
            //
            // directoryLabel
            //
            this.directoryLabel.AutoSize = true;
            this.directoryLabel.Location = new Point(12, 42);
            this.directoryLabel.Name = "directoryLabel";
            this.directoryLabel.TabIndex = 1;
            this.directoryLabel.Text = "&Directory:";
            //
            // directoryTextBox
            //
            this.directoryTextBox.Location = new Point(90, 39);
            this.directoryTextBox.Name = "directoryTextBox";
            this.directoryTextBox.Size = new Size(262, 21);
            this.directoryTextBox.TabIndex = 2;
            //
            // categoriesLabel
            //
            this.categoriesLabel.AutoSize = true;
            this.categoriesLabel.Location = new Point(12, 69);
            this.categoriesLabel.Name = "categoriesLabel";
            this.categoriesLabel.TabIndex = 3;
            this.categoriesLabel.Text = "&Categories:";
            //
            // categoriesComboBox
            //
            this.categoriesComboBox.Items.AddRange(new object[]
            {
                "*:Verbose",
                "*:Info",
                "*:Warning",
                "*:Error"
            });
            this.categoriesComboBox.Location = new Point(90, 66);
            this.categoriesComboBox.Name = "categoriesComboBox";
            this.categoriesComboBox.Size = new Size(262, 21);
            this.categoriesComboBox.TabIndex = 4;
            //
            // callStackCheckBox
            //
            this.callStackCheckBox.AutoSize = true;
            this.callStackCheckBox.Location = new Point(12, 96);
            this.callStackCheckBox.Name = "callStackCheckBox";
            this.callStackCheckBox.TabIndex = 5;
            this.callStackCheckBox.Text = "Trace call &stack";
            //
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(196, 127);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(277, 127);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            //
            // FormTraceConfiguration
            //
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(364, 162);
            this.Controls.Add(this.enabledCheckBox);
            this.Controls.Add(this.directoryLabel);
            this.Controls.Add(this.directoryTextBox);
            this.Controls.Add(this.categoriesLabel);
            this.Controls.Add(this.categoriesComboBox);
            this.Controls.Add(this.callStackCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormTraceConfiguration";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Configure Tracing";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
