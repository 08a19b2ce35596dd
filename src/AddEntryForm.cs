internal sealed class AddEntryForm : System.Windows.Forms.Form
{
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Button okButton;
	private System.Windows.Forms.Button cancelButton;
	private System.Windows.Forms.Label nameLabel;
	private System.Windows.Forms.TextBox nameTextBox;
	private System.Windows.Forms.Label pathLabel;
	private System.Windows.Forms.TextBox pathTextBox;
	private System.Windows.Forms.Label accountsLabel;
	private System.Windows.Forms.ListView accountsListView;
	private System.Windows.Forms.Button addButton;
	private System.Windows.Forms.Button removeButton;
	private System.Windows.Forms.ColumnHeader nameColumnHeader;
	private System.Windows.Forms.Label separatorLabel;
	private System.Windows.Forms.ImageList imageList;

	/// <summary>
	/// Holds LookupItem or DirectoryEntryWrapper objects. Each list row's Tag is the same object,
	/// so Remove clears the entry and its row together.
	/// </summary>
	private System.Collections.ArrayList entries = new System.Collections.ArrayList();

	public AddEntryForm()
	{
		this.InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The OK handler converts each entry to a DirectoryEntryWrapper and sets DialogResult only
	/// after AddShare returns. If it throws, the owner shows the error and the dialog stays open.
	/// Owner must be a MainForm.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(AddEntryForm));
		this.okButton = new System.Windows.Forms.Button();
		this.cancelButton = new System.Windows.Forms.Button();
		this.nameLabel = new System.Windows.Forms.Label();
		this.nameTextBox = new System.Windows.Forms.TextBox();
		this.pathLabel = new System.Windows.Forms.Label();
		this.pathTextBox = new System.Windows.Forms.TextBox();
		this.accountsLabel = new System.Windows.Forms.Label();
		this.accountsListView = new System.Windows.Forms.ListView();
		this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
		this.addButton = new System.Windows.Forms.Button();
		this.removeButton = new System.Windows.Forms.Button();
		this.separatorLabel = new System.Windows.Forms.Label();
		base.SuspendLayout();
		componentResourceManager.ApplyResources(this.okButton, StringTable.Get(-934055166));
		this.okButton.Name = StringTable.Get(-934055166);
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += delegate(object sender, System.EventArgs e)
		{
			MainForm mainForm = (MainForm)base.Owner;
			try
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				DirectoryEntryWrapper[] array = new DirectoryEntryWrapper[this.entries.Count];
				for (int i = 0; i < this.entries.Count; i++)
				{
					if (this.entries[i] is DirectoryEntryWrapper)
					{
						array[i] = (this.entries[i] as DirectoryEntryWrapper);
					}
					else
					{
						if (this.entries[i] is LookupItem)
						{
							array[i] = new DirectoryEntryWrapper(new System.DirectoryServices.DirectoryEntry(((LookupItem)this.entries[i]).GetPath()));
						}
					}
				}
				mainForm.GetStore().GetShares().AddShare(this.GetNameText(), this.GetPathText(), array);
				base.DialogResult = System.Windows.Forms.DialogResult.OK;
			}
			catch (System.Exception ex)
			{
				mainForm.ShowError(ex);
			}
			finally
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		};
		this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		componentResourceManager.ApplyResources(this.cancelButton, StringTable.Get(-934055150));
		this.cancelButton.Name = StringTable.Get(-934055150);
		this.cancelButton.UseVisualStyleBackColor = true;
		componentResourceManager.ApplyResources(this.nameLabel, StringTable.Get(-934055134));
		this.nameLabel.Name = StringTable.Get(-934055134);
		componentResourceManager.ApplyResources(this.nameTextBox, StringTable.Get(-934055120));
		this.nameTextBox.Name = StringTable.Get(-934055120);
		this.nameTextBox.TextChanged += new System.EventHandler(this.NameTextBox_TextChanged);
		componentResourceManager.ApplyResources(this.pathLabel, StringTable.Get(-934055089));
		this.pathLabel.Name = StringTable.Get(-934055089);
		componentResourceManager.ApplyResources(this.pathTextBox, StringTable.Get(-934055080));
		this.pathTextBox.Name = StringTable.Get(-934055080);
		componentResourceManager.ApplyResources(this.accountsLabel, StringTable.Get(-934055051));
		this.accountsLabel.Name = StringTable.Get(-934055051);
		this.accountsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
		{
			this.nameColumnHeader
		});
		this.accountsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
		componentResourceManager.ApplyResources(this.accountsListView, StringTable.Get(-934055038));
		this.accountsListView.MultiSelect = false;
		this.accountsListView.Name = StringTable.Get(-934055038);
		this.accountsListView.ShowGroups = false;
		this.accountsListView.UseCompatibleStateImageBehavior = false;
		this.accountsListView.View = System.Windows.Forms.View.Details;
		componentResourceManager.ApplyResources(this.nameColumnHeader, StringTable.Get(-934055022));
		componentResourceManager.ApplyResources(this.addButton, StringTable.Get(-934054993));
		this.addButton.Name = StringTable.Get(-934054993);
		this.addButton.UseVisualStyleBackColor = true;
		this.addButton.Click += new System.EventHandler(this.AddButton_Click);
		componentResourceManager.ApplyResources(this.removeButton, StringTable.Get(-934054992));
		this.removeButton.Name = StringTable.Get(-934054992);
		this.removeButton.UseVisualStyleBackColor = true;
		this.removeButton.Click += delegate(object sender, System.EventArgs e)
		{
			if (this.accountsListView.SelectedItems.Count > 0)
			{
				object tag = this.accountsListView.SelectedItems[0].Tag;
				this.entries.Remove(tag);
				this.accountsListView.Items.Remove(this.accountsListView.SelectedItems[0]);
			}
		};
		this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		componentResourceManager.ApplyResources(this.separatorLabel, StringTable.Get(-934054976));
		this.separatorLabel.Name = StringTable.Get(-934054976);
		base.AcceptButton = this.okButton;
		componentResourceManager.ApplyResources(this, StringTable.Get(-934054949));
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.CancelButton = this.cancelButton;
		base.Controls.Add(this.separatorLabel);
		base.Controls.Add(this.removeButton);
		base.Controls.Add(this.addButton);
		base.Controls.Add(this.accountsListView);
		base.Controls.Add(this.accountsLabel);
		base.Controls.Add(this.pathTextBox);
		base.Controls.Add(this.pathLabel);
		base.Controls.Add(this.nameTextBox);
		base.Controls.Add(this.nameLabel);
		base.Controls.Add(this.cancelButton);
		base.Controls.Add(this.okButton);
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		this.Name = StringTable.Get(-934054929);
		base.ShowInTaskbar = false;
		this.Shown += new System.EventHandler(this.AddEntryForm_Shown);
		base.ResumeLayout(false);
		base.PerformLayout();
	}

	public System.Windows.Forms.ImageList GetImageList()
	{
		return this.imageList;
	}

	/// <summary>
	/// Also binds the list view, so the row ImageIndex values set in AddItem refer to this list.
	/// </summary>
	public void SetImageList(System.Windows.Forms.ImageList value)
	{
		this.imageList = value;
		this.accountsListView.SmallImageList = this.GetImageList();
	}

	public string GetNameText()
	{
		return this.nameTextBox.Text;
	}

	public void SetNameText(string value)
	{
		this.nameTextBox.Text = value;
	}

	public string GetPathText()
	{
		return this.pathTextBox.Text;
	}

	public void SetPathText(string value)
	{
		this.pathTextBox.Text = value;
	}

	/// <summary>
	/// Matches on display text, ignoring case. Returns -1 when no row matches.
	/// </summary>
	private int FindItemIndex(string text)
	{
		foreach (System.Windows.Forms.ListViewItem listViewItem in this.accountsListView.Items)
		{
			if (string.Compare(listViewItem.Text, text, true) == 0)
			{
				return listViewItem.Index;
			}
		}
		return -1;
	}

	/// <summary>
	/// Accepts only LookupItem or DirectoryEntryWrapper; anything else adds no row. A domain label
	/// prefixes the name only when the domain differs from the target computer, compared
	/// case-insensitively.
	/// </summary>
	private void AddItem(object item)
	{
		AppState appState = ((MainForm)base.Owner).GetStore();
		if (!(item is DirectoryEntryWrapper))
		{
			LookupItem lookupItem = item as LookupItem;
			if (lookupItem != null)
			{
				string text = string.Empty;
				string text2 = DirectoryEntryWrapper.GetDomainFromPath(lookupItem.GetPath());
				if (appState.GetMachineName().ToLower() != text2.ToLower())
				{
					text = string.Format(StringTable.Get(-934054919), text2);
				}
				if (text == StringTable.Get(-934055384))
				{
					text = string.Empty;
				}
				string text3 = string.Format(StringTable.Get(-934055412), text, lookupItem.GetName());
				int num = this.FindItemIndex(text3);
				// The caller has already added the item to entries. A duplicate is dropped from
				// entries again, and the existing row is selected instead.
				if (num != -1)
				{
					this.entries.Remove(item);
					this.accountsListView.Select();
					this.accountsListView.Items[num].Selected = true;
				}
				else
				{
					System.Windows.Forms.ListViewItem listViewItem = new System.Windows.Forms.ListViewItem(text3);
					if (string.Compare(lookupItem.GetClassName(), StringTable.Get(-934055376), true) == 0 || lookupItem.GetName().EndsWith(StringTable.Get(-934055357)))
					{
						// Row images assume the image list has entries at indexes 0, 1, 3, 4 and
						// 5.
						listViewItem.ImageIndex = 5;
					}
					else
					{
						if (string.Compare(lookupItem.GetClassName(), StringTable.Get(-934055407), true) == 0)
						{
							listViewItem.ImageIndex = string.IsNullOrEmpty(text) ? 0 : 1;
						}
						else
						{
							if (string.Compare(lookupItem.GetClassName(), StringTable.Get(-934055388), true) == 0)
							{
								listViewItem.ImageIndex = string.IsNullOrEmpty(text) ? 3 : 4;
							}
							else
							{
								listViewItem.ImageIndex = 3;
							}
						}
					}
					listViewItem.Tag = lookupItem;
					this.accountsListView.Items.Add(listViewItem);
				}
			}
		}
		else
		{
			DirectoryEntryWrapper entry = item as DirectoryEntryWrapper;
			if (entry != null)
			{
				string text4 = string.Empty;
				if (appState.GetMachineName().ToLower() != entry.GetDomain().ToLower())
				{
					text4 = string.Format(StringTable.Get(-934054919), entry.GetDomain());
				}
				System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(string.Format(StringTable.Get(-934055412), text4, entry.GetName()));
				if (entry.GetSchemaClassName().ToLower() == StringTable.Get(-934055407))
				{
					listViewItem2.ImageIndex = string.IsNullOrEmpty(text4) ? 0 : 1;
				}
				else
				{
					if (entry.GetSchemaClassName().ToLower() == StringTable.Get(-934055388))
					{
						listViewItem2.ImageIndex = string.IsNullOrEmpty(text4) ? 3 : 4;
					}
				}
				listViewItem2.Tag = entry;
				this.accountsListView.Items.Add(listViewItem2);
			}
		}
	}

	/// <summary>
	/// The picker offers only users and groups and allows several picks. It is disposed in finally
	/// even if showing it or resolving a path throws.
	/// </summary>
	private void AddButton_Click(object sender, System.EventArgs e)
	{
		MainForm mainForm = (MainForm)base.Owner;
		AppState appState = mainForm.GetStore();
		ObjectPickerDialog picker = new ObjectPickerDialog();
		picker.SetUplevelFilter(PickerFlag.Users | PickerFlag.Groups);
		picker.SetNativeModeFilter(PickerFlag.Users | PickerFlag.Groups);
		picker.SetDownlevelFilter(PickerFlag.Users | PickerFlag.Groups);
		picker.SetScopeTypes(PickerOptions.TargetComputer | PickerOptions.UplevelJoinedDomain | PickerOptions.DownlevelJoinedDomain | PickerOptions.EnterpriseDomain | PickerOptions.GlobalCatalog | PickerOptions.ExternalUplevelDomain | PickerOptions.ExternalDownlevelDomain);
		picker.SetStartingScopeTypes(PickerOptions.TargetComputer | PickerOptions.UplevelJoinedDomain);
		picker.SetMultiSelect(true);
		picker.SetTargetComputer(appState.GetMachineName());
		try
		{
			if (picker.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				LookupItem[] array = picker.GetSelection();
				if (array != null)
				{
					foreach (LookupItem lookupItem in array)
					{
						// Picks whose path resolves to null are skipped without notice.
						string text = appState.GetDirectory().ResolvePath(lookupItem.GetName(), lookupItem.GetPath());
						if (text != null)
						{
							LookupItem resolvedItem = new LookupItem(lookupItem.GetName(), text, lookupItem.GetClassName(), lookupItem.GetUpn());
							// This must come before AddItem, which removes it again for a
							// duplicate.
							this.entries.Add(resolvedItem);
							this.AddItem(resolvedItem);
						}
					}
				}
			}
		}
		catch (System.Exception ex)
		{
			mainForm.ShowError(ex);
		}
		finally
		{
			picker.Dispose();
		}
	}

	private void NameTextBox_TextChanged(object sender, System.EventArgs e)
	{
		// Only the name gates OK; the path may be empty.
		this.okButton.Enabled = !string.IsNullOrEmpty(this.GetNameText());
	}

	private void AddEntryForm_Shown(object sender, System.EventArgs e)
	{
		this.okButton.Enabled = false;
	}
}
