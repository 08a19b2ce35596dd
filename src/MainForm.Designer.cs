using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RemoteMaster;

internal sealed partial class MainForm : Form
{
    private static string currentFilter;

    private IContainer components;
    private AppState appState;
    private Metadata _metaData;
    private int MachVer;
    private string WinDefender;
    private bool? m_machineLive;
    private System.Threading.Thread monitor;

    private Dictionary<string, BackgroundWorker> workers = new Dictionary<string, BackgroundWorker>();
    private bool allWorkersDone;
    private Dictionary<string, string> summaryCache = new Dictionary<string, string>();
    private Dictionary<string, ThumbnailControl> thumbnailCache = new Dictionary<string, ThumbnailControl>();

    /// <summary>Columns of the process list, in order.</summary>
    private List<ColumnKind2> processColumns = new List<ColumnKind2>
    {
        ColumnKind2.Name, ColumnKind2.Id, ColumnKind2.CategoryId, ColumnKind2.ItemType,
        ColumnKind2.Source, ColumnKind2.EventLog, ColumnKind2.Message
    };

    /// <summary>Image index of the process rows.</summary>
    private int processImageIndex;

    /// <summary>Columns of the event log list, in order.</summary>
    private List<ColumnKind> logColumns = new List<ColumnKind>
    {
        ColumnKind.Type, ColumnKind.Date, ColumnKind.Time, ColumnKind.Source,
        ColumnKind.Category, ColumnKind.EventCode, ColumnKind.User, ColumnKind.Message
    };

    /// <summary>Paging state of each event log, by name.</summary>
    private Dictionary<string, HostState> logStates = new Dictionary<string, HostState>();

    private ScanResult processResult;
    private StatusReporter statusReporter;
    private BackgroundWorker processWorker;
    private BackgroundWorker logWorker;
    private Timer _refreshTimer;

    private ImageList imageList1, imageList2, imageList3, imageList4, imageList5, imageList6, imageList7, imageList8;
    private ToolStrip topStrip, pageStrip, processStrip, logStrip;
    private ToolStripDropDownButton fileMenu, toolsMenu;
    private ToolStripButton exportButton, refreshButton;
    private ToolStripItem[] toolbottom;
    private ToolStripButton removeButton, btnView, btnEnableDevice, btnDisableDevice;
    private ToolStripButton btnWakeMach, btnShutdown, btnRestart, btnLogoff, btnSleep, btnLock, btnUnlock, btnPing;
    private ToolStripButton btnRefresh, btnRegister, btnUnregister, btnStart, btnStop;
    private ToolStripButton btnServiceExtra1, btnServiceExtra2, btnServiceExtra3, btnServiceExtra4, btnServiceExtra5;
    private ToolStripButton btnNewFilter, btnNewAction, btnComplianceOption;
    private ToolStripButton btnSendMaint, btnLogonMaintMd, btnRefreshMaint, btnCopyFile;
    private ToolStripButton endProcessButton, processPropertiesButton, previousPageButton, nextPageButton;
    private ToolStripComboBox logCombo;
    private TabControl tabs;
    private TabPage libraryTab, sharesTab, tabStatus, logTab, servicesTab, complianceTab, maintenanceTab;
    private ListView itemList, shareList, lstProcess, logList, serviceList, lstMain;
    private Label emptyHint;
    private ContextMenuStrip processMenu, logMenu;
    private ToolStripMenuItem endProcessMenuItem, priorityMenuItem;
    private StatusStrip statusStrip;
    private ToolStripStatusLabel summaryLabel, pathLabel, statusCaption, statusValue, picAlertExp;

    public MainForm()
    {
        InitializeComponent();
        LoadImages();
        _metaData = LoadMetadata();
        appState = new AppState(_metaData);
        CreateProcessColumns();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();

        base.Dispose(disposing);
    }

    private static ToolStripButton PageButton(string name, string text)
    {
        return new ToolStripButton(text) { Name = name, Visible = false };
    }

    private static ListView DetailsList(string name, ImageList images)
    {
        return new ListView { Name = name, Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, SmallImageList = images };
    }

    private static TabPage Page(int id, string text, int image, params Control[] controls)
    {
        TabPage page = new TabPage(text) { Name = StringTable.Get(id), ImageIndex = image };
        page.Controls.AddRange(controls);
        return page;
    }

    private void InitializeComponent()
    {
        components = new Container();
        imageList1 = new ImageList(components);
        imageList2 = new ImageList(components);
        imageList3 = new ImageList(components);
        imageList4 = new ImageList(components);
        imageList5 = new ImageList(components);
        imageList6 = new ImageList(components);
        imageList7 = new ImageList(components);
        imageList8 = new ImageList(components);

        // commands of the window
        fileMenu = new ToolStripDropDownButton("File");
        fileMenu.DropDownItems.Add("Open", null, HandleOpenRequest);
        fileMenu.DropDownItems.Add("Save", null, HandleSaveRequest);
        fileMenu.DropDownItems.Add("Import", null, HandleImportRequest);
        fileMenu.DropDownItems.Add("Print", null, HandlePrintRequest);
        fileMenu.DropDownItems.Add("Close", null, HandleCloseRequest);
        refreshButton = new ToolStripButton("Refresh", null, HandleRefreshRequest);
        exportButton = new ToolStripButton("Export", null, HandleExportRequest);
        toolsMenu = new ToolStripDropDownButton("Tools");
        toolsMenu.DropDownItems.Add("Connection properties...", null, (sender, e) => EditProperties());
        toolsMenu.DropDownItems.Add("Copy", null, HandleCopyRequest);
        toolsMenu.DropDownItems.Add("Search", null, HandleSearchRequest);
        toolsMenu.DropDownItems.Add("Filter", null, HandleFilterRequest);
        toolsMenu.DropDownItems.Add("Sort", null, HandleSortRequest);
        toolsMenu.DropDownItems.Add("Reset", null, HandleResetRequest);
        topStrip = new ToolStrip();
        topStrip.Items.AddRange(new ToolStripItem[] { fileMenu, refreshButton, exportButton, toolsMenu });

        // commands of the pages; SwitchTabPage shows those of the selected page
        removeButton = PageButton("removeButton", "Remove");
        btnView = PageButton("btnView", "View");
        btnEnableDevice = PageButton("btnEnableDevice", "New share...");
        btnEnableDevice.Click += OnNewShareClick;
        btnDisableDevice = PageButton("btnDisableDevice", "Disable");
        btnWakeMach = PageButton("btnWakeMach", "Wake");
        btnShutdown = PageButton("btnShutdown", "Shut down");
        btnRestart = PageButton("btnRestart", "Restart");
        btnLogoff = PageButton("btnLogoff", "Log off");
        btnSleep = PageButton("btnSleep", "Sleep");
        btnLock = PageButton("btnLock", "Lock");
        btnUnlock = PageButton("btnUnlock", "Unlock");
        btnPing = PageButton("btnPing", "Ping");
        btnRefresh = PageButton("btnRefresh", "Refresh");
        btnRefresh.Click += HandleRefreshRequest;
        btnRegister = PageButton("btnRegister", "Register");
        btnUnregister = PageButton("btnUnregister", "Unregister");
        btnStart = PageButton("btnStart", "Start");
        btnStart.Click += OnStartServiceClick;
        btnStop = PageButton("btnStop", "Stop");
        btnStop.Click += OnStopServiceClick;
        btnServiceExtra1 = PageButton("btnServiceExtra1", "Extra 1");
        btnServiceExtra2 = PageButton("btnServiceExtra2", "Extra 2");
        btnServiceExtra3 = PageButton("btnServiceExtra3", "Extra 3");
        btnServiceExtra4 = PageButton("btnServiceExtra4", "Extra 4");
        btnServiceExtra5 = PageButton("btnServiceExtra5", "Extra 5");
        btnNewFilter = PageButton("btnNewFilter", "New filter");
        btnNewAction = PageButton("btnNewAction", "New action");
        btnComplianceOption = PageButton("btnComplianceOption", "Options");
        btnSendMaint = PageButton("btnSendMaint", "Send");
        btnLogonMaintMd = PageButton("btnLogonMaintMd", "Log on");
        btnRefreshMaint = PageButton("btnRefreshMaint", "Refresh");
        btnCopyFile = PageButton("btnCopyFile", "Copy file");
        toolbottom = new ToolStripItem[]
        {
            removeButton, btnView, btnEnableDevice, btnDisableDevice, btnWakeMach, btnShutdown, btnRestart,
            btnLogoff, btnSleep, btnLock, btnUnlock, btnPing, btnRefresh, btnRegister, btnUnregister, btnStart,
            btnStop, btnServiceExtra1, btnServiceExtra2, btnServiceExtra3, btnServiceExtra4, btnServiceExtra5,
            btnNewFilter, btnNewAction, btnComplianceOption, btnSendMaint, btnLogonMaintMd, btnRefreshMaint, btnCopyFile
        };
        pageStrip = new ToolStrip { Dock = DockStyle.Bottom };
        pageStrip.Items.AddRange(toolbottom);

        // summary page
        itemList = DetailsList("itemList", imageList2);
        itemList.Columns.Add("Item", 220);
        itemList.Columns.Add("Value", 560);
        itemList.SelectedIndexChanged += (sender, e) => UpdateRemoveButton();

        // shares page
        shareList = DetailsList("shareList", imageList7);
        shareList.Columns.Add("Name", 150);
        shareList.Columns.Add("Path", 250);
        shareList.Columns.Add("Description", 300);
        shareList.ItemActivate += OnShareActivate;

        // processes page
        endProcessMenuItem = new ToolStripMenuItem("End process", null, OnEndProcessClick);
        priorityMenuItem = new ToolStripMenuItem("Change priority") { Name = "Miw-AllProcessList-MenuStrip-ChangePriority" };
        foreach (PriorityClass priority in new[] { PriorityClass.RealTime, PriorityClass.High, PriorityClass.AboveNormal, PriorityClass.Normal, PriorityClass.BelowNormal, PriorityClass.Idle })
        {
            priorityMenuItem.DropDownItems.Add(new ToolStripMenuItem(priority.ToString(), null, OnChangePriorityClick, "Miw-AllProcessList-MenuStrip-ChangePriority-Pri-" + priority));
        }
        processMenu = new ContextMenuStrip(components);
        processMenu.Items.AddRange(new ToolStripItem[] { endProcessMenuItem, priorityMenuItem });
        processMenu.Opening += OnProcessMenuOpening;
        endProcessButton = new ToolStripButton("End process", null, OnEndProcessClick) { Enabled = false };
        processPropertiesButton = new ToolStripButton("Properties") { Enabled = false };
        processStrip = new ToolStrip();
        processStrip.Items.AddRange(new ToolStripItem[] { endProcessButton, processPropertiesButton });
        lstProcess = DetailsList("lstProcess", imageList6);
        lstProcess.MultiSelect = false;
        lstProcess.ContextMenuStrip = processMenu;
        lstProcess.SelectedIndexChanged += (sender, e) => UpdateProcessButtons();
        emptyHint = new Label { Text = "No processes to show.", Dock = DockStyle.Top, Visible = false };
        processWorker = new BackgroundWorker();
        processWorker.DoWork += OnProcessWorkerDoWork;
        processWorker.RunWorkerCompleted += OnProcessWorkerCompleted;
        _refreshTimer = new Timer(components) { Interval = 5000 };
        _refreshTimer.Tick += OnRefreshTimerTick;

        // event log page
        logCombo = new ToolStripComboBox("logCombo") { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        logCombo.SelectedIndexChanged += (sender, e) => LoadSystemLog();
        previousPageButton = new ToolStripButton("Previous page", null, OnPreviousPageClick) { Enabled = false };
        nextPageButton = new ToolStripButton("Next page", null, (sender, e) => ShowNextLogPage()) { Enabled = false };
        logStrip = new ToolStrip();
        logStrip.Items.AddRange(new ToolStripItem[] { logCombo, previousPageButton, nextPageButton });
        logMenu = new ContextMenuStrip(components);
        logMenu.Items.Add("Details", null, OnLogItemActivate);
        logMenu.Items.Add("Cancel", null, OnCancelLogClick);
        logMenu.Opening += OnLogMenuOpening;
        logList = DetailsList("logList", imageList5);
        logList.MultiSelect = false;
        foreach (ColumnKind kind in logColumns)
            logList.Columns.Add(kind.ToString(), kind == ColumnKind.Message ? 400 : 90);
        logList.ContextMenuStrip = logMenu;
        logList.ItemActivate += OnLogItemActivate;
        logWorker = new BackgroundWorker { WorkerSupportsCancellation = true };

        // services page
        serviceList = DetailsList("serviceList", imageList4);
        serviceList.Columns.Add("Name", 150);
        serviceList.Columns.Add("Display name", 300);
        serviceList.Columns.Add("State", 100);
        serviceList.Columns.Add("Start mode", 100);

        // last page
        lstMain = DetailsList("lstMain", imageList8);
        lstMain.Columns.Add("Name", 300);
        lstMain.ItemActivate += OpenSelectedItem;

        libraryTab = Page(-934055865, "Summary", 0, itemList);
        sharesTab = Page(-934054474, "Shares", 1, shareList);
        tabStatus = Page(-934054460, "Processes", 2, lstProcess, emptyHint, processStrip);
        logTab = Page(-934054443, "Event logs", 3, logList, logStrip);
        servicesTab = Page(-934054429, "Services", 4, serviceList);
        complianceTab = Page(-934054531, "Compliance", 5);
        maintenanceTab = Page(-934054401, "Maintenance", 6, lstMain);
        tabs = new TabControl { Dock = DockStyle.Fill, ImageList = imageList1 };
        tabs.TabPages.AddRange(new[] { libraryTab, sharesTab, tabStatus, logTab, servicesTab, complianceTab, maintenanceTab });
        tabs.Selected += OnTabSelected;

        // status bar
        summaryLabel = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        pathLabel = new ToolStripStatusLabel();
        statusCaption = new ToolStripStatusLabel();
        statusValue = new ToolStripStatusLabel();
        picAlertExp = new ToolStripStatusLabel(LocalizedResources.BitmapResource167());
        statusStrip = new StatusStrip();
        statusStrip.Items.AddRange(new ToolStripItem[] { summaryLabel, pathLabel, statusCaption, statusValue, picAlertExp });
        statusReporter = new StatusReporter(statusCaption, statusValue);

        SuspendLayout();
        Controls.Add(tabs);
        Controls.Add(pageStrip);
        Controls.Add(statusStrip);
        Controls.Add(topStrip);
        ClientSize = new System.Drawing.Size(900, 600);
        StartPosition = FormStartPosition.CenterScreen;
        Activated += HandleIdleRequest;
        Shown += OnMainShown;
        ResumeLayout(false);
        PerformLayout();
    }
}
