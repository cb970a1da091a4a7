/*
 * Drives the main window end to end through its menus with the Ui helpers. Each test gets a new
 * form, a clear settings key and a fresh temporary folder holding a four-entry trace file, so no
 * test sees another test's files or saved choices. Dispose tears all three down again. The user
 * lookup test also runs CrmServerStub on a free loopback port in a background thread and logs on
 * to it through the logon dialog.
 */
namespace Ralviro.Crm.Tools.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Linq;
    using System.Drawing;
    using System.Net.Sockets;
    using System.Threading;
    using System.Reflection;
    using System.Windows.Forms;

    using Microsoft.Win32;
    using Xunit;

    using Ralviro.Crm.Tools.Stubs;

    /// <summary>
    /// The jobs of the main window, run through its menus as a user runs them, on a trace file of
    /// four entries: Verbose and Info of one user, Warning and Error of another.
    /// </summary>
    public class FormMainTests : IDisposable
    {
        /// <summary>
        /// User ids for the trace's User fields: the first is on the Verbose and Info entries, the
        /// second on the Warning and Error entries.
        /// </summary>
        private const string Anna = "6f4b2a10-9c3e-4d55-8a21-3b0c7d9e1f42";
        private const string Carl = "0c8a7e5d-2b1f-4a3c-9d6e-5f4a3b2c1d0e";
        /// <summary>
        /// Must match the key UserSettings writes, so each test starts with no saved choices and
        /// leaves none behind.
        /// </summary>
        private const string SettingsKey = @"Software\Ralviro\Crm Trace Log Viewer";

        /// <summary>
        /// A random name under the temp folder gives each test its own directory.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _logFile;
        private readonly FormMain _form;

        public FormMainTests()
        {
            // Passing false means a missing key is no error, so the first run works too.
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            Directory.CreateDirectory(_folder);

            // with no folder of its own to start in, Mono's file dialog starts on the desktop and
            // refuses to open where there is none
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            _logFile = Path.Combine(_folder, "crmserver.log");
            // Two comment lines, then four entries with thread ids 9, 10, 3996 and 123. Each entry
            // has its own thread id, so most assertions identify rows by column 2.
            File.WriteAllText(
                _logFile,
                "# CRM Tracing Version 2.0\r\n# Categories: *:Verbose\r\n" +
                Entry("01", 9, Anna, "Verbose") + Entry("02", 10, Anna, "Info") +
                Entry("03", 3996, Carl, "Warning") + Entry("04", 123, Carl, "Error"));

            _form = new FormMain();
            // Showing the form puts it in Application.OpenForms before any Ui.Run, so Ui.Run
            // counts it among the windows already open and never answers it as a dialog.
            _form.Show();
        }

        public void Dispose()
        {
            _form.Dispose();
            Directory.Delete(_folder, true);
            // The key is removed again so no saved choice carries into the next test.
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
        }

        [Fact]
        public void Start_ShowsTheMainWindowAndExitClosesIt()
        {
            Assert.Equal("Crm Trace Log Viewer", _form.Text);
            Assert.Equal(
                new[] { "&File", "Filter", "&View", "&Tools", "&Help" },
                Ui.Get<MenuStrip>(_form, "menuStrip1").Items.Cast<ToolStripItem>().Select(item => item.Text));
            Assert.NotNull(_form.Icon);
            // Two images, one for each sort direction that a column header can show.
            Assert.Equal(2, Ui.Get<ImageList>(_form, "sortImageList").Images.Count);

            Ui.Click(_form, "exitToolStripMenuItem");

            // Exit closes the modeless form, and a closed modeless form is disposed.
            Assert.True(_form.IsDisposed);
        }

        [Fact]
        public void OpenLog_ListsTheEntriesNewestFirstAndShowsTheDetailsOfTheSelectedOne()
        {
            this.OpenLog(_logFile);

            // Newest first: the entries were written with seconds 01 to 04, so the list shows
            // threads 123, 3996, 10, 9, the reverse of file order.
            Assert.Equal(new[] { "123", "3996", "10", "9" }, this.Column(2));
            Assert.Equal(new[] { Carl, Carl, Anna, Anna }, this.Column(4));
            ListViewItem[] rows = this.LogListView.Items.Cast<ListViewItem>().ToArray();
            // Error rows are red and bold, Warning orange red and Verbose gray; the Info row's
            // color is not checked.
            Assert.Equal(Color.Red, rows[0].ForeColor);
            Assert.True(rows[0].Font.Bold);
            Assert.Equal(Color.OrangeRed, rows[1].ForeColor);
            Assert.Equal(Color.Gray, rows[3].ForeColor);
            Assert.Equal("Displaying 4 out of 4 log entries.", this.StatusText("toolStripStatusLabelLogEntries"));
            Assert.Equal("Log: crmserver.log", this.StatusText("toolStripStatusLabelCurrentLog"));
            Assert.Equal("Crm Trace Log Viewer - crmserver.log at " + _folder, _form.Text);

            // Selecting a row fills the details box with the entry's raw lines; TrimEnd drops the
            // last line break, which the details don't keep.
            rows[0].Selected = true;

            Assert.Equal(Entry("04", 123, Carl, "Error").TrimEnd(), Ui.Get<TextBox>(_form, "detailsText").Text);
        }

        [Fact]
        public void OpenLog_ShowsAnErrorBoxForAFileThatCannotBeReadAndStaysUsable()
        {
            // An exclusive handle with FileShare.None makes the viewer's read fail, so the error
            // box step must run.
            using (new FileStream(_logFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Ui.Click(_form, "openLogToolStripMenuItem", Ui.OpenFile(_logFile), Ui.CloseErrorBox);
            }

            // The failed open leaves the list empty, and a second open after the handle is
            // released must still work.
            Assert.Empty(this.LogListView.Items);

            this.OpenLog(_logFile);

            Assert.Equal(4, this.LogListView.Items.Count);
        }

        [Fact]
        public void LogLevel_ShowsThatLevelAndAboveOnly()
        {
            this.OpenLog(_logFile);

            Ui.Click(_form, "warningToolStripMenuItem");

            // Warning and above keeps threads 123 and 3996, still newest first.
            Assert.Equal(new[] { "123", "3996" }, this.Column(2));
            Assert.True(Ui.Get<ToolStripMenuItem>(_form, "warningToolStripMenuItem").Checked);
            // Only the chosen level stays checked.
            Assert.False(Ui.Get<ToolStripMenuItem>(_form, "verboseToolStripMenuItem").Checked);
        }

        [Fact]
        public void Refresh_AddsOnlyTheEntriesTheServerAppendedWhileItKeepsTheFileOpen()
        {
            this.OpenLog(_logFile);
            Ui.Click(_form, "warningToolStripMenuItem");

            // FileShare.ReadWrite lets the viewer go on reading while this writer keeps the file
            // open for appending, the way a running server does.
            using (StreamWriter server = new StreamWriter(new FileStream(_logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
            {
                // Entry 05 is an Error and passes the Warning filter; entry 06 is Info, so it is
                // counted but hidden.
                server.Write(Entry("05", 11, Anna, "Error") + Entry("06", 12, Anna, "Info"));
                server.Flush();

                Ui.Click(_form, "refreshToolStripMenuItem");

                // Thread 11 is newest, so it comes before 123, and the status counts 3 shown of
                // the 6 read.
                Assert.Equal(new[] { "11", "123", "3996" }, this.Column(2));
                Assert.Equal("Displaying 3 out of 6 log entries.", this.StatusText("toolStripStatusLabelLogEntries"));

                // choosing the open file again refreshes it in place: nothing new, nothing twice
                this.OpenLog(_logFile);

                Assert.Equal(new[] { "11", "123", "3996" }, this.Column(2));
            }

            // a file gone since shows an error box, and auto refresh goes on ticking
            Ui.Click(_form, "autoRefreshToolStripMenuItem");
            File.Delete(_logFile);
            System.Windows.Forms.Timer timer = Ui.Get<System.Windows.Forms.Timer>(_form, "logRefreshTimer");
            // Invoking the timer's protected OnTick through reflection runs one tick at once
            // instead of waiting for the interval, and reading the deleted file must bring up an
            // error box.
            Ui.Run(() => typeof(System.Windows.Forms.Timer).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(timer, new object[] { EventArgs.Empty }), Ui.CloseErrorBox);
            // A manual refresh of the deleted file must also show exactly one error box.
            Ui.Click(_form, "refreshToolStripMenuItem", Ui.CloseErrorBox);

            // Neither failure may stop the auto refresh timer.
            Assert.True(timer.Enabled);
        }

        [Fact]
        public void Settings_AreRestoredAtTheNextStart()
        {
            // These choices are read back below by a second FormMain through the same registry
            // key.
            Ui.Click(_form, "warningToolStripMenuItem");
            Ui.Click(_form, "autoRefreshToolStripMenuItem");
            this.OpenLog(_logFile);
            _form.Close();

            using (FormMain next = new FormMain())
            {
                Assert.True(Ui.Get<ToolStripMenuItem>(next, "warningToolStripMenuItem").Checked);
                Assert.True(Ui.Get<ToolStripMenuItem>(next, "autoRefreshToolStripMenuItem").Checked);
                // When auto refresh is restored, its timer starts without a click.
                Assert.True(Ui.Get<System.Windows.Forms.Timer>(next, "logRefreshTimer").Enabled);

                Ui.Click(next, "openLogToolStripMenuItem", dialog =>
                {
                    // The folder of the last opened log becomes the file dialog's starting folder.
                    Assert.Equal(_folder, Ui.Get<OpenFileDialog>(next, "openFileDialog1").InitialDirectory);
                    // Closing the dialog cancels it, so no file is opened.
                    dialog.Close();
                });
            }
        }

        [Fact]
        public void ColumnClick_SortsByThatColumnAndAgainReverses()
        {
            this.OpenLog(_logFile);
            ColumnHeader[] headers = this.LogListView.Columns.Cast<ColumnHeader>().ToArray();
            // Before any click, column 0 shows the descending image, which matches the
            // newest-first order.
            Assert.Equal("Sort Descending.ico", headers[0].ImageKey);

            // Clicking a column other than the sorted one sorts it ascending.
            this.ClickColumn(2);

            // Column 2 compares as numbers. As text the order would be 10, 123, 3996, 9.
            Assert.Equal(new[] { "9", "10", "123", "3996" }, this.Column(2));
            Assert.Equal("Sort Ascending.ico", headers[2].ImageKey);
            // Only the sorted column keeps an image; the others get an empty key.
            Assert.Equal(string.Empty, headers[0].ImageKey);

            // A second click on the same column reverses the order.
            this.ClickColumn(2);

            Assert.Equal(new[] { "3996", "123", "10", "9" }, this.Column(2));
            Assert.Equal("Sort Descending.ico", headers[2].ImageKey);
        }

        [Fact]
        public void LookupUsers_ShowsTheServersUserNamesAndFiltersByUser()
        {
            // One port is for the stub and one is left closed, so the first logon fails.
            int port = FreePort();
            // A background thread, so the stub's endless accept loop does not keep the test
            // process alive.
            new Thread(() => CrmServerStub.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            int closedPort = FreePort();
            this.OpenLog(_logFile);

            // Three steps answer the dialogs in turn: a logon to the closed port, the error box it
            // brings up, then a logon that reaches the stub.
            Ui.Click(
                _form,
                "lookupUsersToolStripMenuItem",
                logon => LogOn(logon, "localhost:" + closedPort),
                Ui.CloseErrorBox,
                logon => LogOn(logon, "localhost:" + port));

            // Column 4 now shows the users' full names instead of their ids.
            Assert.Equal(new[] { "Carl Dahl", "Carl Dahl", "Anna Berg", "Anna Berg" }, this.Column(4));
            // The status bar names the caller, the user that the stub's WhoAmI answer gives.
            Assert.Equal("User: Anna Berg", this.StatusText("toolStripStatusLabelUserName"));
            Assert.True(Ui.Get<ToolStripMenuItem>(_form, "userToolStripMenuItem").Enabled);

            ComboBox users = Ui.Get<ToolStripComboBox>(_form, "userToolStripComboBox").ComboBox;
            // An empty first item stands for no filter, followed by the server's users in name
            // order.
            Assert.Equal(new[] { string.Empty, "Anna Berg", "Britt Ek", "Carl Dahl" }, users.Items.Cast<object>().Select(user => user.ToString()));

            // Index 3 picks the user of threads 123 and 3996.
            users.SelectedIndex = 3;

            Assert.Equal(new[] { "123", "3996" }, this.Column(2));

            // Index 0, the empty item, removes the filter.
            users.SelectedIndex = 0;

            Assert.Equal(4, this.LogListView.Items.Count);

            // turned off and on again, the lookup needs no second logon
            Ui.Click(_form, "lookupUsersToolStripMenuItem");
            Assert.False(Ui.Get<ToolStripMenuItem>(_form, "lookupUsersToolStripMenuItem").Checked);
            // This click passes no steps, so a second logon dialog would be closed and would fail
            // the test.
            Ui.Click(_form, "lookupUsersToolStripMenuItem");
            Assert.True(Ui.Get<ToolStripMenuItem>(_form, "lookupUsersToolStripMenuItem").Checked);
        }

        [Fact]
        public void HelpItems_ShowAnErrorBoxWhenNoBrowserOrMailProgramStarts()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is pointed at the empty temporary folder so that starting a browser or mail
            // program fails and each item must show an error box.
            Environment.SetEnvironmentVariable("PATH", _folder);
            try
            {
                Ui.Click(_form, "openRalvirosCRMWebSiteToolStripMenuItem", Ui.CloseErrorBox);
                Ui.Click(_form, "sendProductFeedbackToolStripMenuItem", Ui.CloseErrorBox);
            }
            finally
            {
                // Restored in finally even when a step fails, since later tests share the process
                // environment.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void About_ShowsTheNameAndVersionAndClosesWithOk()
        {
            Ui.Click(_form, "aboutToolStripMenuItem", about =>
            {
                // The expected text is built from the assembly's own version, so the test holds
                // for any build number.
                Assert.Equal("Version " + typeof(FormMain).Assembly.GetName().Version, Ui.Find<Label>(about, "labelVersion").Text);
                Ui.Find<Button>(about, "okButton").PerformClick();
            });
        }

        /// <summary>
        /// Builds one entry in the trace format: a header line with the thread id repeated in the
        /// method name, then one '&gt;' details line. The seconds value orders the entries in time.
        /// </summary>
        private static string Entry(string second, int thread, string user, string level)
        {
            return string.Format(
                "[2006-08-21 10:31:{0}.5] Process: w3wp |Thread:  {1} |Category: Platform |User: {2} |Level: {3} | Method{1}\r\n" +
                ">details of {1}\r\n",
                second, thread, user, level);
        }

        /// <summary>
        /// Types the server address into the logon dialog and confirms it; the same helper makes
        /// the failing and the working attempt.
        /// </summary>
        private static void LogOn(Form logon, string server)
        {
            Ui.Find<TextBox>(logon, "serverTextBox").Text = server;
            Ui.Find<Button>(logon, "okButton").PerformClick();
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port, which is released again for the
            // caller to use.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Read through reflection on each access, since the field is private to FormMain.
        /// </summary>
        private ListView LogListView
        {
            get { return Ui.Get<ListView>(_form, "logListView"); }
        }

        private void OpenLog(string path)
        {
            Ui.Click(_form, "openLogToolStripMenuItem", Ui.OpenFile(path));
        }

        /// <summary>
        /// The texts of one column, from the top row down.
        /// </summary>
        private string[] Column(int column)
        {
            return this.LogListView.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
        }

        private string StatusText(string label)
        {
            return Ui.Get<ToolStripStatusLabel>(_form, label).Text;
        }

        private void ClickColumn(int column)
        {
            // The protected OnColumnClick raises ColumnClick as a header click would, so the
            // list's sort handlers run.
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(this.LogListView, new object[] { new ColumnClickEventArgs(column) });
        }
    }
}
