using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class SummaryTests
{
    [Fact]
    public void ReloadAllFillsTheFourGroupsAndEnablesTheMenusWhenAllWorkersAreDone()
    {
        using (MainForm form = TestSupport.Form())
        {
            ToolStripItem export = TestSupport.Get<ToolStripButton>(form, "exportButton");
            ToolStripItem tools = TestSupport.Get<ToolStripDropDownButton>(form, "toolsMenu");
            TestSupport.Call(form, "ReloadAll", true);
            Assert.False(export.Enabled || tools.Enabled);

            TestSupport.Pump(() => TestSupport.Get<bool>(form, "allWorkersDone"));
            ListView items = TestSupport.Get<ListView>(form, "itemList");
            Assert.StartsWith("DEMO-PC", Row(items, "StringResource171").SubItems[1].Text);
            Assert.Equal(13, Row(items, "C:#-934054761").ImageIndex);
            Assert.EndsWith("Intel(R) Core(TM) i5-8250U CPU @ 1.60GHz", Row(items, "StringResource186").SubItems[1].Text);
            Assert.Equal("00:15:5D:01:02:03", Row(items, "StringResource205").SubItems[1].Text);
            Assert.Equal(@"\\localhost\root\cimv2", TestSupport.Get<ToolStripStatusLabel>(form, "pathLabel").Text);
            Assert.True(export.Enabled && tools.Enabled);
        }
    }

    [Fact]
    public void OnlyIpEnabledAdaptersWithAMacAreListedAndTheHeaderSaysSoWhenNoneIs()
    {
        using (MainForm form = TestSupport.Form())
        {
            ManagementBaseObject[] configs = Instances("Win32_NetworkAdapterConfiguration");
            configs[1]["IPEnabled"] = true;
            ListView items = Show(form, "ShowOverview", "ShowStreams");
            Assert.Equal(new[] { "Intel(R) Ethernet Connection I219-V" }, Values(items, "StringResource203"));
            Assert.Equal(new[] { "Intel(R) Ethernet Connection I219-V" }, Values(items, "StringResource185"));
            Assert.Single(items.Items["#-934054791"].SubItems);

            configs[0]["IPEnabled"] = false;
            items = Show(form, "ShowOverview", "ShowStreams");
            Assert.Empty(Values(items, "StringResource203"));
            Assert.Empty(Values(items, "StringResource185"));
            Assert.Equal("StringResource206", items.Items["#-934054791"].SubItems[1].Text);
        }
    }

    [Fact]
    public void EachDriveKindGetsItsTextAndIcon()
    {
        using (MainForm form = TestSupport.Form())
        {
            ListView items = Show(form, "ShowTags");
            Assert.Equal(13, Row(items, "C:#-934054761").ImageIndex);
            Assert.StartsWith("StringResource191", Row(items, "C:#-934054761").SubItems[1].Text);
            Assert.Equal(15, Row(items, "D:").ImageIndex);
            Assert.Equal("StringResource189", Row(items, "D:").SubItems[1].Text);
            Assert.Equal(18, Row(items, "Z:#-934054761").ImageIndex);
            Assert.Equal(@"\\files\team", Row(items, "Z:#-934054761").SubItems[1].Text);

            ManagementBaseObject[] disks = Instances("Win32_LogicalDisk");
            disks[0]["DriveType"] = 7u;
            disks[1]["DriveType"] = 2u;
            disks[1]["MediaType"] = 5u;
            disks[2]["DriveType"] = 2u;
            disks[2]["MediaType"] = 11u;
            items = Show(form, "ShowTags");
            Assert.Equal(19, Row(items, "C:#-934054761").ImageIndex);
            Assert.Equal("StringResource197", Row(items, "C:#-934054761").SubItems[1].Text);
            Assert.Equal(17, Row(items, "D:").ImageIndex);
            Assert.Equal("StringResource190", Row(items, "D:").SubItems[1].Text);
            Assert.Equal(16, Row(items, "Z:#-934054761").ImageIndex);
            Assert.Equal("StringResource195", Row(items, "Z:#-934054761").SubItems[1].Text);
        }
    }

    [Fact]
    public void AReloadWhileTheLastOneIsNotYetShownShowsEachGroupOnce()
    {
        using (MainForm form = TestSupport.Form())
        {
            TestSupport.Call(form, "ReloadAll", true);
            Thread.Sleep(500); // the first workers are done; their completions wait for the window
            TestSupport.Call(form, "ReloadAll", true);
            TestSupport.Pump(() => TestSupport.Get<bool>(form, "allWorkersDone"));
            Thread.Sleep(500);
            Application.DoEvents();

            ListView items = TestSupport.Get<ListView>(form, "itemList");
            foreach (string row in new[] { "StringResource171", "C:#-934054761", "StringResource186", "StringResource205" })
            {
                Row(items, row);
            }
        }
    }

    [Fact]
    public void TheSummaryWaitsUntilBothTheComputerAndTheSystemAreThere()
    {
        using (MainForm form = TestSupport.Form())
        {
            TestSupport.Get<List<WmiItem>>(form.GetStore().GetOperatingSystems(), "items").Clear();
            Assert.Equal(21, Show(form, "ShowSummary").Items["#-934054836"].ImageIndex);
        }
    }

    [Fact]
    public void AReloadThatFailsKeepsTheComputerLoadedBefore()
    {
        InstanceRepository computers = TestSupport.Connect().GetComputers();
        ManagedInstance computer = computers.GetFirstInstance();
        typeof(ManagementBase).GetField("Scope", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(computers, new ManagementScope(@"\\unreachable\root\cimv2"));
        Assert.Throws<COMException>(() => computers.LoadInstances());
        Assert.Same(computer, computers.GetFirstInstance());
    }

    [Theory]
    [InlineData("#-934053004 #-934053000", 9)]
    [InlineData("#-934053004", 23)]
    [InlineData("#-934053000", 23)]
    [InlineData(null, 23)]
    public void DiskStatusIconNeedsBothMediaTypeWords(string mediaType, int icon)
    {
        using (MainForm form = TestSupport.Form())
        {
            Instances("Win32_DiskDrive")[0]["MediaType"] = mediaType;
            Assert.Equal(icon, Row(Show(form, "ShowOverview"), "StringResource182").ImageIndex);
        }
    }

    private static ManagementBaseObject[] Instances(string className)
    {
        return new ManagementClass(AccountLookup.Scope, new ManagementPath(className), null).GetInstances().Cast<ManagementBaseObject>().ToArray();
    }

    private static ListView Show(MainForm form, params string[] parts)
    {
        TestSupport.Call(form, "PopulateTabs");
        foreach (string part in parts)
        {
            TestSupport.Call(form, part);
        }
        return TestSupport.Get<ListView>(form, "itemList");
    }

    private static ListViewItem Row(ListView items, string text)
    {
        return items.Items.Cast<ListViewItem>().Single(i => i.Text == text);
    }

    private static string[] Values(ListView items, string text)
    {
        return items.Items.Cast<ListViewItem>().Where(i => i.Text == text).Select(i => i.SubItems[1].Text).ToArray();
    }
}
