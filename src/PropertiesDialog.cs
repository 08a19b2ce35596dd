/*
 * Shows a modal properties dialog where the user edits a text value and writes it back as the
 * description of the owner's first operating-system item. Every handler casts Owner to MainForm,
 * so the dialog needs a MainForm owner. On Shown, Apply is disabled; any text change enables it
 * again. Both Apply and OK call Apply(), and errors go to MainForm.ShowError. Reconnect opens a
 * CredentialsForm filled from the first computer and, on OK, rewrites the source, target and name
 * labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.Windows.Forms;

sealed class PropertiesDialog : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonApply;
    private System.Windows.Forms.Label labelLogin;
    private System.Windows.Forms.TextBox textLogin;
    private System.Windows.Forms.Label labelStatus;
    private System.Windows.Forms.Label labelD;
    private System.Windows.Forms.Label labelC;
    private System.Windows.Forms.Label labelB;
    private System.Windows.Forms.Button buttonReconnect;
    private System.Windows.Forms.Label labelV;
    private System.Windows.Forms.Label labelZ;
    private System.Windows.Forms.PictureBox picture2;
    private System.Windows.Forms.TabControl tabPage1;
    private System.Windows.Forms.TabPage tabPage2;

    public PropertiesDialog()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesDialog));
        this.buttonOk = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.buttonApply = new System.Windows.Forms.Button();
        this.labelLogin = new System.Windows.Forms.Label();
        this.textLogin = new System.Windows.Forms.TextBox();
        this.labelStatus = new System.Windows.Forms.Label();
        this.labelD = new System.Windows.Forms.Label();
        this.labelC = new System.Windows.Forms.Label();
        this.labelB = new System.Windows.Forms.Label();
        this.buttonReconnect = new System.Windows.Forms.Button();
        labelV = new System.Windows.Forms.Label();
        labelZ = new System.Windows.Forms.Label();
        tabPage1 = new System.Windows.Forms.TabControl();
        tabPage2 = new System.Windows.Forms.TabPage();
        this.picture2 = new System.Windows.Forms.PictureBox();
        this.tabPage1.SuspendLayout();
        this.tabPage2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picture2)).BeginInit();
        this.SuspendLayout();
        // 
        // buttonOk
        // 
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.UseVisualStyleBackColor = true;
        this.buttonOk.Click += new System.EventHandler(this.OnButtonOkClick);
        // 
        // buttonCancel
        // 
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        // 
        // buttonApply
        // 
        resources.ApplyResources(this.buttonApply, "buttonApply");
        this.buttonApply.Name = "buttonApply";
        this.buttonApply.UseVisualStyleBackColor = true;
        this.buttonApply.Click += new System.EventHandler(this.OnButtonApplyClick);
        // 
        // labelLogin
        // 
        resources.ApplyResources(this.labelLogin, "labelLogin");
        this.labelLogin.Name = "labelLogin";
        // 
        // textLogin
        // 
        resources.ApplyResources(this.textLogin, "textLogin");
        this.textLogin.Name = "textLogin";
        this.textLogin.TextChanged += new System.EventHandler(delegate(object sender, EventArgs e) { buttonApply.Enabled = true; });
        // 
        // labelStatus
        // 
        resources.ApplyResources(this.labelStatus, "labelStatus");
        this.labelStatus.Name = "labelStatus";
        // 
        // labelD
        // 
        resources.ApplyResources(this.labelD, "labelD");
        this.labelD.Name = "labelD";
        // 
        // labelC
        // 
        resources.ApplyResources(this.labelC, "labelC");
        this.labelC.Name = "labelC";
        // 
        // labelB
        // 
        resources.ApplyResources(this.labelB, "labelB");
        this.labelB.Name = "labelB";
        // 
        // buttonReconnect
        // 
        resources.ApplyResources(this.buttonReconnect, "buttonReconnect");
        this.buttonReconnect.Name = "buttonReconnect";
        this.buttonReconnect.UseVisualStyleBackColor = true;
        this.buttonReconnect.Click += new System.EventHandler(delegate(object sender, EventArgs e)
        {
            MainForm main = (MainForm)Owner;

            CredentialsForm credentials = new CredentialsForm();
            String caption = main.GetStore().GetComputers().GetFirstInstance().GetFqdn().ToLower();
            credentials.SetCaption(caption);
            credentials.SetOriginalCaption(caption);

            if (main.GetStore().GetComputers().GetFirstInstance().GetIsDomain().Value)
            {
                credentials.SetDomainAccount(true);
                credentials.SetDomainSelected(true);
                String login = main.GetStore().GetComputers().GetFirstInstance().GetLogin();
                credentials.SetUserText(login);
                credentials.SetOriginalUserName(login);
                credentials.SetHostText(string.Empty);
            }
            else
            {
                credentials.SetDomainAccount(false);
                credentials.SetDomainSelected(false);
                String hostName = main.GetStore().GetComputers().GetFirstInstance().GetHostName();
                credentials.SetHostText(hostName);
                credentials.SetOriginalHostName(hostName);
                credentials.SetUserText(string.Empty);
            }

            try
            {
                if (credentials.ShowDialog(main) == DialogResult.OK)
                {
                    if (main.GetStore().GetComputers().GetFirstInstance().GetIsDomain().Value)
                    {
                        SetSourceText(LocalizedResources.StringResource076() + Strings.Colon);
                        SetTargetText(main.GetStore().GetComputers().GetFirstInstance().GetLogin());
                        SetNameValue(String.Format(Strings.Domain2, main.GetStore().GetComputers().GetFirstInstance().GetFqdn(), main.GetStore().GetComputers().GetFirstInstance().GetLogin()).ToLower());
                    }
                    else
                    {
                        SetSourceText(LocalizedResources.StringResource384() + Strings.Colon);
                        SetTargetText(main.GetStore().GetComputers().GetFirstInstance().GetHostName());
                        SetNameValue(main.GetStore().GetComputers().GetFirstInstance().GetFqdn());
                    }

                    if (main.GetStore().IsProfessional())
                    {
                        if (String.Compare(credentials.GetOriginalHostName(), credentials.GetHostText(), true) != 0)
                        {
                            labelD.Text += String.Format(Strings.ViaTwoHopLoginEquals, credentials.GetOriginalHostName());
                        }

                        labelZ.Visible = true;
                        picture2.Visible = true;
                    }
                }
            }
            catch (Exception exception)
            {
                main.ShowError(exception);
            }
        });
        // 
        // labelV
        // 
        resources.ApplyResources(labelV, "labelV");
        labelV.Name = "labelV";
        // 
        // labelZ
        // 
        resources.ApplyResources(labelZ, "labelZ");
        labelZ.Name = "labelZ";
        // 
        // tabPage1
        // 
        tabPage1.Controls.Add(tabPage2);
        resources.ApplyResources(tabPage1, "tabPage1");
        tabPage1.Name = "tabPage1";
        tabPage1.SelectedIndex = 0;
        // 
        // tabPage2
        // 
        tabPage2.Controls.Add(this.buttonReconnect);
        tabPage2.Controls.Add(this.labelB);
        tabPage2.Controls.Add(labelV);
        tabPage2.Controls.Add(this.labelC);
        tabPage2.Controls.Add(this.picture2);
        tabPage2.Controls.Add(this.labelD);
        tabPage2.Controls.Add(labelZ);
        tabPage2.Controls.Add(this.labelStatus);
        tabPage2.Controls.Add(this.labelLogin);
        tabPage2.Controls.Add(this.textLogin);
        resources.ApplyResources(tabPage2, "tabPage2");
        tabPage2.Name = "tabPage2";
        tabPage2.UseVisualStyleBackColor = true;
        // 
        // picture2
        // 
        picture2.Image = LocalizedResources.BitmapResource167();
        resources.ApplyResources(picture2, "picture2");
        picture2.Name = "picture2";
        picture2.TabStop = false;
        // 
        // PropertiesDialog
        // 
        AcceptButton = buttonOk;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        Controls.Add(tabPage1);
        Controls.Add(this.buttonApply);
        Controls.Add(this.buttonCancel);
        Controls.Add(this.buttonOk);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FU";
        ShowInTaskbar = false;
        Shown += new System.EventHandler(delegate(object sender, EventArgs e)
        {
            MainForm main = (MainForm)Owner;
            textLogin.Focus();
            buttonApply.Enabled = false;

            if (main.GetStore().IsProfessional())
            {
                labelZ.Visible = true;
                picture2.Visible = true;
            }
        });
        tabPage1.ResumeLayout(false);
        tabPage2.ResumeLayout(false);
        tabPage2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picture2)).EndInit();
        this.ResumeLayout(false);

    }

    public String GetInputText()
    {
        return textLogin.Text;
    }

    public void SetInputText(String login)
    {
        textLogin.Text = login;
    }

    public String GetNameValue()
    {
        return labelD.Text;
    }

    public void SetNameValue(String text)
    {
        labelD.Text = text;
    }

    public String GetSourceText()
    {
        return labelC.Text;
    }

    public void SetSourceText(String text)
    {
        labelC.Text = text;
    }

    public String GetTargetText()
    {
        return labelB.Text;
    }

    public void SetTargetText(String text)
    {
        labelB.Text = text;
    }

    /// <summary>
    /// This is true after any text change and becomes false again once Apply succeeds or the dialog
    /// is shown.
    /// </summary>
    public Boolean IsApplyEnabled()
    {
        return buttonApply.Enabled;
    }

    public void ResetDisplay()
    {
        // This uses the first operating-system item's product name, so the owner's store must
        // already hold one.
        MainForm main = (MainForm)Owner;
        {
            labelB.Text = String.Empty;
            labelC.Enabled = labelB.Enabled = labelV.Enabled = buttonReconnect.Enabled = false;
            // The notice is added with +=, so each call adds it to the existing text again.
            labelV.Text += Strings.NotEnoughPrivileges + String.Format(LocalizedResources.StringResource230(), main.GetStore().GetOperatingSystems().GetFirstItem().GetProductName() + Strings.WindowsInstallerPackage);
        }
    }

    private void OnButtonApplyClick(object sender, EventArgs e)
    {
        MainForm main = (MainForm)Owner;
        try
        {
            Apply();

            // Apply is disabled only after Apply() returns, so a failed write leaves the button
            // enabled for a retry.
            buttonApply.Enabled = false;
        }
        catch (Exception exception)
        {
            main.ShowError(exception);
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    private void OnButtonOkClick(object sender, EventArgs e)
    {
        MainForm main = (MainForm)Owner;
        try
        {
            Apply();

            // Setting DialogResult closes the modal dialog, but only when Apply() did not throw,
            // so an error keeps it open.
            DialogResult = DialogResult.OK;
        }
        catch (Exception exception)
        {
            main.ShowError(exception);
        }
    }

    private void Apply()
    {
        MainForm main = (MainForm)Owner;

        String login = GetInputText();
        // Nothing is written when the text equals the current description, for example when it was
        // left unchanged.
        if (login != main.GetStore().GetOperatingSystems().GetFirstItem().GetDescription())
        {
            // With read-only access, the attempted change is written to the audit log instead of
            // being saved.
            if (main.GetStore().GetOperatingSystems().GetFirstItem().HasAccess(AccessControl.AccessLevel.ReadOnly))
            {
                main.GetStore().GetAuditLog().Append(String.Format(Strings.LogFileTryingToChangeRemoteMasterCredentials, GetInputText()));
            }
            else
            {
                main.GetStore().GetOperatingSystems().GetFirstItem().SetDescription(GetInputText());
            }
        }
    }
}
