/*
 * Shows details of a connected computer in a list view and lets the user edit the connection
 * properties. ReloadAll cancels any earlier workers, rebuilds four group headers through
 * PopulateTabs, and starts three BackgroundWorkers stored in the workers dictionary. Their DoWork
 * handlers load data through appState, and their completion handlers fill rows in through
 * ShowSummary or ShowTags. Each Show method finds its header by item name, trims the header text,
 * changes its image and inserts rows directly below it. allWorkersDone turns true only when the
 * workers dictionary is empty again, and UpdateMenuState uses it to enable the tools menu and
 * export button on the library tab.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class MainForm : Form
{
    /// <summary>Edit connection properties and optionally reconnect</summary>
    private void EditProperties()
    {
        // The dialog is filled before it is shown, and the try/finally below disposes it once
        // ShowDialog returns, whether or not the reconnect step throws.
        PropertiesDialog dialog = new PropertiesDialog();
        dialog.Owner = this;
        dialog.SetInputText(appState.GetOperatingSystems().GetFirstItem().GetDescription());

        // The three states of GetIsDomain decide the dialog contents. true shows GetLogin, with the address
        // built from GetFqdn and GetLogin in lower case. false shows GetHostName with GetFqdn as is. null shows only
        // GetFqdn and calls ResetDisplay.
        if (appState.GetComputers().GetFirstInstance().GetIsDomain().HasValue)
        {
            if (appState.GetComputers().GetFirstInstance().GetIsDomain().Value)
            {
                dialog.SetSourceText(LocalizedResources.StringResource076() + StringTable.dia(-934054628));
                dialog.SetTargetText(appState.GetComputers().GetFirstInstance().GetLogin());
                // ToLower is applied to the whole formatted string, format text included, not only
                // to the two values put into it.
                dialog.SetNameValue(string.Format(StringTable.dia(-934054492), appState.GetComputers().GetFirstInstance().GetFqdn(), appState.GetComputers().GetFirstInstance().GetLogin()).ToLower());
            }
            else
            {
                dialog.SetSourceText(LocalizedResources.StringResource384() + StringTable.dia(-934054628));
                dialog.SetTargetText(appState.GetComputers().GetFirstInstance().GetHostName());
                dialog.SetNameValue(appState.GetComputers().GetFirstInstance().GetFqdn());
            }
        }
        else
        {
            dialog.SetNameValue(appState.GetComputers().GetFirstInstance().GetFqdn());
            dialog.ResetDisplay();
        }

        try
        {
            // ShowDialog blocks until the dialog closes, so DialogResult is already final when it
            // is read on the next line.
            dialog.ShowDialog(this);

            // A reconnect happens only when the dialog returned OK, IsReconnected() is true and the user
            // answers Yes. Otherwise the edited values are left without reconnecting.
            if (dialog.DialogResult == DialogResult.OK && appState.IsReconnected() && MessageBox.Show(this, LocalizedResources.StringResource304(), LocalizedResources.StringResource010(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The Reconnect setting is stored before SetReconnected(false) and ShowConnection() run.
                appState.GetOperatingSystems().GetFirstItem().SetSetting(SettingKey.Reconnect, true);
                appState.SetReconnected(false);
                ShowConnection();
            }
        }
        catch (Exception ex)
        {
            // Any exception from the dialog or from the reconnect steps is passed to ShowError
            // instead of leaving this method, and the finally block still runs.
            ShowError(ex);
        }
        finally
        {
            dialog.Dispose();
        }
    }


    /// <summary>Run the action that belongs to the selected tab</summary>
    private void RunTabAction()
    {
        // Nothing runs until appState exists and IsConnected() reports true.
        if (appState == null) return;
        if (!appState.IsConnected()) return;

        // The selected tab's Name picks the reload to run. A name that matches none of the six
        // comparisons does nothing.
        string name = tabs.SelectedTab.Name;
        if (name == null) return;

        // This is the only branch that passes true to ReloadAll, so the summary worker really
        // reloads computer and operating-system data.
        if (name == StringTable.dia(-934055865)) ReloadAll(true);
        else if (name == StringTable.dia(-934054460)) ReloadProcesses(false);
        else if (name == StringTable.dia(-934054443)) ReloadEventLogs();
        else if (name == StringTable.dia(-934054429)) ReloadServices();
        else if (name == StringTable.dia(-934054531)) ReloadCompliance();
        else if (name == StringTable.dia(-934054401)) ReloadMaintenance();
    }


    /// <summary>Update menu and export state</summary>
    private void UpdateMenuState()
    {
        // On any other tab the enabled state of the menu and the button is left unchanged. The
        // chained assignment gives both controls the value of allWorkersDone.
        if (tabs.SelectedTab == libraryTab)
            toolsMenu.Enabled = exportButton.Enabled = allWorkersDone;
    }


    /// <summary>Update remove button state</summary>
    private void UpdateRemoveButton()
    {
        // The button is enabled only while at least one list item is selected.
        removeButton.Enabled = itemList.SelectedItems.Count > 0;
    }


    /// <summary>Reload all data in background workers</summary>
    private void ReloadAll(bool refresh)
    {
        // disable non-thread-safe timer updater
        allWorkersDone = false;
        // Because allWorkersDone is now false, this call disables the tools menu and export button
        // while the library tab is shown, and they stay disabled until every new worker has
        // finished.
        UpdateMenuState();

        // cancel old job
        foreach (var item in workers)
        {
            // CancelAsync only sets CancellationPending. An old DoWork keeps running until its
            // next check, so a load already in progress still finishes.
            item.Value.CancelAsync();
            item.Value.Dispose();
        }

        // Clearing the dictionary does two things. The old workers' completion handlers then fail
        // their ContainsValue check and change nothing, and the Add calls below cannot throw for a
        // key that is already present.
        workers.Clear();

        // initialize items of controls
        itemList.Items.Clear();
        // PopulateTabs puts back the header items that ShowSummary, ShowTags and the other Show
        // methods look up by name, so it must run before any worker can complete.
        PopulateTabs();

        // collect summary info

        BackgroundWorker summaryWorker = new BackgroundWorker();
        summaryWorker.WorkerSupportsCancellation = true;
        summaryWorker.DoWork += new DoWorkEventHandler((sender, args) =>
        {
            // When refresh is false the loads are skipped without setting Cancel. The completion
            // handler then still calls ShowSummary on data that was loaded earlier.
            if (!(bool)args.Argument) return;
            BackgroundWorker worker = sender as BackgroundWorker;
            // Cancellation is checked before and between the two loads. Cancel is set so the
            // completion handler sees Cancelled and skips ShowSummary.
            if (worker.CancellationPending == true) { args.Cancel = true; return; }

            appState.GetComputers().LoadInstances();
            if (worker.CancellationPending == true) { args.Cancel = true; return; }

            appState.GetOperatingSystems().LoadItems();
            if (worker.CancellationPending == true) { args.Cancel = true; }
        });

        summaryWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, args) =>
        {
            // A worker that a later ReloadAll replaced leaves the list and the new workers alone.
            if (!workers.ContainsValue((BackgroundWorker)sender)) return;

            // A cancelled run adds no rows, but the worker is still removed below so
            // allWorkersDone can become true.
            if (args.Cancelled == false)
                ShowSummary();

            if (workers.ContainsKey(StringTable.dia(-934054900)))
            {
                workers[StringTable.dia(-934054900)].Dispose();
                workers.Remove(StringTable.dia(-934054900));
            }

            // With three workers started, only the last one to finish finds the dictionary empty
            // and sets allWorkersDone to true.
            allWorkersDone = workers.Count == 0;
            UpdateMenuState();
        });

        // The worker is added before RunWorkerAsync, so its completion handler can find it with
        // ContainsValue and remove it by key.
        workers.Add(StringTable.dia(-934054900), summaryWorker);
        summaryWorker.RunWorkerAsync(refresh);

        // collect disk info

        BackgroundWorker diskWorker = new BackgroundWorker();
        diskWorker.WorkerSupportsCancellation = true;
        // The disk worker ignores its argument and always loads the logical disks, checking for
        // cancellation before and after the load.
        diskWorker.DoWork += new DoWorkEventHandler((sender, args) =>
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker.CancellationPending == true) { args.Cancel = true; return; }

            appState.GetLogicalDisks().LoadItems();
            if (worker.CancellationPending == true) { args.Cancel = true; }
        });

        diskWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, args) =>
        {
            if (!workers.ContainsValue((BackgroundWorker)sender)) return;

            // ShowTags runs only when the load was not cancelled. The bookkeeping below matches
            // the summary worker's.
            if (args.Cancelled == false)
                ShowTags();

            if (workers.ContainsKey(StringTable.dia(-934054884)))
            {
                workers[StringTable.dia(-934054884)].Dispose();
                workers.Remove(StringTable.dia(-934054884));
            }

            allWorkersDone = workers.Count == 0;
            UpdateMenuState();
        });

        workers.Add(StringTable.dia(-934054884), diskWorker);
        diskWorker.RunWorkerAsync();

        // collect remaining info
        BackgroundWorker dataWorker = new BackgroundWorker();
        dataWorker.WorkerSupportsCancellation = true;
        // The third worker's DoWork and completion logic live in named methods instead of lambdas.
        dataWorker.DoWork += new DoWorkEventHandler(LoadDataWorker);
        dataWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnWorkerCompleted);
        workers.Add(StringTable.dia(-934054871), dataWorker);
        dataWorker.RunWorkerAsync();
    }


    /// <summary>Create the group header items</summary>
    private void PopulateTabs()
    {
        ListViewItem item;

        // BeginUpdate and EndUpdate hold back redrawing while the items are rebuilt.
        itemList.BeginUpdate();
        itemList.Items.Clear();

        // Each header starts with image 21 and a suffix on its text. Its Name is the key that the
        // Show methods later use to find it with Items[name].
        item = new EntryItem(LocalizedResources.StringResource169() + StringTable.dia(-934054842), null, 21);
        item.Name = StringTable.dia(-934054836);
        itemList.Items.Add(item);
        // A blank EntryItem separates one group from the next. No blank item follows the last
        // header.
        itemList.Items.Add(new EntryItem(null, null, 0));

        item = new EntryItem(LocalizedResources.StringResource196() + StringTable.dia(-934054842), null, 21);
        item.Name = StringTable.dia(-934054822);
        itemList.Items.Add(item);
        itemList.Items.Add(new EntryItem(null, null, 0));

        item = new EntryItem(LocalizedResources.StringResource181() + StringTable.dia(-934054842), null, 21);
        item.Name = StringTable.dia(-934054806);
        itemList.Items.Add(item);
        itemList.Items.Add(new EntryItem(null, null, 0));

        item = new EntryItem(LocalizedResources.StringResource198() + StringTable.dia(-934054842), null, 21);
        item.Name = StringTable.dia(-934054791);
        itemList.Items.Add(item);
        itemList.EndUpdate();
    }


    /// <summary>Show summary items in ListView and status bar</summary>
    private void ShowSummary()
    {
        // This returns when either source is null. The code below reads both of them without
        // further null checks.
        if (appState.GetComputers().GetFirstInstance() == null || appState.GetOperatingSystems().GetFirstItem() == null) return;

        // The header was built by PopulateTabs. Remove cuts the last three characters of its text,
        // so each Show call expects a freshly built header.
        EntryItem header = (EntryItem)itemList.Items[StringTable.dia(-934054836)];
        header.ImageIndex = 0;
        header.Text = header.Text.Remove(header.Text.Length - 3);
        // Rows are inserted at index, and index is then increased, so they appear below the header
        // in the order they are added.
        var index = header.Index + 1;

        // The name row is added only when GetFqdn is non-empty. The description, the domain login
        // or host name, and the user count are appended to it in that order when they are present.
        if (!string.IsNullOrEmpty(appState.GetComputers().GetFirstInstance().GetFqdn()))
        {
            string name = appState.GetComputers().GetFirstInstance().GetFqdn();
            if (!string.IsNullOrEmpty(appState.GetOperatingSystems().GetFirstItem().GetDescription()))
                name += string.Format(StringTable.dia(-934054761), appState.GetOperatingSystems().GetFirstItem().GetDescription());

            // GetIsDomain is a three-state flag. true and false pick different labels and values, and null
            // adds nothing.
            if (appState.GetComputers().GetFirstInstance().GetIsDomain().HasValue)
            {
                if (appState.GetComputers().GetFirstInstance().GetIsDomain().Value)
                    name += string.Format(StringTable.dia(-934054760), LocalizedResources.StringResource076(), appState.GetComputers().GetFirstInstance().GetLogin());
                else
                    name += string.Format(StringTable.dia(-934054760), LocalizedResources.StringResource384(), appState.GetComputers().GetFirstInstance().GetHostName());
            }

            if (appState.GetOperatingSystems().GetFirstItem().GetNumberOfUsers().HasValue)
                name += string.Format(StringTable.dia(-934054760), LocalizedResources.StringResource179(), appState.GetOperatingSystems().GetFirstItem().GetNumberOfUsers().ToString());

            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource171(), name, 2));
        }

        if (!string.IsNullOrEmpty(appState.GetComputers().GetFirstInstance().GetDomain()))
            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource170(), appState.GetComputers().GetFirstInstance().GetDomain(), 2));

        // system stays null when GetCaption is empty. string.Format then turns a null argument
        // into an empty string in the status-bar summary below.
        string system = null;
        if (!string.IsNullOrEmpty(appState.GetOperatingSystems().GetFirstItem().GetCaption()))
        {
            system = appState.GetOperatingSystems().GetFirstItem().GetCaption();
            if (!string.IsNullOrEmpty(appState.GetOperatingSystems().GetFirstItem().GetCsdVersion()))
                system += string.Format(StringTable.dia(-934054743), LocalizedResources.StringResource180(), appState.GetOperatingSystems().GetFirstItem().GetCsdVersion());
            if (!string.IsNullOrEmpty(appState.GetOperatingSystems().GetFirstItem().GetArchitecture()))
                system += string.Format(StringTable.dia(-934054727), appState.GetOperatingSystems().GetFirstItem().GetArchitecture());
            if (appState.GetOperatingSystems().GetFirstItem().GetLanguage() != null)
                system += string.Format(StringTable.dia(-934054761), appState.GetOperatingSystems().GetFirstItem().GetLanguage().ThreeLetterWindowsLanguageName);

            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource178(), system, 3));
        }

        // The version row needs a service pack major version. GetVersion is appended only when it
        // is also present.
        if (appState.GetOperatingSystems().GetFirstItem().GetServicePackMajorVersion().HasValue)
        {
            string version = string.Format(StringTable.dia(-934054707), LocalizedResources.StringResource173(), appState.GetOperatingSystems().GetFirstItem().GetServicePackMajorVersion().ToString());
            if (!string.IsNullOrEmpty(appState.GetOperatingSystems().GetFirstItem().GetVersion()))
                version += string.Format(StringTable.dia(-934054760), LocalizedResources.StringResource174(), appState.GetOperatingSystems().GetFirstItem().GetVersion());

            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource172(), version, 3));
        }

        if (!string.IsNullOrEmpty(appState.GetOperatingSystems().GetFirstItem().GetBuildNumber()))
        {
            string build = string.Format(StringTable.dia(-934054707), LocalizedResources.StringResource177(), appState.GetOperatingSystems().GetFirstItem().GetBuildNumber());
            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource175(), build, 3));
        }

        string summary = string.Format(StringTable.dia(-934054692), appState.GetMachineName().ToUpperInvariant(), appState.GetOperatingSystems().GetFirstItem().GetDescription(), system);
        // The same key that RunTabAction compares tab names with stores the summary in
        // summaryCache. One substring is removed before the text goes to both the label and the
        // cache.
        summaryLabel.Text = summaryCache[StringTable.dia(-934055865)] = summary.Replace(StringTable.dia(-934054666), string.Empty);
        pathLabel.Text = appState.GetPath();
    }


    /// <summary>Show overview items in ListView</summary>
    private void ShowOverview()
    {
        // This method has no null checks on the header or on GetComputers().GetFirstInstance(), so
        // the summary data and PopulateTabs' headers must already exist.
        EntryItem header = (EntryItem)itemList.Items[StringTable.dia(-934054806)];
        header.ImageIndex = 4;
        header.Text = header.Text.Remove(header.Text.Length - 3);
        var index = header.Index + 1;

        if (appState.GetProducts().GetFirstItem() != null)
        {
            // Vendor and name are trimmed one by one, and then the combined text is trimmed again.
            string text = string.Format(StringTable.dia(-934054660), appState.GetProducts().GetFirstItem().GetVendor().Trim(), appState.GetProducts().GetFirstItem().GetName().Trim());
            text = text.Trim();
            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource184(), text, 24));
        }

        if (appState.GetProcessors().GetAllInstances() != null)
        {
            var value = string.Empty;
            // Only the first processor's name is shown. A count prefix is added only for two or
            // more processors, so one processor gives just its name.
            var count = appState.GetProcessors().GetAllInstances().Length;
            if (count > 1) value += string.Format(StringTable.dia(-934053106), count);
            value += appState.GetProcessors().GetAllInstances()[0].GetName();
            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource186(), value, 5));
        }

        if (appState.GetComputers().GetFirstInstance().GetTotalPhysicalMemory().HasValue)
        {
            // The memory value is divided by 1048576 (2^20), so 8589934592 is shown as 8192
            // followed by the unit string.
            var value = string.Format(StringTable.dia(-934053102), appState.GetComputers().GetFirstInstance().GetTotalPhysicalMemory() / 1048576.0, LocalizedResources.StringResource061());
            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource183(), value, 6));
        }

        if (appState.GetVideoControllers().GetFirstItem() != null)
        {
            var value = string.Format(StringTable.dia(-934053085), appState.GetVideoControllers().GetFirstItem().GetName());
            if (appState.GetVideoControllers().GetFirstItem().GetAdapterRam().HasValue)
                value += string.Format(StringTable.dia(-934053079), appState.GetVideoControllers().GetFirstItem().GetAdapterRam() / 1048576.0, LocalizedResources.StringResource061());

            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource188(), value, 7));
        }

        if (appState.GetSoundDevices().GetFirstItem() != null)
        {
            var value = string.Format(StringTable.dia(-934053085), appState.GetSoundDevices().GetFirstItem().GetName());
            itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource187(), value, 8));
        }

        if (appState.GetNetworkAdapters().GetItems() != null)
        {
            // Every network adapter is visited, but the filter below adds a row only for
            // IP-enabled adapters that have a MAC address.
            foreach (TrackInfo track in appState.GetNetworkAdapters().GetItems())
            {
                if (track.GetConfiguration().GetIPEnabled().HasValue)
                {
                    // Only adapters with GetIPEnabled true and a non-null GetMacAddress are listed; ShowStreams
                    // applies the same filter.
                    if (track.GetConfiguration().GetIPEnabled().Value && track.GetMacAddress() != null)
                        itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource185(), track.GetName(), 10));
                }
            }
        }

        if (appState.GetDiskDrives().GetItems() != null)
        {
            foreach (ReleaseInfo release in appState.GetDiskDrives().GetItems())
            {
                string size;
                if (release.GetSize().HasValue)
                    size = string.Format(StringTable.dia(-934053056), release.GetSize() / 1000000000.0, LocalizedResources.StringResource059());
                else
                    size = string.Empty;

                string text = string.Format(StringTable.dia(-934055412), size, release.GetModel());

                var group = string.Empty;
                // The names of all related entries of every partition are joined with the
                // separator string, and the format chosen below depends on whether that list is
                // empty.
                foreach (TagGroup tagGroup in release.GetPartitions())
                    foreach (TextPart part in tagGroup.GetRelatedEntries())
                    {
                        if (group != string.Empty) group += StringTable.dia(-934053025);
                        group += part.GetName();
                    }

                var format = group == string.Empty ? StringTable.dia(-934053085) : StringTable.dia(-934053020);

                int status;
                // Status 9 needs GetMediaType to contain both strings. A null GetMediaType or a partial match gives
                // 23.
                if (release.GetMediaType() == null)
                    status = 23;
                else
                    status = release.GetMediaType().Contains(StringTable.dia(-934053004)) && release.GetMediaType().Contains(StringTable.dia(-934053000)) ? 9 : 23;

                itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource182(), string.Format(format, text, group), status));
            }
        }
    }


    /// <summary>Show disk items in ListView</summary>
    private void ShowTags()
    {
        // With no logical disks the header keeps its original text and image.
        if (appState.GetLogicalDisks().GetItems() == null) return;

        EntryItem header = (EntryItem)itemList.Items[StringTable.dia(-934054822)];
        header.ImageIndex = 12;
        header.Text = header.Text.Remove(header.Text.Length - 3);
        var index = header.Index + 1;

        foreach (TextPart disk in appState.GetLogicalDisks().GetItems())
        {
            // Image 19 is used only when the switch falls to its default case. Every named drive
            // type sets its own image.
            int imageIndex = 19;
            string name = disk.GetName();
            if (!string.IsNullOrEmpty(disk.GetVolumeName()))
                name += string.Format(StringTable.dia(-934054761), disk.GetVolumeName());

            string kind;
            switch (disk.GetDriveType())
            {
                case ItemKind.LocalDisk:
                    kind = LocalizedResources.StringResource191();
                    imageIndex = 13;
                    break;

                case ItemKind.CompactDisc:
                    kind = LocalizedResources.StringResource189();
                    imageIndex = 15;
                    break;

                case ItemKind.Network:
                    kind = LocalizedResources.StringResource192();
                    imageIndex = 18;
                    break;

                case ItemKind.NoRootDirectory:
                    kind = LocalizedResources.StringResource193();
                    imageIndex = 13;
                    break;

                case ItemKind.RamDisk:
                    kind = LocalizedResources.StringResource194();
                    imageIndex = 13;
                    break;

                case ItemKind.Removable:
                    // A removable drive counts as a floppy only when GetMediaType reports Floppy; anything
                    // else gets the generic removable label.
                    if (disk.GetMediaType() == ItemMode.Floppy)
                    {
                        kind = LocalizedResources.StringResource190();
                        imageIndex = 17;
                    }
                    else
                    {
                        kind = LocalizedResources.StringResource195();
                        imageIndex = 16;
                    }
                    break;

                default:
                    kind = LocalizedResources.StringResource197();
                    break;
            }

            // For network drives, GetProviderName replaces the kind text. The result can be null and is
            // replaced with an empty string below.
            string description = disk.GetDriveType() != ItemKind.Network ? kind : disk.GetProviderName();

            // show free and total size of local disks
            if (disk.GetDriveType() == ItemKind.LocalDisk)
            {
                // Free and total space are added only when both values are present. Each is
                // divided by 1073741824 (2^30), so 1073741824 becomes 1.
                if (disk.GetSize().HasValue)
                    if (disk.GetFreeSpace().HasValue)
                        description += string.Format(StringTable.dia(-934052974), disk.GetFreeSpace() / 1073741824.0, LocalizedResources.StringResource059(), LocalizedResources.StringResource064(), disk.GetSize() / 1073741824.0, LocalizedResources.StringResource059(), LocalizedResources.StringResource058());
            }
            // Network drives whose GetProviderName is null end up with an empty description.
            description = description ?? string.Empty;

            itemList.Items.Insert(index++, new EntryItem(name, description, imageIndex));
        }
    }


    /// <summary>Show network adapter items in ListView</summary>
    private void ShowStreams()
    {
        // When the adapter list is null, the header keeps its original text and image and gets no
        // sub-item.
        if (appState.GetNetworkAdapters().GetItems() == null) return;

        EntryItem header = (EntryItem)itemList.Items[StringTable.dia(-934054791)];
        header.ImageIndex = 20;
        header.Text = header.Text.Remove(header.Text.Length - 3);
        bool found = false;

        foreach (TrackInfo track in appState.GetNetworkAdapters().GetItems())
        {
            if (track.GetConfiguration().GetIPEnabled().HasValue)
            {
                if (track.GetConfiguration().GetIPEnabled().Value && track.GetMacAddress() != null)
                {
                    // index is reset to just below the header for every adapter. Each adapter's
                    // block is therefore inserted above the blocks added before it, so the
                    // adapters appear in reverse order.
                    int index = header.Index + 1;
                    itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource203(), track.GetName(), 1));

                    string state = string.Empty;
                    if (track.GetConfiguration().GetDhcpEnabled().HasValue)
                        state = track.GetConfiguration().GetDhcpEnabled().Value ? LocalizedResources.StringResource199() : LocalizedResources.StringResource200();

                    // Only the first IP address and the first subnet are shown. A null entry
                    // becomes an empty string.
                    string address = track.GetConfiguration().GetIPAddresses()[0] ?? string.Empty;
                    string mask = track.GetConfiguration().GetIPSubnets()[0] ?? string.Empty;
                    string text = string.Format(StringTable.dia(-934052931), address, state, LocalizedResources.StringResource207(), mask);
                    itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource204(), text, 1));

                    string value = track.GetMacAddress() ?? string.Empty;
                    itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource205(), value, 1));

                    if (track.GetConfiguration().GetDefaultIPGateways() != null)
                    {
                        // Only the first default gateway is shown. This row is skipped when the
                        // gateway list itself is null.
                        string gateway = track.GetConfiguration().GetDefaultIPGateways()[0] ?? string.Empty;
                        itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource202(), gateway, 1));
                    }

                    string servers = string.Empty;
                    if (track.GetConfiguration().GetDnsServers() != null)
                    {
                        foreach (string server in track.GetConfiguration().GetDnsServers())
                        {
                            // DNS servers are joined with the separator string, and null entries
                            // add nothing but the separator. The row is added only when the result
                            // is non-empty.
                            if (!string.IsNullOrEmpty(servers))
                                servers += StringTable.dia(-934053025);
                            servers = string.Concat(servers, server ?? string.Empty);
                        }
                    }

                    if (!string.IsNullOrEmpty(servers))
                        itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource201(), servers, 1));

                    string domain = track.GetConfiguration().GetDnsDomain() ?? string.Empty;
                    // GetDnsHostName is appended to GetDnsDomain, with the separator only when both are non-empty.
                    if (!string.IsNullOrEmpty(track.GetConfiguration().GetDnsHostName()))
                    {
                        if (!string.IsNullOrEmpty(domain))
                            domain += StringTable.dia(-934053025);
                        domain += track.GetConfiguration().GetDnsHostName();
                    }

                    if (!string.IsNullOrEmpty(domain))
                        itemList.Items.Insert(index++, new EntryItem(LocalizedResources.StringResource208(), domain, 1));

                    // A blank item ends each adapter's block and keeps it apart from the next one.
                    itemList.Items.Insert(index++, new EntryItem(null, null, 0));
                    found = true;
                }
            }
        }

        // When no adapter passed the filter, a sub-item with a localized text is added to the
        // header instead of rows.
        if (!found)
            header.SubItems.Add(LocalizedResources.StringResource206());
    }


    /// <summary>Load remaining data in background</summary>
    private void LoadDataWorker(object sender, DoWorkEventArgs e)
    {
        // Seven loads run in a fixed order on the worker thread. CancellationPending is checked
        // before the first load and after each one, so a cancel takes effect between loads, never
        // during one.
        BackgroundWorker worker = sender as BackgroundWorker;
        if (worker.CancellationPending == true) { e.Cancel = true; return; }

        appState.GetProcessors().LoadInstances();
        if (worker.CancellationPending == true) { e.Cancel = true; return; }

        appState.GetVideoControllers().LoadItems();
        if (worker.CancellationPending == true) { e.Cancel = true; return; }

        appState.GetProducts().LoadItems();
        if (worker.CancellationPending == true) { e.Cancel = true; return; }

        appState.GetSoundDevices().LoadItems();
        if (worker.CancellationPending == true) { e.Cancel = true; return; }

        appState.GetDiskDrives().LoadItems();
        if (worker.CancellationPending == true) { e.Cancel = true; return; }

        appState.GetDefaults().LoadDefaults();
        if (worker.CancellationPending == true) { e.Cancel = true; return; }

        appState.GetNetworkAdapters().LoadItems();
        // The last check sets Cancel without returning, because nothing follows it.
        if (worker.CancellationPending == true) { e.Cancel = true; }
    }
}
