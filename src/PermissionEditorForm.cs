/*
 * Edits a share's properties and its share access list, either creating a new share or updating an
 * existing one. The owner must be a MainForm, whose store supplies the machine name, account
 * lookups and share collection. SetObjectInfo fills the text fields and, through SetAclSource, the
 * entries list and the list view; the two are kept paired through each item's Tag. Selecting an
 * entry loads its mask and type into six allow and deny check boxes, and changing a box writes the
 * mask back to that entry and marks the access list changed. On OK or Apply the entries become
 * management objects: a trustee inside each ACE, and the ACEs inside one descriptor. The read-only
 * flag decides whether the share is updated or created.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using RemoteMaster;

internal sealed class PermissionEditorForm : Form
{
  /// <summary>
  /// Set when entries are removed, added or their boxes change; UpdateShare builds and sends a new
  /// descriptor only when it is true, and otherwise passes a null holder.
  /// </summary>
  private bool aclChanged;

  /// <summary>
  /// Created by OnTabSelected for the security page; UpdateShare reads its security object, then
  /// disposes it and clears this field.
  /// </summary>
  private PermissionsForm permissionsForm;

  private ImageList imageList;

  /// <summary>
  /// True means an existing share. Shown then locks the name and owner boxes and adds no default
  /// entry, and OK calls UpdateShare rather than CreateShare.
  /// </summary>
  private bool readOnly;

  /// <summary>
  /// Set in SetObjectInfo for the four admin share classes; Shown then removes the permissions
  /// page.
  /// </summary>
  private bool adminObject;

  private AclSource aclSource;

  private DeviceRecord objectInfo;

  /// <summary>
  /// Holds the same AccessEntry objects that the list view items carry as Tag, so every removal
  /// must touch both.
  /// </summary>
  private List<AccessEntry> entries = new List<AccessEntry>();

  private System.ComponentModel.IContainer components;

  private Label nameLabel;

  private TextBox nameTextBox;

  private Label ownerLabel;

  private TextBox ownerTextBox;

  private TabControl tabControl;

  private TabPage generalTabPage;

  private TabPage permissionsTabPage;

  private TextBox locationTextBox;

  private Label locationLabel;

  private GroupBox expiryGroupBox;

  private RadioButton expiryRadioButton;

  private RadioButton noExpiryRadioButton;

  private NumericUpDown expiryUpDown;

  private Button applyButton;

  private Button cancelButton;

  private Button okButton;

  private ListView entriesListView;

  private Label entriesLabel;

  private ColumnHeader entryColumnHeader;

  private Button removeButton;

  private Button addButton;

  private Panel permissionsPanel;

  private Label pageLabel3;

  private Label pageLabel1;

  private Label pageLabel2;

  private Label panelLabel3;

  private Label panelLabel1;

  private Label panelLabel2;

  private CheckBox denyReadCheckBox;

  private CheckBox denyChangeCheckBox;

  private CheckBox denyFullCheckBox;

  private CheckBox allowReadCheckBox;

  private CheckBox allowChangeCheckBox;

  private CheckBox allowFullCheckBox;

  private ListView auxListView;

  private TabPage securityTabPage;

  public PermissionEditorForm()
  {
    this.InitializeComponent();
  }

  public ImageList GetImageList()
  {
    return this.imageList;
  }

  /// <summary>
  /// AddEntryItem picks image indices 0, 1, 3, 4 and 5, so the list given here needs at least six
  /// images.
  /// </summary>
  public void SetImageList(ImageList value)
  {
    this.imageList = value;
    this.entriesListView.SmallImageList = this.GetImageList();
  }

  public bool IsReadOnly()
  {
    return this.readOnly;
  }

  public void SetReadOnly(bool value)
  {
    this.readOnly = value;
  }

  public bool IsAdminObject()
  {
    return this.adminObject;
  }

  public void SetAdminObject(bool value)
  {
    this.adminObject = value;
  }

  internal AclSource GetAclSource()
  {
    return this.aclSource;
  }

  /// <summary>
  /// Owner must already be a MainForm, because the store is read here. Each DACL rule becomes an
  /// AccessEntry tagged with the account kind text, or an empty string when the lookup finds no
  /// account. The list is sorted before items are added, so the display follows AccessEntry's own
  /// ordering. Two rules with the same SID string both stay in entries, but only the first gets a
  /// list item.
  /// </summary>
  internal void SetAclSource(AclSource value)
  {
    this.aclSource = value;
    AppState store = ((MainForm)this.Owner).GetStore();
    foreach (AccessRule current in this.aclSource.GetDacl())
    {
      AccountInfo account = AccountLookup.FindAccount(current.GetTrustee().Sid, store.GetMachineName());
      string text = (account != null) ? account.Kind.ToString() : string.Empty;
      this.entries.Add(new AccessEntry(current, text));
    }
    this.entries.Sort();
    foreach (AccessEntry item in this.entries)
    {
      this.AddEntryItem(item);
    }
  }

  internal DeviceRecord GetObjectInfo()
  {
    return this.objectInfo;
  }

  /// <summary>
  /// The name, owner and location setters fire OnInputChanged through TextChanged. SetNoExpiry must
  /// run before SetExpiryValue, because SetExpiryValue returns early while no-expiry is checked. A
  /// missing AllowMaximum is treated as no expiry.
  /// </summary>
  internal void SetObjectInfo(DeviceRecord value)
  {
    this.objectInfo = value;
    this.SetName(this.objectInfo.GetName());
    this.SetOwner(this.objectInfo.GetPath());
    this.SetLocation(this.objectInfo.GetDescription());
    this.SetNoExpiry((this.objectInfo.GetAllowMaximum().HasValue)? this.objectInfo.GetAllowMaximum().Value : true);
    // A missing maximum becomes -1, and the cast to uint turns it into 4294967295; it reaches the
    // up-down only when the limit option is checked.
    this.SetExpiryValue((uint)((this.objectInfo.GetMaximumAllowed().HasValue)? (int)this.objectInfo.GetMaximumAllowed().Value : -1));
    this.SetAdminObject(this.objectInfo.GetShareType() == DeviceClass.DeviceAdmin || this.objectInfo.GetShareType() == DeviceClass.DiskDriveAdmin || this.objectInfo.GetShareType() == DeviceClass.IPCAdmin || this.objectInfo.GetShareType() == DeviceClass.PrintQueueAdmin);
    // With a security descriptor present, the entries come from its DACL; otherwise the single
    // default entry is used.
    if (this.objectInfo.GetShareSecurity() != null)
    {
      this.SetAclSource(this.objectInfo.GetShareSecurity().GetObjectBatch());
      return;
    }
    this.AddDefaultEntry();
  }

  public string GetName()
  {
    return this.nameTextBox.Text;
  }

  public void SetName(string value)
  {
    this.nameTextBox.Text = value;
  }

  public string GetOwner()
  {
    return this.ownerTextBox.Text;
  }

  public void SetOwner(string value)
  {
    this.ownerTextBox.Text = value;
  }

  public string GetLocation()
  {
    return this.locationTextBox.Text;
  }

  public void SetLocation(string value)
  {
    this.locationTextBox.Text = value;
  }

  public bool IsNoExpiry()
  {
    return this.noExpiryRadioButton.Checked;
  }

  public void SetNoExpiry(bool value)
  {
    this.noExpiryRadioButton.Checked = value;
    this.expiryRadioButton.Checked = !value;
  }

  /// <summary>
  /// uint.MaxValue stands for no limit. For example, with the limit option checked and the up-down
  /// at 10, the method returns 10.
  /// </summary>
  public uint GetExpiryValue()
  {
    if (!this.IsNoExpiry())
    {
      return (uint)this.expiryUpDown.Value;
    }
    return uint.MaxValue;
  }

  public void SetExpiryValue(uint value)
  {
    if (this.IsNoExpiry())
    {
      return;
    }
    this.expiryUpDown.Value = (decimal)value;
  }

  /// <summary>
  /// The up-down is enabled only while a limit is chosen.
  /// </summary>
  public void UpdateExpiryControls()
  {
    this.expiryUpDown.Enabled = !this.IsNoExpiry();
    this.noExpiryRadioButton.Checked = this.IsNoExpiry();
  }

  /// <summary>
  /// An entry whose mask is 0 has no box ticked; it is dropped before the list is sent so that no
  /// empty rule is written. The loop walks a copy of the items, so every zero entry goes in one pass.
  /// </summary>
  private void RemoveEmptyEntries()
  {
    foreach (ListViewItem listViewItem in new System.Collections.ArrayList(this.entriesListView.Items))
    {
      AccessEntry entry = listViewItem.Tag as AccessEntry;
      if (entry.Mask == 0)
      {
        listViewItem.Remove();
        this.entries.Remove(entry);
      }
    }
  }

  /// <summary>
  /// Empty entries are dropped first, then one ACE with a trustee is built per remaining entry. The
  /// descriptor carries only the ACE array. After Create the share list is reloaded and the new
  /// name is shown.
  /// </summary>
  private void CreateShare()
  {
    MainForm mainForm = (MainForm)this.Owner;
    // GetExpiryValue already returns uint.MaxValue when there is no expiry, so both branches give
    // the same value.
    uint num = this.IsNoExpiry() ? uint.MaxValue : this.GetExpiryValue();
    this.RemoveEmptyEntries();
    List<ManagementObject> list = new List<ManagementObject>();
    foreach (AccessEntry current in this.entries)
    {
      ManagementClass managementClass = new ManagementClass(StringTable.dia(-934063299));
      ManagementObject managementObject = managementClass.CreateInstance();
      managementObject[StringTable.dia(-934063287)] = current.Domain;
      managementObject[StringTable.dia(-934063270)] = current.Name;
      managementObject[StringTable.dia(-934063263)] = current.Sid;
      managementObject[StringTable.dia(-934063241)] = current.SidLength;
      managementObject[StringTable.dia(-934063225)] = current.SidString;
      ManagementClass managementClass2 = new ManagementClass(StringTable.dia(-934063209));
      ManagementObject managementObject2 = managementClass2.CreateInstance();
      managementObject2[StringTable.dia(-934063193)] = current.Mask;
      managementObject2[StringTable.dia(-934063180)] = current.AceType;
      managementObject2[StringTable.dia(-934063162)] = managementObject;
      // The fourth ACE property is written as 0 for every entry.
      managementObject2[StringTable.dia(-934063160)] = 0;
      list.Add(managementObject2);
    }
    ManagementClass managementClass3 = new ManagementClass(StringTable.dia(-934063141));
    ManagementObject managementObject3 = managementClass3.CreateInstance();
    managementObject3[StringTable.dia(-934063564)] = list.ToArray();
    ManagedObjectHolder holder = new ManagedObjectHolder(managementObject3);
    // The owner box text is passed with the name, the DiskDrive class, the limit and the location
    // text.
    mainForm.GetStore().GetShares().Create(this.GetOwner(), this.GetName(), DeviceClass.DiskDrive, num, this.GetLocation(), holder);
    mainForm.GetStore().GetShares().LoadItems();
    mainForm.ShowShares(this.GetName());
  }

  /// <summary>
  /// Builds an allowed GENERIC_READ entry from a fixed SID byte array; the 12 passed matches the
  /// array's length. If an entry with the same SID string is already listed, AddEntryItem only
  /// selects that item, but entries still receives the new object.
  /// </summary>
  private void AddDefaultEntry()
  {
    AccessEntry entry = new AccessEntry((string)null, StringTable.dia(-934063946), new byte[]
    {
      1,
      1,
      0,
      0,
      0,
      0,
      0,
      1,
      0,
      0,
      0,
      0
    }, 12U, StringTable.dia(-934063943), AccessRule.AceAccessType.AccessAllowed, AccessRule.AccessMask.GENERIC_READ, 0, null);
    this.entries.Add(entry);
    this.AddEntryItem(entry);
  }

  /// <summary>
  /// No expiry maps to uint.MaxValue. Without an ACL change, holder stays null and SetShareInfo
  /// receives no descriptor.
  /// </summary>
  private void UpdateShare()
  {
    MainForm mainForm = (MainForm)this.Owner;
    uint num = uint.MaxValue;
    if (!this.IsNoExpiry())
    {
      num = this.GetExpiryValue();
    }
    ManagedObjectHolder holder = null;
    if (this.aclChanged)
    {
      this.RemoveEmptyEntries();
      List<ManagementObject> list = new List<ManagementObject>();
      foreach (AccessEntry current in this.entries)
      {
        ManagementClass managementClass = new ManagementClass(StringTable.dia(-934063299));
        ManagementObject managementObject = managementClass.CreateInstance();
        managementObject[StringTable.dia(-934063287)] = current.Domain;
        managementObject[StringTable.dia(-934063270)] = current.Name;
        managementObject[StringTable.dia(-934063263)] = current.Sid;
        managementObject[StringTable.dia(-934063241)] = current.SidLength;
        managementObject[StringTable.dia(-934063225)] = current.SidString;
        ManagementClass managementClass2 = new ManagementClass(StringTable.dia(-934063209));
        ManagementObject managementObject2 = managementClass2.CreateInstance();
        managementObject2[StringTable.dia(-934063193)] = current.Mask;
        managementObject2[StringTable.dia(-934063180)] = current.AceType;
        managementObject2[StringTable.dia(-934063162)] = managementObject;
        managementObject2[StringTable.dia(-934063160)] = 0;
        list.Add(managementObject2);
      }
      ManagementClass managementClass3 = new ManagementClass(StringTable.dia(-934063141));
      ManagementObject managementObject3 = managementClass3.CreateInstance();
      // A share without a descriptor gets one holding only the access list, as a new share does.
      if (this.objectInfo.GetShareSecurity() != null)
      {
        // Four properties of the existing descriptor are copied across first, so only the ACE
        // array assigned next replaces what was there.
        managementObject3[StringTable.dia(-934063110)] = this.objectInfo.GetShareSecurity().GetManagementObject()[StringTable.dia(-934063110)];
        managementObject3[StringTable.dia(-934063607)] = this.objectInfo.GetShareSecurity().GetManagementObject()[StringTable.dia(-934063607)];
        managementObject3[StringTable.dia(-934063587)] = this.objectInfo.GetShareSecurity().GetManagementObject()[StringTable.dia(-934063587)];
        managementObject3[StringTable.dia(-934063583)] = this.objectInfo.GetShareSecurity().GetManagementObject()[StringTable.dia(-934063583)];
      }
      managementObject3[StringTable.dia(-934063564)] = list.ToArray();
      holder = new ManagedObjectHolder(managementObject3);
    }
    // Share info is written before folder security, which is sent only if the security page built
    // a PermissionsForm.
    this.objectInfo.SetShareInfo(num, this.GetLocation(), holder);
    if (this.permissionsForm != null)
    {
      this.objectInfo.SetFolderSecurity(this.permissionsForm.BuildSecurityObject());
      this.permissionsForm.Dispose();
      this.permissionsForm = null;
    }
    mainForm.GetStore().GetShares().LoadItems();
    mainForm.ShowShares();
  }

  /// <summary>
  /// Remote accounts, whose domain differs from the store's machine name, are shown qualified as
  /// domain and name and use the second icon set. If an entry with the same key is already listed,
  /// that item is selected instead, and the new item returned is never added.
  /// </summary>
  private ListViewItem AddEntryItem(AccessEntry entry)
  {
    AppState store = ((MainForm)this.Owner).GetStore();
    ListViewItem listViewItem = new ListViewItem();
    if (!string.IsNullOrEmpty(entry.Domain) && string.Compare(entry.Domain, store.GetMachineName(), true) != 0)
    {
      listViewItem.Text = string.Format(StringTable.dia(-934063557), entry.Domain, entry.Name);
      if (entry.Name.EndsWith(StringTable.dia(-934055357)))
      {
        listViewItem.ImageIndex = 5;
      }
      else
      {
        if (string.Compare(entry.Kind, StringTable.dia(-934055407), true) == 0)
        {
          listViewItem.ImageIndex = 1;
        }
        else
        {
          listViewItem.ImageIndex = 4;
        }
      }
    }
    else
    {
      listViewItem.Text = entry.Name;
      if (entry.Name.EndsWith(StringTable.dia(-934055357)))
      {
        listViewItem.ImageIndex = 5;
      }
      else
      {
        if (string.Compare(entry.Kind, StringTable.dia(-934055407), true) == 0)
        {
          listViewItem.ImageIndex = 0;
        }
        else
        {
          listViewItem.ImageIndex = 3;
        }
      }
    }
    listViewItem.Tag = entry;
    // The lookup scans only items already listed, so the new item, which is not yet added, cannot
    // match itself.
    int num = this.FindEntryIndex(entry.SidString);
    if (num != -1)
    {
      this.entriesListView.Items[num].Selected = true;
    }
    else
    {
      this.entriesListView.Items.Add(listViewItem);
    }
    return listViewItem;
  }

  /// <summary>
  /// For an existing share any change enables both OK and Apply. For a new share OK needs a
  /// non-empty name and owner, and Apply stays off.
  /// </summary>
  public void OnInputChanged(object sender, EventArgs e)
  {
    this.UpdateExpiryControls();
    if (this.IsReadOnly())
    {
      this.applyButton.Enabled = (this.okButton.Enabled = true);
    }
    else
    {
      this.okButton.Enabled = (!string.IsNullOrEmpty(this.nameTextBox.Text) && !string.IsNullOrEmpty(this.ownerTextBox.Text));
      this.applyButton.Enabled = false;
    }
  }

  /// <summary>
  /// aclChanged is set only when at least one selected item is removed.
  /// </summary>
  private void OnRemoveClick(object sender, EventArgs e)
  {
    if (this.entriesListView.SelectedItems.Count == 0)
    {
      return;
    }
    foreach (ListViewItem listViewItem in this.entriesListView.SelectedItems)
    {
      listViewItem.Remove();
      this.entries.Remove(listViewItem.Tag as AccessEntry);
      this.aclChanged = true;
    }
    this.OnInputChanged(null, null);
  }

  /// <summary>
  /// For an existing share with Apply disabled, OK closes without saving, since nothing changed
  /// after the last Apply. DialogResult is set only when no exception occurs, so an error keeps the
  /// dialog open.
  /// </summary>
  private void OnOkClick(object sender, EventArgs e)
  {
    MainForm mainForm = (MainForm)this.Owner;
    try
    {
      this.Cursor = Cursors.WaitCursor;
      if (this.IsReadOnly())
      {
        if (this.applyButton.Enabled)
        {
          this.UpdateShare();
        }
      }
      else
      {
        this.CreateShare();
      }
      base.DialogResult = DialogResult.OK;
    }
    catch (Exception ex)
    {
      mainForm.ShowError(ex);
    }
    finally
    {
      this.Cursor = Cursors.Default;
    }
  }

  /// <summary>
  /// Apply is disabled afterwards, so a following OK does not send the same changes again.
  /// </summary>
  private void OnApplyClick(object sender, EventArgs e)
  {
    MainForm mainForm = (MainForm)this.Owner;
    try
    {
      this.Cursor = Cursors.WaitCursor;
      this.UpdateShare();
      mainForm.GetStore().GetShares().LoadItems();
      mainForm.ShowShares();
      this.applyButton.Enabled = false;
    }
    catch (Exception ex)
    {
      mainForm.ShowError(ex);
    }
    finally
    {
      this.Cursor = Cursors.Default;
    }
  }

  /// <summary>
  /// The security page is filled only once, guarded by its control count. If the folder security
  /// holder is null nothing is added, and a later selection tries again. The PermissionsForm is
  /// embedded as a child control by clearing TopLevel and removing its border.
  /// </summary>
  private void OnTabSelected(object sender, TabControlEventArgs e)
  {
    TabPage tabPage = e.TabPage;
    if (tabPage == this.permissionsTabPage)
    {
      if (this.entriesListView.Items.Count != 0)
      {
        this.entriesListView.Select();
      }
      return;
    }
    if (e.TabPage == this.securityTabPage && this.securityTabPage.Controls.Count == 0)
    {
      try
      {
        this.Cursor = Cursors.WaitCursor;
        ManagedObjectHolder holder = this.objectInfo.GetFolderSecurity();
        if (holder != null)
        {
          this.permissionsForm = new PermissionsForm(holder);
          this.permissionsForm.Owner = this.Owner;
          this.permissionsForm.SetIconList(this.imageList);
          this.permissionsForm.FormBorderStyle = FormBorderStyle.None;
          this.permissionsForm.TopLevel = false;
          this.securityTabPage.Controls.Add(this.permissionsForm);
          this.permissionsForm.Show();
        }
      }
      catch (Exception ex)
      {
        ((MainForm)this.Owner).ShowError(ex);
      }
      finally
      {
        this.Cursor = Cursors.Default;
      }
    }
  }

  /// <summary>
  /// Keeps the boxes consistent: ticking a higher right ticks the lower ones in the same column and
  /// clears the other column, and unticking a lower right unticks the higher ones. Setting boxes
  /// here fires this handler again, so the cascade finishes through recursion; each step only moves
  /// toward a settled state. A box set to indeterminate only shows an entry whose mask no box
  /// stands for, so it changes nothing.
  /// </summary>
  private void OnPermissionCheckedChanged(object sender, EventArgs e)
  {
    // The sender is assumed to be one of the six permission boxes.
    CheckBox checkBox = sender as CheckBox;
    if (checkBox.CheckState == CheckState.Indeterminate)
    {
      return;
    }
    string name;
    // Names are compared in this order with the Name values set in InitializeComponent: allow
    // full, allow change, allow read, deny full, deny change, deny read.
    if ((name = checkBox.Name) != null)
    {
      if (!(name == StringTable.dia(-934056809)))
      {
        if (!(name == StringTable.dia(-934056837)))
        {
          if (!(name == StringTable.dia(-934056851)))
          {
            if (!(name == StringTable.dia(-934056450)))
            {
              if (!(name == StringTable.dia(-934056477)))
              {
                if (name == StringTable.dia(-934056494))
                {
                  if (checkBox.Checked)
                  {
                    this.ClearAllowChecks();
                  }
                  else
                  {
                    this.denyFullCheckBox.Checked = (this.denyChangeCheckBox.Checked = false);
                  }
                }
              }
              else
              {
                if (checkBox.Checked)
                {
                  this.ClearAllowChecks();
                  this.denyReadCheckBox.Checked = true;
                }
                else
                {
                  this.denyFullCheckBox.Checked = false;
                }
              }
            }
            else
            {
              if (checkBox.Checked)
              {
                this.ClearAllowChecks();
                this.denyChangeCheckBox.Checked = (this.denyReadCheckBox.Checked = true);
              }
            }
          }
          else
          {
            if (checkBox.Checked)
            {
              this.ClearDenyChecks();
            }
            else
            {
              this.allowFullCheckBox.Checked = (this.allowChangeCheckBox.Checked = false);
            }
          }
        }
        else
        {
          if (checkBox.Checked)
          {
            this.ClearDenyChecks();
            this.allowReadCheckBox.Checked = true;
          }
          else
          {
            this.allowFullCheckBox.Checked = false;
          }
        }
      }
      else
      {
        if (checkBox.Checked)
        {
          this.ClearDenyChecks();
          this.allowChangeCheckBox.Checked = (this.allowReadCheckBox.Checked = true);
        }
      }
    }
    // Each nested call raised by the cascade also reaches this point. For example, ticking allow
    // change clears the deny boxes and ticks allow read, and the inner call for allow read also
    // marks the change and writes the mask.
    this.aclChanged = true;
    this.OnInputChanged(null, null);
    this.ApplyPermissionToSelection();
  }

  /// <summary>
  /// In each column the highest ticked box chooses the mask, and the deny column is checked after
  /// the allow column, so a tick there wins. For example, allow change and read ticked give
  /// AccessAllowed with GENERIC_MODIFY. With no box ticked, the mask becomes 0 and the type is left
  /// unchanged; RemoveEmptyEntries then drops the entry on save.
  /// </summary>
  private void ApplyPermissionToSelection()
  {
    if (this.entriesListView.SelectedItems.Count != 0)
    {
      AccessEntry entry = this.entriesListView.SelectedItems[0].Tag as AccessEntry;
      bool anyChecked = false;
      if (this.allowFullCheckBox.Checked)
      {
        entry.AceType = AccessRule.AceAccessType.AccessAllowed;
        entry.Mask = AccessRule.AccessMask.GENERIC_FULL;
        anyChecked = true;
      }
      else
      {
        if (this.allowChangeCheckBox.Checked)
        {
          entry.AceType = AccessRule.AceAccessType.AccessAllowed;
          entry.Mask = AccessRule.AccessMask.GENERIC_MODIFY;
          anyChecked = true;
        }
        else
        {
          if (this.allowReadCheckBox.Checked)
          {
            entry.AceType = AccessRule.AceAccessType.AccessAllowed;
            entry.Mask = AccessRule.AccessMask.GENERIC_READ;
            anyChecked = true;
          }
        }
      }
      if (this.denyFullCheckBox.Checked)
      {
        entry.AceType = AccessRule.AceAccessType.AccessDenied;
        entry.Mask = AccessRule.AccessMask.GENERIC_FULL;
        anyChecked = true;
      }
      else
      {
        if (this.denyChangeCheckBox.Checked)
        {
          entry.AceType = AccessRule.AceAccessType.AccessDenied;
          entry.Mask = AccessRule.AccessMask.GENERIC_MODIFY;
          anyChecked = true;
        }
        else
        {
          if (this.denyReadCheckBox.Checked)
          {
            entry.AceType = AccessRule.AceAccessType.AccessDenied;
            entry.Mask = AccessRule.AccessMask.GENERIC_READ;
            anyChecked = true;
          }
        }
      }
      if (!anyChecked)
      {
        entry.Mask = 0;
      }
    }
  }

  private void ClearAllowChecks()
  {
    this.allowFullCheckBox.Checked = (this.allowChangeCheckBox.Checked = (this.allowReadCheckBox.Checked = false));
  }

  /// <summary>
  /// Used when a selected allowed entry's mask matches none of the three masks.
  /// </summary>
  private void SetAllowIndeterminate()
  {
    this.allowFullCheckBox.CheckState = (this.allowChangeCheckBox.CheckState = (this.allowReadCheckBox.CheckState = CheckState.Indeterminate));
  }

  private void ClearDenyChecks()
  {
    this.denyFullCheckBox.Checked = (this.denyChangeCheckBox.Checked = (this.denyReadCheckBox.Checked = false));
  }

  private void SetDenyIndeterminate()
  {
    this.denyFullCheckBox.CheckState = (this.denyChangeCheckBox.CheckState = (this.denyReadCheckBox.CheckState = CheckState.Indeterminate));
  }

  /// <summary>
  /// A linear scan by SID string with ordinal equality, returning -1 when nothing matches. Every
  /// item's Tag must be an AccessEntry.
  /// </summary>
  private int FindEntryIndex(string key)
  {
    foreach (ListViewItem listViewItem in this.entriesListView.Items)
    {
      if ((listViewItem.Tag as AccessEntry).SidString == key)
      {
        return listViewItem.Index;
      }
    }
    return -1;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
    {
      this.components.Dispose();
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Selecting an entry ticks the box matching its mask and type, which fires
  /// OnPermissionCheckedChanged; a mask that matches no box shows that column as indeterminate. The
  /// Add handler resolves each account picked in the object picker through the directory, or else
  /// by SID. It skips accounts without a SID string and adds new ones with allowed read access.
  /// Shown locks the name and owner for existing shares, removes the security page, and drops the
  /// permissions page for admin shares. It then adds a default entry for new shares and disables
  /// OK, Apply and Remove until the input changes.
  /// </summary>
  private void InitializeComponent()
  {
    System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(PermissionEditorForm));
    this.nameLabel = new Label();
    this.nameTextBox = new TextBox();
    this.ownerLabel = new Label();
    this.ownerTextBox = new TextBox();
    this.tabControl = new TabControl();
    this.generalTabPage = new TabPage();
    this.expiryGroupBox = new GroupBox();
    this.expiryUpDown = new NumericUpDown();
    this.expiryRadioButton = new RadioButton();
    this.noExpiryRadioButton = new RadioButton();
    this.locationTextBox = new TextBox();
    this.locationLabel = new Label();
    this.permissionsTabPage = new TabPage();
    this.entriesListView = new ListView();
    this.entryColumnHeader = new ColumnHeader();
    this.permissionsPanel = new Panel();
    this.denyReadCheckBox = new CheckBox();
    this.denyChangeCheckBox = new CheckBox();
    this.denyFullCheckBox = new CheckBox();
    this.allowReadCheckBox = new CheckBox();
    this.allowChangeCheckBox = new CheckBox();
    this.allowFullCheckBox = new CheckBox();
    this.panelLabel1 = new Label();
    this.panelLabel2 = new Label();
    this.panelLabel3 = new Label();
    this.auxListView = new ListView();
    this.pageLabel1 = new Label();
    this.pageLabel2 = new Label();
    this.pageLabel3 = new Label();
    this.removeButton = new Button();
    this.addButton = new Button();
    this.entriesLabel = new Label();
    this.securityTabPage = new TabPage();
    this.applyButton = new Button();
    this.cancelButton = new Button();
    this.okButton = new Button();
    this.tabControl.SuspendLayout();
    this.generalTabPage.SuspendLayout();
    this.expiryGroupBox.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)this.expiryUpDown).BeginInit();
    this.permissionsTabPage.SuspendLayout();
    this.permissionsPanel.SuspendLayout();
    base.SuspendLayout();
    componentResourceManager.ApplyResources(this.nameLabel, StringTable.dia(-934054266));
    this.nameLabel.Name = StringTable.dia(-934054266);
    componentResourceManager.ApplyResources(this.nameTextBox, StringTable.dia(-934054293));
    this.nameTextBox.Name = StringTable.dia(-934054293);
    this.nameTextBox.TextChanged += new EventHandler(this.OnInputChanged);
    componentResourceManager.ApplyResources(this.ownerLabel, StringTable.dia(-934063925));
    this.ownerLabel.Name = StringTable.dia(-934063925);
    componentResourceManager.ApplyResources(this.ownerTextBox, StringTable.dia(-934063897));
    this.ownerTextBox.Name = StringTable.dia(-934063897);
    this.ownerTextBox.TextChanged += new EventHandler(this.OnInputChanged);
    this.tabControl.Controls.Add(this.generalTabPage);
    this.tabControl.Controls.Add(this.permissionsTabPage);
    this.tabControl.Controls.Add(this.securityTabPage);
    componentResourceManager.ApplyResources(this.tabControl, StringTable.dia(-934063885));
    this.tabControl.Name = StringTable.dia(-934063885);
    this.tabControl.SelectedIndex = 0;
    this.tabControl.Selected += new TabControlEventHandler(this.OnTabSelected);
    this.generalTabPage.Controls.Add(this.expiryGroupBox);
    this.generalTabPage.Controls.Add(this.locationTextBox);
    this.generalTabPage.Controls.Add(this.locationLabel);
    this.generalTabPage.Controls.Add(this.ownerLabel);
    this.generalTabPage.Controls.Add(this.ownerTextBox);
    this.generalTabPage.Controls.Add(this.nameLabel);
    this.generalTabPage.Controls.Add(this.nameTextBox);
    componentResourceManager.ApplyResources(this.generalTabPage, StringTable.dia(-934055865));
    this.generalTabPage.Name = StringTable.dia(-934055865);
    this.generalTabPage.UseVisualStyleBackColor = true;
    this.expiryGroupBox.Controls.Add(this.expiryUpDown);
    this.expiryGroupBox.Controls.Add(this.expiryRadioButton);
    this.expiryGroupBox.Controls.Add(this.noExpiryRadioButton);
    componentResourceManager.ApplyResources(this.expiryGroupBox, StringTable.dia(-934062325));
    this.expiryGroupBox.Name = StringTable.dia(-934062325);
    this.expiryGroupBox.TabStop = false;
    componentResourceManager.ApplyResources(this.expiryUpDown, StringTable.dia(-934062311));
    this.expiryUpDown.Minimum = new decimal(new int[]
    {
      1,
      0,
      0,
      0
    });
    this.expiryUpDown.Name = StringTable.dia(-934062311);
    this.expiryUpDown.Value = new decimal(new int[]
    {
      1,
      0,
      0,
      0
    });
    this.expiryUpDown.ValueChanged += new EventHandler(this.OnInputChanged);
    componentResourceManager.ApplyResources(this.expiryRadioButton, StringTable.dia(-934062284));
    this.expiryRadioButton.Name = StringTable.dia(-934062284);
    this.expiryRadioButton.UseVisualStyleBackColor = true;
    componentResourceManager.ApplyResources(this.noExpiryRadioButton, StringTable.dia(-934062260));
    this.noExpiryRadioButton.Checked = true;
    this.noExpiryRadioButton.Name = StringTable.dia(-934062260);
    this.noExpiryRadioButton.TabStop = true;
    this.noExpiryRadioButton.UseVisualStyleBackColor = true;
    this.noExpiryRadioButton.CheckedChanged += new EventHandler(this.OnInputChanged);
    componentResourceManager.ApplyResources(this.locationTextBox, StringTable.dia(-934055080));
    this.locationTextBox.Name = StringTable.dia(-934055080);
    this.locationTextBox.TextChanged += new EventHandler(this.OnInputChanged);
    componentResourceManager.ApplyResources(this.locationLabel, StringTable.dia(-934055089));
    this.locationLabel.Name = StringTable.dia(-934055089);
    this.permissionsTabPage.Controls.Add(this.entriesListView);
    this.permissionsTabPage.Controls.Add(this.permissionsPanel);
    this.permissionsTabPage.Controls.Add(this.auxListView);
    this.permissionsTabPage.Controls.Add(this.pageLabel1);
    this.permissionsTabPage.Controls.Add(this.pageLabel2);
    this.permissionsTabPage.Controls.Add(this.pageLabel3);
    this.permissionsTabPage.Controls.Add(this.removeButton);
    this.permissionsTabPage.Controls.Add(this.addButton);
    this.permissionsTabPage.Controls.Add(this.entriesLabel);
    componentResourceManager.ApplyResources(this.permissionsTabPage, StringTable.dia(-934062247));
    this.permissionsTabPage.Name = StringTable.dia(-934062247);
    this.permissionsTabPage.UseVisualStyleBackColor = true;
    this.entriesListView.Columns.AddRange(new ColumnHeader[]
    {
      this.entryColumnHeader
    });
    this.entriesListView.FullRowSelect = true;
    this.entriesListView.HeaderStyle = ColumnHeaderStyle.None;
    this.entriesListView.HideSelection = false;
    componentResourceManager.ApplyResources(this.entriesListView, StringTable.dia(-934056224));
    this.entriesListView.MultiSelect = false;
    this.entriesListView.Name = StringTable.dia(-934056224);
    this.entriesListView.UseCompatibleStateImageBehavior = false;
    this.entriesListView.View = View.Details;
    this.entriesListView.ItemSelectionChanged += delegate(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      bool hasSelection = this.entriesListView.SelectedItems.Count != 0;
      this.removeButton.Enabled = hasSelection;
      if (hasSelection)
      {
        this.permissionsPanel.Enabled = true;
        AccessEntry entry = this.entriesListView.SelectedItems[0].Tag as AccessEntry;
        switch (entry.Mask)
        {
        case AccessRule.AccessMask.GENERIC_MODIFY:
          if (entry.AceType == AccessRule.AceAccessType.AccessAllowed)
          {
            this.allowChangeCheckBox.Checked = true;
          }
          else if (entry.AceType == AccessRule.AceAccessType.AccessDenied)
          {
            this.denyChangeCheckBox.Checked = true;
          }
          break;
        case AccessRule.AccessMask.GENERIC_READ:
          if (entry.AceType == AccessRule.AceAccessType.AccessAllowed)
          {
            this.allowReadCheckBox.Checked = true;
          }
          else if (entry.AceType == AccessRule.AceAccessType.AccessDenied)
          {
            this.denyReadCheckBox.Checked = true;
          }
          break;
        case AccessRule.AccessMask.GENERIC_FULL:
          if (entry.AceType == AccessRule.AceAccessType.AccessAllowed)
          {
            this.allowFullCheckBox.Checked = true;
          }
          else if (entry.AceType == AccessRule.AceAccessType.AccessDenied)
          {
            this.denyFullCheckBox.Checked = true;
          }
          break;
        default:
          if (entry.AceType == AccessRule.AceAccessType.AccessAllowed)
          {
            this.ClearDenyChecks();
            this.SetAllowIndeterminate();
          }
          else if (entry.AceType == AccessRule.AceAccessType.AccessDenied)
          {
            this.ClearAllowChecks();
            this.SetDenyIndeterminate();
          }
          break;
        }
      }
      else
      {
        this.ClearAllowChecks();
        this.ClearDenyChecks();
        this.permissionsPanel.Enabled = false;
      }
    };
    componentResourceManager.ApplyResources(this.entryColumnHeader, StringTable.dia(-934056196));
    this.permissionsPanel.BackColor = SystemColors.Window;
    this.permissionsPanel.Controls.Add(this.denyReadCheckBox);
    this.permissionsPanel.Controls.Add(this.denyChangeCheckBox);
    this.permissionsPanel.Controls.Add(this.denyFullCheckBox);
    this.permissionsPanel.Controls.Add(this.allowReadCheckBox);
    this.permissionsPanel.Controls.Add(this.allowChangeCheckBox);
    this.permissionsPanel.Controls.Add(this.allowFullCheckBox);
    this.permissionsPanel.Controls.Add(this.panelLabel1);
    this.permissionsPanel.Controls.Add(this.panelLabel2);
    this.permissionsPanel.Controls.Add(this.panelLabel3);
    componentResourceManager.ApplyResources(this.permissionsPanel, StringTable.dia(-934056593));
    this.permissionsPanel.Name = StringTable.dia(-934056593);
    componentResourceManager.ApplyResources(this.denyReadCheckBox, StringTable.dia(-934056494));
    this.denyReadCheckBox.Name = StringTable.dia(-934056494);
    this.denyReadCheckBox.UseVisualStyleBackColor = true;
    this.denyReadCheckBox.CheckedChanged += new EventHandler(this.OnPermissionCheckedChanged);
    componentResourceManager.ApplyResources(this.denyChangeCheckBox, StringTable.dia(-934056477));
    this.denyChangeCheckBox.Name = StringTable.dia(-934056477);
    this.denyChangeCheckBox.UseVisualStyleBackColor = true;
    this.denyChangeCheckBox.CheckedChanged += new EventHandler(this.OnPermissionCheckedChanged);
    componentResourceManager.ApplyResources(this.denyFullCheckBox, StringTable.dia(-934056450));
    this.denyFullCheckBox.Name = StringTable.dia(-934056450);
    this.denyFullCheckBox.UseVisualStyleBackColor = true;
    this.denyFullCheckBox.CheckedChanged += new EventHandler(this.OnPermissionCheckedChanged);
    componentResourceManager.ApplyResources(this.allowReadCheckBox, StringTable.dia(-934056851));
    this.allowReadCheckBox.Name = StringTable.dia(-934056851);
    this.allowReadCheckBox.UseVisualStyleBackColor = true;
    this.allowReadCheckBox.CheckedChanged += new EventHandler(this.OnPermissionCheckedChanged);
    componentResourceManager.ApplyResources(this.allowChangeCheckBox, StringTable.dia(-934056837));
    this.allowChangeCheckBox.Name = StringTable.dia(-934056837);
    this.allowChangeCheckBox.UseVisualStyleBackColor = true;
    this.allowChangeCheckBox.CheckedChanged += new EventHandler(this.OnPermissionCheckedChanged);
    componentResourceManager.ApplyResources(this.allowFullCheckBox, StringTable.dia(-934056809));
    this.allowFullCheckBox.Name = StringTable.dia(-934056809);
    this.allowFullCheckBox.UseVisualStyleBackColor = true;
    this.allowFullCheckBox.CheckedChanged += new EventHandler(this.OnPermissionCheckedChanged);
    componentResourceManager.ApplyResources(this.panelLabel1, StringTable.dia(-934056717));
    this.panelLabel1.Name = StringTable.dia(-934056717);
    componentResourceManager.ApplyResources(this.panelLabel2, StringTable.dia(-934063355));
    this.panelLabel2.Name = StringTable.dia(-934063355);
    componentResourceManager.ApplyResources(this.panelLabel3, StringTable.dia(-934063339));
    this.panelLabel3.Name = StringTable.dia(-934063339);
    componentResourceManager.ApplyResources(this.auxListView, StringTable.dia(-934056696));
    this.auxListView.Name = StringTable.dia(-934056696);
    this.auxListView.UseCompatibleStateImageBehavior = false;
    componentResourceManager.ApplyResources(this.pageLabel1, StringTable.dia(-934056668));
    this.pageLabel1.Name = StringTable.dia(-934056668);
    componentResourceManager.ApplyResources(this.pageLabel2, StringTable.dia(-934056650));
    this.pageLabel2.Name = StringTable.dia(-934056650);
    componentResourceManager.ApplyResources(this.pageLabel3, StringTable.dia(-934056647));
    this.pageLabel3.Name = StringTable.dia(-934056647);
    componentResourceManager.ApplyResources(this.removeButton, StringTable.dia(-934054992));
    this.removeButton.Name = StringTable.dia(-934054992);
    this.removeButton.UseVisualStyleBackColor = true;
    this.removeButton.Click += new EventHandler(this.OnRemoveClick);
    componentResourceManager.ApplyResources(this.addButton, StringTable.dia(-934054993));
    this.addButton.Name = StringTable.dia(-934054993);
    this.addButton.UseVisualStyleBackColor = true;
    this.addButton.Click += delegate(object sender, EventArgs e)
    {
      MainForm mainForm = (MainForm)this.Owner;
      AppState store = mainForm.GetStore();
      ObjectPickerDialog picker = new ObjectPickerDialog();
      picker.SetUplevelFilter((PickerFlag)39);
      picker.SetNativeModeFilter((PickerFlag)51);
      picker.SetDownlevelFilter((PickerFlag)51);
      picker.SetScopeTypes(PickerOptions.TargetComputer | PickerOptions.UplevelJoinedDomain | PickerOptions.DownlevelJoinedDomain | PickerOptions.EnterpriseDomain | PickerOptions.GlobalCatalog | PickerOptions.ExternalUplevelDomain | PickerOptions.ExternalDownlevelDomain);
      bool isDomain = false;
      if (store.GetComputers().GetAllInstances()[0].GetIsDomain().HasValue)
      {
        isDomain = store.GetComputers().GetAllInstances()[0].GetIsDomain().Value;
      }
      picker.SetStartingScopeTypes(isDomain ? PickerOptions.UplevelJoinedDomain : PickerOptions.TargetComputer);
      picker.SetMultiSelect(true);
      picker.SetTargetComputer(store.GetMachineName().ToUpper());
      try
      {
        if (picker.ShowDialog(this) == DialogResult.OK)
        {
          LookupItem[] array = picker.GetSelection();
          if (array != null)
          {
            LookupItem[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
              LookupItem item = array2[i];
              string text = store.GetDirectory().ResolvePath(item.GetName(), item.GetPath());
              string text2 = DirectoryEntryWrapper.GetDomainFromPath(text);
              string text3 = DirectoryEntryWrapper.GetNameFromPath(text);
              string key = string.IsNullOrEmpty(text2) ? text3 : (text2 + StringTable.dia(-934055384) + text3);
              AccountInfo account = store.GetDirectory().FindAccount(key);
              AccessEntry entry = null;
              if (account == null)
              {
                string text4 = AccessEntry.GetSidFromName(text3);
                if (!string.IsNullOrEmpty(text4))
                {
                  byte[] sid = AccountLookup.TextToSid(text4);
                  account = AccountLookup.FindAccount(sid, store.GetMachineName());
                }
              }
              if (account != null)
              {
                entry = new AccessEntry(account.Domain, account.Name, account.Sid, (uint)account.Sid.Length, account.SidString, AccessRule.AceAccessType.AccessAllowed, AccessRule.AccessMask.GENERIC_READ, 0, account.Kind.ToString());
              }
              else
              {
                AccountDetails details = store.GetDirectory().FindByName(text3);
                if (string.IsNullOrEmpty(details.GetSidString()))
                {
                  continue;
                }
                entry = new AccessEntry(details, AccessRule.AceAccessType.AccessAllowed, AccessRule.AccessMask.GENERIC_READ, 0);
              }
              if (this.FindEntryIndex(entry.SidString) == -1) this.entries.Add(entry);
              ListViewItem listViewItem = this.AddEntryItem(entry);
              listViewItem.Selected = true;
              this.OnInputChanged(null, null);
            }
          }
          this.entriesListView.Select();
          this.aclChanged = true;
        }
      }
      catch (Exception ex)
      {
        mainForm.ShowError(ex);
      }
      finally
      {
        picker.Dispose();
      }
    };
    componentResourceManager.ApplyResources(this.entriesLabel, StringTable.dia(-934056622));
    this.entriesLabel.Name = StringTable.dia(-934056622);
    componentResourceManager.ApplyResources(this.securityTabPage, StringTable.dia(-934062219));
    this.securityTabPage.Name = StringTable.dia(-934062219);
    this.securityTabPage.UseVisualStyleBackColor = true;
    componentResourceManager.ApplyResources(this.applyButton, StringTable.dia(-934055926));
    this.applyButton.Name = StringTable.dia(-934055926);
    this.applyButton.UseVisualStyleBackColor = true;
    this.applyButton.Click += new EventHandler(this.OnApplyClick);
    this.cancelButton.DialogResult = DialogResult.Cancel;
    componentResourceManager.ApplyResources(this.cancelButton, StringTable.dia(-934055150));
    this.cancelButton.Name = StringTable.dia(-934055150);
    this.cancelButton.UseVisualStyleBackColor = true;
    componentResourceManager.ApplyResources(this.okButton, StringTable.dia(-934055907));
    this.okButton.Name = StringTable.dia(-934055907);
    this.okButton.UseVisualStyleBackColor = true;
    this.okButton.Click += new EventHandler(this.OnOkClick);
    base.AcceptButton = this.okButton;
    componentResourceManager.ApplyResources(this, StringTable.dia(-934054949));
    base.AutoScaleMode = AutoScaleMode.Font;
    base.CancelButton = this.cancelButton;
    base.Controls.Add(this.okButton);
    base.Controls.Add(this.cancelButton);
    base.Controls.Add(this.applyButton);
    base.Controls.Add(this.tabControl);
    base.FormBorderStyle = FormBorderStyle.FixedDialog;
    base.MaximizeBox = false;
    base.MinimizeBox = false;
    base.Name = StringTable.dia(-934062206);
    base.ShowInTaskbar = false;
    base.Shown += delegate(object sender, EventArgs e)
    {
      this.nameTextBox.ReadOnly = (this.ownerTextBox.ReadOnly = this.IsReadOnly());
      this.tabControl.TabPages.Remove(this.securityTabPage);
      if (this.IsAdminObject())
      {
        this.tabControl.TabPages.Remove(this.permissionsTabPage);
      }
      this.permissionsPanel.Enabled = (this.entriesListView.SelectedItems.Count != 0);
      if (!this.IsReadOnly())
      {
        this.AddDefaultEntry();
      }
      this.UpdateExpiryControls();
      this.applyButton.Enabled = (this.okButton.Enabled = (this.removeButton.Enabled = false));
    };
    this.tabControl.ResumeLayout(false);
    this.generalTabPage.ResumeLayout(false);
    this.generalTabPage.PerformLayout();
    this.expiryGroupBox.ResumeLayout(false);
    this.expiryGroupBox.PerformLayout();
    ((System.ComponentModel.ISupportInitialize)this.expiryUpDown).EndInit();
    this.permissionsTabPage.ResumeLayout(false);
    this.permissionsTabPage.PerformLayout();
    this.permissionsPanel.ResumeLayout(false);
    this.permissionsPanel.PerformLayout();
    base.ResumeLayout(false);
  }
}
