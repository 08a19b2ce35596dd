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

    private void UpdateLogStatus () {

        int errors = 0, warnings = 0, infos = 0;

        for (int index = 0; index < this.lx.Items.Count; index++) {

            ListRowItem row = (ListRowItem) this.lx.Items[index];

            // Entries of any other kind still count toward the total but not toward any category.
            switch (row.cjr().awu()) {

                case StatusKind.Error: { errors++; break; }
                case StatusKind.Warning: { warnings++; break; }
                case StatusKind.Information: { infos++; break; }
            }
        }

        // The text is also stored in summaryCache, so it can be shown again when this tab regains focus.
        summaryLabel.Text = summaryCache["ErrorStatus"] = String.Format(LocalizedResources.StringResource237(), this.lx.Items.Count, errors, warnings, infos);
    }

    private void LoadHosts () {

        try {

            this.Cursor = Cursors.WaitCursor;
            lz.Items.Clear();
            ra.Clear();

            foreach (ComboItem item in appState.asb().clg()) {

                // Hosts are keyed by bbg(). A duplicate key throws and leaves the list partly
                // filled.
                ra.Add(item.bbg(), new HostState(appState.asb().cli(item.bbg())));
                lz.Items.Add(item);
            }

            // With no hosts, setting index 0 throws. The error is then reported by the catch
            // below.
            lz.SelectedIndex = 0;
        } catch (Exception ex) {

            yk(ThumbnailControl.OutputKind.ItemError, ex.Message);
        } finally {

            this.Cursor = Cursors.Default;
        }

        // These run even after a failure, so the status always matches whatever the list now
        // holds.
        ym();
        UpdateLogStatus();
    }

    private void LoadSystemLog () {

        this.lx.Items.Clear();
        RemoveCache("SystemLog");

        try {

            this.Cursor = Cursors.WaitCursor;
            lx.Items.Clear();
            HostState state = ra[((ComboItem) lz.SelectedItem).bbg()];
            ComboItem host = state.Host;
            host.bbf();
            // Selecting a log resets paging, so Index 0 always refers to the first page fetched
            // here.
            state.Pages.Clear();
            state.Index = 0;

            // Only users without UpdateSystemLog access get bbc(500) applied before the read.
            if ( !appState.GetAdministration().GetFirstItem().RequiresAccess(AccessControl.AccessLevel.UpdateSystemLog)) { host.bbc(500); }
            ItemModel[] records = host.bbe();

            // This early return still runs finally, so the cursor is restored.
            if (records.Length == 0) {

                yk(ThumbnailControl.OutputKind.ItemWarning, LocalizedResources.StringResource228());
                yl(state);
                ym();
                UpdateLogStatus();
                return;
            }

            lx.BeginUpdate();
            ListRowItem[] rows = new ListRowItem[records.Length];
            int position = 0;

            foreach (ItemModel record in records) {

                rows[position++] = new ListRowItem(record, qf);
            }

            state.Index = 0;
            state.Pages.Add(rows);
            lx.Items.AddRange(rows);
            lx.EndUpdate();
            yl(state);
        } catch (Exception ex) {

            yk(ThumbnailControl.OutputKind.ItemError, ex.Message);
        } finally {

            this.Cursor = Cursors.Default;
        }

        ym();
        UpdateLogStatus();
    }

    private void ShowNextLogPage () {

        try {

            this.lx.Items.Clear();
            RemoveCache("SystemLog");
            HostState state = this.ra[((ComboItem) this.lz.SelectedItem).bbg()];
            ComboItem host = state.Host;

            ListRowItem[] rows;

            // If the next Index is past the cached pages, a new page is fetched and cached.
            // Otherwise the cached page is reused. For example, with 2 cached pages and Index 1,
            // the code fetches. Index is advanced only once the page is there, so after a failed
            // fetch it still names the page shown before.
            if (state.Index + 1 > state.Pages.Count - 1) {

                this.Cursor = Cursors.WaitCursor;
                ItemModel[] records = host.bbe();
                rows = new ListRowItem[records.Length];
                int position = 0;

                foreach (ItemModel record in records) {

                    rows[position++] = new ListRowItem(record, qf);
                }

                state.Pages.Add(rows);
            } else { rows = state.Pages[state.Index + 1]; }

            state.Index++;
            lx.BeginUpdate();
            lx.Items.AddRange(rows);
            lx.EndUpdate();
            yl(state);
        } catch (Exception ex) {

            yk(ThumbnailControl.OutputKind.ItemError, ex.Message);
        } finally {

            this.Cursor = Cursors.Default;
        }

        ym();
        UpdateLogStatus();
    }

    private void ShowPreviousLogPage () {

        this.lx.Items.Clear();
        RemoveCache("SystemLog");
        HostState state = this.ra[((ComboItem) this.lz.SelectedItem).bbg()];

        // There is no bounds check, so the caller must make sure Index is above 0. Otherwise
        // Pages[-1] throws, and nothing here catches it.
        state.Index--;
        lx.BeginUpdate();
        ListRowItem[] rows = state.Pages[state.Index];

        this.lx.Items.AddRange(rows);
        this.lx.EndUpdate();
        yl(state);
        ym();
        UpdateLogStatus();
    }

    private void ShowCurrentLogPage () {

        this.lx.Items.Clear();
        RemoveCache("SystemLog");
        HostState state = this.ra[((ComboItem) this.lz.SelectedItem).bbg()];

        this.lx.BeginUpdate();
        // Shows the cached page again without going back to the host.
        ListRowItem[] rows = state.Pages[state.Index];

        this.lx.Items.AddRange(rows);
        this.lx.EndUpdate();
        yl(state);
        ym();
        UpdateLogStatus();
    }

    private void ShowLogDetails () {

        DetailsDialog dialog = new DetailsDialog();

        dialog.Owner = this;
        // SelectedItems[0] throws when nothing is selected. OnLogItemActivate checks the count
        // first.
        ListRowItem row = (ListRowItem) this.lx.SelectedItems[0];

        if (row == null) {

            dialog.Dispose();
            return;
        }

        dialog.als(row.cjr());
        dialog.ShowDialog();
        dialog.Dispose();
    }

    public bool HasPreviousItem () {

        // This needs a selection, because SelectedIndices[0] throws on an empty one.
        return this.lx.SelectedIndices[0] != 0;
    }

    public bool HasNextItem () {

        int index = this.lx.SelectedIndices[0];

        return index != this.lx.Items.Count - 1;
    }

    internal ItemModel SelectPreviousEntry () {

        // Callers must check HasPreviousItem first, or index -1 throws.
        int index = this.lx.SelectedIndices[0] - 1;

        ((ListViewItem) this.lx.Items[index]).Selected = true;
        this.lx.Items[index].EnsureVisible();

        return ((ListRowItem) this.lx.Items[index]).cjr();
    }

    internal ItemModel SelectNextEntry () {

        // Callers must check HasNextItem first, or the index runs past the end.
        int index = this.lx.SelectedIndices[0] + 1;

        ((ListViewItem) this.lx.Items[index]).Selected = true;
        this.lx.Items[index].EnsureVisible();

        return ((ListRowItem) this.lx.Items[index]).cjr();
    }

    /// <summary>
    /// This only requests cancellation. The worker stops only once it checks CancellationPending.
    /// </summary>
    private void OnCancelLogClick (object sender, EventArgs e) { this.md.CancelAsync(); }

    private void OnLogItemActivate (object sender, EventArgs e) {

        if (this.lx.SelectedItems.Count == 0) { return; }

        ShowLogDetails();
    }

    private void OnLogMenuOpening (object sender, CancelEventArgs e) { if (this.lx.SelectedItems.Count == 0) { e.Cancel = true; } }
    private void OnPreviousPageClick (object sender, EventArgs e) { ShowPreviousLogPage(); }

    private void CreateProcessColumns () {

        // Columns follow the order in qd. The same order drives ComputeRecordHash and FillColumns.
        foreach (ColumnKind2 kind in this.qd) {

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

            this.lstProcess.Columns.Add(column);
        }
    }

    private void RefreshProcessList () {

        this.lstProcess.Items.Clear();

        ThumbnailControl overlay = new ThumbnailControl(this.lstProcess, ThumbnailControl.OutputKind.ItemInformation, LocalizedResources.StringResource231());

        CenterControl(overlay, this.lstProcess);
        RemoveCache("ProcessRefresh");
        thumbnailCache.Add("ProcessRefresh", overlay);
        overlay.azx();

        // While a refresh is running, a second request is dropped instead of being queued.
        if ( !ks.IsBusy) ks.RunWorkerAsync( true );
    }

    private void UpdateProcessButtons () {

        oq.Enabled = os.Enabled = this.lstProcess.SelectedItems.Count != 0;
    }

    private void ShowProcesses (ScanResult result, bool fullRefresh) {

        if (result == null) { return; }
        if (fullRefresh) { this.lstProcess.BeginUpdate(); this.lstProcess.Items.Clear(); }

        // Highlighting works as mark-and-sweep. Rows left unmarked by the previous pass, which
        // were shown red as ended, are dropped now. Every remaining flag is then cleared, so each
        // process in this result can mark its row again.
        foreach (ProcessListItem item in lstProcess.Items) { if ( !item.IsHighlighted()) lstProcess.Items.Remove(item); }
        foreach (ProcessListItem item in lstProcess.Items) { item.SetHighlighted(false); }

        for (int index = 0; index < result.aqb().Length; index++) {

            ProcessListItem existing = FindProcessItem(result.aqb()[index].asq().Value);

            if (existing != null) {

                // Skipping the refill when the hash matches only works if ComputeRecordHash is
                // built from the same column values as the item's own GetHashCode. A collision
                // just leaves a row unrefreshed.
                if (existing.GetHashCode() != ComputeRecordHash(result.aqb()[index])) { existing.FillColumns(result.aqb()[index], qb, qd); }

                existing.SetHighlighted(true);

                // Rows the user ended are dimmed and stay red for as long as the process still
                // appears in the results.
                if (existing.IsDimmed()) { existing.BackColor = Color.Red; } else { existing.BackColor = SystemColors.Window; }

            } else {

                ProcessListItem added = new ProcessListItem(result.aqb()[index], qb, qd);
                added.SetHighlighted(true);
                // On a full refresh every row is new, so only incremental refreshes paint
                // additions lime.
                if ( !fullRefresh) { added.BackColor = Color.Lime; }
                lstProcess.Items.Add(added);
            }
        }

        // Rows still unmarked after the result is applied belong to ended processes. They show red
        // for one cycle and are removed on the next call.
        foreach (ProcessListItem item in lstProcess.Items) { if ( !item.IsHighlighted()) item.BackColor = Color.Red; }

        if (fullRefresh) { lstProcess.EndUpdate(); }

        UpdateProcessButtons();
        if (tabs.SelectedTab == tabStatus) summaryLabel.Text = summaryCache["ProcessDataStatus"] = String.Format(LocalizedResources.StringResource239(), lstProcess.Items.Count);
    }

    /// <summary>
    /// Adds up the hashes of the strings each column displays, in qd order, plus the priority.
    /// Overflow wraps, since the code runs unchecked.
    /// </summary>
    private int ComputeRecordHash (ProcessRecord record) {

        int hash = 0;

        foreach (ColumnKind2 kind in qd) {

            switch (kind) {

                case ColumnKind2.Name: { hash += ProcessListItem.FormatValue(record.ask()).GetHashCode(); break; }
                case ColumnKind2.Id: { hash += ProcessListItem.FormatValue(record.asq()).GetHashCode(); break; }
                case ColumnKind2.CategoryId: { hash += ProcessListItem.FormatValue(record.atu()).GetHashCode(); break; }
                case ColumnKind2.ItemType: {

                    // Lifted division keeps a null memory value null. For example, 2,097,152
                    // becomes 2048.
                    ulong? memory = record.atl();
                    hash += (ProcessListItem.FormatValue(memory / 1024) + StringTable.dia(-934054655) + LocalizedResources.StringResource060()).GetHashCode();
                    break;
                }
                case ColumnKind2.Source: { hash += ProcessListItem.FormatValue(record.asy()).GetHashCode(); break; }
                case ColumnKind2.EventLog: { hash += ProcessListItem.FormatValue(record.asv()).GetHashCode(); break; }
                case ColumnKind2.Message: { hash += ProcessListItem.FormatValue(record.asn()).GetHashCode(); break; }
            }
        }

        hash += (int) record.asu();

        return hash;
    }

    private ProcessListItem FindProcessItem (uint processId) {

        // This is a linear scan, so matching a whole result costs the number of rows times the
        // number of processes.
        foreach (ProcessListItem item in lstProcess.Items) { if (item.GetRecord().asq() == processId) { return item; } }
        return null;
    }

    /// <summary>
    /// Runs on the worker thread, so it must not touch controls. The argument is passed back
    /// unchanged as the result.
    /// </summary>
    private void OnProcessWorkerDoWork (object sender, DoWorkEventArgs e) {

        e.Result = e.Argument;
        appState.aro().aqc();
        qx = appState.aro();
    }

    private void OnProcessMenuOpening (object sender, CancelEventArgs e) {

        kg.Enabled = kw.Enabled = this.lstProcess.SelectedItems.Count != 0;

        if (lstProcess.SelectedItems.Count != 0) {

            ContextMenuStrip menu = (ContextMenuStrip) sender;
            ProcessListItem item = (ProcessListItem) lstProcess.SelectedItems[0];

            // For process id 0 the menu is cancelled, not opened.
            if (item.GetRecord().asq() == 0) { e.Cancel = true; }

            ToolStripMenuItem priorityMenu = (ToolStripMenuItem) menu.Items["Miw-AllProcessList-MenuStrip-ChangePriority"];
            // Menu entry names end in the priority value, so the entry matching the process's
            // current priority gets the check mark.
            string checkedName = "Miw-AllProcessList-MenuStrip-ChangePriority-Pri-" + item.GetRecord().asu().ToString();

            foreach (ToolStripMenuItem entry in priorityMenu.DropDownItems) { entry.Checked = entry.Name == checkedName; }
        }
    }

    private void OnChangePriorityClick (object sender, EventArgs e) {

        if (this.lstProcess.SelectedItems.Count == 0) { return; }

        if (appState.GetAdministration().GetFirstItem().RequiresAccess(AccessControl.AccessLevel.ChangeProcess)) {

            ToolStripMenuItem menuItem = (ToolStripMenuItem) sender;
            ProcessListItem item = (ProcessListItem) lstProcess.SelectedItems[0];
            // Entry names end in the PriorityClass member name that OnProcessMenuOpening checks, so
            // removing the common prefix leaves that name.
            PriorityClass priority = (PriorityClass) Enum.Parse(typeof(PriorityClass), menuItem.Name.Replace("Miw-AllProcessList-MenuStrip-ChangePriority-Pri-", String.Empty));

            try { item.GetRecord().atz(priority); } catch (Exception ex) { ShowError(ex); }

        } else { MessageBox.Show(this, String.Format(LocalizedResources.StringResource230(), appState.GetAdministration().GetFirstItem().GetProductName()), LocalizedResources.StringResource009(), MessageBoxButtons.OK, MessageBoxIcon.Information); }
    }

    private void OnEndProcessClick (object sender, EventArgs e) {

        if (this.lstProcess.SelectedItems.Count == 0) { return; }

        ProcessListItem item = (ProcessListItem) lstProcess.SelectedItems[0];

        try {

            // Red and dimmed are set only after aty() succeeds. On failure the selection stays as
            // it was.
            item.GetRecord().aty();
            item.BackColor = Color.Red;
            item.SetDimmed(true);
        } catch (Exception ex) {

            ShowError(ex);
            return;
        }

        item.Selected = false;
    }

    private void ClearSessionStatus () {

        qw.crm(LocalizedResources.StringResource236() + ": ");
        qw.cro(String.Empty);
    }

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

            // qx is cleared before the message blocks, so nothing uses the old data while the
            // dialog is open.
            Owner.qx = null;
            MessageBox.Show(Owner, String.Format(LocalizedResources.StringResource225(), MachineName), LocalizedResources.StringResource013(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    private struct ResultPair {

        public AdapterInfo Source;
        public ExtraInfo Extra;
    }

    private sealed class RefreshTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowRefreshStatus () {

            StatusReporter reporter = this.Owner.qw;

            reporter.cro(this.Source.PathName());
        }
    }

    /// <summary>
    /// Caches each host's fetched pages, so going back never fetches again. Index is the page
    /// currently shown.
    /// </summary>
    private sealed class HostState {

        public int Index;
        public ComboItem Host;
        public List<ListRowItem[]> Pages = new List<ListRowItem[]>();
        public HostState (ComboItem host) { Host = host; }
    }

    private sealed class SaveTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowSaveStatus () {

            this.Owner.qw.crm(LocalizedResources.StringResource233() + ": ");
            StatusReporter reporter = this.Owner.qw;
            reporter.cro(this.Source.PathName());
        }
    }

    private sealed class LoadTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowLoadStatus () {

            this.Owner.qw.crm(LocalizedResources.StringResource234() + ": ");
            StatusReporter reporter = this.Owner.qw;
            reporter.cro(this.Source.PathName());
        }
    }

    private sealed class ResetTask {

        public MainForm Owner;
        public AdapterInfo Source;

        public void ShowResetStatus () {

            StatusReporter reporter = this.Owner.qw;

            reporter.cro(this.Source.PathName());
        }
    }
}
