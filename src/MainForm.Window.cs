/*
 * Supports the main window: opening the selected list entry, reporting errors, pinging the target
 * machine, filling the image lists, loading an encrypted metadata file, and switching toolbar
 * buttons and data loads when a tab is selected. The ping methods do their UI work through Invoke,
 * so the form's handle must already exist when they run. A tab change goes from OnTabSelected to
 * SwitchTabPage. SwitchTabPage maps the tab name through a lazily built static table to one of
 * seven cases, and each case picks its visible toolbar items with SetVisibleItems and loads that
 * tab's data. Handler errors reach ShowError, which flags access-denied codes and trims a
 * bracketed suffix before ShowMessage shows the text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using RemoteMaster;


internal sealed partial class MainForm : Form
{
    /// <summary>
    /// Maps tab page names to the case numbers 0 to 6 used in SwitchTabPage. It is static, so it is
    /// built once, on the first tab switch, and shared by every MainForm instance.
    /// </summary>
    private static Dictionary<string, int> _controlsByTabs;

    private void OpenSelectedItem(object sender, EventArgs e)
    {
        // With nothing selected the method returns before the wait cursor is set, so there is
        // nothing to restore.
        if (lstMain.SelectedItems.Count == 0)
            return;

        try
        {
            // The finally block resets the cursor on every later path, including the early return
            // for a null item and any exception.
            Cursor = Cursors.WaitCursor;
            ListViewItem item = lstMain.SelectedItems[0];
            if (item == null)
                return;

            // ExecutableItem targets show their own properties. Any other target is handled by
            // name through the shared command set, and the list is then refreshed so that changes
            // made in the dialog appear.
            ListEntry entry = (ListEntry)item;
            if (entry.GetTarget() is ExecutableItem)
                entry.GetTarget().ShowProperties();
            else
                appState.GetCommands().Execute(CacheCommands.CacheCommand.ShowProperties, entry.GetTarget().GetName());

            refList();
        }
        catch (Exception ex)
        {
            // Any failure while showing properties or refreshing is reported to the user instead
            // of escaping the event handler.
            ShowError(ex);
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    private void ProcessPendingEvents(object sender, EventArgs e)
    {
        // Runs queued window messages before the status refresh, so other handlers may run inside
        // this call.
        System.Windows.Forms.Application.DoEvents();
        RefreshStatus();
    }

    public static string GetCurrentFilter()
    {
        // The filter is static, so every MainForm instance reads and writes the same value.
        return currentFilter;
    }

    public static void SetCurrentFilter(string value)
    {
        currentFilter = value;
    }

    internal AppState GetStore()
    {
        return appState;
    }

    internal Metadata GetMetadata()
    {
        return _metaData;
    }

    public int GetCounter()
    {
        return MachVer;
    }

    public void ShowError(Exception ex)
    {
        int pos;
        MethodInvoker method = null;
        ErrorInfo info = new ErrorInfo();
        info.Owner = this;

        // Assign Message, Translate if Special Error No.
        info.Message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
        // The check runs on the full message before the bracketed part is cut off, so a code that
        // appears only inside the brackets still sets the flag.
        info.AccessDenied = info.Message.Contains("0x80070005") || info.Message.Contains("0x80041001");

        // Cuts the text from the character before the first '(' onward, which also drops the space
        // in front of it. For example, "Failed (x)" has '(' at index 7, and Remove(6) leaves
        // "Failed". A '(' at index 0 leaves the message unchanged.
        pos = info.Message.IndexOf('(');
        if (pos > 0)
            info.Message = info.Message.Remove(pos - 1);

        // Display it (Make sure it is on UI thread)
        if (this.InvokeRequired)
        {
            // Off the UI thread, the ErrorInfo object shows itself through Invoke, and this method
            // returns before ShowMessage, which runs only on the UI thread.
            if (method == null)
                method = new MethodInvoker(info.Show);

            Invoke(method);
            return;
        }

        ShowMessage(info.Message, info.AccessDenied);
    }

    private void ShowMessage(string message, bool accessDenied)
    {
        if (accessDenied)
        {
            // Access-denied errors put the message into a resource template and add a Help button.
            // The help file is the executable's path with its extension replaced by a string-table
            // value, and it opens at a topic from the string table.
            message = string.Format(LocalizedResources.StringResource226(), message);
            MessageBox.Show(this, message, LocalizedResources.StringResource005(), MessageBoxButtons.OK, MessageBoxIcon.Error,
                MessageBoxDefaultButton.Button1, default(MessageBoxOptions),
                Path.ChangeExtension(Application.ExecutablePath, StringTable.Get(-934052879)),
                HelpNavigator.Topic, StringTable.Get(-934058418));
            return;
        }

        MessageBox.Show(this, message, LocalizedResources.StringResource005(), MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static void ShowAboutBox(object sender)
    {
        AboutForm about = new AboutForm(sender);
        DialogResult result = about.ShowDialog();
        // ShowDialog does not dispose the form once it closes, so the dialog is disposed here.
        about.Dispose();
    }

    private void CheckConnectivity(object sender)
    {
        bool error = false;
        // The 32 'a' characters become a 32-byte ASCII payload for the echo request.
        string computerName = new string('a', 32);
        byte[] buff;
        MethodInvoker method = null;

        // Prepare
        System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
        System.Text.Encoding encoding = System.Text.Encoding.ASCII;
        buff = encoding.GetBytes(computerName);        

        // Check if alive
        int timeout = 3000; // 3 Seconds
        System.Net.NetworkInformation.PingReply reply = null;
        // Send throws for an unresolvable name or a network failure, and the error flag catches
        // that case. Because the check tests error first, reply is never read while it is still
        // null.
        try { reply = ping.Send(appState.GetMachineName(), timeout, buff); }
        catch { error = true; }
        ping.Dispose();
        if (error || reply.Status != System.Net.NetworkInformation.IPStatus.Success)
        {
            // Both Invoke calls block until the UI thread has cleared m_machineLive and shown the
            // warning, and only then is the status refreshed.
            if (method == null)
                method = () =>
                {
                    m_machineLive = null;
                    MessageBox.Show(this, string.Format(LocalizedResources.StringResource225(), appState.GetMachineName()),
                        LocalizedResources.StringResource013(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                };
            this.Invoke(method);
            this.Invoke((MethodInvoker)this.RefreshStatus);
            return;
        }           
    }

    /// <summary>
    /// Pings the target machine forever, about every 5 seconds plus up to 3 seconds of timeout. It
    /// uses the same 32-byte payload as CheckConnectivity.
    /// </summary>
    private void MonitorConnection(object sender)
    {
        int num = 0; // Reconnection counter

        // Async Loop
        while (true)
        {
            // Wait for 5 seconds
            System.Threading.Thread.Sleep(5000);

            // Prepare
            bool error = false;
            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            System.Text.Encoding encoding = System.Text.Encoding.ASCII;

            // Prepare: A 32 length string is sent as the message data
            string computerName = new string('a', 32);
            byte[] buff = encoding.GetBytes(computerName);

            // Check if alive
            int timeout = 3000; // 3 Seconds
            System.Net.NetworkInformation.PingReply reply = null;
            try { reply = ping.Send(appState.GetMachineName(), timeout, buff); }
            catch { error = true; }
            ping.Dispose();
            // A reply starts the count again, so only failures in a row lead to the reconnect message.
            if (!error && reply.Status == System.Net.NetworkInformation.IPStatus.Success)
            {
                num = 0;
                continue;
            }
            // The counter starts at 0, and the post-increment lets failures 1 to 3 pass. The
            // fourth failure in a row finds num equal to 3, so 3 < 3 is false and the reconnect
            // dialog is shown. The counter is then reset, so the next dialog needs four more
            // failures in a row.
            if (num++ < 3)
                continue;

            ReconnectInfo info = new ReconnectInfo();
            info.Owner = this;
            info.MachineName = appState.GetMachineName();
            // The status is refreshed on the UI thread before the reconnect dialog is shown there.
            this.Invoke((MethodInvoker)this.RefreshStatus);
            this.Invoke(new MethodInvoker(info.Show));
            num = 0;
        }
    }

    private void LoadImages()
    {
        // ImageList gives each image an index by its position, so the order of these Add calls
        // sets the index of every image in each list.
        imageList1.Images.Add(LocalizedResources.BitmapResource068());
        imageList1.Images.Add(LocalizedResources.BitmapResource284());
        imageList1.Images.Add(LocalizedResources.BitmapResource311());
        imageList1.Images.Add(LocalizedResources.BitmapResource160());
        imageList1.Images.Add(LocalizedResources.BitmapResource209());
        imageList1.Images.Add(LocalizedResources.BitmapResource351());
        imageList1.Images.Add(LocalizedResources.BitmapResource256());

        imageList2.Images.Add(LocalizedResources.BitmapResource070());
        imageList2.Images.Add(LocalizedResources.BitmapResource222());
        imageList2.Images.Add(LocalizedResources.BitmapResource310());
        imageList2.Images.Add(LocalizedResources.BitmapResource383());
        imageList2.Images.Add(LocalizedResources.BitmapResource215());
        imageList2.Images.Add(LocalizedResources.BitmapResource285());
        imageList2.Images.Add(LocalizedResources.BitmapResource246());
        imageList2.Images.Add(LocalizedResources.BitmapResource382());
        imageList2.Images.Add(LocalizedResources.BitmapResource369());
        imageList2.Images.Add(LocalizedResources.BitmapResource216());
        imageList2.Images.Add(LocalizedResources.BitmapResource250());
        imageList2.Images.Add(LocalizedResources.BitmapResource247());
        imageList2.Images.Add(LocalizedResources.BitmapResource075());
        imageList2.Images.Add(LocalizedResources.BitmapResource078());
        imageList2.Images.Add(LocalizedResources.BitmapResource080());
        imageList2.Images.Add(LocalizedResources.BitmapResource079());
        imageList2.Images.Add(LocalizedResources.BitmapResource083());
        imageList2.Images.Add(LocalizedResources.BitmapResource080());
        imageList2.Images.Add(LocalizedResources.BitmapResource081());
        imageList2.Images.Add(LocalizedResources.BitmapResource084());
        imageList2.Images.Add(LocalizedResources.BitmapResource249());
        imageList2.Images.Add(LocalizedResources.BitmapResource220());
        imageList2.Images.Add(LocalizedResources.BitmapResource004());
        imageList2.Images.Add(LocalizedResources.BitmapResource217());
        imageList2.Images.Add(LocalizedResources.BitmapResource248());

        imageList3.Images.Add(LocalizedResources.BitmapResource221());
        imageList3.Images.Add(LocalizedResources.BitmapResource003());
        imageList3.Images.Add(LocalizedResources.BitmapResource252());
        imageList3.Images.Add(LocalizedResources.BitmapResource001());
        imageList3.Images.Add(LocalizedResources.BitmapResource219());
        imageList3.Images.Add(LocalizedResources.BitmapResource307());

        imageList4.Images.Add(LocalizedResources.BitmapResource332());
        imageList4.Images.Add(LocalizedResources.BitmapResource348());
        imageList4.Images.Add(LocalizedResources.BitmapResource326());
        imageList4.Images.Add(LocalizedResources.BitmapResource320());

        imageList5.Images.Add(LocalizedResources.BitmapResource154());
        imageList5.Images.Add(LocalizedResources.BitmapResource166());
        imageList5.Images.Add(LocalizedResources.BitmapResource153());
        imageList5.Images.Add(LocalizedResources.BitmapResource152());
        imageList5.Images.Add(LocalizedResources.BitmapResource151());

        imageList6.Images.Add(LocalizedResources.BitmapResource373());
        imageList6.Images.Add(LocalizedResources.BitmapResource377());
        imageList6.Images.Add(LocalizedResources.BitmapResource375());
        imageList6.Images.Add(LocalizedResources.BitmapResource209());
        imageList6.Images.Add(LocalizedResources.BitmapResource212());
        imageList6.Images.Add(LocalizedResources.BitmapResource070());

        imageList7.Images.Add(LocalizedResources.BitmapResource351());
        imageList7.Images.Add(LocalizedResources.BitmapResource354());
        imageList7.Images.Add(LocalizedResources.BitmapResource357());

        imageList8.Images.Add(LocalizedResources.BitmapResource256());
        imageList8.Images.Add(LocalizedResources.BitmapResource258());
        imageList8.Images.Add(LocalizedResources.BitmapResource263());
        imageList8.Images.Add(LocalizedResources.BitmapResource264());
        imageList8.Images.Add(LocalizedResources.BitmapResource275());
        imageList8.Images.Add(LocalizedResources.BitmapResource276());
        imageList8.Images.Add(LocalizedResources.BitmapResource261());
        imageList8.Images.Add(LocalizedResources.BitmapResource262());
    }

    Metadata LoadMetadata()
    {
        // The metadata file sits beside the executable and takes its name with the extension
        // "mta". If the file does not exist, the method returns null without raising an error.
        string mtaPath = Path.ChangeExtension(Application.ExecutablePath, "mta");
        if (!File.Exists(mtaPath))
            return null;

        FileStream fileStream = null;

        try
        {
            FileCipher crypt = new FileCipher();
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            fileStream = new FileStream(mtaPath, FileMode.Open);
            byte[] buffer1 = new byte[fileStream.Length];
            fileStream.Read(buffer1, 0, (int)fileStream.Length);

            // The file holds an encrypted stream produced by BinaryFormatter. It is decrypted as a
            // whole, copied into a MemoryStream, and the position is reset to 0 so deserialization
            // starts at the first byte.
            byte[] buffer = crypt.Decrypt(buffer1);
            MemoryStream stream = new MemoryStream();
            stream.Write(buffer, 0, buffer.Length);
            stream.Position = 0;

            // Any failure during the read, decryption or deserialization also yields null, so
            // callers must treat null as no metadata. The finally block closes the file either
            // way.
            return (Metadata)formatter.Deserialize(stream);
        }
        catch (Exception)
        { return null; }
        finally
        {
            if (fileStream != null)
                fileStream.Close();
        }
    }

    private int GetTrialDaysLeft()
    {
        // The trial start is taken as the creation time of the Microsoft\Windows folder under the
        // common application data folder.
        string windowsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Windows");

        DirectoryInfo info = new DirectoryInfo(windowsFolder);
        DateTime now = DateTime.Now;
        TimeSpan span = now - info.CreationTime;

        int numSinceCreation;
        // Clamps the elapsed whole days to the range 0 to 30, so the result is always between 0
        // and 30. For example, 12 days gives 18, 45 days gives 0, and a creation time in the
        // future gives 30.
        if (span.Days > 30)
            numSinceCreation = 30;
        else if (span.Days < 0)
            numSinceCreation = 0;
        else
            numSinceCreation = span.Days;

        int maxLic = 30;
        return maxLic - numSinceCreation;
    }

    private void EnableDoubleBuffering(Control[] comps)
    {
        object[] param = new object[] { ControlStyles.Opaque | ControlStyles.ResizeRedraw |
            ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true };

        // SetStyle is protected on Control, so reflection is the only way to call it on controls
        // this form did not create. Every control in the array gets the four styles set to true.
        System.Reflection.MethodInfo methodInfo =
            typeof(System.Windows.Forms.Control).GetMethod("SetStyle",
                System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.Public);

        foreach (Control item in comps)
            methodInfo.Invoke(item, param);
    }

    private void UpdateTitle()
    {
        string computerName = appState.GetMachineName().ToUpper();
        // When the stored machine name matches the string-table value, the local machine's name is
        // shown in its place.
        if (computerName == StringTable.Get(-934054516))
            computerName = Environment.MachineName.ToUpper();

        // Account Name
        string login = appState.GetAccountName();

        if (string.IsNullOrEmpty(login))
            login = Environment.UserDomainName + '\\' + Environment.UserName;

        Text = string.Format(LocalizedResources.StringResource008(), WinDefender, computerName.ToUpperInvariant(), login);

        // A missing metadata object adds a string-table suffix to the title and leaves picAlertExp
        // as it was. When metadata is present, only the alert picture is hidden.
        if (_metaData == null)
            Text += StringTable.Get(-934058383);
        else
            picAlertExp.Visible = false;
    }

    private void ResizeToText(string text)
    {
        int width;

        // Connect to the graphic element, to calculate the pixel length
        Graphics glyphG = this.CreateGraphics();

        // Calculate the space of the text
        width = (int)glyphG.MeasureString(text, this.Font).Width;

        // Dispose
        glyphG.Dispose();

        // Give it the size of the text, so it covers and no blank space, appears
        summaryLabel.Width = width + 10;
    }

    private void SetControlEnabled(bool enabled)
    {
        this.Enabled = enabled;
    }

    private void RemoveCache(string name)
    {
        // The cached thumbnail is disposed before its entry is removed, so its resources are freed
        // and not just forgotten. A name that is not in the cache does nothing.
        if (thumbnailCache.ContainsKey(name))
        {
            thumbnailCache[name].Dispose();
            thumbnailCache.Remove(name);
        }
    }

    private void CenterControl(ThumbnailControl img, Control container)
    {
        int left = 0;

        Size size = img.GetSize();
        int width = size.Width;

        // The left offset divides by 2.5 instead of 2, so the thumbnail sits to the left of true
        // centre. A client width of 800 and an image width of 300 give 500 / 2.5 = 200. An image
        // at least as wide as the form's client area goes to x = 0. The width is taken from the
        // form, not from the container.
        if (width < this.ClientRectangle.Width)
            left = (int)((this.ClientRectangle.Width - img.GetSize().Width) / 2.5);

        Point loc = new Point(left, container.ClientRectangle.Top + 24);
        img.SetLocation(loc);
    }

    /// <summary>
    /// Change labels for the status bar...
    /// </summary>
    private void SwitchTabPage(TabPage tabPage)
    {
        // Shows any cached summary for this tab, even for names not in the tab table.
        if (summaryCache.ContainsKey(tabPage.Name))
            summaryLabel.Text = summaryCache[tabPage.Name];

        string name = tabPage.Name;
        if (name == null)
            return;

        // The table is built on first use. Every later call reuses it, because it is static.
        if (_controlsByTabs == null) 
        {
            _controlsByTabs = new Dictionary<string, int>(7)
            {
                { StringTable.Get(-934055865), 0 }, { StringTable.Get(-934054474), 1 },
                { StringTable.Get(-934054460), 2 }, { StringTable.Get(-934054443), 3 },
                { StringTable.Get(-934054429), 4 }, { StringTable.Get(-934054531), 5 },
                { StringTable.Get(-934054401), 6 }
            };
        }

        int v;
        // A tab name not in the table gets only the summary update and no toolbar change or data
        // load.
        if (!_controlsByTabs.TryGetValue(name, out v))
            return;

        switch (v)
        {
            // Each case first sets exactly which toolbar items are visible, then loads or
            // refreshes that tab's data. Case 1 drops one cached thumbnail before it reloads the
            // device grid, so a fresh one can be made.
            case 0:
                SetVisibleItems(new List<ToolStripItem> { removeButton, btnView });
                UpdateRemoveButton();
                break;

            case 1:
                SetVisibleItems(new List<ToolStripItem> { btnEnableDevice, btnDisableDevice });
                RemoveCache(StringTable.Get(-934058359));
                LoadDevGrid();
                loadDevice();
                break;

            case 2:
                SetVisibleItems(new List<ToolStripItem>
                {
                    btnWakeMach, btnShutdown,
                    btnRestart, btnLogoff, btnSleep,
                    btnLock, btnUnlock, btnPing
                });
                RefreshProcessList();
                // The empty-list hint depends on the process list as it stands after the refresh
                // just above.
                ShowEmptyHint(lstProcess.Items.Count == 0);
                break;

            case 3:
                SetVisibleItems(new List<ToolStripItem> { btnRefresh });
                loadService();
                toolCM_Click();
                break;

            case 4:
                SetVisibleItems(new List<ToolStripItem>
                {
                    btnRegister, btnUnregister, btnStart, btnStop,
                    btnServiceExtra1, btnServiceExtra2, btnServiceExtra3,
                    btnServiceExtra4, btnServiceExtra5
                });
                UpdateServiceCaption();
                LoadServGrid();
                break;
            
            case 5:
                SetVisibleItems(new List<ToolStripItem> { btnNewFilter, btnNewAction, btnComplianceOption });
                loadComp();
                loadEnforceCompliance();
                break;

            case 6:
                SetVisibleItems(new List<ToolStripItem> { btnSendMaint, btnLogonMaintMd, btnRefreshMaint, btnCopyFile });
                loadMaintAgent();
                refList();
                break;

            default:
                return;
        }
    }

    private void SetVisibleItems(List<ToolStripItem> toolStrips)
    {
        // Every item in toolbottom is set visible or hidden. Items left out of the list are
        // hidden, so each caller must pass the full set it wants shown.
        ToolStripItem[] items = toolbottom;
        for (int i = 0; i < items.Length; i++)
        {
            ToolStripItem value = items[i];
            value.Visible = toolStrips.Contains(value);
        }
    }

    private void OnTabSelected(object sender, TabControlEventArgs e)
    {
        // The refresh timer runs only while tabStatus is selected. Export and the tools menu are
        // enabled on every other tab.
        _refreshTimer.Enabled = e.TabPage == tabStatus;
        exportButton.Enabled = toolsMenu.Enabled = e.TabPage != tabStatus;
        UpdateMenuState();
        // The summary is cleared before SwitchTabPage runs, so tabs with no cached summary show a
        // blank label instead of the previous tab's text.
        summaryLabel.Text = string.Empty;
        SwitchTabPage(e.TabPage);
    }

    /// <summary>
    /// Each Handle...Request method passes its sender and event arguments unchanged to the handler
    /// it calls. This one calls OnCopyAllClick.
    /// </summary>
    private void HandleOpenRequest(object sender, EventArgs e)
    {
        OnCopyAllClick(sender, e);
    }

    private void HandleSaveRequest(object sender, EventArgs e)
    {
        OnSaveClick(sender, e);
    }

    private void HandleRefreshRequest(object sender, EventArgs e)
    {
        OnRefreshClick(sender, e);
    }

    private void HandleCloseRequest(object sender, EventArgs e)
    {
        OnCloseClick(sender, e);
    }

    private void HandleExportRequest(object sender, EventArgs e)
    {
        OnExportClick(sender, e);
    }

    private void HandleImportRequest(object sender, EventArgs e)
    {
        OnImportClick(sender, e);
    }

    private void HandlePrintRequest(object sender, EventArgs e)
    {
        OnPrintClick(sender, e);
    }

    private void HandleResetRequest(object sender, EventArgs e)
    {
        OnResetClick(sender, e);
    }

    private void HandleSearchRequest(object sender, EventArgs e)
    {
        OnSearchClick(sender, e);
    }

    private void HandleFilterRequest(object sender, EventArgs e)
    {
        OnFilterClick(sender, e);
    }

    private void HandleSortRequest(object sender, EventArgs e)
    {
        OnSortClick(sender, e);
    }

    private void HandleCopyRequest(object sender, EventArgs e)
    {
        OnCopyClick(sender, e);
    }

    private void HandleIdleRequest(object sender, EventArgs e)
    {
        // Runs pending window messages and then refreshes the status, through
        // ProcessPendingEvents.
        ProcessPendingEvents(sender, e);
    }
}
