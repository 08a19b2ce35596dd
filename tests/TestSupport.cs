using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Connects the program's own classes to the test machines under tests/machines and drives its
/// forms: private members are reached by name, and posted work runs while Pump waits.
/// </summary>
internal static class TestSupport
{
    public static readonly string Machines = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testmachines");

    static TestSupport()
    {
        Environment.SetEnvironmentVariable("WMI_MACHINES", Machines);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "remotemaster-tests-" + Guid.NewGuid().ToString("N")));
    }

    public static AppState Connect(string host = "localhost", bool logOnly = false)
    {
        AppState store = new AppState(null);
        store.GetDirectory().Connect(host, "secret", "Administrator", string.Empty, false, false, false, logOnly);
        return store;
    }

    /// <summary>
    /// A main window, not shown, connected to the machine as the credentials dialog connects it.
    /// </summary>
    public static MainForm Form(string host = "localhost", bool logOnly = false)
    {
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        MainForm form = new MainForm();
        form.GetStore().GetDirectory().Connect(host, "secret", "Administrator", string.Empty, false, false, false, logOnly);
        return form;
    }

    public static object Call(object target, string method, params object[] args)
    {
        try
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }
        catch (TargetInvocationException ex)
        {
            throw ex.InnerException;
        }
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>
    /// Runs posted work until the condition holds, failing after ten seconds.
    /// </summary>
    public static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// The method calls the machine received since the last call of this.
    /// </summary>
    public static string[] TakeCalls(string host = "localhost")
    {
        string path = Path.Combine(Machines, host + ".calls.log");
        if (!File.Exists(path))
        {
            return new string[0];
        }
        string[] calls = File.ReadAllLines(path);
        File.Delete(path);
        return calls;
    }
}
