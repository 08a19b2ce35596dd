using System;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

public class ServiceTests
{
    private static ManagementObject Service(int index)
    {
        TestSupport.Connect();
        return new ManagementClass(AccountLookup.Scope, new ManagementPath("Win32_Service"), null).GetInstances().Cast<ManagementObject>().ElementAt(index);
    }

    /// <summary>
    /// Gives the service's property each text in turn, then one the reader does not know and none,
    /// and checks what the reader makes of it.
    /// </summary>
    private static void AssertReads<T>(string property, Func<AdapterInfo, T> read, T otherwise, params object[] textsAndValues)
    {
        ManagementObject service = Service(0);
        for (int i = 0; i < textsAndValues.Length; i += 2)
        {
            service[property] = textsAndValues[i];
            Assert.Equal(textsAndValues[i + 1], read(new AdapterInfo(service)));
        }
        foreach (string text in new[] { "#0", null })
        {
            service[property] = text;
            Assert.Equal(otherwise, read(new AdapterInfo(service)));
        }
    }

    [Fact]
    public void TheServicesPageListsTheServicesAndStartsAndStopsTheSelectedOne()
    {
        using (MainForm form = TestSupport.Form())
        {
            TestSupport.Call(form, "LoadServGrid");
            ListView list = TestSupport.Get<ListView>(form, "serviceList");
            Assert.Equal(new[] { "Spooler", "Print Spooler", "Running", "Automatic", "W32Time", "Windows Time", "Stopped", "Manual" },
                list.Items.Cast<ListViewItem>().SelectMany(row => row.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(cell => cell.Text));
            Assert.Equal("2 services", TestSupport.Get<ToolStripStatusLabel>(form, "summaryLabel").Text);

            IntPtr handle = list.Handle; // Mono's list reports its selection once it has a window
            TestSupport.TakeCalls();
            list.Items[0].Selected = true;
            TestSupport.Call(form, "OnStartServiceClick", null, EventArgs.Empty);
            list.Items[1].Selected = true;
            TestSupport.Call(form, "OnStopServiceClick", null, EventArgs.Empty);
            Assert.Equal(new[] { "Win32_Service spooler #-934069159", "Win32_Service w32time #-934069132" }, TestSupport.TakeCalls());
        }
    }

    [Fact]
    public void TheStateStartModeStatusAndAccountReadTheMachineTexts()
    {
        AssertReads("#-934068495", service => service.State(), ExpectedState.Unknown,
            "#-934068987", ExpectedState.Stopped, "#-934068969", ExpectedState.StartPending, "#-934068957", ExpectedState.StopPending,
            "#-934068930", ExpectedState.Running, "#-934068928", ExpectedState.ContinuePending, "#-934068901", ExpectedState.PausePending,
            "#-934068873", ExpectedState.Paused);
        AssertReads("#-934069763", service => service.StartupType(), StartMode.Unknown,
            "#-934068546", StartMode.Boot, "#-934068539", StartMode.System, "#-934068522", StartMode.Automatic,
            "#-934068515", StartMode.Manual, "#-934068498", StartMode.Disabled);
        AssertReads("#-934069778", service => service.ErrorControl(), ServiceState.Unknown,
            "#-934068247", ServiceState.Ignore, "#-934068230", ServiceState.Normal, "#-934068721", ServiceState.Severe, "#-934068720", ServiceState.Critical);
        AssertReads("#-934070233", service => service.AccountMode(), ConfigMode.User,
            "#-934068776", ConfigMode.LocalSystem, "#-934068746", ConfigMode.NetworkService, "#-934069228", ConfigMode.LocalService);
    }

    [Fact]
    public void AFailedStartThrowsWithTheReturnValue()
    {
        WmiException error = Assert.Throws<WmiException>(() => new AdapterInfo(Service(1)).StartService());
        Assert.Equal(1056u, error.ReturnValue);
    }

    [Fact]
    public void ARegistryKeyIsOpenedOnlyWhereItIsThere()
    {
        TestSupport.Connect();
        ScopeAccessor registry = new ScopeAccessor(AccountLookup.Scope);
        Assert.NotNull(registry.OpenKey(RegistryHive.LocalMachine, "#-934070033Spooler"));
        Assert.Null(registry.OpenKey(RegistryHive.LocalMachine, "#-934070033W32Time"));
    }

    [Fact]
    public void TheDescriptionIsWrittenToTheRegistryOrDeletedWhenEmptyAndThere()
    {
        AdapterInfo spooler = new AdapterInfo(Service(0));
        ManagementObject fax = Service(0);
        fax["#-934063270"] = "Fax"; // a service whose key holds no description
        TestSupport.TakeCalls();
        spooler.SetDescription("Queues print jobs");
        spooler.SetDescription(string.Empty);
        new AdapterInfo(fax).SetDescription(null);
        Assert.Equal(new[]
        {
            "StdRegProv - #-934083620 #-934077352=2147483650 #-934077334=#-934070033Spooler #-934083633=#-934060527 #-934083767=Queues print jobs",
            "StdRegProv - #-934084005 #-934077352=2147483650 #-934077334=#-934070033Spooler #-934083633=#-934060527"
        }, TestSupport.TakeCalls().Where(call => call.Contains("#-934083620") || call.Contains("#-934084005")));
    }
}
