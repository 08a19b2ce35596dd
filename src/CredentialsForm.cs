/*
 * A modal dialog gathers a host, user, domain, password with confirmation and four connection
 * options, then hands them all to the owner's store directory Connect call. OnFieldChanged runs on
 * host, password and confirm edits and on every checkbox change. It keeps "current user" exclusive
 * with "save password" and "auto connect", and enables OK only when a host is entered and both
 * password boxes match. A failed connect shows the error through the owner and leaves the dialog
 * open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class CredentialsForm : Form
{
    private IContainer components;
    private Label hostLabel;
    private TextBox hostTextBox;
    private Label userLabel;
    private TextBox userTextBox;
    private Label domainLabel;
    private TextBox domainTextBox;
    private CheckBox useCurrentUserCheckBox;
    private CheckBox savePasswordCheckBox;
    private CheckBox autoConnectCheckBox;
    private CheckBox logOnlyCheckBox;
    private Label passwordLabel;
    private TextBox passwordTextBox;
    private Label confirmLabel;
    private TextBox confirmTextBox;
    private Button cancelButton;
    private Button okButton;
    private Label separatorLabel;
    private string originalCaption;
    private string originalUserName;
    private string originalHostName;
    private bool domainAccount;
    private bool domainSelected;

    public CredentialsForm()
    {
        InitializeComponent();
    }

    public string GetHostText()
    {
        return hostTextBox.Text;
    }

    public void SetHostText(string svalue)
    {
        hostTextBox.Text = svalue;
    }

    public string GetUserText()
    {
        return userTextBox.Text;
    }

    public void SetUserText(string svalue)
    {
        userTextBox.Text = svalue;
    }

    public string GetDomainText()
    {
        return domainTextBox.Text;
    }

    public void SetDomainText(string svalue)
    {
        domainTextBox.Text = svalue;
    }

    public string GetPasswordText()
    {
        return passwordTextBox.Text;
    }

    public string GetConfirmText()
    {
        return confirmTextBox.Text;
    }

    public bool GetUseCurrentUser()
    {
        return useCurrentUserCheckBox.Checked;
    }

    public void SetUseCurrentUser(bool useCurrentUser)
    {
        useCurrentUserCheckBox.Checked = useCurrentUser;
    }

    public bool GetSavePassword()
    {
        return savePasswordCheckBox.Checked;
    }

    public void SetSavePassword(bool savePassword)
    {
        savePasswordCheckBox.Checked = savePassword;
    }

    public bool GetAutoConnect()
    {
        return autoConnectCheckBox.Checked;
    }

    public void SetAutoConnect(bool autoConnect)
    {
        autoConnectCheckBox.Checked = autoConnect;
    }

    public bool GetLogOnly()
    {
        return logOnlyCheckBox.Checked;
    }

    public void SetLogOnly(bool logOnly)
    {
        logOnlyCheckBox.Checked = logOnly;
    }

    public void SetCaption(string caption)
    {
        Text = caption;
    }

    public void SetOriginalCaption(string caption)
    {
        originalCaption = caption;
    }

    public void SetOriginalUserName(string name)
    {
        originalUserName = name;
    }

    public string GetOriginalHostName()
    {
        return originalHostName;
    }

    public void SetOriginalHostName(string name)
    {
        originalHostName = name;
    }

    public void SetDomainAccount(bool value)
    {
        domainAccount = value;
    }

    public void SetDomainSelected(bool value)
    {
        domainSelected = value;
    }

    /// <summary>
    /// Setting Checked here raises CheckedChanged and re-enters this method, which settles after
    /// one extra pass. For example, with auto connect on, current user is unchecked and disabled,
    /// and save password and auto connect stay enabled.
    /// </summary>
    public void OnFieldChanged(object sender, EventArgs e)
    {
        useCurrentUserCheckBox.Enabled = !GetAutoConnect() && !GetSavePassword();
        if (GetAutoConnect() || GetSavePassword()) useCurrentUserCheckBox.Checked = false;

        savePasswordCheckBox.Enabled = autoConnectCheckBox.Enabled = !GetUseCurrentUser();
        if (GetUseCurrentUser()) savePasswordCheckBox.Checked = autoConnectCheckBox.Checked = false;

        // Two empty password boxes also match, so OK can be enabled with no password as long as
        // the host is not empty.
        okButton.Enabled = !string.IsNullOrEmpty(GetHostText()) && GetPasswordText() == GetConfirmText();
    }

    /// <summary>
    /// The cast sits outside the try, so the dialog must be shown with a MainForm owner or the
    /// click throws before any error handling.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
        MainForm owner = (MainForm)Owner;

        try
        {
            Cursor = Cursors.WaitCursor;

            AppState store = owner.GetStore();

            store.GetDirectory().Connect(GetHostText(), GetPasswordText(), GetUserText(), GetDomainText(), GetUseCurrentUser(), GetSavePassword(), GetAutoConnect(), GetLogOnly());

            // The OK button has no DialogResult of its own, so the dialog closes only when this
            // line is reached after a successful connect.
            DialogResult = DialogResult.OK;
        }
        catch (Exception ex)
        {
            owner.ShowError(ex);
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Options set before showing take precedence: if save password or auto connect is already on,
    /// OnFieldChanged unchecks current user again. The explicit call covers the case where the box
    /// was already checked, so no change event fires, and sets the initial OK state.
    /// </summary>
    private void OnShown(object sender, EventArgs e)
    {
        SetUseCurrentUser(true);
        OnFieldChanged(sender, e);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// The user and domain boxes are not wired to OnFieldChanged, so editing them never changes
    /// whether OK is enabled. The cancel button closes the dialog through its DialogResult.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsForm));
        hostLabel = new Label();
        hostTextBox = new TextBox();
        userLabel = new Label();
        userTextBox = new TextBox();
        domainLabel = new Label();
        domainTextBox = new TextBox();
        useCurrentUserCheckBox = new CheckBox();
        savePasswordCheckBox = new CheckBox();
        autoConnectCheckBox = new CheckBox();
        logOnlyCheckBox = new CheckBox();
        passwordLabel = new Label();
        passwordTextBox = new TextBox();
        confirmLabel = new Label();
        confirmTextBox = new TextBox();
        cancelButton = new Button();
        okButton = new Button();
        separatorLabel = new Label();
        SuspendLayout();
        // 
        // hostLabel
        // 
        resources.ApplyResources(hostLabel, StringTable.dia(-934055134));
        hostLabel.Name = StringTable.dia(-934055134);
        // 
        // hostTextBox
        // 
        resources.ApplyResources(hostTextBox, StringTable.dia(-934057373));
        hostTextBox.Name = StringTable.dia(-934057373);
        hostTextBox.TextChanged += new EventHandler(OnFieldChanged);
        // 
        // userLabel
        // 
        resources.ApplyResources(userLabel, StringTable.dia(-934058881));
        userLabel.Name = StringTable.dia(-934058881);
        // 
        // userTextBox
        // 
        resources.ApplyResources(userTextBox, StringTable.dia(-934057244));
        userTextBox.Name = StringTable.dia(-934057244);
        // 
        // domainLabel
        // 
        resources.ApplyResources(domainLabel, StringTable.dia(-934055089));
        domainLabel.Name = StringTable.dia(-934055089);
        // 
        // domainTextBox
        // 
        resources.ApplyResources(domainTextBox, StringTable.dia(-934055080));
        domainTextBox.Name = StringTable.dia(-934055080);
        // 
        // useCurrentUserCheckBox
        // 
        resources.ApplyResources(useCurrentUserCheckBox, StringTable.dia(-934057230));
        useCurrentUserCheckBox.Name = StringTable.dia(-934057230);
        useCurrentUserCheckBox.UseVisualStyleBackColor = true;
        useCurrentUserCheckBox.CheckedChanged += new EventHandler(OnFieldChanged);
        // 
        // savePasswordCheckBox
        // 
        resources.ApplyResources(savePasswordCheckBox, StringTable.dia(-934057718));
        savePasswordCheckBox.Name = StringTable.dia(-934057718);
        savePasswordCheckBox.UseVisualStyleBackColor = true;
        savePasswordCheckBox.CheckedChanged += new EventHandler(OnFieldChanged);
        // 
        // autoConnectCheckBox
        // 
        resources.ApplyResources(autoConnectCheckBox, StringTable.dia(-934057695));
        autoConnectCheckBox.Name = StringTable.dia(-934057695);
        autoConnectCheckBox.UseVisualStyleBackColor = true;
        autoConnectCheckBox.CheckedChanged += new EventHandler(OnFieldChanged);
        // 
        // logOnlyCheckBox
        // 
        resources.ApplyResources(logOnlyCheckBox, StringTable.dia(-934057660));
        logOnlyCheckBox.Name = StringTable.dia(-934057660);
        logOnlyCheckBox.UseVisualStyleBackColor = true;
        logOnlyCheckBox.CheckedChanged += new EventHandler(OnFieldChanged);
        // 
        // passwordLabel
        // 
        resources.ApplyResources(passwordLabel, StringTable.dia(-934057387));
        passwordLabel.Name = StringTable.dia(-934057387);
        // 
        // passwordTextBox
        // 
        resources.ApplyResources(passwordTextBox, StringTable.dia(-934057401));
        passwordTextBox.Name = StringTable.dia(-934057401);
        passwordTextBox.UseSystemPasswordChar = true;
        passwordTextBox.TextChanged += new EventHandler(OnFieldChanged);
        // 
        // confirmLabel
        // 
        resources.ApplyResources(confirmLabel, StringTable.dia(-934057636));
        confirmLabel.Name = StringTable.dia(-934057636);
        // 
        // confirmTextBox
        // 
        resources.ApplyResources(confirmTextBox, StringTable.dia(-934057611));
        confirmTextBox.Name = StringTable.dia(-934057611);
        confirmTextBox.UseSystemPasswordChar = true;
        confirmTextBox.TextChanged += new EventHandler(OnFieldChanged);
        // 
        // cancelButton
        // 
        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, StringTable.dia(-934055150));
        cancelButton.Name = StringTable.dia(-934055150);
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        resources.ApplyResources(okButton, StringTable.dia(-934055166));
        okButton.Name = StringTable.dia(-934055166);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += new EventHandler(OnOkClick);
        // 
        // separatorLabel
        // 
        separatorLabel.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(separatorLabel, StringTable.dia(-934054976));
        separatorLabel.Name = StringTable.dia(-934054976);
        // 
        // CredentialsForm
        // 
        AcceptButton = okButton;
        resources.ApplyResources(this, StringTable.dia(-934054949));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(separatorLabel);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        Controls.Add(confirmTextBox);
        Controls.Add(confirmLabel);
        Controls.Add(passwordTextBox);
        Controls.Add(passwordLabel);
        Controls.Add(logOnlyCheckBox);
        Controls.Add(autoConnectCheckBox);
        Controls.Add(savePasswordCheckBox);
        Controls.Add(useCurrentUserCheckBox);
        Controls.Add(domainTextBox);
        Controls.Add(domainLabel);
        Controls.Add(userTextBox);
        Controls.Add(userLabel);
        Controls.Add(hostTextBox);
        Controls.Add(hostLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable.dia(-934057590);
        ShowInTaskbar = false;
        Shown += OnShown;
        ResumeLayout(false);
        PerformLayout();
    }
}
