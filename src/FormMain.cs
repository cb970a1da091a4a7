/*
 * Main window of a trace log viewer. It reads a CRM trace log file into a CrmLogEntryCollection,
 * filters it by log level and optionally by user, and lists the entries with a details pane for
 * the selected one. A 5-second timer polls the open file and appends only the new entries; a lock
 * counter keeps the timer off while a dialog, refresh or setting change is in progress. When user
 * lookup is on, the form logs on to the CRM web service and loads system users into a map from id
 * to full name, which feeds the User column and the user filter. The filter, lookup, auto-refresh
 * and last-directory choices are kept in UserSettings, and a menu command edits tracing settings
 * in a remote server's registry.
 */
namespace Ralviro.Crm.Tools
{
    using System;
    using System.IO;
    using System.Data;
    using System.Text;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using Microsoft.Win32;

    using Ralviro.Crm.Tools.CrmService3;
    using System.Diagnostics;

    /// <summary>
    /// The constructor runs once, after InitializeComponent, and restores the saved settings; most
    /// other members are menu, timer or control event handlers wired up in InitializeComponent.
    /// </summary>
    public class FormMain : Form
    {
        /// <summary>
        /// Base caption; opening a log appends the file name and its directory to it.
        /// </summary>
        private const string FormTitle = "Crm Trace Log Viewer";

        /// <summary>
        /// Currently open log, null until a file is opened successfully; DisplayLog and
        /// RefreshCurrentLog do nothing while it is null.
        /// </summary>
        private CrmLogEntryCollection _log;

        /// <summary>
        /// Set only by CrmLogon after a confirmed logon dialog; once set, the logon dialog is not
        /// shown again.
        /// </summary>
        private CrmService _crmService;
        /// <summary>
        /// Null means users have never been loaded; SetUserLookup relies on this to query the
        /// server at most once per successful load.
        /// </summary>
        private Dictionary<Guid, string> _crmUsers;
        /// <summary>
        /// Identity returned by the logon dialog, used to show the logged-on user's name in the
        /// status bar.
        /// </summary>
        private WhoAmIResponse _whoAmIResponse;

        /// <summary>
        /// Starts at Verbose; LogLevelChanged compares the chosen level against it to avoid
        /// rebuilding the list for an unchanged choice.
        /// </summary>
        private CrmLogLevel _logLevelFilter = CrmLogLevel.Verbose;

        /// <summary>
        /// Number of SuspendAutoRefresh calls not yet matched by ContinueAutoRefresh; the timer may
        /// run only while this is zero.
        /// </summary>
        private int _logRefreshTimerLockCount;

        /// <summary>
        /// Bold font for error rows, created on the first error entry and then shared by every
        /// error row.
        /// </summary>
        private Font _errorFont;

        #region Constructor

        public FormMain()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            // The designer gives these labels placeholder text; clearing them raises TextChanged,
            // so StatusTextChanged hides both separators at startup.
            toolStripStatusLabelLogEntries.Text = string.Empty;
            toolStripStatusLabelUserName.Text = string.Empty;
            toolStripStatusLabelCurrentLog.Text = string.Empty;

            //
            // sort the log list view in descending time order by default
            //
            this.logListView.ListViewItemSorter = new ListViewItemComparer(this.logListView, 0, false, 2);

            //
            // enable auto refresh if it was enabled before
            //
            SetAutoRefresh(UserSettings.AutoRefreshLog);

            //
            // restore the log level filter from the last session
            //
            string lastLogLevel = UserSettings.LogLevelFilter;
            
            // The saved value is the text of a level menu item (see LogLevelChanged), compared
            // case-insensitively, so "warning" matches "Warning"; an empty or unknown value falls
            // through to Verbose.
            if (string.Compare(lastLogLevel, this.infoToolStripMenuItem.Text, true) == 0)
            {
                LogLevelChanged(this.infoToolStripMenuItem, null);
            }
            else if (string.Compare(lastLogLevel, this.warningToolStripMenuItem.Text, true) == 0)
            {
                LogLevelChanged(this.warningToolStripMenuItem, null);
            }
            else if (string.Compare(lastLogLevel, this.errorToolStripMenuItem.Text, true) == 0)
            {
                LogLevelChanged(this.errorToolStripMenuItem, null);
            }
            else
            {
                LogLevelChanged(this.verboseToolStripMenuItem, null);
            }

            // With lookup saved as on, the logon dialog appears during construction, before the
            // main window is shown, because _crmService is still null.
            SetUserLookup(UserSettings.LookupUsers);
        }

        #endregion Constructor

        /// <summary>
        /// Gives the user's full name when users are loaded and the id is known, otherwise the id
        /// as text; an entry with no user id yields an empty cell.
        /// </summary>
        private string GetUserName(Guid? userId)
        {
            if (_crmUsers != null && _crmUsers.Count > 0 && userId.HasValue)
            {
                try
                {
                    if (_crmUsers.ContainsKey(userId.Value))
                    {
                        return _crmUsers[userId.Value];
                    }
                }
                catch
                {
                }
            }
            
            if (userId.HasValue)
            {
                return userId.Value.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Sub-item order must match the column order set in InitializeComponent, because
        /// SetUserLookup rewrites the User cell by column position; the entry is kept in Tag for
        /// the details pane and that rewrite.
        /// </summary>
        private ListViewItem CreateListViewItem(CrmLogEntry logEntry)
        {
            if (logEntry != null)
            {
                ListViewItem item = new ListViewItem(
                    new string[]
                    {
                        logEntry.Time,
                        logEntry.ProcessName,
                        logEntry.ThreadId.ToString(),
                        logEntry.Category,
                        GetUserName(logEntry.UserId),
                        logEntry.LogLevelText,
                        logEntry.ExecutedMethod
                    }
                );

                item.Tag = logEntry;

                // Info entries match none of these branches and keep the list's default colour and
                // font.
                if (logEntry.LogLevel == CrmLogLevel.Error)
                {
                    item.ForeColor = Color.Red;
                    // The font is built from the form's font on first use, so a change to
                    // this.Font after the first error row does not affect later error rows.
                    item.Font = _errorFont ?? (_errorFont = new Font(this.Font, FontStyle.Bold));
                }
                else if (logEntry.LogLevel == CrmLogLevel.Warning)
                {
                    item.ForeColor = Color.OrangeRed;
                }
                else if (logEntry.LogLevel == CrmLogLevel.Verbose)
                {
                    item.ForeColor = Color.Gray;
                }

                return item;
            }
            else
            {
                return null;
            }
        }

        #region Event Handlers

        /// <summary>
        /// MultiSelect is false, so at most one item is selected; when the selection is cleared the
        /// previous details stay visible.
        /// </summary>
        private void logListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.logListView.SelectedItems.Count > 0)
            {
                this.detailsText.Text = (this.logListView.SelectedItems[0].Tag as CrmLogEntry).Details;
            }
        }

        /// <summary>
        /// Appends to the list without clearing it, so callers decide between a full rebuild
        /// (DisplayLog) and an incremental append (RefreshCurrentLog).
        /// </summary>
        private void AddToLogView(CrmLogEntry[] crmLogEntries)
        {
            if (crmLogEntries.Length > 0)
            {
                // for performance reasons we want to use AddRange
                // to avoid triggering layout events
                List<ListViewItem> items = new List<ListViewItem>();
                foreach (CrmLogEntry log in crmLogEntries)
                {
                    items.Add(CreateListViewItem(log));
                }

                this.logListView.Items.AddRange(items.ToArray());

                // notifies the column headers to ensure they are totally visible
                this.logListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }

            // Updated even when nothing was added, so after a refresh with no matching entries the
            // total still reflects the grown log, e.g. "Displaying 15 out of 135 log entries.".
            toolStripStatusLabelLogEntries.Text = string.Format(
                "Displaying {0} out of {1} log entries.",
                logListView.Items.Count,
                _log.Count);
        }

        /// <summary>
        /// Full rebuild: clears the list and filters the whole log again; used after opening a file
        /// or changing the level or user filter.
        /// </summary>
        private void DisplayLog()
        {
            if (_log != null)
            {
                this.logListView.Items.Clear();
                // make sure the entries are filtered
                CrmLogEntry[] logEntries = _log.Filter(_logLevelFilter, UserSettings.FilterByUser);
                AddToLogView(logEntries);
            }
        }

        /// <summary>
        /// Called by the timer tick, the Refresh menu item (F5) and reopening the already open
        /// file.
        /// </summary>
        private void RefreshCurrentLog()
        {
            if (_log != null)
            {
                // The count taken before Update marks where the new entries begin; passing it to
                // Filter returns only entries appended since, so they can be added without
                // clearing the list. With 120 entries before and 135 after, only the 15 new ones
                // are filtered and appended. A file that can't be read is reported, so auto
                // refresh goes on with the next tick.
                try
                {
                    int count = _log.Count;
                    _log.Update();
                    // ask for new filtered entries only
                    CrmLogEntry[] logEntries = _log.Filter(_logLevelFilter, UserSettings.FilterByUser, count);
                    AddToLogView(logEntries);
                }
                catch (Exception ex)
                {
                    ExceptionBox.Show(this, ex);
                }
            }
        }

        /// <summary>
        /// Disables the timer at once and counts the call; calls may nest, and each must be matched
        /// by one ContinueAutoRefresh.
        /// </summary>
        private void SuspendAutoRefresh()
        {
            logRefreshTimer.Enabled = false;
            _logRefreshTimerLockCount++;
        }

        /// <summary>
        /// Re-enables the timer only when the last suspension is released and Auto Refresh is
        /// checked; any extra call beyond the matching ones throws.
        /// </summary>
        private void ContinueAutoRefresh()
        {
            _logRefreshTimerLockCount--;
            if (_logRefreshTimerLockCount < 0)
            {
                throw new InvalidOperationException(
                    "_logRefreshTimerLockCount = -1. Please check the SuspendAutoRefresh and ContinueAutoRefresh calls.");
            }

            // In SetAutoRefresh called from the constructor the count goes 0 to 1 to 0, so the
            // timer ends up enabled exactly when the restored setting is true.
            logRefreshTimer.Enabled = (_logRefreshTimerLockCount == 0) ? autoRefreshToolStripMenuItem.Checked : false;
        }

        /// <summary>
        /// The timer is suspended because a modal dialog still pumps messages, so a tick could
        /// refresh the log while the file dialog is open.
        /// </summary>
        private void openLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SuspendAutoRefresh();
            
            try
            {
                // set the initial directory to the last trace directory
                if (UserSettings.TraceDirectory.Length > 0)
                {
                    this.openFileDialog1.InitialDirectory = UserSettings.TraceDirectory;
                }

                if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK)
                {
                    // Choosing the file that is already open (path compared case-insensitively)
                    // only appends new entries instead of reloading it.
                    if (_log != null && string.Compare(_log.Filename, this.openFileDialog1.FileName, true) == 0)
                    {
                        RefreshCurrentLog();
                    }
                    else
                    {
                        FileInfo logFile = new FileInfo(this.openFileDialog1.FileName);
                        // The directory is saved before the log is loaded, so it is remembered
                        // even if loading the file throws.
                        UserSettings.TraceDirectory = logFile.Directory.FullName;
                        
                        // If this constructor throws, _log, the list, the caption and the status
                        // bar keep showing the previous log.
                        _log = new CrmLogEntryCollection(logFile.FullName);
                        
                        DisplayLog();

                        this.Text = FormTitle + " - " + logFile.Name + " at " + logFile.Directory.FullName;
                        // Clears details left from the previous file's selection, since the list
                        // has been rebuilt.
                        this.detailsText.Text = string.Empty;
                        toolStripStatusLabelCurrentLog.Text = "Log: " + logFile.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(this, ex);
            }

            // Reached after both success and a reported error, so a failed open does not leave
            // auto refresh switched off.
            ContinueAutoRefresh();
        }

        /// <summary>
        /// Handles Click of the four level menu items and the constructor's restore calls; any
        /// other sender is ignored.
        /// </summary>
        private void LogLevelChanged(object sender, EventArgs e)
        {
            CrmLogLevel selectedLogLevel;

            if (sender == verboseToolStripMenuItem)
            {
                selectedLogLevel = CrmLogLevel.Verbose;
            }
            else if (sender == infoToolStripMenuItem)
            {
                selectedLogLevel = CrmLogLevel.Info;
            }
            else if (sender == warningToolStripMenuItem)
            {
                selectedLogLevel = CrmLogLevel.Warning;
            }
            else if (sender == errorToolStripMenuItem)
            {
                selectedLogLevel = CrmLogLevel.Error;
            }
            else
            {
                return;
            }

            // Safe to use unchecked here because the sender has already been matched to one of the
            // four menu items.
            ToolStripMenuItem item = sender as ToolStripMenuItem;

            // The unchecked test matters at startup: restoring Verbose equals the initial filter,
            // yet the Verbose item must still get its check mark and the list must be shown.
            if (selectedLogLevel != _logLevelFilter || !item.Checked)
            {
                this.verboseToolStripMenuItem.Checked = selectedLogLevel == CrmLogLevel.Verbose;
                this.infoToolStripMenuItem.Checked = selectedLogLevel == CrmLogLevel.Info;
                this.warningToolStripMenuItem.Checked = selectedLogLevel == CrmLogLevel.Warning;
                this.errorToolStripMenuItem.Checked = selectedLogLevel == CrmLogLevel.Error;

                // The item's text, not the enum value, is saved; the constructor matches it back
                // against the item texts.
                UserSettings.LogLevelFilter = item.Text;
                _logLevelFilter = selectedLogLevel;
                DisplayLog();
            }
        }

        /// <summary>
        /// Suspending during the tick keeps the timer from firing again while the refresh or an
        /// error box is still running.
        /// </summary>
        private void logRefreshTimer_Tick(object sender, EventArgs e)
        {
            SuspendAutoRefresh();
            RefreshCurrentLog();
            ContinueAutoRefresh();
        }

        #endregion Event Handlers

        private void SearchModifiedAccounts()
        {
            ConditionExpression conditionFrom = new ConditionExpression();
            conditionFrom.AttributeName = "modifiedon";
            conditionFrom.Operator = ConditionOperator.OnOrAfter;
            conditionFrom.Values = new object[] { new DateTime(2006, 1, 1).ToString("s") };

            ConditionExpression conditionTo = new ConditionExpression();
            conditionTo.AttributeName = "modifiedon";
            conditionTo.Operator = ConditionOperator.OnOrBefore;
            conditionTo.Values = new object[] { DateTime.Now.ToString("s") };

            FilterExpression filter = new FilterExpression();
            filter.FilterOperator = LogicalOperator.And;
            filter.Conditions = new ConditionExpression[] { conditionFrom, conditionTo };

            ColumnSet columnSet = new ColumnSet();
            columnSet.Attributes = new string[] { "name", "modifiedon" };

            QueryExpression query = new QueryExpression();
            query.Criteria = filter;
            query.ColumnSet = columnSet;
            query.EntityName = EntityName.account.ToString();

            BusinessEntityCollection coll = _crmService.RetrieveMultiple(query);

            StringBuilder sb = new StringBuilder();
            foreach (account a in coll.BusinessEntities)
            {
                sb.AppendFormat("{0} modified on {1}", a.name, a.modifiedon.Value);
            }

            MessageBox.Show(sb.ToString());
        }

        /// <summary>
        /// Turning lookup on the first time requires a logon; if it is cancelled or the query
        /// fails, the setting and check mark stay off. Turning it off only clears the flag: loaded
        /// names stay in the list and the map is kept, so turning it on again skips the query.
        /// </summary>
        private void SetUserLookup(bool value)
        {
            if (value)
            {
                if (_crmUsers == null)
                {
                    if (CrmLogon())
                    {
                        try
                        {
                            ColumnSet systemUserColumnSet = new ColumnSet();
                            systemUserColumnSet.Attributes = new string[]{"systemuserid", "fullname"};

                            QueryExpression crmSystemUser = new QueryExpression();
                            crmSystemUser.ColumnSet = systemUserColumnSet;
                            crmSystemUser.EntityName = EntityName.systemuser.ToString();

                            OrderExpression nameOrder = new OrderExpression();
                            nameOrder.AttributeName = "fullname";
                            nameOrder.OrderType = OrderType.Ascending;

                            crmSystemUser.Orders = new OrderExpression[] { nameOrder };

                            BusinessEntityCollection users = _crmService.RetrieveMultiple(crmSystemUser);
                            // The map is created before checking for entities, so an empty result
                            // still counts as loaded and is not queried again.
                            _crmUsers = new Dictionary<Guid, string>();

                            if (users.BusinessEntities != null)
                            {

                                Guid? lastSelectedUserId = UserSettings.FilterByUser;
                                // The empty object is the "no user filter" choice; the combo is
                                // Sorted, so items appear in order of their display text.
                                userToolStripComboBox.Items.Add(CrmObject.Empty);

                                foreach (systemuser user in users.BusinessEntities)
                                {
                                    // Dictionary.Add throws on a duplicate user id; the catch
                                    // below then reports it and lookup stays unchecked.
                                    _crmUsers.Add(user.systemuserid.Value, user.fullname);
                                    CrmObject o = new CrmObject(
                                        EntityName.systemuser.ToString(),
                                        user.systemuserid.Value,
                                        user.fullname);
                                    userToolStripComboBox.Items.Add(o);
                                    if (lastSelectedUserId != null && user.systemuserid.Value == lastSelectedUserId.Value)
                                    {
                                        // Setting SelectedItem raises SelectedIndexChanged, which
                                        // stores the same user id again and rebuilds the list with
                                        // that filter.
                                        userToolStripComboBox.SelectedItem = o;
                                    }
                                }
                                userToolStripMenuItem.Enabled = true;

                                // show the current user name in the status bar
                                if (_crmUsers.ContainsKey(_whoAmIResponse.UserId))
                                {
                                    toolStripStatusLabelUserName.Text = "User: " + _crmUsers[_whoAmIResponse.UserId];
                                }
                            }

                            // DisplayIndex equals the User sub-item position (4) while the columns
                            // are in designer order; rows added earlier showed raw ids and are
                            // rewritten here.
                            int columnIndex = columnHeaderUser.DisplayIndex;
                            foreach (ListViewItem item in this.logListView.Items)
                            {
                                CrmLogEntry logEntry = item.Tag as CrmLogEntry;
                                item.SubItems[columnIndex].Text = GetUserName(logEntry.UserId);
                            }

                            UserSettings.LookupUsers = true;
                            this.lookupUsersToolStripMenuItem.Checked = true;
                        }
                        catch (Exception ex)
                        {
                            ExceptionBox.Show(this, ex);
                        }
                    }
                }
                else
                {
                    UserSettings.LookupUsers = true;
                    this.lookupUsersToolStripMenuItem.Checked = true;
                }
            }
            else
            {
                UserSettings.LookupUsers = false;
                this.lookupUsersToolStripMenuItem.Checked = false;
            }
        }

        private void lookupUsersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetUserLookup(!this.lookupUsersToolStripMenuItem.Checked);
        }

        /// <summary>
        /// Wrapping the change in a suspend/continue pair lets ContinueAutoRefresh set the timer
        /// from the new check state, while any outer suspension still keeps it off.
        /// </summary>
        private void SetAutoRefresh(bool value)
        {
            SuspendAutoRefresh();
            this.autoRefreshToolStripMenuItem.Checked = value;
            UserSettings.AutoRefreshLog = value;
            ContinueAutoRefresh();
        }

        private void autoRefreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetAutoRefresh(!this.autoRefreshToolStripMenuItem.Checked);
        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RefreshCurrentLog();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the remote machine's HKLM and the CRM key with write access; CrmTraceConfiguration
        /// reads the values, and they are written back only when the trace dialog is confirmed.
        /// </summary>
        private void configureTracingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //use the server selection dialog
            FormSelectServer selectServer = new FormSelectServer();
            
            if (selectServer.ShowDialog(this) == DialogResult.OK)
            {
                string serverName = selectServer.Server;
                RegistryKey hklm = null;
                RegistryKey crmKey = null;

                try
                {
                    try
                    {
                        hklm = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, serverName);
                        crmKey = (hklm == null) ? null : hklm.OpenSubKey(@"SOFTWARE\Microsoft\MSCRM", true);

                        // A missing key means the machine has no CRM registry settings, so no
                        // trace dialog is opened.
                        if (crmKey == null)
                        {
                            MessageBox.Show(
                                this,
                                "The specified machine does not seem to be a Microsoft CRM Server. Tracing cannot be configured.",
                                "CRM registry keys not found",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                        }
                        else
                        {
                            CrmTraceConfiguration traceKey = new CrmTraceConfiguration(crmKey);
                            FormTraceConfiguration traceForm = new FormTraceConfiguration(serverName, traceKey);
                            
                            if (traceForm.ShowDialog(this) == DialogResult.OK)
                            {
                                traceKey.Save();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionBox.Show(this, ex);
                    }
                }
                finally
                {
                    // The subkey is closed before its remote base key, on success, failure or when
                    // the key was not found.
                    if (crmKey != null)
                    {
                        crmKey.Close();
                    }

                    if (hklm != null)
                    {
                        hklm.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The empty entry clears the user filter; any other choice stores its id. In both cases
        /// the list is rebuilt from the whole log.
        /// </summary>
        private void userToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CrmObject o = userToolStripComboBox.SelectedItem as CrmObject;
            if (o.IsEmpty)
            {
                UserSettings.FilterByUser = null;
            }
            else
            {
                UserSettings.FilterByUser = o.Id;
            }
            DisplayLog();
        }

        /// <summary>
        /// Each separator is shown only when the labels on both sides have text; with a user name
        /// shown but no log open, both separators stay hidden.
        /// </summary>
        private void StatusTextChanged(object sender, EventArgs e)
        {
            this.toolStripStatusLabelSeparator.Visible =
                toolStripStatusLabelLogEntries.Text.Length > 0 && toolStripStatusLabelUserName.Text.Length > 0;
            this.toolStripStatusLabelSeparator2.Visible =
                toolStripStatusLabelLogEntries.Text.Length > 0 && toolStripStatusLabelCurrentLog.Text.Length > 0;
        }

        #region CRM Connectivity

        /// <summary>
        /// Shows the logon dialog only while no service exists; cancelling leaves _crmService null
        /// and returns false, and later calls after a success return true without prompting.
        /// </summary>
        private bool CrmLogon()
        {
            if (_crmService == null)
            {
                FormLogon logon = new FormLogon();
                if (logon.ShowDialog(this) == DialogResult.OK)
                {
                    _crmService = logon.CrmService;
                    _whoAmIResponse = logon.WhoAmI;
                }
            }
            return _crmService != null;
        }

        #endregion CRM Connectivity

        private void detailsText_KeyUp(object sender, KeyEventArgs e)
        {
            // Modifiers must be exactly Control, so Ctrl+Shift+A does not select all.
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.A)
                {
                    detailsText.SelectAll();
                }
            }
        }

        /// <summary>
        /// The address is handed to the shell, which opens it with the default browser; a failure
        /// to start it is reported, not thrown.
        /// </summary>
        private void openRalvirosCRMWebSiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.UseShellExecute = true;
                info.FileName = "http://www.crmtools.example/crm";
                Process.Start(info);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(this, ex);
            }
        }

        /// <summary>
        /// The mail link is handed to the shell, which opens the default mail program; errors are
        /// reported in the same way.
        /// </summary>
        private void sendProductFeedbackToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.UseShellExecute = true;
                info.FileName = "mailto:feedback@crmtools.example";
                Process.Start(info);
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(this, ex);
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormAbout aboutBox = new FormAbout();
            aboutBox.ShowDialog(this);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The image list and the refresh timer are created with this container, so Dispose
        /// releases them with it.
        /// </summary>
        private IContainer components;
        private ListView logListView;
        private ColumnHeader columnHeaderLogTime;
        private ColumnHeader columnHeaderProcess;
        private ColumnHeader columnHeaderThread;
        private ColumnHeader columnHeaderCategory;
        private ColumnHeader columnHeaderUser;
        private ColumnHeader columnHeaderLevel;
        private ColumnHeader columnHeaderMethod;
        private Label label1;
        private TextBox detailsText;
        private OpenFileDialog openFileDialog1;
        private Timer logRefreshTimer;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openLogToolStripMenuItem;
        private ImageList sortImageList;
        private ToolStripMenuItem logToolStripMenuItem;
        private ToolStripMenuItem logLevelToolStripMenuItem;
        private ToolStripMenuItem verboseToolStripMenuItem;
        private ToolStripMenuItem infoToolStripMenuItem;
        private ToolStripMenuItem warningToolStripMenuItem;
        private ToolStripMenuItem errorToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem lookupUsersToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem autoRefreshToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem configureTracingToolStripMenuItem;
        private ToolStripMenuItem userToolStripMenuItem;
        private ToolStripComboBox userToolStripComboBox;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabelUserName;
        private ToolStripStatusLabel toolStripStatusLabelLogEntries;
        private ToolStripStatusLabel toolStripStatusLabelSeparator;
        private ToolStripStatusLabel toolStripStatusLabelSeparator2;
        private ToolStripStatusLabel toolStripStatusLabelCurrentLog;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem openRalvirosCRMWebSiteToolStripMenuItem;
        private ToolStripMenuItem sendProductFeedbackToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;

        /// <summary>
        /// Disposes the designer container only on explicit disposal; the lazily created error font
        /// is not part of it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the refresh interval to 5000 ms, hides only the first status separator at start,
        /// and fixes the column order that CreateListViewItem and SetUserLookup depend on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            this.logListView = new ListView();
            this.columnHeaderLogTime = new ColumnHeader();
            this.columnHeaderProcess = new ColumnHeader();
            this.columnHeaderThread = new ColumnHeader();
            this.columnHeaderCategory = new ColumnHeader();
            this.columnHeaderUser = new ColumnHeader();
            this.columnHeaderLevel = new ColumnHeader();
            this.columnHeaderMethod = new ColumnHeader();
            this.sortImageList = new ImageList(this.components);
            this.label1 = new Label();
            this.detailsText = new TextBox();
            this.openFileDialog1 = new OpenFileDialog();
            this.logRefreshTimer = new Timer(this.components);
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.openLogToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.logToolStripMenuItem = new ToolStripMenuItem();
            this.logLevelToolStripMenuItem = new ToolStripMenuItem();
            this.verboseToolStripMenuItem = new ToolStripMenuItem();
            this.infoToolStripMenuItem = new ToolStripMenuItem();
            this.warningToolStripMenuItem = new ToolStripMenuItem();
            this.errorToolStripMenuItem = new ToolStripMenuItem();
            this.userToolStripMenuItem = new ToolStripMenuItem();
            this.userToolStripComboBox = new ToolStripComboBox();
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.autoRefreshToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.refreshToolStripMenuItem = new ToolStripMenuItem();
            this.toolsToolStripMenuItem = new ToolStripMenuItem();
            this.lookupUsersToolStripMenuItem = new ToolStripMenuItem();
            this.configureTracingToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.openRalvirosCRMWebSiteToolStripMenuItem = new ToolStripMenuItem();
            this.sendProductFeedbackToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabelUserName = new ToolStripStatusLabel();
            this.toolStripStatusLabelSeparator = new ToolStripStatusLabel();
            this.toolStripStatusLabelLogEntries = new ToolStripStatusLabel();
            this.toolStripStatusLabelSeparator2 = new ToolStripStatusLabel();
            this.toolStripStatusLabelCurrentLog = new ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // logListView
            //
            this.logListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.logListView.Columns.AddRange(new ColumnHeader[]
            {
                this.columnHeaderLogTime,
                this.columnHeaderProcess,
                this.columnHeaderThread,
                this.columnHeaderCategory,
                this.columnHeaderUser,
                this.columnHeaderLevel,
                this.columnHeaderMethod
            });
            this.logListView.FullRowSelect = true;
            this.logListView.HideSelection = false;
            this.logListView.Location = new Point(12, 27);
            this.logListView.MultiSelect = false;
            this.logListView.Name = "logListView";
            this.logListView.Size = new Size(1122, 338);
            this.logListView.SmallImageList = this.sortImageList;
            this.logListView.TabIndex = 0;
            this.logListView.UseCompatibleStateImageBehavior = false;
            this.logListView.View = View.Details;
            this.logListView.SelectedIndexChanged += new EventHandler(this.logListView_SelectedIndexChanged);
            //
            // columnHeaderLogTime
            //
            this.columnHeaderLogTime.Text = "Time";
            this.columnHeaderLogTime.Width = 217;
            //
            // columnHeaderProcess
            //
            this.columnHeaderProcess.Text = "Process";
            this.columnHeaderProcess.Width = 141;
            //
            // columnHeaderThread
            //
            this.columnHeaderThread.Text = "Thread";
            this.columnHeaderThread.TextAlign = HorizontalAlignment.Right;
            //
            // columnHeaderCategory
            //
            this.columnHeaderCategory.Text = "Category";
            this.columnHeaderCategory.Width = 114;
            //
            // columnHeaderUser
            //
            this.columnHeaderUser.Text = "User";
            this.columnHeaderUser.Width = 200;
            //
            // columnHeaderLevel
            //
            this.columnHeaderLevel.Text = "Level";
            this.columnHeaderLevel.Width = 78;
            //
            // columnHeaderMethod
            //
            this.columnHeaderMethod.Text = "Method";
            this.columnHeaderMethod.Width = 200;
            //
            // sortImageList
            //
            this.sortImageList.ImageStream = (ImageListStreamer)resources.GetObject("sortImageList.ImageStream");
            this.sortImageList.TransparentColor = Color.Transparent;
            this.sortImageList.Images.SetKeyName(0, "Sort Ascending.ico");
            this.sortImageList.Images.SetKeyName(1, "Sort Descending.ico");
            //
            // label1
            //
            this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 378);
            this.label1.Name = "label1";
            this.label1.Size = new Size(39, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Details";
            //
            // detailsText
            //
            this.detailsText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.detailsText.Location = new Point(12, 394);
            this.detailsText.Multiline = true;
            this.detailsText.Name = "detailsText";
            this.detailsText.ScrollBars = ScrollBars.Both;
            this.detailsText.Size = new Size(1122, 213);
            this.detailsText.TabIndex = 2;
            this.detailsText.KeyUp += new KeyEventHandler(this.detailsText_KeyUp);
            //
            // openFileDialog1
            //
            this.openFileDialog1.DefaultExt = "log";
            this.openFileDialog1.Filter = resources.GetString("openFileDialog1.Filter");
            this.openFileDialog1.FilterIndex = 6;
            //
            // logRefreshTimer
            //
            this.logRefreshTimer.Interval = 5000;
            this.logRefreshTimer.Tick += new EventHandler(this.logRefreshTimer_Tick);
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new ToolStripItem[]
            {
                this.fileToolStripMenuItem,
                this.logToolStripMenuItem,
                this.viewToolStripMenuItem,
                this.toolsToolStripMenuItem,
                this.helpToolStripMenuItem
            });
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(1146, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            //
            // fileToolStripMenuItem
            //
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.openLogToolStripMenuItem,
                this.toolStripMenuItem2,
                this.exitToolStripMenuItem
            });
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(35, 20);
            this.fileToolStripMenuItem.Text = "&File";
            //
            // openLogToolStripMenuItem
            //
            this.openLogToolStripMenuItem.Name = "openLogToolStripMenuItem";
            this.openLogToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.O;
            this.openLogToolStripMenuItem.Size = new Size(171, 22);
            this.openLogToolStripMenuItem.Text = "&Open Log";
            this.openLogToolStripMenuItem.Click += new EventHandler(this.openLogToolStripMenuItem_Click);
            //
            // toolStripMenuItem2
            //
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(168, 6);
            //
            // exitToolStripMenuItem
            //
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new Size(171, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            //
            // logToolStripMenuItem
            //
            this.logToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.logLevelToolStripMenuItem,
                this.userToolStripMenuItem
            });
            this.logToolStripMenuItem.Name = "logToolStripMenuItem";
            this.logToolStripMenuItem.Size = new Size(43, 20);
            this.logToolStripMenuItem.Text = "Filter";
            //
            // logLevelToolStripMenuItem
            //
            this.logLevelToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.verboseToolStripMenuItem,
                this.infoToolStripMenuItem,
                this.warningToolStripMenuItem,
                this.errorToolStripMenuItem
            });
            this.logLevelToolStripMenuItem.Name = "logLevelToolStripMenuItem";
            this.logLevelToolStripMenuItem.Size = new Size(130, 22);
            this.logLevelToolStripMenuItem.Text = "Log Level";
            //
            // verboseToolStripMenuItem
            //
            this.verboseToolStripMenuItem.Name = "verboseToolStripMenuItem";
            this.verboseToolStripMenuItem.Size = new Size(125, 22);
            this.verboseToolStripMenuItem.Text = "Verbose";
            this.verboseToolStripMenuItem.Click += new EventHandler(this.LogLevelChanged);
            //
            // infoToolStripMenuItem
            //
            this.infoToolStripMenuItem.Name = "infoToolStripMenuItem";
            this.infoToolStripMenuItem.Size = new Size(125, 22);
            this.infoToolStripMenuItem.Text = "Info";
            this.infoToolStripMenuItem.Click += new EventHandler(this.LogLevelChanged);
            //
            // warningToolStripMenuItem
            //
            this.warningToolStripMenuItem.Name = "warningToolStripMenuItem";
            this.warningToolStripMenuItem.Size = new Size(125, 22);
            this.warningToolStripMenuItem.Text = "Warning";
            this.warningToolStripMenuItem.Click += new EventHandler(this.LogLevelChanged);
            //
            // errorToolStripMenuItem
            //
            this.errorToolStripMenuItem.Name = "errorToolStripMenuItem";
            this.errorToolStripMenuItem.Size = new Size(125, 22);
            this.errorToolStripMenuItem.Text = "Error";
            this.errorToolStripMenuItem.Click += new EventHandler(this.LogLevelChanged);
            //
            // userToolStripMenuItem
            //
            this.userToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.userToolStripComboBox
            });
            this.userToolStripMenuItem.Enabled = false;
            this.userToolStripMenuItem.Name = "userToolStripMenuItem";
            this.userToolStripMenuItem.Size = new Size(130, 22);
            this.userToolStripMenuItem.Text = "User";
            //
            // userToolStripComboBox
            //
            this.userToolStripComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.userToolStripComboBox.Name = "userToolStripComboBox";
            this.userToolStripComboBox.Size = new Size(121, 21);
            this.userToolStripComboBox.Sorted = true;
            this.userToolStripComboBox.SelectedIndexChanged += new EventHandler(this.userToolStripComboBox_SelectedIndexChanged);
            //
            // viewToolStripMenuItem
            //
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.autoRefreshToolStripMenuItem,
                this.toolStripMenuItem1,
                this.refreshToolStripMenuItem
            });
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new Size(41, 20);
            this.viewToolStripMenuItem.Text = "&View";
            //
            // autoRefreshToolStripMenuItem
            //
            this.autoRefreshToolStripMenuItem.Name = "autoRefreshToolStripMenuItem";
            this.autoRefreshToolStripMenuItem.Size = new Size(149, 22);
            this.autoRefreshToolStripMenuItem.Text = "&Auto Refresh";
            this.autoRefreshToolStripMenuItem.Click += new EventHandler(this.autoRefreshToolStripMenuItem_Click);
            //
            // toolStripMenuItem1
            //
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(146, 6);
            //
            // refreshToolStripMenuItem
            //
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.ShortcutKeys = Keys.F5;
            this.refreshToolStripMenuItem.Size = new Size(149, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new EventHandler(this.refreshToolStripMenuItem_Click);
            //
            // toolsToolStripMenuItem
            //
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.lookupUsersToolStripMenuItem,
                this.configureTracingToolStripMenuItem
            });
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new Size(44, 20);
            this.toolsToolStripMenuItem.Text = "&Tools";
            //
            // lookupUsersToolStripMenuItem
            //
            this.lookupUsersToolStripMenuItem.Name = "lookupUsersToolStripMenuItem";
            this.lookupUsersToolStripMenuItem.Size = new Size(170, 22);
            this.lookupUsersToolStripMenuItem.Text = "&Lookup Users";
            this.lookupUsersToolStripMenuItem.Click += new EventHandler(this.lookupUsersToolStripMenuItem_Click);
            //
            // configureTracingToolStripMenuItem
            //
            this.configureTracingToolStripMenuItem.Name = "configureTracingToolStripMenuItem";
            this.configureTracingToolStripMenuItem.Size = new Size(170, 22);
            this.configureTracingToolStripMenuItem.Text = "Configure Tracing";
            this.configureTracingToolStripMenuItem.Click += new EventHandler(this.configureTracingToolStripMenuItem_Click);
            //
            // helpToolStripMenuItem
            //
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.openRalvirosCRMWebSiteToolStripMenuItem,
                this.sendProductFeedbackToolStripMenuItem,
                this.aboutToolStripMenuItem
            });
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new Size(40, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            //
            // openRalvirosCRMWebSiteToolStripMenuItem
            //
            this.openRalvirosCRMWebSiteToolStripMenuItem.Name = "openRalvirosCRMWebSiteToolStripMenuItem";
            this.openRalvirosCRMWebSiteToolStripMenuItem.Size = new Size(240, 22);
            this.openRalvirosCRMWebSiteToolStripMenuItem.Text = "Open ralviro's CRM &web site";
            this.openRalvirosCRMWebSiteToolStripMenuItem.Click += new EventHandler(this.openRalvirosCRMWebSiteToolStripMenuItem_Click);
            //
            // sendProductFeedbackToolStripMenuItem
            //
            this.sendProductFeedbackToolStripMenuItem.Name = "sendProductFeedbackToolStripMenuItem";
            this.sendProductFeedbackToolStripMenuItem.Size = new Size(240, 22);
            this.sendProductFeedbackToolStripMenuItem.Text = "Send product &feedback";
            this.sendProductFeedbackToolStripMenuItem.Click += new EventHandler(this.sendProductFeedbackToolStripMenuItem_Click);
            //
            // aboutToolStripMenuItem
            //
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(240, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            //
            // statusStrip1
            //
            this.statusStrip1.Items.AddRange(new ToolStripItem[]
            {
                this.toolStripStatusLabelUserName,
                this.toolStripStatusLabelSeparator,
                this.toolStripStatusLabelLogEntries,
                this.toolStripStatusLabelSeparator2,
                this.toolStripStatusLabelCurrentLog
            });
            this.statusStrip1.Location = new Point(0, 610);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new Size(1146, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            //
            // toolStripStatusLabelUserName
            //
            this.toolStripStatusLabelUserName.Name = "toolStripStatusLabelUserName";
            this.toolStripStatusLabelUserName.Size = new Size(59, 17);
            this.toolStripStatusLabelUserName.Text = "User Name";
            this.toolStripStatusLabelUserName.TextChanged += new EventHandler(this.StatusTextChanged);
            //
            // toolStripStatusLabelSeparator
            //
            this.toolStripStatusLabelSeparator.ForeColor = SystemColors.AppWorkspace;
            this.toolStripStatusLabelSeparator.Name = "toolStripStatusLabelSeparator";
            this.toolStripStatusLabelSeparator.Size = new Size(17, 17);
            this.toolStripStatusLabelSeparator.Text = " | ";
            this.toolStripStatusLabelSeparator.Visible = false;
            //
            // toolStripStatusLabelLogEntries
            //
            this.toolStripStatusLabelLogEntries.Name = "toolStripStatusLabelLogEntries";
            this.toolStripStatusLabelLogEntries.Size = new Size(60, 17);
            this.toolStripStatusLabelLogEntries.Text = "Log Entries";
            this.toolStripStatusLabelLogEntries.TextChanged += new EventHandler(this.StatusTextChanged);
            //
            // toolStripStatusLabelSeparator2
            //
            this.toolStripStatusLabelSeparator2.ForeColor = SystemColors.AppWorkspace;
            this.toolStripStatusLabelSeparator2.Name = "toolStripStatusLabelSeparator2";
            this.toolStripStatusLabelSeparator2.Size = new Size(17, 17);
            this.toolStripStatusLabelSeparator2.Text = " | ";
            //
            // toolStripStatusLabelCurrentLog
            //
            this.toolStripStatusLabelCurrentLog.Name = "toolStripStatusLabelCurrentLog";
            this.toolStripStatusLabelCurrentLog.Size = new Size(64, 17);
            this.toolStripStatusLabelCurrentLog.Text = "Current Log";
            this.toolStripStatusLabelCurrentLog.TextChanged += new EventHandler(this.StatusTextChanged);
            //
            // FormMain
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1146, 632);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.detailsText);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.logListView);
            this.Controls.Add(this.menuStrip1);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormMain";
            this.Text = FormTitle;
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
