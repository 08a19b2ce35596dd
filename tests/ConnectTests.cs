using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class ConnectTests
{
    [Fact]
    public void ConnectingOpensTheMachineForTheAccountOrTheCurrentUser()
    {
        AppState store = new AppState(null);
        store.GetDirectory().Connect("localhost", "secret", "Administrator", "DEMO-PC", false, false, false, false);
        Assert.True(store.IsConnected());
        Assert.Equal(@"\\localhost\root\cimv2", store.GetPath());
        Assert.Equal("localhost", store.GetMachineName());
        Assert.Equal(@"DEMO-PC\Administrator", store.GetAccountName());

        AppState current = new AppState(null);
        current.GetDirectory().Connect("localhost", null, null, null, true, false, false, false);
        Assert.True(current.IsConnected());
        Assert.Null(current.GetAccountName());
    }

    [Fact]
    public void RefusedConnectionsReportTheMachinesErrorAndLeaveTheStoreUnconnected()
    {
        AppState store = new AppState(null);
        Exception denied = Assert.ThrowsAny<Exception>(() => store.GetDirectory().Connect("localhost", "wrong", "Administrator", string.Empty, false, false, false, false));
        Assert.Contains("0x80070005", denied.Message);
        Exception unreachable = Assert.ThrowsAny<Exception>(() => store.GetDirectory().Connect("nohost", "secret", "Administrator", string.Empty, false, false, false, false));
        Assert.Contains("0x800706BA", unreachable.Message);
        Assert.False(store.IsConnected());
    }

    [Fact]
    public void CredentialsDialogOpensAsCurrentUserAndKeepsItsOptionsApart()
    {
        using (CredentialsForm dialog = new CredentialsForm())
        {
            CheckBox current = TestSupport.Get<CheckBox>(dialog, "useCurrentUserCheckBox");
            CheckBox save = TestSupport.Get<CheckBox>(dialog, "savePasswordCheckBox");
            CheckBox auto = TestSupport.Get<CheckBox>(dialog, "autoConnectCheckBox");
            Button ok = TestSupport.Get<Button>(dialog, "okButton");
            dialog.SetUseCurrentUser(false);
            dialog.Show();
            TestSupport.Pump(() => dialog.GetUseCurrentUser());
            Assert.False(save.Enabled || auto.Enabled || ok.Enabled);

            dialog.SetHostText("localhost");
            Assert.True(ok.Enabled);
            TestSupport.Get<TextBox>(dialog, "passwordTextBox").Text = "secret";
            Assert.False(ok.Enabled);
            TestSupport.Get<TextBox>(dialog, "confirmTextBox").Text = "secret";
            Assert.True(ok.Enabled);

            foreach (CheckBox option in new[] { save, auto })
            {
                option.Checked = true;
                Assert.False(current.Checked || current.Enabled);
                Assert.True(option.Enabled);
                option.Checked = false;
                Assert.True(current.Enabled);
                dialog.SetUseCurrentUser(true);
                Assert.False(option.Checked || option.Enabled);
            }
        }
    }

    [Fact]
    public void LogOnlySessionHasReadOnlyRightsAndAFullSessionTheOthers()
    {
        WmiItem item = TestSupport.Connect(logOnly: true).GetOperatingSystems().GetFirstItem();
        Assert.True(item.HasAccess(AccessControl.AccessLevel.ReadOnly));
        Assert.False(item.HasAccess(AccessControl.AccessLevel.ChangeProcess));

        item = TestSupport.Connect().GetOperatingSystems().GetFirstItem();
        Assert.False(item.HasAccess(AccessControl.AccessLevel.ReadOnly));
        Assert.True(item.HasAccess(AccessControl.AccessLevel.ChangeProcess));
    }

    [Fact]
    public void SavedSettingsConnectTheNextStartAndAreForgottenWhenNeitherOptionIsSet()
    {
        File.Copy(Path.Combine(TestSupport.Machines, "localhost.machine"), Path.Combine(TestSupport.Machines, "kept.machine"), true);
        try
        {
            AccountDirectory directory = new AppState(null).GetDirectory();
            directory.Connect("kept", "secret", "Administrator", string.Empty, false, false, true, false);
            Assert.True(File.Exists(AccountDirectory.SettingsPath));
            directory.Connect("kept", "secret", "Administrator", string.Empty, false, true, false, false);
            Assert.True(File.Exists(AccountDirectory.SettingsPath));
            Assert.False(new AppState(null).GetDirectory().ConnectSaved());

            directory.Connect("kept", "secret", "Administrator", string.Empty, false, true, true, true);
            Assert.DoesNotContain("secret", File.ReadAllText(AccountDirectory.SettingsPath));

            AppState next = new AppState(null);
            Assert.True(next.GetDirectory().ConnectSaved());
            Assert.Equal("kept", next.GetMachineName());
            Assert.Equal("Administrator", next.GetAccountName());
            Assert.True(next.GetOperatingSystems().GetFirstItem().HasAccess(AccessControl.AccessLevel.ReadOnly));

            TestSupport.Connect("kept");
            Assert.False(File.Exists(AccountDirectory.SettingsPath));
            Assert.False(new AppState(null).GetDirectory().ConnectSaved());
        }
        finally
        {
            File.Delete(AccountDirectory.SettingsPath);
            File.Delete(Path.Combine(TestSupport.Machines, "kept.machine"));
        }
    }
}
