/*
 * Runs two tabs of the main form: a paged view of log records for each host, and a list of running
 * processes that is refreshed in place. LoadHosts fills logCombo and builds a HostState for each
 * log name. The four page methods each clear logList, look up the HostState of the selected combo
 * entry, show one page of rows, and refresh the page buttons, commands and summary counts. Process
 * data is read by processWorker into processResult. ShowProcesses then merges a ScanResult into
 * lstProcess by process id, using ComputeRecordHash to skip rows whose text is unchanged and
 * colors to mark added and vanished rows. Small nested classes carry the data for status, error
 * and reconnect messages.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Management;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;

using RemoteMaster;

internal sealed partial class MainForm: Form {

    /// <summary>
    /// Counts the rows now in logList by event type and writes the summary line. For example, 10
    /// rows with 2 errors, 3 warnings and 4 informations format as 10, 2, 3, 4; the tenth row, of
    /// another type, appears only in the total.
    /// </summary>
    private void UpdateLogStatus () {

        int errors = 0, warnings = 0, infos = 0;

        for (int index = 0; index < this.logList.Items.Count; index++) {

            ListRowItem row = (ListRowItem) this.logList.Items[index];

            switch (row.GetItem().GetEventType()) {

                case StatusKind.Error: { errors++; break; }
                case StatusKind.Warning: { warnings++; break; }
                case StatusKind.Information: { infos++; break; }
            }
        }

        // The text is also stored in summaryCache, so it can be shown again when this tab regains focus.
        summaryLabel.Text = summaryCache["ErrorStatus"] = String.Format(LocalizedResources.StringResource237(), this.logList.Items.Count, errors, warnings, infos);
    }

    /// <summary>
    /// Rebuilds logCombo and logStates from the event log list, so any paging cached for the old
    /// hosts is dropped. Each HostState wraps the entry that FindByName returns for the item's
    /// name, not the combo item itself.
    /// </summary>
    private void LoadHosts () {

        try {

            this.Cursor = Cursors.WaitCursor;
            logCombo.Items.Clear();
            logStates.Clear();

            foreach (ComboItem item in appState.GetEventLogs().LoadLogs()) {

                // Hosts are keyed by GetLogName(). A duplicate key throws and leaves the list partly
                // filled.
                logStates.Add(item.GetLogName(), new HostState(appState.GetEventLogs().FindByName(item.GetLogName())));
                logCombo.Items.Add(item);
            }

            // With no hosts, setting index 0 throws, and the catch reports the message as an
            // error.
            logCombo.SelectedIndex = 0;
        } catch (Exception ex) {

            ShowLogMessage(ThumbnailControl.OutputKind.ItemError, ex.Message);
        } finally {

            this.Cursor = Cursors.Default;
        }

        // These run after the finally block, so the commands and counts are refreshed whether
        // loading worked or failed.
        UpdateLogCommands();
        UpdateLogStatus();
    }

    /// <summary>
    /// Restarts reading the selected host from its beginning. It rewinds the host, drops its cached
    /// pages, reads one page and caches it as page 0.
    /// </summary>
    private void LoadSystemLog () {

        this.logList.Items.Clear();
        RemoveCache("SystemLog");

        try {

            this.Cursor = Cursors.WaitCursor;
            logList.Items.Clear();
            // A name missing from logStates throws here, and the catch below reports it like any
            // read failure.
            HostState state = logStates[((ComboItem) logCombo.SelectedItem).GetLogName()];
            ComboItem host = state.Host;
            host.Rewind();
            state.Pages.Clear();
            state.Index = 0;

            // Only users without UpdateSystemLog access get SetLimit(500) applied before the read.
            if ( !appState.GetOperatingSystems().GetFirstItem().HasAccess(AccessControl.AccessLevel.UpdateSystemLog)) { host.SetLimit(500); }
            // ReadPage may return only part of the log, which is why later pages are fetched by
            // ShowNextLogPage.
            ItemModel[] records = host.ReadPage();

            // An empty read leaves Pages empty and Index at 0, so the page buttons are updated
            // with no page to show.
            if (records.Length == 0) {

                ShowLogMessage(ThumbnailControl.OutputKind.ItemWarning, LocalizedResources.StringResource228());
                UpdatePageButtons(state);
                UpdateLogCommands();
                UpdateLogStatus();
                return;
            }

            // Redraw is suspended while all rows go in with a single AddRange.
            logList.BeginUpdate();
            ListRowItem[] rows = new ListRowItem[records.Length];
            int position = 0;

            foreach (ItemModel record in records) {

                rows[position++] = new ListRowItem(record, logColumns);
            }

            state.Index = 0;
            // This first page becomes Pages[0], so the next call to ShowNextLogPage finds no
            // Pages[1] and fetches it.
            state.Pages.Add(rows);
            logList.Items.AddRange(rows);
            logList.EndUpdate();
            UpdatePageButtons(state);
        } catch (Exception ex) {

            ShowLogMessage(ThumbnailControl.OutputKind.ItemError, ex.Message);
        } finally {

            this.Cursor = Cursors.Default;
        }

        UpdateLogCommands();
        UpdateLogStatus();
    }

    private void ShowNextLogPage () {

        try {

            this.logList.Items.Clear();
            RemoveCache("SystemLog");
            HostState state = this.logStates[((ComboItem) this.logCombo.SelectedItem).GetLogName()];
            ComboItem host = state.Host;

            ListRowItem[] rows;

            // If the next Index is past the cached pages, a new page is fetched and cached.
            // Otherwise the cached page is reused. For example, with 2 cached pages and Index 1,
            // the code fetches. Index is advanced only once the page is there, so after a failed
            // fetch it still names the page shown before.
            if (state.Index + 1 > state.Pages.Count - 1) {

                // The wait cursor is shown only on the fetch path; reusing a cached page is quick.
                this.Cursor = Cursors.WaitCursor;
                ItemModel[] records = host.ReadPage();
                rows = new ListRowItem[records.Length];
                int position = 0;

                foreach (ItemModel record in records) {

                    rows[position++] = new ListRowItem(record, logColumns);
                }

                // Index is the last cached page on this path, so appending puts the new page
                // exactly at Index + 1.
                state.Pages.Add(rows);
            } else { rows = state.Pages[state.Index + 1]; }

            state.Index++;
            logList.BeginUpdate();
            logList.Items.AddRange(rows);
            logList.EndUpdate();
            UpdatePageButtons(state);
        } catch (Exception ex) {

            ShowLogMessage(ThumbnailControl.OutputKind.ItemError, ex.Message);
        } finally {

            this.Cursor = Cursors.Default;
        }

        UpdateLogCommands();
        UpdateLogStatus();
    }

    /// <summary>
    /// Steps back one page using only the cache, without reading from the host. Precondition: Index
    /// is at least 1, because Pages[Index] must exist after the decrement.
    /// </summary>
    private void ShowPreviousLogPage () {

        this.logList.Items.Clear();
        RemoveCache("SystemLog");
        HostState state = this.logStates[((ComboItem) this.logCombo.SelectedItem).GetLogName()];

        state.Index--;
        logList.BeginUpdate();
        ListRowItem[] rows = state.Pages[state.Index];

        this.logList.Items.AddRange(rows);
        this.logList.EndUpdate();
        UpdatePageButtons(state);
        UpdateLogCommands();
        UpdateLogStatus();
    }

    /// <summary>
    /// Shows the page at the current Index from the cache again without changing any state. It
    /// needs at least one cached page, so it cannot follow a LoadSystemLog that found no records.
    /// </summary>
    private void ShowCurrentLogPage () {

        this.logList.Items.Clear();
        RemoveCache("SystemLog");
        HostState state = this.logStates[((ComboItem) this.logCombo.SelectedItem).GetLogName()];

        this.logList.BeginUpdate();
        ListRowItem[] rows = state.Pages[state.Index];

        this.logList.Items.AddRange(rows);
        this.logList.EndUpdate();
        UpdatePageButtons(state);
        UpdateLogCommands();
        UpdateLogStatus();
    }

    /// <summary>
    /// Shows the record of the first selected row in a modal dialog. The dialog is disposed on both
    /// return paths.
    /// </summary>
    private void ShowLogDetails () {

        DetailsDialog dialog = new DetailsDialog();

        dialog.Owner = this;
        ListRowItem row = (ListRowItem) this.logList.SelectedItems[0];

        if (row == null) {

            dialog.Dispose();
            return;
        }

        dialog.ShowRecord(row.GetItem());
        dialog.ShowDialog();
        dialog.Dispose();
    }

    /// <summary>
    /// True unless the first selected row is the top row. A selection is required, since
    /// SelectedIndices[0] throws when nothing is selected.
    /// </summary>
    public bool HasPreviousItem () {

        return this.logList.SelectedIndices[0] != 0;
    }

    /// <summary>
    /// True unless the first selected row is the bottom row. It needs a selection, just like
    /// HasPreviousItem.
    /// </summary>
    public bool HasNextItem () {

        int index = this.logList.SelectedIndices[0];

        return index != this.logList.Items.Count - 1;
    }

    /// <summary>
    /// Selects the row above the current one, scrolls it into view and returns its record. Callers
    /// check HasPreviousItem first, because index -1 would throw.
    /// </summary>
    internal ItemModel SelectPreviousEntry () {

        int index = this.logList.SelectedIndices[0] - 1;

        ((ListViewItem) this.logList.Items[index]).Selected = true;
        this.logList.Items[index].EnsureVisible();

        return ((ListRowItem) this.logList.Items[index]).GetItem();
    }

    /// <summary>
    /// Selects the row below the current one and returns its record. Callers check HasNextItem
    /// first, because an index equal to Count would throw.
    /// </summary>
    internal ItemModel SelectNextEntry () {

        int index = this.logList.SelectedIndices[0] + 1;

        ((ListViewItem) this.logList.Items[index]).Selected = true;
        this.logList.Items[index].EnsureVisible();

        return ((ListRowItem) this.logList.Items[index]).GetItem();
    }

    /// <summary>
    /// CancelAsync only sets CancellationPending, so the log worker stops only where its work
    /// checks that flag.
    /// </summary>
    private void OnCancelLogClick (object sender, EventArgs e) { this.logWorker.CancelAsync(); }

    private void OnLogItemActivate (object sender, EventArgs e) {

        // Activation with nothing selected is ignored, so ShowLogDetails never reads an empty
        // selection.
        if (this.logList.SelectedItems.Count == 0) { return; }

        ShowLogDetails();
    }

    /// <summary>
    /// The log context menu is cancelled unless a row is selected.
    /// </summary>
    private void OnLogMenuOpening (object sender, CancelEventArgs e) { if (this.logList.SelectedItems.Count == 0) { e.Cancel = true; } }
    private void OnPreviousPageClick (object sender, EventArgs e) { ShowPreviousLogPage(); }

    private void CreateProcessColumns () {

        // Columns follow the order in processColumns. The same order drives ComputeRecordHash and FillColumns.
        foreach (ColumnKind2 kind in this.processColumns) {

            ColumnHeader column = new ColumnHeader();

            switch (kind) {

                case ColumnKind2.Name: { column.Name = "Col-SystemLog-Name"; column.Text = LocalizedResources.StringResource036(); column.Width = 120; break; }
                case ColumnKind2.Id: { column.Name = "Col-SystemLog-Id"; column.Text = LocalizedResources.StringResource034(); column.Width = 50; break; }
                case ColumnKind2.CategoryId: { column.Name = "Col-SystemLog-CategoryId"; column.Text = LocalizedResources.StringResource037(); column.Width = 110; break; }
                case ColumnKind2.ItemType: { column.Name = "Col-SystemLog-ItemType"; column.Text = LocalizedResources.StringResource035(); column.Width = 65; break; }
                case ColumnKind2.Source: { column.Name = "Col-SystemLog-Source"; column.Text = LocalizedResources.StringResource031(); column.Width = 65; break; }
                case ColumnKind2.EventLog: { column.Name = "Col-SystemLog-EventLog"; column.Text = LocalizedResources.StringResource032(); column.Width = 65; break; }
                case ColumnKind2.Message: { column.Name = "Col-SystemLog-Message"; column.Text = LocalizedResources.StringResource033(); column.Width = 360; break; }
            }

            // A kind missing from the switch still adds a column, with an empty name and text and
            // the default width.
            this.lstProcess.Columns.Add(column);
        }
    }

    /// <summary>
    /// Clears the process list and shows an information overlay centered on it. The overlay is
    /// stored under ProcessRefresh, replacing any earlier one. Then the background load starts.
    /// </summary>
    private void RefreshProcessList () {

        this.lstProcess.Items.Clear();

        ThumbnailControl overlay = new ThumbnailControl(this.lstProcess, ThumbnailControl.OutputKind.ItemInformation, LocalizedResources.StringResource231());

        CenterControl(overlay, this.lstProcess);
        RemoveCache("ProcessRefresh");
        thumbnailCache.Add("ProcessRefresh", overlay);
        overlay.ShowOnList();

        // While the worker is busy, no new run starts. The list stays empty under the overlay
        // until the running load completes.
        if ( !processWorker.IsBusy) processWorker.RunWorkerAsync( true );
    }

    private void UpdateProcessButtons () {

        // Both buttons need a selected row.
        endProcessButton.Enabled = processPropertiesButton.Enabled = this.lstProcess.SelectedItems.Count != 0;
    }

    /// <summary>
    /// Merges a scan into lstProcess by process id. A full refresh clears the list first, so every
    /// row is added new and uncolored. Otherwise the rows left red by the previous pass are
    /// removed, the remaining rows are unflagged, and matched rows are kept and flagged. Unmatched
    /// new processes are added in lime, and rows no process matched turn red. For example, with
    /// rows for ids 4 and 8 and a scan of 8 and 12, 4 turns red, 8 stays and 12 is added in lime.
    /// The next pass removes 4.
    /// </summary>
    private void ShowProcesses (ScanResult result, bool fullRefresh) {

        if (result == null) { return; }
        if (fullRefresh) { this.lstProcess.BeginUpdate(); this.lstProcess.Items.Clear(); }

        // Rows that were not highlighted are the ones painted red at the end of the previous pass,
        // so a vanished process is removed one pass after it turns red.
        foreach (ProcessListItem item in lstProcess.Items) { if ( !item.IsHighlighted()) lstProcess.Items.Remove(item); }
        foreach (ProcessListItem item in lstProcess.Items) { item.SetHighlighted(false); }

        for (int index = 0; index < result.GetItems().Length; index++) {

            ProcessListItem existing = FindProcessItem(result.GetItems()[index].GetProcessId().Value);

            if (existing != null) {

                // Columns are refilled only when the row's hash differs from the hash of the new
                // record's display strings; an equal hash leaves the row untouched.
                if (existing.GetHashCode() != ComputeRecordHash(result.GetItems()[index])) { existing.FillColumns(result.GetItems()[index], processImageIndex, processColumns); }

                existing.SetHighlighted(true);

                // A dimmed row was ended through OnEndProcessClick, so it stays red as long as the
                // scan still lists its process.
                if (existing.IsDimmed()) { existing.BackColor = Color.Red; } else { existing.BackColor = SystemColors.Window; }

            } else {

                ProcessListItem added = new ProcessListItem(result.GetItems()[index], processImageIndex, processColumns);
                added.SetHighlighted(true);
                // Lime marks a process that appeared since the last pass. It is skipped on a full
                // refresh, where every row is new.
                if ( !fullRefresh) { added.BackColor = Color.Lime; }
                lstProcess.Items.Add(added);
            }
        }

        foreach (ProcessListItem item in lstProcess.Items) { if ( !item.IsHighlighted()) item.BackColor = Color.Red; }

        if (fullRefresh) { lstProcess.EndUpdate(); }

        UpdateProcessButtons();
        // The summary label is written only while tabStatus is shown, but summaryCache always
        // keeps the text under ProcessDataStatus.
        if (tabs.SelectedTab == tabStatus) summaryLabel.Text = summaryCache["ProcessDataStatus"] = String.Format(LocalizedResources.StringResource239(), lstProcess.Items.Count);
    }

    /// <summary>
    /// Adds up the hashes of the strings each column displays, in processColumns order, plus the priority.
    /// Overflow wraps, since the code runs unchecked.
    /// </summary>
    private int ComputeRecordHash (ProcessRecord record) {

        int hash = 0;

        foreach (ColumnKind2 kind in processColumns) {

            switch (kind) {

                case ColumnKind2.Name: { hash += ProcessListItem.FormatValue(record.GetName()).GetHashCode(); break; }
                case ColumnKind2.Id: { hash += ProcessListItem.FormatValue(record.GetProcessId()).GetHashCode(); break; }
                case ColumnKind2.CategoryId: { hash += ProcessListItem.FormatValue(record.GetThreadCount()).GetHashCode(); break; }
                case ColumnKind2.ItemType: {

                    ulong? memory = record.GetWorkingSetSize();
                    // The working set is divided by 1024 using integer division, so 2,048,500
                    // bytes gives 2000. A null size stays null through the lifted division.
                    hash += (ProcessListItem.FormatValue(memory / 1024) + StringTable.dia(-934054655) + LocalizedResources.StringResource060()).GetHashCode();
                    break;
                }
                case ColumnKind2.Source: { hash += ProcessListItem.FormatValue(record.GetHandleCount()).GetHashCode(); break; }
                case ColumnKind2.EventLog: { hash += ProcessListItem.FormatValue(record.GetExecutablePath()).GetHashCode(); break; }
                case ColumnKind2.Message: { hash += ProcessListItem.FormatValue(record.GetCommandLine()).GetHashCode(); break; }
            }
        }

        // Adding the priority means a priority change alone changes the hash.
        hash += (int) record.GetPriority();

        return hash;
    }

    /// <summary>
    /// Linear search returning the first row whose record has this id, or null. A row whose id is
    /// null never matches.
    /// </summary>
    private ProcessListItem FindProcessItem (uint processId) {

        foreach (ProcessListItem item in lstProcess.Items) { if (item.GetRecord().GetProcessId() == processId) { return item; } }
        return null;
    }

    /// <summary>
    /// Runs on the worker's background thread. It reloads the process collection and publishes it
    /// in processResult, and e.Result passes the refresh flag through to the completion handler.
    /// </summary>
    private void OnProcessWorkerDoWork (object sender, DoWorkEventArgs e) {

        e.Result = e.Argument;
        appState.GetProcesses().LoadItems();
        processResult = appState.GetProcesses();
    }

    private void OnProcessMenuOpening (object sender, CancelEventArgs e) {

        // With no selection the menu still opens, but with these items disabled.
        endProcessMenuItem.Enabled = priorityMenuItem.Enabled = this.lstProcess.SelectedItems.Count != 0;

        if (lstProcess.SelectedItems.Count != 0) {

            ContextMenuStrip menu = (ContextMenuStrip) sender;
            ProcessListItem item = (ProcessListItem) lstProcess.SelectedItems[0];

            // The menu is cancelled for process id 0.
            if (item.GetRecord().GetProcessId() == 0) { e.Cancel = true; }

            ToolStripMenuItem priorityMenu = (ToolStripMenuItem) menu.Items["Miw-AllProcessList-MenuStrip-ChangePriority"];
            string checkedName = "Miw-AllProcessList-MenuStrip-ChangePriority-Pri-" + item.GetRecord().GetPriority().ToString();

            // An entry is checked only when its name equals the prefix plus the record's priority
            // name, so at most one entry is checked.
            foreach (ToolStripMenuItem entry in priorityMenu.DropDownItems) { entry.Checked = entry.Name == checkedName; }
        }
    }

    private void OnChangePriorityClick (object sender, EventArgs e) {

        if (this.lstProcess.SelectedItems.Count == 0) { return; }

        // Without ChangeProcess access, nothing is changed; instead an information box names the
        // operating system product.
        if (appState.GetOperatingSystems().GetFirstItem().HasAccess(AccessControl.AccessLevel.ChangeProcess)) {

            ToolStripMenuItem menuItem = (ToolStripMenuItem) sender;
            ProcessListItem item = (ProcessListItem) lstProcess.SelectedItems[0];
            // Entry names end in the PriorityClass member name that OnProcessMenuOpening checks, so
            // removing the common prefix leaves that name.
            PriorityClass priority = (PriorityClass) Enum.Parse(typeof(PriorityClass), menuItem.Name.Replace("Miw-AllProcessList-MenuStrip-ChangePriority-Pri-", String.Empty));

            // A failure in SetPriority is shown through ShowError. The row is not refreshed here.
            try { item.GetRecord().SetPriority(priority); } catch (Exception ex) { ShowError(ex); }

        } else { MessageBox.Show(this, String.Format(LocalizedResources.StringResource230(), appState.GetOperatingSystems().GetFirstItem().GetProductName()), LocalizedResources.StringResource009(), MessageBoxButtons.OK, MessageBoxIcon.Information); }
    }

    private void OnEndProcessClick (object sender, EventArgs e) {

        if (this.lstProcess.SelectedItems.Count == 0) { return; }

        ProcessListItem item = (ProcessListItem) lstProcess.SelectedItems[0];

        try {

            // Red and dimmed are set only after Terminate() succeeds. On failure the selection stays as
            // it was.
            item.GetRecord().Terminate();
            item.BackColor = Color.Red;
            item.SetDimmed(true);
        } catch (Exception ex) {

            ShowError(ex);
            return;
        }

        // Deselecting runs only after a successful Terminate, since the catch returns first.
        item.Selected = false;
    }

    /// <summary>
    /// Resets the status bar to its idle caption, with a ": " suffix and an empty value.
    /// </summary>
    private void ClearSessionStatus () {

        statusReporter.SetCaption(LocalizedResources.StringResource236() + ": ");
        statusReporter.SetValue(String.Empty);
    }

    /// <summary>
    /// Carries one error message and its access-denied flag to Owner.ShowMessage. Owner must be set
    /// before Show is called.
    /// </summary>
    private sealed class ErrorInfo {

        public string Message;
        public bool AccessDenied;
        public MainForm Owner;

        public void Show () { Owner.ShowMessage( Message, AccessDenied ); }
    }

    private sealed class ReconnectInfo {

        public string MachineName;
        public MainForm Owner;

        public void Show () {

            // processResult is cleared before the message blocks, so nothing uses the old data while the
            // dialog is open.
            Owner.processResult = null;
            MessageBox.Show(Owner, String.Format(LocalizedResources.StringResource225(), MachineName), LocalizedResources.StringResource013(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// Pairs an AdapterInfo with an ExtraInfo and has no behavior of its own.
    /// </summary>
    private struct ResultPair {

        public AdapterInfo Source;
        public ExtraInfo Extra;
    }

    /// <summary>
    /// Writes the source's path to the status value and leaves the caption as it was, unlike
    /// SaveTask and LoadTask.
    /// </summary>
    private sealed class RefreshTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowRefreshStatus () {

            StatusReporter reporter = this.Owner.statusReporter;

            reporter.SetValue(this.Source.PathName());
        }
    }

    /// <summary>
    /// Paging state for one host. Pages holds the pages of rows read so far, in reading order, and
    /// Index names the page on screen. Host is the source that ReadPage, Rewind and SetLimit act
    /// on.
    /// </summary>
    private sealed class HostState {

        public int Index;
        public ComboItem Host;
        public List<ListRowItem[]> Pages = new List<ListRowItem[]>();
        public HostState (ComboItem host) { Host = host; }
    }

    /// <summary>
    /// Sets the save caption, then shows the source's path as the status value.
    /// </summary>
    private sealed class SaveTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowSaveStatus () {

            this.Owner.statusReporter.SetCaption(LocalizedResources.StringResource233() + ": ");
            StatusReporter reporter = this.Owner.statusReporter;
            reporter.SetValue(this.Source.PathName());
        }
    }

    /// <summary>
    /// Sets the load caption, then shows the source's path as the status value.
    /// </summary>
    private sealed class LoadTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowLoadStatus () {

            this.Owner.statusReporter.SetCaption(LocalizedResources.StringResource234() + ": ");
            StatusReporter reporter = this.Owner.statusReporter;
            reporter.SetValue(this.Source.PathName());
        }
    }

    /// <summary>
    /// Like RefreshTask, it updates only the status value with the source's path and keeps the
    /// current caption.
    /// </summary>
    private sealed class ResetTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowResetStatus () {

            StatusReporter reporter = this.Owner.statusReporter;

            reporter.SetValue(this.Source.PathName());
        }
    }
}
