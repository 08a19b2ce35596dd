using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class MainForm : Form
{
    /// <summary>
    /// Connects at start: with the kept settings when they ask for it, otherwise through the
    /// credentials dialog; cancelling the dialog closes the program.
    /// </summary>
    private void OnMainShown(object sender, EventArgs e)
    {
        bool connected = false;
        try
        {
            connected = appState.GetDirectory().ConnectSaved();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }

        if (!connected)
        {
            using (CredentialsForm dialog = new CredentialsForm())
            {
                dialog.Owner = this;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    Close();
                    return;
                }
            }
        }

        ShowConnection();
    }

    /// <summary>
    /// Shows the connection the store now holds: title, status, the connection checks and the
    /// summary.
    /// </summary>
    private void ShowConnection()
    {
        UpdateTitle();
        m_machineLive = true;
        RefreshStatus();
        System.Threading.ThreadPool.QueueUserWorkItem(CheckConnectivity);
        if (monitor == null)
        {
            monitor = new System.Threading.Thread(MonitorConnection) { IsBackground = true };
            monitor.Start();
        }

        if (tabs.SelectedTab == libraryTab)
            SwitchTabPage(libraryTab);
        else
            tabs.SelectedTab = libraryTab;
        RunTabAction();
    }

    /// <summary>
    /// The path turns grey while the machine does not answer.
    /// </summary>
    private void RefreshStatus()
    {
        pathLabel.Text = appState.IsConnected() ? appState.GetPath() : string.Empty;
        pathLabel.Enabled = m_machineLive == true;
    }

    /// <summary>Completion of the data worker</summary>
    private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
    {
        if (!workers.ContainsValue((BackgroundWorker)sender)) return;

        if (args.Cancelled == false)
        {
            ShowOverview();
            ShowStreams();
        }

        if (workers.ContainsKey(StringTable.dia(-934054871)))
        {
            workers[StringTable.dia(-934054871)].Dispose();
            workers.Remove(StringTable.dia(-934054871));
        }

        allWorkersDone = workers.Count == 0;
        UpdateMenuState();
    }

    // ---- processes page

    private void ReloadProcesses(bool full)
    {
        RefreshProcessList();
    }

    private void OnRefreshTimerTick(object sender, EventArgs e)
    {
        if (!processWorker.IsBusy) processWorker.RunWorkerAsync(false);
    }

    private void OnProcessWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        RemoveCache("ProcessRefresh");
        if (e.Error != null)
        {
            ShowError(e.Error);
            return;
        }

        ShowProcesses(processResult, (bool)e.Result);
        ShowEmptyHint(lstProcess.Items.Count == 0);
    }

    private void ShowEmptyHint(bool show)
    {
        emptyHint.Visible = show;
    }

    // ---- event log page

    private void loadService()
    {
        LoadHosts();
    }

    private void ReloadEventLogs()
    {
        LoadHosts();
    }

    /// <summary>
    /// Lays a message over the log list.
    /// </summary>
    private void ShowLogMessage(ThumbnailControl.OutputKind kind, string message)
    {
        RemoveCache("SystemLog");
        ThumbnailControl overlay = new ThumbnailControl(logList, kind, message);
        CenterControl(overlay, logList);
        thumbnailCache.Add("SystemLog", overlay);
        overlay.ShowOnList();
    }

    /// <summary>
    /// Previous pages are cached; a next page is there when one is cached or the shown page is full.
    /// </summary>
    private void UpdatePageButtons(HostState state)
    {
        previousPageButton.Enabled = state.Index > 0;
        nextPageButton.Enabled = state.Index < state.Pages.Count - 1
            || (state.Index < state.Pages.Count && state.Pages[state.Index].Length == ComboItem.PageSize);
    }

    // ---- services page

    private void ReloadServices()
    {
        LoadServGrid();
    }

    private void UpdateServiceCaption()
    {
        summaryLabel.Text = summaryCache[servicesTab.Name] = string.Format("{0} services", serviceList.Items.Count);
    }

    private void LoadServGrid()
    {
        try
        {
            Cursor = Cursors.WaitCursor;
            appState.GetServices().Load();
            serviceList.BeginUpdate();
            serviceList.Items.Clear();
            foreach (AdapterInfo service in appState.GetServices().Items())
            {
                ListViewItem row = new ListViewItem(new[] { service.Name() ?? string.Empty, service.DisplayName() ?? string.Empty, service.State().ToString(), service.StartupType().ToString() });
                row.Tag = service;
                serviceList.Items.Add(row);
            }
            serviceList.EndUpdate();
            UpdateServiceCaption();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    private void OnStartServiceClick(object sender, EventArgs e)
    {
        RunServiceCommand(service => service.StartService());
    }

    private void OnStopServiceClick(object sender, EventArgs e)
    {
        RunServiceCommand(service => service.StopService());
    }

    private void RunServiceCommand(Action<AdapterInfo> command)
    {
        if (serviceList.SelectedItems.Count == 0) return;

        try
        {
            command((AdapterInfo)serviceList.SelectedItems[0].Tag);
            LoadServGrid();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
    }

    // ---- shares page

    private void LoadDevGrid()
    {
        try
        {
            appState.GetShares().LoadItems();
            ShowShares();
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
    }

    /// <summary>
    /// Fills the shares page from the shares last loaded.
    /// </summary>
    internal void ShowShares()
    {
        shareList.BeginUpdate();
        shareList.Items.Clear();
        foreach (DeviceRecord share in appState.GetShares().GetItems())
        {
            ListViewItem row = new ListViewItem(new[] { share.GetName() ?? string.Empty, share.GetPath() ?? string.Empty, share.GetDescription() ?? string.Empty });
            row.Name = share.GetName();
            row.Tag = share;
            shareList.Items.Add(row);
        }
        shareList.EndUpdate();
        summaryLabel.Text = summaryCache[sharesTab.Name] = string.Format("{0} shares", shareList.Items.Count);
    }

    /// <summary>
    /// Fills the shares page and selects the named share.
    /// </summary>
    internal void ShowShares(string name)
    {
        ShowShares();
        ListViewItem row = shareList.Items[name];
        if (row != null)
        {
            row.Selected = true;
            row.EnsureVisible();
        }
    }

    private void OnNewShareClick(object sender, EventArgs e)
    {
        ShowShareEditor(null);
    }

    private void OnShareActivate(object sender, EventArgs e)
    {
        if (shareList.SelectedItems.Count == 0) return;

        ShowShareEditor((DeviceRecord)shareList.SelectedItems[0].Tag);
    }

    /// <summary>
    /// Opens the share dialog: to create a share, or read-only on an existing one to edit it.
    /// </summary>
    private void ShowShareEditor(DeviceRecord share)
    {
        PermissionEditorForm editor = new PermissionEditorForm();
        try
        {
            editor.Owner = this;
            editor.SetImageList(imageList3);
            if (share != null)
            {
                editor.SetReadOnly(true);
                editor.SetObjectInfo(share);
            }
            editor.ShowDialog(this);
        }
        catch (Exception ex)
        {
            ShowError(ex);
        }
        finally
        {
            editor.Dispose();
        }
    }

    // ---- window commands

    private void OnRefreshClick(object sender, EventArgs e)
    {
        RunTabAction();
    }

    private void OnCloseClick(object sender, EventArgs e)
    {
        Close();
    }

    // Pages, loaders and commands the program only names; nothing in it says what they would hold or
    // do, so they hold and do nothing.
    private void loadDevice() { }
    private void toolCM_Click() { }
    private void loadComp() { }
    private void loadEnforceCompliance() { }
    private void loadMaintAgent() { }
    private void refList() { }
    private void ReloadCompliance() { }
    private void ReloadMaintenance() { }
    private void UpdateLogCommands() { }
    private void OnCopyAllClick(object sender, EventArgs e) { }
    private void OnSaveClick(object sender, EventArgs e) { }
    private void OnExportClick(object sender, EventArgs e) { }
    private void OnImportClick(object sender, EventArgs e) { }
    private void OnPrintClick(object sender, EventArgs e) { }
    private void OnResetClick(object sender, EventArgs e) { }
    private void OnSearchClick(object sender, EventArgs e) { }
    private void OnFilterClick(object sender, EventArgs e) { }
    private void OnSortClick(object sender, EventArgs e) { }
    private void OnCopyClick(object sender, EventArgs e) { }
}
