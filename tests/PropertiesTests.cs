using System.IO;
using System.Windows.Forms;
using Xunit;

public class PropertiesTests
{
    private static int AuditLines()
    {
        return File.Exists(AuditLog.FilePath) ? File.ReadAllLines(AuditLog.FilePath).Length : 0;
    }

    private static string Apply(bool logOnly, string name)
    {
        using (MainForm form = TestSupport.Form(logOnly: logOnly))
        using (PropertiesDialog dialog = new PropertiesDialog())
        {
            WmiItemLoader system = form.GetStore().GetOperatingSystems();
            dialog.Owner = form;
            dialog.SetInputText(system.GetFirstItem().GetDescription());
            dialog.Show();
            TestSupport.Pump(() => !dialog.IsApplyEnabled());
            dialog.SetInputText(string.Empty);
            dialog.SetInputText(name);
            TestSupport.Get<Button>(dialog, "buttonApply").PerformClick();
            Assert.False(dialog.IsApplyEnabled());
            system.LoadItems();
            return system.GetFirstItem().GetDescription();
        }
    }

    [Fact]
    public void ApplyRenamesInAFullSessionAndOnlyAuditsTheTryInAReadOnlyOne()
    {
        int lines = AuditLines();
        Assert.Equal("New name", Apply(false, "New name"));
        Assert.Equal(lines, AuditLines());

        Assert.Equal("Demo machine", Apply(true, "New name"));
        Assert.Equal(lines + 1, AuditLines());
        Assert.Contains("New name", File.ReadAllLines(AuditLog.FilePath)[lines]);
    }

    [Fact]
    public void ApplyingTheUnchangedNameInAReadOnlySessionWritesNoAuditLine()
    {
        int lines = AuditLines();
        Assert.Equal("Demo machine", Apply(true, "Demo machine"));
        Assert.Equal(lines, AuditLines());
    }

    [Fact]
    public void OnlyAConnectionReplacingAnotherOnTheSameStoreCountsAsReconnect()
    {
        AppState store = TestSupport.Connect();
        Assert.False(store.IsReconnected());
        Assert.ThrowsAny<System.Exception>(() => store.GetDirectory().Connect("localhost", "wrong", "Administrator", string.Empty, false, false, false, false));
        Assert.False(store.IsReconnected());
        store.GetDirectory().Connect("localhost", "secret", "Administrator", string.Empty, false, false, false, false);
        Assert.True(store.IsReconnected());
        store.SetReconnected(false);
        Assert.False(store.IsReconnected());
    }
}
