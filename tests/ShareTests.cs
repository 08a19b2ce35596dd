using System;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using Xunit;

public class ShareTests
{
    private static readonly string[] Boxes = { "allowFull", "allowChange", "allowRead", "denyFull", "denyChange", "denyRead" };

    /// <summary>
    /// Shows the share dialog as ShowShareEditor fills it: read-only on the share, or in create mode.
    /// </summary>
    private static PermissionEditorForm Open(MainForm main, DeviceRecord share)
    {
        PermissionEditorForm editor = new PermissionEditorForm { Owner = main };
        if (share != null)
        {
            editor.SetReadOnly(true);
            editor.SetObjectInfo(share);
        }
        editor.Show();
        TestSupport.Pump(() => !TestSupport.Get<Button>(editor, "okButton").Enabled);
        return editor;
    }

    private static DeviceRecord Share(MainForm main, string name)
    {
        TestSupport.Call(main, "LoadDevGrid");
        return (DeviceRecord)TestSupport.Get<ListView>(main, "shareList").Items[name].Tag;
    }

    /// <summary>
    /// The access list on the permissions page, which the dialog only handles while it is shown.
    /// </summary>
    private static ListView Entries(PermissionEditorForm editor)
    {
        TestSupport.Get<TabControl>(editor, "tabControl").SelectedTab = TestSupport.Get<TabPage>(editor, "permissionsTabPage");
        return TestSupport.Get<ListView>(editor, "entriesListView");
    }

    private static AccessEntry Entry(ListView list, int index)
    {
        return (AccessEntry)list.Items[index].Tag;
    }

    private static string[] Listed(ListView list)
    {
        return list.Items.Cast<ListViewItem>().Select(i => ((AccessEntry)i.Tag).Name + ":" + ((AccessEntry)i.Tag).Kind + ":" + ((AccessEntry)i.Tag).Mask).ToArray();
    }

    /// <summary>
    /// The instances the machine holds, to change them before the program reads them.
    /// </summary>
    private static ManagementObject[] Held(string className)
    {
        return new ManagementClass(AccountLookup.Scope, new ManagementPath(className), null).GetInstances().Cast<ManagementObject>().ToArray();
    }

    /// <summary>
    /// Clicks Add and types the names into the object picker once it is open.
    /// </summary>
    private static void Add(PermissionEditorForm editor, string names)
    {
        Entries(editor);
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            Form picker = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
            if (picker == null) return;
            timer.Stop();
            picker.Controls.OfType<TextBox>().Single().Text = names;
            picker.AcceptButton.PerformClick();
        };
        timer.Start();
        TestSupport.Get<Button>(editor, "addButton").PerformClick();
        timer.Dispose();
    }

    private static void Tick(PermissionEditorForm editor, string box, bool value)
    {
        TestSupport.Get<CheckBox>(editor, box + "CheckBox").Checked = value;
    }

    private static string Ticked(PermissionEditorForm editor)
    {
        return string.Concat(Boxes.Select(b => TestSupport.Get<CheckBox>(editor, b + "CheckBox").Checked ? "1" : "0"));
    }

    private static string ShareCall(string method)
    {
        return Assert.Single(TestSupport.TakeCalls(), c => c.Contains(" " + method + " "));
    }

    [Fact]
    public void OkInCreateModeCreatesTheShareWithTheDefaultEntryAndAddedAccounts()
    {
        using (MainForm main = TestSupport.Form())
        using (PermissionEditorForm editor = Open(main, null))
        {
            ListView list = Entries(editor);
            Assert.Equal(new[] { "#-934063946::GENERIC_READ" }, Listed(list));
            Button ok = TestSupport.Get<Button>(editor, "okButton");
            editor.SetName("Team");
            Assert.False(ok.Enabled);
            editor.SetOwner(@"C:\Team");
            Assert.True(ok.Enabled);
            editor.SetLocation("Team files");
            Add(editor, "Administrator");
            Assert.Equal(2, list.Items.Count);
            TestSupport.TakeCalls();

            ok.PerformClick();

            string call = ShareCall("Create");
            Assert.StartsWith(@"Win32_Share - Create Path=C:\Team Name=Team Type=0 MaximumAllowed=4294967295 Description=Team files Access={#-934063141 ", call);
            Assert.Equal(2, call.Split(new[] { "{#-934063209 #-934063193=1179817 #-934063180=0 " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("#-934063287=null #-934063270=#-934063946 #-934063263=[1|1|0|0|0|0|0|1|0|0|0|0]", call);
            Assert.Contains("#-934063287=DEMO-PC #-934063270=Administrator #-934063263=[1|5|0|0|0|0|0|5|21|", call);
            Assert.Equal(DialogResult.OK, editor.DialogResult);
            Assert.Equal(2, TestSupport.Get<ListView>(main, "shareList").Items.Count);
        }
    }

    [Fact]
    public void EditingFillsTheDialogFromTheShareAndSendsTheAccessListOnlyWhenItChanged()
    {
        using (MainForm main = TestSupport.Form())
        {
            using (PermissionEditorForm admin = Open(main, Share(main, "ADMIN$")))
            {
                Assert.Equal(new[] { "ADMIN$", @"C:\Windows", "Remote Admin" }, new[] { admin.GetName(), admin.GetOwner(), admin.GetLocation() });
                Assert.DoesNotContain(TestSupport.Get<TabPage>(admin, "permissionsTabPage"), TestSupport.Get<TabControl>(admin, "tabControl").TabPages.Cast<TabPage>());
            }
            using (PermissionEditorForm editor = Open(main, Share(main, "Public")))
            {
                Assert.True(TestSupport.Get<TextBox>(editor, "nameTextBox").ReadOnly);
                Assert.Equal(new[] { "Public", @"C:\Users\Public", "Shared files" }, new[] { editor.GetName(), editor.GetOwner(), editor.GetLocation() });
                Assert.Equal(10u, editor.GetExpiryValue());
                ListView list = Entries(editor);
                Assert.Equal(new[] { "Everyone:WellKnownGroup:GENERIC_READ", "Administrators:Alias:GENERIC_FULL" }, Listed(list));
                Button apply = TestSupport.Get<Button>(editor, "applyButton");
                Assert.False(apply.Enabled);
                editor.SetLocation("Team files");
                Assert.True(apply.Enabled);
                TestSupport.TakeCalls();

                apply.PerformClick();

                Assert.Equal("Win32_Share public SetShareInfo MaximumAllowed=10 Description=Team files", ShareCall("SetShareInfo"));
                Assert.False(apply.Enabled);
                list.Items[0].Selected = true;
                Tick(editor, "allowFull", true);
                TestSupport.Get<Button>(editor, "okButton").PerformClick();

                string call = ShareCall("SetShareInfo");
                Assert.StartsWith("Win32_Share public SetShareInfo MaximumAllowed=10 Description=Team files Access={#-934063141 ", call);
                Assert.Contains("#-934063583=32772 ", call);
                Assert.Contains("{#-934063209 #-934063193=2032127 #-934063180=0 #-934063162={#-934063299 #-934063287=null #-934063270=Everyone ", call);
                Assert.Equal(DialogResult.OK, editor.DialogResult);
            }
        }
    }

    [Fact]
    public void TickingARightTicksTheLowerOnesAndClearsTheOtherColumnAndUntickingClearsTheHigherOnes()
    {
        using (MainForm main = TestSupport.Form())
        using (PermissionEditorForm editor = Open(main, null))
        {
            ListView list = Entries(editor);
            list.Items[0].Selected = true;
            AccessEntry entry = Entry(list, 0);
            Assert.Equal("001000", Ticked(editor));
            string[] steps =
            {
                "denyFull+ 000111 AccessDenied GENERIC_FULL",
                "denyChange- 000001 AccessDenied GENERIC_READ",
                "allowChange+ 011000 AccessAllowed GENERIC_MODIFY",
                "allowFull+ 111000 AccessAllowed GENERIC_FULL",
                "allowChange- 001000 AccessAllowed GENERIC_READ",
                "denyChange+ 000011 AccessDenied GENERIC_MODIFY",
                "denyRead- 000000 AccessDenied 0",
                "allowFull+ 111000 AccessAllowed GENERIC_FULL",
                "allowRead- 000000 AccessAllowed 0",
                "denyRead+ 000001 AccessDenied GENERIC_READ",
                "allowRead+ 001000 AccessAllowed GENERIC_READ"
            };
            foreach (string step in steps)
            {
                string box = step.Split(' ')[0];
                Tick(editor, box.TrimEnd('+', '-'), box.EndsWith("+"));
                Assert.Equal(step, box + " " + Ticked(editor) + " " + entry.AceType + " " + entry.Mask);
            }
        }
    }

    [Fact]
    public void SelectingAnEntryWhoseMaskNoBoxStandsForShowsItUndecidedAndKeepsIt()
    {
        using (MainForm main = TestSupport.Form())
        {
            Held("#-934063209")[0]["#-934063193"] = 0x120089u;
            using (PermissionEditorForm editor = Open(main, Share(main, "Public")))
            {
                ListView list = Entries(editor);
                list.Items[0].Selected = true;
                Assert.Equal(CheckState.Indeterminate, TestSupport.Get<CheckBox>(editor, "allowFullCheckBox").CheckState);
                Assert.Equal(0x120089u, (uint)Entry(list, 0).Mask);
                Assert.False(TestSupport.Get<Button>(editor, "applyButton").Enabled);
            }
        }
    }

    [Fact]
    public void ChangingTheAccessOfAShareWithoutADescriptorSendsTheAccessListAlone()
    {
        using (MainForm main = TestSupport.Form())
        {
            Held("Win32_Share").Single(s => (string)s["Name"] == "ADMIN$")["Type"] = 0u;
            using (PermissionEditorForm editor = Open(main, Share(main, "ADMIN$")))
            {
                ListView list = Entries(editor);
                list.Items[0].Selected = true;
                Tick(editor, "allowFull", true);
                TestSupport.TakeCalls();

                TestSupport.Call(editor, "UpdateShare");

                Assert.Contains("Access={#-934063141 #-934063564=[{#-934063209 #-934063193=2032127 ", ShareCall("SetShareInfo"));
            }
        }
    }

    [Fact]
    public void SetAclSourceListsTheEntriesByDomainThenName()
    {
        using (MainForm main = TestSupport.Form())
        using (PermissionEditorForm editor = new PermissionEditorForm { Owner = main })
        {
            ManagementBaseObject[] aces = AccountLookup.GetAccounts().Reverse().Select(account =>
            {
                ManagementObject trustee = new ManagementClass("#-934063299").CreateInstance();
                trustee["#-934063287"] = account.Domain;
                trustee["#-934063270"] = account.Name;
                trustee["#-934063263"] = account.Sid;
                trustee["#-934063241"] = (uint)account.Sid.Length;
                trustee["#-934063225"] = account.SidString;
                ManagementObject ace = new ManagementClass("#-934063209").CreateInstance();
                ace["#-934063193"] = 1179817u;
                ace["#-934063180"] = 0u;
                ace["#-934063160"] = 0u;
                ace["#-934063162"] = trustee;
                return (ManagementBaseObject)ace;
            }).ToArray();

            editor.SetAclSource(new AclSource(aces));

            Assert.Equal(new[] { "Everyone", "BUILTIN Administrators", "BUILTIN Users", "DEMO-PC Administrator" }, TestSupport.Get<ListView>(editor, "entriesListView").Items.Cast<ListViewItem>().Select(i => (((AccessEntry)i.Tag).Domain + " " + ((AccessEntry)i.Tag).Name).Trim()));
        }
    }

    [Fact]
    public void OkLeavesOutEveryEntryWithNoBoxTicked()
    {
        using (MainForm main = TestSupport.Form())
        using (PermissionEditorForm editor = Open(main, Share(main, "Public")))
        {
            ListView list = Entries(editor);
            for (int i = 0; i < 2; i++)
            {
                list.Items[i].Selected = true;
                Tick(editor, "allowRead", false);
            }
            TestSupport.TakeCalls();

            TestSupport.Get<Button>(editor, "okButton").PerformClick();

            Assert.Contains(" #-934063564=[]}", ShareCall("SetShareInfo"));
            Assert.Empty(list.Items);
        }
    }

    [Fact]
    public void AddingAnAccountAlreadyListedSelectsItAndSendsItOnce()
    {
        using (MainForm main = TestSupport.Form())
        using (PermissionEditorForm editor = Open(main, Share(main, "Public")))
        {
            ListView list = Entries(editor);
            Add(editor, "Everyone");
            Assert.Equal(2, list.Items.Count);
            Assert.True(list.Items[0].Selected);
            TestSupport.TakeCalls();

            TestSupport.Get<Button>(editor, "okButton").PerformClick();

            Assert.Single(ShareCall("SetShareInfo").Split(new[] { "#-934063270=Everyone " }, StringSplitOptions.None).Skip(1));
        }
    }

    [Fact]
    public void EditingAShareLimitedToMoreThanAHundredUsersShowsItsLimit()
    {
        using (MainForm main = TestSupport.Form())
        {
            Held("Win32_Share").Single(s => (string)s["Name"] == "Public")["MaximumAllowed"] = 500u;
            DeviceRecord share = Share(main, "Public");
            using (PermissionEditorForm editor = new PermissionEditorForm { Owner = main })
            {
                editor.SetReadOnly(true);
                editor.SetObjectInfo(share);
                Assert.Equal(500u, editor.GetExpiryValue());
            }
        }
    }
}
