/*
 * Shows the access entries of a held security descriptor and lets the user edit one entry at a
 * time through a grid of allow and deny check boxes. On load it reads the DACL, looks up each
 * trustee through the owner MainForm's store, wraps each rule in an AccessEntry and adds one list
 * row per SID string, with rules that share a SID sharing a row. Selecting a row turns that
 * entry's mask and inheritance flags into ticks. A user tick runs cascade rules between the boxes,
 * notifies the enclosing PermissionEditorForm and rebuilds the entry's mask. BuildSecurityObject
 * then turns the whole entry list into a new WMI security descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Resources;
using System.Windows.Forms;

namespace RemoteMaster
{
	internal sealed class PermissionsForm : Form
	{
		private IContainer components;
		private ListView permissionsListView;
		private ColumnHeader headerColumn;
		private ListView settingsListView;
		private Label permissionsLabel;
		private Label settingsLabel;
		private Label principalsLabel;
		private Button removeButton;
		private Button addButton;
		private Label hintLabel;
		private Panel checkBoxPanel;
		private CheckBox denyFolderReadCheckBox;
		private CheckBox denyModifyCheckBox;
		private CheckBox denyFullControlCheckBox;
		private CheckBox allowFolderReadCheckBox;
		private CheckBox allowModifyCheckBox;
		private CheckBox allowFullControlCheckBox;
		private Label rowLabel5;
		private Label inheritanceLabel;
		private Label permissionsHeaderLabel;
		private CheckBox denyReadCheckBox;
		private CheckBox allowReadCheckBox;
		private Label rowLabel1;
		private CheckBox denyListCheckBox;
		private CheckBox allowListCheckBox;
		private Label rowLabel2;
		private CheckBox denyFolderWriteCheckBox;
		private CheckBox allowFolderWriteCheckBox;
		private Label rowLabel4;
		private CheckBox denySpecialCheckBox;
		private CheckBox allowSpecialCheckBox;
		private Label rowLabel3;
		/// <summary>
		/// Source descriptor: its DACL fills the list on load, and its owner, group, SACL and
		/// control flags are copied into the rebuilt descriptor.
		/// </summary>
		private ManagedObjectHolder securityObject;
		/// <summary>
		/// Every entry read on load, in DACL order. List rows hold references to these same
		/// objects, so edits made through a row reach BuildSecurityObject.
		/// </summary>
		private List<AccessEntry> entries = new List<AccessEntry>();
		/// <summary>
		/// Set by every box change that gets past the isLoading guard.
		/// </summary>
		private bool isDirty;
		/// <summary>
		/// Raised while OnPermissionSelectionChanged sets boxes from an entry, so the
		/// CheckedChanged events this causes do not run the cascade or rebuild the mask.
		/// </summary>
		private bool isLoading;
		private ImageList iconList;

		/// <summary>
		/// The holder is not read here; OnFormLoad and BuildSecurityObject use it later.
		/// </summary>
		public PermissionsForm(ManagedObjectHolder holder)
		{
			InitializeComponent();
			securityObject = holder;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Text, position and size of each control come from the resource file under the name given
		/// to ApplyResources. All fourteen allow and deny boxes share OnCheckBoxChanged, which
		/// tells them apart by the Name strings set here, such as "chkAllow6" for the full control
		/// box.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PermissionsForm));
			permissionsListView = new ListView();
			headerColumn = new ColumnHeader();
			settingsListView = new ListView();
			permissionsLabel = new Label();
			settingsLabel = new Label();
			principalsLabel = new Label();
			removeButton = new Button();
			addButton = new Button();
			hintLabel = new Label();
			checkBoxPanel = new Panel();
			denyReadCheckBox = new CheckBox();
			denyListCheckBox = new CheckBox();
			denySpecialCheckBox = new CheckBox();
			denyFolderWriteCheckBox = new CheckBox();
			denyFolderReadCheckBox = new CheckBox();
			denyModifyCheckBox = new CheckBox();
			denyFullControlCheckBox = new CheckBox();
			allowReadCheckBox = new CheckBox();
			allowListCheckBox = new CheckBox();
			allowSpecialCheckBox = new CheckBox();
			allowFolderWriteCheckBox = new CheckBox();
			allowFolderReadCheckBox = new CheckBox();
			allowModifyCheckBox = new CheckBox();
			allowFullControlCheckBox = new CheckBox();
			rowLabel1 = new Label();
			rowLabel2 = new Label();
			rowLabel3 = new Label();
			rowLabel4 = new Label();
			rowLabel5 = new Label();
			inheritanceLabel = new Label();
			permissionsHeaderLabel = new Label();
			checkBoxPanel.SuspendLayout();
			SuspendLayout();
			permissionsListView.AccessibleDescription = null;
			permissionsListView.AccessibleName = null;
			resources.ApplyResources(permissionsListView, "lstviewPermissions");
			permissionsListView.BackgroundImage = null;
			permissionsListView.Columns.AddRange(new ColumnHeader[1] { headerColumn });
			permissionsListView.Font = null;
			permissionsListView.FullRowSelect = true;
			permissionsListView.HeaderStyle = ColumnHeaderStyle.None;
			permissionsListView.HideSelection = false;
			permissionsListView.MultiSelect = false;
			permissionsListView.Name = "lstviewPermissions";
			permissionsListView.UseCompatibleStateImageBehavior = false;
			permissionsListView.View = View.Details;
			permissionsListView.SelectedIndexChanged += OnPermissionSelectionChanged;
			resources.ApplyResources(headerColumn, "clmHeader");
			settingsListView.AccessibleDescription = null;
			settingsListView.AccessibleName = null;
			resources.ApplyResources(settingsListView, "lstviewSettings");
			settingsListView.BackgroundImage = null;
			settingsListView.Font = null;
			settingsListView.Name = "lstviewSettings";
			settingsListView.UseCompatibleStateImageBehavior = false;
			permissionsLabel.AccessibleDescription = null;
			permissionsLabel.AccessibleName = null;
			resources.ApplyResources(permissionsLabel, "lblPermissions");
			permissionsLabel.Font = null;
			permissionsLabel.Name = "lblPermissions";
			settingsLabel.AccessibleDescription = null;
			settingsLabel.AccessibleName = null;
			resources.ApplyResources(settingsLabel, "lblSettings");
			settingsLabel.Font = null;
			settingsLabel.Name = "lblSettings";
			principalsLabel.AccessibleDescription = null;
			principalsLabel.AccessibleName = null;
			resources.ApplyResources(principalsLabel, "boxPermissionsForGroupOrUserNames");
			principalsLabel.Font = null;
			principalsLabel.Name = "boxPermissionsForGroupOrUserNames";
			removeButton.AccessibleDescription = null;
			removeButton.AccessibleName = null;
			resources.ApplyResources(removeButton, "btnRemove");
			removeButton.BackgroundImage = null;
			removeButton.Font = null;
			removeButton.Name = "btnRemove";
			removeButton.UseVisualStyleBackColor = true;
			addButton.AccessibleDescription = null;
			addButton.AccessibleName = null;
			resources.ApplyResources(addButton, "btnAdd");
			addButton.BackgroundImage = null;
			addButton.Font = null;
			addButton.Name = "btnAdd";
			addButton.UseVisualStyleBackColor = true;
			hintLabel.AccessibleDescription = null;
			hintLabel.AccessibleName = null;
			resources.ApplyResources(hintLabel, "lblHint");
			hintLabel.Font = null;
			hintLabel.Name = "lblHint";
			checkBoxPanel.AccessibleDescription = null;
			checkBoxPanel.AccessibleName = null;
			resources.ApplyResources(checkBoxPanel, "pnlChkBoxes");
			checkBoxPanel.BackColor = SystemColors.Window;
			checkBoxPanel.BackgroundImage = null;
			checkBoxPanel.Controls.Add(denyReadCheckBox);
			checkBoxPanel.Controls.Add(denyListCheckBox);
			checkBoxPanel.Controls.Add(denySpecialCheckBox);
			checkBoxPanel.Controls.Add(denyFolderWriteCheckBox);
			checkBoxPanel.Controls.Add(denyFolderReadCheckBox);
			checkBoxPanel.Controls.Add(denyModifyCheckBox);
			checkBoxPanel.Controls.Add(denyFullControlCheckBox);
			checkBoxPanel.Controls.Add(allowReadCheckBox);
			checkBoxPanel.Controls.Add(allowListCheckBox);
			checkBoxPanel.Controls.Add(allowSpecialCheckBox);
			checkBoxPanel.Controls.Add(allowFolderWriteCheckBox);
			checkBoxPanel.Controls.Add(allowFolderReadCheckBox);
			checkBoxPanel.Controls.Add(allowModifyCheckBox);
			checkBoxPanel.Controls.Add(allowFullControlCheckBox);
			checkBoxPanel.Controls.Add(rowLabel1);
			checkBoxPanel.Controls.Add(rowLabel2);
			checkBoxPanel.Controls.Add(rowLabel3);
			checkBoxPanel.Controls.Add(rowLabel4);
			checkBoxPanel.Controls.Add(rowLabel5);
			checkBoxPanel.Controls.Add(inheritanceLabel);
			checkBoxPanel.Controls.Add(permissionsHeaderLabel);
			checkBoxPanel.Font = null;
			checkBoxPanel.Name = "pnlChkBoxes";
			denyReadCheckBox.AccessibleDescription = null;
			denyReadCheckBox.AccessibleName = null;
			resources.ApplyResources(denyReadCheckBox, "chkDeny");
			denyReadCheckBox.BackgroundImage = null;
			denyReadCheckBox.Font = null;
			denyReadCheckBox.Name = "chkDeny";
			denyReadCheckBox.UseVisualStyleBackColor = true;
			denyReadCheckBox.CheckedChanged += OnCheckBoxChanged;
			denyListCheckBox.AccessibleDescription = null;
			denyListCheckBox.AccessibleName = null;
			resources.ApplyResources(denyListCheckBox, "chkDeny1");
			denyListCheckBox.BackgroundImage = null;
			denyListCheckBox.Font = null;
			denyListCheckBox.Name = "chkDeny1";
			denyListCheckBox.UseVisualStyleBackColor = true;
			denyListCheckBox.CheckedChanged += OnCheckBoxChanged;
			denySpecialCheckBox.AccessibleDescription = null;
			denySpecialCheckBox.AccessibleName = null;
			resources.ApplyResources(denySpecialCheckBox, "chkDeny2");
			denySpecialCheckBox.BackgroundImage = null;
			denySpecialCheckBox.Font = null;
			denySpecialCheckBox.Name = "chkDeny2";
			denySpecialCheckBox.UseVisualStyleBackColor = true;
			denySpecialCheckBox.CheckedChanged += OnCheckBoxChanged;
			denyFolderWriteCheckBox.AccessibleDescription = null;
			denyFolderWriteCheckBox.AccessibleName = null;
			resources.ApplyResources(denyFolderWriteCheckBox, "chkDeny3");
			denyFolderWriteCheckBox.BackgroundImage = null;
			denyFolderWriteCheckBox.Font = null;
			denyFolderWriteCheckBox.Name = "chkDeny3";
			denyFolderWriteCheckBox.UseVisualStyleBackColor = true;
			denyFolderWriteCheckBox.CheckedChanged += OnCheckBoxChanged;
			denyFolderReadCheckBox.AccessibleDescription = null;
			denyFolderReadCheckBox.AccessibleName = null;
			resources.ApplyResources(denyFolderReadCheckBox, "chkDeny4");
			denyFolderReadCheckBox.BackgroundImage = null;
			denyFolderReadCheckBox.Font = null;
			denyFolderReadCheckBox.Name = "chkDeny4";
			denyFolderReadCheckBox.UseVisualStyleBackColor = true;
			denyFolderReadCheckBox.CheckedChanged += OnCheckBoxChanged;
			denyModifyCheckBox.AccessibleDescription = null;
			denyModifyCheckBox.AccessibleName = null;
			resources.ApplyResources(denyModifyCheckBox, "chkDeny5");
			denyModifyCheckBox.BackgroundImage = null;
			denyModifyCheckBox.Font = null;
			denyModifyCheckBox.Name = "chkDeny5";
			denyModifyCheckBox.UseVisualStyleBackColor = true;
			denyModifyCheckBox.CheckedChanged += OnCheckBoxChanged;
			denyFullControlCheckBox.AccessibleDescription = null;
			denyFullControlCheckBox.AccessibleName = null;
			resources.ApplyResources(denyFullControlCheckBox, "chkDeny6");
			denyFullControlCheckBox.BackgroundImage = null;
			denyFullControlCheckBox.Font = null;
			denyFullControlCheckBox.Name = "chkDeny6";
			denyFullControlCheckBox.UseVisualStyleBackColor = true;
			denyFullControlCheckBox.CheckedChanged += OnCheckBoxChanged;
			allowReadCheckBox.AccessibleDescription = null;
			allowReadCheckBox.AccessibleName = null;
			resources.ApplyResources(allowReadCheckBox, "chkAllow");
			allowReadCheckBox.BackgroundImage = null;
			allowReadCheckBox.Font = null;
			allowReadCheckBox.Name = "chkAllow";
			allowReadCheckBox.UseVisualStyleBackColor = true;
			allowReadCheckBox.CheckedChanged += OnCheckBoxChanged;
			allowListCheckBox.AccessibleDescription = null;
			allowListCheckBox.AccessibleName = null;
			resources.ApplyResources(allowListCheckBox, "chkAllow1");
			allowListCheckBox.BackgroundImage = null;
			allowListCheckBox.Font = null;
			allowListCheckBox.Name = "chkAllow1";
			allowListCheckBox.UseVisualStyleBackColor = true;
			allowListCheckBox.CheckedChanged += OnCheckBoxChanged;
			allowSpecialCheckBox.AccessibleDescription = null;
			allowSpecialCheckBox.AccessibleName = null;
			resources.ApplyResources(allowSpecialCheckBox, "chkAllow2");
			allowSpecialCheckBox.BackgroundImage = null;
			allowSpecialCheckBox.Font = null;
			allowSpecialCheckBox.Name = "chkAllow2";
			allowSpecialCheckBox.UseVisualStyleBackColor = true;
			allowSpecialCheckBox.CheckedChanged += OnCheckBoxChanged;
			allowFolderWriteCheckBox.AccessibleDescription = null;
			allowFolderWriteCheckBox.AccessibleName = null;
			resources.ApplyResources(allowFolderWriteCheckBox, "chkAllow3");
			allowFolderWriteCheckBox.BackgroundImage = null;
			allowFolderWriteCheckBox.Font = null;
			allowFolderWriteCheckBox.Name = "chkAllow3";
			allowFolderWriteCheckBox.UseVisualStyleBackColor = true;
			allowFolderWriteCheckBox.CheckedChanged += OnCheckBoxChanged;
			allowFolderReadCheckBox.AccessibleDescription = null;
			allowFolderReadCheckBox.AccessibleName = null;
			resources.ApplyResources(allowFolderReadCheckBox, "chkAllow4");
			allowFolderReadCheckBox.BackgroundImage = null;
			allowFolderReadCheckBox.Font = null;
			allowFolderReadCheckBox.Name = "chkAllow4";
			allowFolderReadCheckBox.UseVisualStyleBackColor = true;
			allowFolderReadCheckBox.CheckedChanged += OnCheckBoxChanged;
			allowModifyCheckBox.AccessibleDescription = null;
			allowModifyCheckBox.AccessibleName = null;
			resources.ApplyResources(allowModifyCheckBox, "chkAllow5");
			allowModifyCheckBox.BackgroundImage = null;
			allowModifyCheckBox.Font = null;
			allowModifyCheckBox.Name = "chkAllow5";
			allowModifyCheckBox.UseVisualStyleBackColor = true;
			allowModifyCheckBox.CheckedChanged += OnCheckBoxChanged;
			allowFullControlCheckBox.AccessibleDescription = null;
			allowFullControlCheckBox.AccessibleName = null;
			resources.ApplyResources(allowFullControlCheckBox, "chkAllow6");
			allowFullControlCheckBox.BackgroundImage = null;
			allowFullControlCheckBox.Font = null;
			allowFullControlCheckBox.Name = "chkAllow6";
			allowFullControlCheckBox.UseVisualStyleBackColor = true;
			allowFullControlCheckBox.CheckedChanged += OnCheckBoxChanged;
			rowLabel1.AccessibleDescription = null;
			rowLabel1.AccessibleName = null;
			resources.ApplyResources(rowLabel1, "label1");
			rowLabel1.Font = null;
			rowLabel1.Name = "label1";
			rowLabel2.AccessibleDescription = null;
			rowLabel2.AccessibleName = null;
			resources.ApplyResources(rowLabel2, "lbl1");
			rowLabel2.Font = null;
			rowLabel2.Name = "lbl1";
			rowLabel3.AccessibleDescription = null;
			rowLabel3.AccessibleName = null;
			resources.ApplyResources(rowLabel3, "label2");
			rowLabel3.Font = null;
			rowLabel3.Name = "label2";
			rowLabel4.AccessibleDescription = null;
			rowLabel4.AccessibleName = null;
			resources.ApplyResources(rowLabel4, "label3");
			rowLabel4.Font = null;
			rowLabel4.Name = "label3";
			rowLabel5.AccessibleDescription = null;
			rowLabel5.AccessibleName = null;
			resources.ApplyResources(rowLabel5, "label4");
			rowLabel5.Font = null;
			rowLabel5.Name = "label4";
			inheritanceLabel.AccessibleDescription = null;
			inheritanceLabel.AccessibleName = null;
			resources.ApplyResources(inheritanceLabel, "lblInheritance");
			inheritanceLabel.Font = null;
			inheritanceLabel.Name = "lblInheritance";
			permissionsHeaderLabel.AccessibleDescription = null;
			permissionsHeaderLabel.AccessibleName = null;
			resources.ApplyResources(permissionsHeaderLabel, "lblPermissions_1");
			permissionsHeaderLabel.Font = null;
			permissionsHeaderLabel.Name = "lblPermissions_1";
			AccessibleDescription = null;
			AccessibleName = null;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = SystemColors.ControlLightLight;
			BackgroundImage = null;
			Controls.Add(checkBoxPanel);
			Controls.Add(permissionsListView);
			Controls.Add(settingsListView);
			Controls.Add(permissionsLabel);
			Controls.Add(settingsLabel);
			Controls.Add(principalsLabel);
			Controls.Add(removeButton);
			Controls.Add(addButton);
			Controls.Add(hintLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = null;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PermissionEditor";
			ShowInTaskbar = false;
			Load += OnFormLoad;
			checkBoxPanel.ResumeLayout(false);
			checkBoxPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		public ImageList GetIconList()
		{
			return iconList;
		}

		/// <summary>
		/// The list must supply images at indexes 0, 1, 3, 4 and 5, which AddEntryItem assigns.
		/// </summary>
		public void SetIconList(ImageList list)
		{
			iconList = list;
			permissionsListView.SmallImageList = GetIconList();
		}

		/// <summary>
		/// Builds one Win32_ACE per entry in entries, not one per list row, so every rule in a
		/// grouped row is kept. An empty entry list gives an empty DACL array. The held object is
		/// not changed; the caller gets a new holder.
		/// </summary>
		public ManagedObjectHolder BuildSecurityObject()
		{
			List<ManagementObject> aces = new List<ManagementObject>();

			foreach (AccessEntry entry in entries)
			{
				// The trustee carries both the binary SID with its length and the string form.
				ManagementClass trusteeC = new ManagementClass("Win32_Trustee");
				ManagementObject trusteeO = trusteeC.CreateInstance();
				trusteeO["Domain"] = entry.Domain;
				trusteeO["Name"] = entry.Name;
				trusteeO["SID"] = entry.Sid;
				trusteeO["SidLength"] = entry.SidLength;
				trusteeO["SIDString"] = entry.SidString;
				ManagementClass aceC = new ManagementClass("Win32_ACE");
				ManagementObject aceO = aceC.CreateInstance();
				aceO["AccessMask"] = entry.Mask;
				aceO["AceType"] = entry.AceType;
				aceO["Trustee"] = trusteeO;
				aceO["AceFlags"] = entry.Flags;
				aces.Add(aceO);
			}

			// Only the DACL comes from the edited entries; the other descriptor parts are copied
			// unchanged from the object the form was opened with.
			ManagementClass newDaclC = new ManagementClass("Win32_SecurityDescriptor");
			ManagementObject newDaclO = newDaclC.CreateInstance();
			newDaclO["Owner"] = securityObject.GetManagementObject()["Owner"];
			newDaclO["Group"] = securityObject.GetManagementObject()["Group"];
			newDaclO["SACL"] = securityObject.GetManagementObject()["SACL"];
			newDaclO["ControlFlags"] = securityObject.GetManagementObject()["ControlFlags"];
			newDaclO["DACL"] = aces.ToArray();
			return new ManagedObjectHolder(newDaclO);
		}

		/// <summary>
		/// Builds the row text and icon for an entry, then either adds it as a new row or joins the
		/// row that already has the same SID string. An empty domain, or one equal to the machine
		/// name ignoring case, shows the bare name; any other domain shows "DOMAIN\name". A name
		/// ending in a backslash gets icon 5, the Everyone SID gets icon 0 locally or 1 with a
		/// domain, and any other trustee gets 3 or 4.
		/// </summary>
		private ListViewItem AddEntryItem(AccessEntry entry)
		{
			AppState store = ((MainForm)Owner).GetStore();
			ListViewItem lvi = new ListViewItem();

			if (string.IsNullOrEmpty(entry.Domain) || string.Compare(entry.Domain, store.GetMachineName(), true) == 0)
			{
				lvi.Text = entry.Name;

				if (entry.Name.EndsWith("\\"))
				{
					lvi.ImageIndex = 5;
				}
				else if (string.Compare(entry.TrusteeSid, "S-1-1-0", true) == 0)
				{
					lvi.ImageIndex = 0;
				}
				else
				{
					lvi.ImageIndex = 3;
				}
			}
			else
			{
				lvi.Text = string.Format("{0}\\{1}", entry.Domain, entry.Name);

				if (entry.Name.EndsWith("\\"))
				{
					lvi.ImageIndex = 5;
				}
				else if (string.Compare(entry.TrusteeSid, "S-1-1-0", true) == 0)
				{
					lvi.ImageIndex = 1;
				}
				else
				{
					lvi.ImageIndex = 4;
				}
			}

			// Grouping uses SidString, but the icon test above uses TrusteeSid.
			int index = FindItemIndex(entry.SidString);

			// When a row already exists, the entry joins its Tag list and the item built above is
			// returned without being added to the view. For example, two rules for one SID give
			// one row whose Tag holds two entries.
			if (index != -1)
			{
				((List<AccessEntry>)permissionsListView.Items[index].Tag).Add(entry);
			}
			else
			{
				permissionsListView.Items.Add(lvi);
				// Every row's Tag must be a non-empty list, because FindItemIndex reads element 0
				// of every row.
				lvi.Tag = new List<AccessEntry>
				{
					entry
				};
			}

			return lvi;
		}

		/// <summary>
		/// Linear search that compares only the first entry of each row's group. Returns -1 when no
		/// row matches.
		/// </summary>
		private int FindItemIndex(string sidString)
		{
			foreach (ListViewItem item in permissionsListView.Items)
			{
				if ((item.Tag as List<AccessEntry>)[0].SidString == sidString)
				{
					return item.Index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Each change to Checked raises CheckedChanged. Outside isLoading, every box that flips
		/// here runs OnCheckBoxChanged again. The special box is included here.
		/// </summary>
		private void SetAllowChecked(bool value)
		{
			allowFullControlCheckBox.Checked = allowModifyCheckBox.Checked = allowReadCheckBox.Checked = allowListCheckBox.Checked = allowFolderReadCheckBox.Checked = allowFolderWriteCheckBox.Checked = allowSpecialCheckBox.Checked = value;
		}

		private void SetDenyChecked(bool value)
		{
			denyFullControlCheckBox.Checked = denyModifyCheckBox.Checked = denyReadCheckBox.Checked = denyListCheckBox.Checked = denyFolderReadCheckBox.Checked = denyFolderWriteCheckBox.Checked = denySpecialCheckBox.Checked = value;
		}

		/// <summary>
		/// A null array means all six allow and six deny boxes, leaving out the two special boxes;
		/// otherwise only the given boxes change.
		/// </summary>
		private void SetCheckBoxesEnabled(CheckBox[] checkBoxes, bool enabled)
		{
			if (checkBoxes == null)
			{
				allowFullControlCheckBox.Enabled = allowModifyCheckBox.Enabled = allowReadCheckBox.Enabled = allowListCheckBox.Enabled = allowFolderReadCheckBox.Enabled = allowFolderWriteCheckBox.Enabled = enabled;
				denyFullControlCheckBox.Enabled = denyModifyCheckBox.Enabled = denyReadCheckBox.Enabled = denyListCheckBox.Enabled = denyFolderReadCheckBox.Enabled = denyFolderWriteCheckBox.Enabled = enabled;
				return;
			}

			CheckBox[] arrayOfCheckBoxes = checkBoxes;
			for (int i = 0; i < arrayOfCheckBoxes.Length; i++)
			{
				CheckBox checkBox = arrayOfCheckBoxes[i];
				checkBox.Enabled = enabled;
			}
		}

		/// <summary>
		/// Owner must already be a MainForm when Load fires. A trustee the lookup cannot find gets
		/// an empty kind string.
		/// </summary>
		private void OnFormLoad(object sender, EventArgs args)
		{
			AppState store = ((MainForm)Owner).GetStore();
			AccessRule[] saDacl = securityObject.GetObjectBatch().GetDacl();

			for (int i = 0; i < saDacl.Length; i++)
			{
				AccessRule rule = saDacl[i];
				AccountInfo account = AccountLookup.FindAccount(rule.GetTrustee().Sid, store.GetMachineName());
				string str = account != null ? account.Kind.ToString() : string.Empty;
				entries.Add(new AccessEntry(rule, str));
			}

			foreach (AccessEntry entry in entries)
			{
				AddEntryItem(entry);
			}

			// Nothing is selected right after filling the list, so the grid starts disabled.
			checkBoxPanel.Enabled = permissionsListView.SelectedItems.Count != 0;
		}

		/// <summary>
		/// Leaves the boxes untouched for a row that groups more than one rule, so only single-rule
		/// rows can be shown or edited. For a single rule, each mask and flag test below runs on
		/// its own, so one entry can tick several boxes.
		/// </summary>
		private void OnPermissionSelectionChanged(object sender, EventArgs args)
		{
			bool hasSelection = permissionsListView.SelectedItems.Count != 0;
			removeButton.Enabled = hasSelection;

			if (hasSelection)
			{
				ListViewItem item = permissionsListView.SelectedItems[0];
				List<AccessEntry> group = item.Tag as List<AccessEntry>;

				if (group.Count > 1)
				{
					return;
				}

				AccessEntry ace = group[0];
				checkBoxPanel.Enabled = true;
				checkBoxPanel.SuspendLayout();
				// The boxes only show the entry here; isLoading keeps OnCheckBoxChanged from writing them back.
				isLoading = true;
				SetCheckBoxesEnabled(null, true);

				if ((ace.Flags & AccessRule.AceFlags.INHERITED_ACE) == AccessRule.AceFlags.INHERITED_ACE)
				{
					// Inherited entries are shown with their boxes greyed out.
					SetCheckBoxesEnabled(null, false);
				}

				// An inherited entry carries the inherited bit beside the same inheritance flags.
				AccessRule.AceFlags inheritAll = AccessRule.AceFlags.OBJECT_INHERIT_ACE | AccessRule.AceFlags.CONTAINER_INHERIT_ACE | (ace.Flags & AccessRule.AceFlags.INHERITED_ACE);
				AccessRule.AceFlags inheritContainers = AccessRule.AceFlags.CONTAINER_INHERIT_ACE | (ace.Flags & AccessRule.AceFlags.INHERITED_ACE);
				bool matched = false;
				// A right counts as present only if every bit of its mask constant is set in the
				// entry's mask.
				bool isFull = (ace.Mask & AccessRule.AccessMask.GENERIC_FULL) == AccessRule.AccessMask.GENERIC_FULL;
				bool isModify = (ace.Mask & AccessRule.AccessMask.GENERIC_MODIFY) == AccessRule.AccessMask.GENERIC_MODIFY;
				bool isRead = (ace.Mask & AccessRule.AccessMask.GENERIC_READ) == AccessRule.AccessMask.GENERIC_READ;
				bool isFolderRead = (ace.Mask & AccessRule.AccessMask.FOLDER_READ) == AccessRule.AccessMask.FOLDER_READ;
				bool isFolderWrite = (ace.Mask & AccessRule.AccessMask.FOLDER_WRITE) == AccessRule.AccessMask.FOLDER_WRITE;

				// Flags must equal the expected set exactly. A GENERIC_READ mask with object and
				// container inheritance ticks Read; the same mask with container inheritance only
				// ticks List instead.
				if (isFull && ace.Flags == inheritAll)
				{
					if (ace.AceType == AccessRule.AceAccessType.AccessAllowed)
					{
						allowFullControlCheckBox.Checked = true;
					}
					else if (ace.AceType == AccessRule.AceAccessType.AccessDenied)
					{
						denyFullControlCheckBox.Checked = true;
					}

					matched = true;
				}

				if (isModify && ace.Flags == inheritAll)
				{
					if (ace.AceType == AccessRule.AceAccessType.AccessAllowed)
					{
						allowModifyCheckBox.Checked = true;
					}
					else if (ace.AceType == AccessRule.AceAccessType.AccessDenied)
					{
						denyModifyCheckBox.Checked = true;
					}

					matched = true;
				}

				if (isRead && ace.Flags == inheritAll)
				{
					if (ace.AceType == AccessRule.AceAccessType.AccessAllowed)
					{
						allowReadCheckBox.Checked = true;
					}
					else if (ace.AceType == AccessRule.AceAccessType.AccessDenied)
					{
						denyReadCheckBox.Checked = true;
					}

					matched = true;
				}

				if (isRead && ace.Flags == inheritContainers)
				{
					if (ace.AceType == AccessRule.AceAccessType.AccessAllowed)
					{
						allowListCheckBox.Checked = true;
					}
					else if (ace.AceType == AccessRule.AceAccessType.AccessDenied)
					{
						denyListCheckBox.Checked = true;
					}

					matched = true;
				}

				if (isFolderRead && ace.Flags == inheritAll)
				{
					if (ace.AceType == AccessRule.AceAccessType.AccessAllowed)
					{
						allowFolderReadCheckBox.Checked = true;
					}
					else if (ace.AceType == AccessRule.AceAccessType.AccessDenied)
					{
						denyFolderReadCheckBox.Checked = true;
					}

					matched = true;
				}

				if (isFolderWrite && ace.Flags == inheritAll)
				{
					if (ace.AceType == AccessRule.AceAccessType.AccessAllowed)
					{
						allowFolderWriteCheckBox.Checked = true;
					}
					else if (ace.AceType == AccessRule.AceAccessType.AccessDenied)
					{
						denyFolderWriteCheckBox.Checked = true;
					}

					matched = true;
				}

				// A mask or flag set that fits none of the tests above falls back to the special
				// box for the entry's type.
				if (!matched)
				{
					if (ace.AceType == AccessRule.AceAccessType.AccessAllowed)
					{
						allowSpecialCheckBox.Checked = true;
					}
					else if (ace.AceType == AccessRule.AceAccessType.AccessDenied)
					{
						denySpecialCheckBox.Checked = true;
					}
				}

				isLoading = false;
				checkBoxPanel.ResumeLayout();
			}
			else
			{
				SetAllowChecked(false);
				SetDenyChecked(false);
				checkBoxPanel.Enabled = false;
			}
		}

		/// <summary>
		/// Applies the cascade between boxes of one column. Ticking a box clears the whole opposite
		/// column and, for full control, modify and read, also ticks the weaker rights. Unticking a
		/// weaker box unticks the stronger ones that include it. The nested assignments re-enter
		/// this handler, so ticking chkAllow6 ticks chkAllow5, whose own run ticks read and the
		/// others again.
		/// </summary>
		private void OnCheckBoxChanged(object sender, EventArgs args)
		{
			if (isLoading)
			{
				return;
			}

			checkBoxPanel.SuspendLayout();
			CheckBox ck = sender as CheckBox;

			// The special boxes have no case, so ticking them only marks the form changed and
			// re-applies the boxes.
			switch (ck.Name)
			{
				case "chkAllow6":
					if (ck.Checked)
					{
						SetDenyChecked(false);
						allowModifyCheckBox.Checked = allowReadCheckBox.Checked = allowListCheckBox.Checked = allowFolderReadCheckBox.Checked = allowFolderWriteCheckBox.Checked = true;
					}

					break;
				case "chkAllow5":
					if (ck.Checked)
					{
						SetDenyChecked(false);
						allowReadCheckBox.Checked = allowListCheckBox.Checked = allowFolderReadCheckBox.Checked = allowFolderWriteCheckBox.Checked = true;
					}
					else
					{
						allowFullControlCheckBox.Checked = false;
					}

					break;
				case "chkAllow":
					if (ck.Checked)
					{
						SetDenyChecked(false);
						allowListCheckBox.Checked = allowFolderReadCheckBox.Checked = true;
					}
					else
					{
						allowFullControlCheckBox.Checked = allowModifyCheckBox.Checked = false;
					}

					break;
				case "chkAllow1":
					if (ck.Checked)
					{
						SetDenyChecked(false);
					}
					else
					{
						allowFullControlCheckBox.Checked = allowModifyCheckBox.Checked = allowReadCheckBox.Checked = false;
					}

					break;
				case "chkAllow4":
					if (ck.Checked)
					{
						SetDenyChecked(false);
					}
					else
					{
						allowFullControlCheckBox.Checked = allowModifyCheckBox.Checked = allowReadCheckBox.Checked = false;
					}

					break;
				case "chkAllow3":
					if (ck.Checked)
					{
						SetDenyChecked(false);
					}
					else
					{
						allowFullControlCheckBox.Checked = allowModifyCheckBox.Checked = false;
					}

					break;
				case "chkDeny6":
					if (ck.Checked)
					{
						SetAllowChecked(false);
						denyModifyCheckBox.Checked = denyReadCheckBox.Checked = denyListCheckBox.Checked = denyFolderReadCheckBox.Checked = denyFolderWriteCheckBox.Checked = true;
					}

					break;
				case "chkDeny5":
					if (ck.Checked)
					{
						SetAllowChecked(false);
						denyReadCheckBox.Checked = denyListCheckBox.Checked = denyFolderReadCheckBox.Checked = denyFolderWriteCheckBox.Checked = true;
					}
					else
					{
						denyFullControlCheckBox.Checked = false;
					}

					break;
				case "chkDeny":
					if (ck.Checked)
					{
						SetAllowChecked(false);
						denyListCheckBox.Checked = denyFolderReadCheckBox.Checked = true;
					}
					else
					{
						denyFullControlCheckBox.Checked = denyModifyCheckBox.Checked = false;
					}

					break;
				case "chkDeny1":
					if (ck.Checked)
					{
						SetAllowChecked(false);
					}
					else
					{
						denyFullControlCheckBox.Checked = denyModifyCheckBox.Checked = denyReadCheckBox.Checked = false;
					}

					break;
				case "chkDeny4":
					if (ck.Checked)
					{
						SetAllowChecked(false);
					}
					else
					{
						denyFullControlCheckBox.Checked = denyModifyCheckBox.Checked = denyReadCheckBox.Checked = false;
					}

					break;
				case "chkDeny3":
					if (ck.Checked)
					{
						SetAllowChecked(false);
					}
					else
					{
						denyFullControlCheckBox.Checked = denyModifyCheckBox.Checked = false;
					}

					break;
			}

			isDirty = true;
			checkBoxPanel.ResumeLayout();
			((PermissionEditorForm)Parent.Parent.Parent).OnInputChanged(null, null);
			// Runs at the end of each nested call too, so the entry matches the final boxes once
			// the outermost call returns.
			ApplyCheckBoxes();
		}

		/// <summary>
		/// Rewrites the selected single-rule entry from the ticked boxes; a row grouping several
		/// rules is left alone. The type follows the last ticked box checked in this order, so any
		/// deny tick overrides allow. Flags are only added, never removed. Example: Read and List
		/// both ticked give mask GENERIC_READ with object and container inheritance. The special
		/// boxes add no bits, so a special tick on its own leaves the mask at 0.
		/// </summary>
		private void ApplyCheckBoxes()
		{
			if (permissionsListView.SelectedItems.Count != 0)
			{
				bool anyChecked = false;
				AccessRule.AceFlags inheritAll = AccessRule.AceFlags.OBJECT_INHERIT_ACE | AccessRule.AceFlags.CONTAINER_INHERIT_ACE;
				AccessRule.AceFlags inheritContainers = AccessRule.AceFlags.CONTAINER_INHERIT_ACE;
				ListViewItem item = permissionsListView.SelectedItems[0];
				List<AccessEntry> group = item.Tag as List<AccessEntry>;

				if (group.Count > 1)
				{
					return;
				}

				AccessEntry ace = group[0];
				// The mask is built again from the ticked boxes, so an unticked right leaves it.
				ace.Mask = 0;

				if (allowFullControlCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessAllowed;
					ace.Mask |= AccessRule.AccessMask.GENERIC_FULL;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (allowModifyCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessAllowed;
					ace.Mask |= AccessRule.AccessMask.GENERIC_MODIFY;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (allowReadCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessAllowed;
					ace.Mask |= AccessRule.AccessMask.GENERIC_READ;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (allowListCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessAllowed;
					ace.Mask |= AccessRule.AccessMask.GENERIC_READ;
					ace.Flags |= inheritContainers;
					anyChecked = true;
				}

				if (allowFolderReadCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessAllowed;
					ace.Mask |= AccessRule.AccessMask.FOLDER_READ;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (allowFolderWriteCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessAllowed;
					ace.Mask |= AccessRule.AccessMask.FOLDER_WRITE;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (denyFullControlCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessDenied;
					ace.Mask |= AccessRule.AccessMask.GENERIC_FULL;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (denyModifyCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessDenied;
					ace.Mask |= AccessRule.AccessMask.GENERIC_MODIFY;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (denyReadCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessDenied;
					ace.Mask |= AccessRule.AccessMask.GENERIC_READ;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (denyListCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessDenied;
					ace.Mask |= AccessRule.AccessMask.GENERIC_READ;
					ace.Flags |= inheritContainers;
					anyChecked = true;
				}

				if (denyFolderReadCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessDenied;
					ace.Mask |= AccessRule.AccessMask.FOLDER_READ;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (denyFolderWriteCheckBox.Checked)
				{
					ace.AceType = AccessRule.AceAccessType.AccessDenied;
					ace.Mask |= AccessRule.AccessMask.FOLDER_WRITE;
					ace.Flags |= inheritAll;
					anyChecked = true;
				}

				if (!anyChecked)
				{
					ace.Mask = 0;
				}
			}
		}
	}
}
