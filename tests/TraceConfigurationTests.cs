/*
 * Tests the trace settings dialog against a registry key created under the current user. Each test
 * starts from an empty MSCRM subkey, wraps it in a CrmTraceConfiguration and shows
 * FormTraceConfiguration modally through Ui.Run, then checks the key or the object. One test edits
 * the settings and saves them; the other checks the defaults for missing values and that Cancel
 * leaves them as they were.
 */
namespace Ralviro.Crm.Tools.Tests
{
    using System;
    using System.Windows.Forms;

    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// Tools > Configure Tracing on a CRM key as the program hands it in: read the settings, edit
    /// them in the dialog, save on OK. Mono can't open a remote registry, so the key here lies
    /// under the current user.
    /// </summary>
    public class TraceConfigurationTests : IDisposable
    {
        /// <summary>
        /// The parent of the MSCRM key, deleted whole before and after each test so no values carry
        /// over.
        /// </summary>
        private const string KeyName = @"Software\Ralviro\Tests";

        private readonly RegistryKey _crmKey;

        public TraceConfigurationTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
            // CreateSubKey returns a writable key, which the save needs.
            _crmKey = Registry.CurrentUser.CreateSubKey(KeyName + @"\MSCRM");
        }

        public void Dispose()
        {
            // The handle is closed before its tree is deleted.
            _crmKey.Close();
            Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
        }

        [Fact]
        public void Ok_SavesTheEditedSettingsAndRaisesTraceRefresh()
        {
            // The flags are written as DWord values, and the directory and categories as strings.
            _crmKey.SetValue("TraceEnabled", 0, RegistryValueKind.DWord);
            _crmKey.SetValue("TraceDirectory", @"C:\CrmTrace");
            _crmKey.SetValue("TraceCategories", "*:Error");
            _crmKey.SetValue("TraceCallStack", 1, RegistryValueKind.DWord);
            // Stored as 4 and expected as 5 after the save, since the save raises the refresh
            // value by one.
            _crmKey.SetValue("TraceRefresh", 4, RegistryValueKind.DWord);
            CrmTraceConfiguration traceKey = new CrmTraceConfiguration(_crmKey);

            DialogResult result = this.Edit(traceKey, dialog =>
            {
                // The title carries the server name given to the dialog's constructor.
                Assert.Equal("Configure Tracing - crm01", dialog.Text);
                Assert.False(Ui.Find<CheckBox>(dialog, "enabledCheckBox").Checked);
                Assert.Equal(@"C:\CrmTrace", Ui.Find<TextBox>(dialog, "directoryTextBox").Text);
                Assert.Equal("*:Error", Ui.Find<ComboBox>(dialog, "categoriesComboBox").Text);
                Assert.True(Ui.Find<CheckBox>(dialog, "callStackCheckBox").Checked);

                Ui.Find<CheckBox>(dialog, "enabledCheckBox").Checked = true;
                Ui.Find<ComboBox>(dialog, "categoriesComboBox").Text = "*:Verbose";
                Ui.Find<Button>(dialog, "okButton").PerformClick();
            });
            Assert.Equal(DialogResult.OK, result);
            // Save runs as its own step after OK; the assertions that follow read the registry key
            // itself.
            traceKey.Save();

            // Comparing with the int 1 shows that the flags are saved as DWord values.
            Assert.Equal(1, _crmKey.GetValue("TraceEnabled"));
            Assert.Equal(@"C:\CrmTrace", _crmKey.GetValue("TraceDirectory"));
            Assert.Equal("*:Verbose", _crmKey.GetValue("TraceCategories"));
            Assert.Equal(1, _crmKey.GetValue("TraceCallStack"));
            // 4 raised by one on save.
            Assert.Equal(5, _crmKey.GetValue("TraceRefresh"));
        }

        [Fact]
        public void MissingValuesReadAsOffOrEmpty_CancelChangesNothing()
        {
            // No values were set, so each setting reads as off or empty.
            CrmTraceConfiguration traceKey = new CrmTraceConfiguration(_crmKey);

            Assert.False(traceKey.TraceEnabled);
            Assert.Equal(string.Empty, traceKey.TraceDirectory);
            Assert.Equal(string.Empty, traceKey.TraceCategories);
            Assert.False(traceKey.TraceCallStack);

            DialogResult result = this.Edit(traceKey, dialog =>
            {
                Ui.Find<CheckBox>(dialog, "enabledCheckBox").Checked = true;
                Ui.Find<Button>(dialog, "cancelButton").PerformClick();
            });

            Assert.Equal(DialogResult.Cancel, result);
            // Cancel leaves the object unchanged even though the box was ticked in the dialog.
            Assert.False(traceKey.TraceEnabled);
        }

        private DialogResult Edit(CrmTraceConfiguration traceKey, Action<Form> step)
        {
            using (FormTraceConfiguration traceForm = new FormTraceConfiguration("crm01", traceKey))
            {
                DialogResult result = DialogResult.None;
                // ShowDialog blocks, so the step runs from Ui.Run's timer inside the dialog's
                // message loop, and the lambda captures the result.
                Ui.Run(() => result = traceForm.ShowDialog(), step);
                return result;
            }
        }
    }
}
