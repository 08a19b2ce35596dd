using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ProcessTests
{
    [Fact]
    public void RefreshMarksNewProcessesLimeAndEndedOnesRedThenDropsThemAndKeepsUnchangedRows()
    {
        string machine = File.ReadAllText(Path.Combine(TestSupport.Machines, "localhost.machine"));
        File.WriteAllText(Path.Combine(TestSupport.Machines, "changed.machine"), machine.Replace("ProcessId uint32 2400", "ProcessId uint32 2500").Replace("Name string explorer.exe", "Name string explorer2.exe"));
        using (MainForm form = TestSupport.Form())
        {
            Refresh(form, true);
            ProcessListItem system = Row(form, "4");
            ProcessRecord before = system.GetRecord();
            Assert.NotEqual(Color.Lime, Row(form, "2400").BackColor);

            form.GetStore().GetDirectory().Connect("changed", "secret", "Administrator", string.Empty, false, false, false, false);
            Refresh(form, false);
            Assert.Equal(Color.Lime, Row(form, "2500").BackColor);
            Assert.Equal(Color.Red, Row(form, "2400").BackColor);
            Assert.Equal("explorer2.exe", Row(form, "1200").Text);
            Assert.Same(before, system.GetRecord());
            ProcessRecord now = form.GetStore().GetProcesses().GetItems().Single(p => p.GetProcessId() == 4);
            Assert.Equal(system.GetHashCode(), TestSupport.Call(form, "ComputeRecordHash", now));

            Refresh(form, false);
            Assert.Null(Row(form, "2400"));
            Assert.Equal(SystemColors.Window, Row(form, "2500").BackColor);
            Assert.Equal(4, TestSupport.Get<ListView>(form, "lstProcess").Items.Count);
        }
    }

    [Fact]
    public void EachPriorityEntrySendsItsClassValue()
    {
        using (MainForm form = TestSupport.Form())
        {
            Refresh(form, true);
            Select(form, "2400");
            TestSupport.TakeCalls();
            foreach (ToolStripItem entry in TestSupport.Get<ToolStripMenuItem>(form, "priorityMenuItem").DropDownItems)
            {
                TestSupport.Call(form, "OnChangePriorityClick", entry, EventArgs.Empty);
            }
            Assert.Equal(new[] { 256, 128, 32768, 32, 16384, 64 }.Select(v => "Win32_Process p2400 SetPriority Priority=" + v), TestSupport.TakeCalls());
        }
    }

    [Fact]
    public void MenuOpeningChecksTheCurrentPriorityAndIsCancelledForProcessZero()
    {
        using (MainForm form = TestSupport.Form())
        {
            Refresh(form, true);
            ContextMenuStrip menu = TestSupport.Get<ContextMenuStrip>(form, "processMenu");
            ToolStripMenuItem priorities = TestSupport.Get<ToolStripMenuItem>(form, "priorityMenuItem");
            Select(form, "2400");
            CancelEventArgs args = new CancelEventArgs();
            TestSupport.Call(form, "OnProcessMenuOpening", menu, args);
            Assert.False(args.Cancel);
            Assert.Equal(new[] { "Miw-AllProcessList-MenuStrip-ChangePriority-Pri-High" }, priorities.DropDownItems.Cast<ToolStripMenuItem>().Where(i => i.Checked).Select(i => i.Name));

            Select(form, "0");
            TestSupport.Call(form, "OnProcessMenuOpening", menu, args);
            Assert.True(args.Cancel);
        }
    }

    [Fact]
    public void ReadOnlySessionSendsNoPriorityChangeAndSaysSo()
    {
        using (MainForm form = TestSupport.Form(logOnly: true))
        {
            Refresh(form, true);
            Select(form, "2400");
            TestSupport.TakeCalls();
            bool shown = false;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                timer.Stop();
                shown = true;
                box.Close();
            };
            timer.Start();
            TestSupport.Call(form, "OnChangePriorityClick", TestSupport.Get<ToolStripMenuItem>(form, "priorityMenuItem").DropDownItems[0], EventArgs.Empty);
            timer.Dispose();
            Assert.True(shown);
            Assert.Empty(TestSupport.TakeCalls());
        }
    }

    [Fact]
    public void EndProcessTerminatesItAndDimsTheRowRed()
    {
        using (MainForm form = TestSupport.Form())
        {
            Refresh(form, true);
            ProcessListItem row = Select(form, "2400");
            TestSupport.TakeCalls();
            TestSupport.Call(form, "OnEndProcessClick", null, EventArgs.Empty);
            Assert.Equal(new[] { "Win32_Process p2400 Terminate Reason=0" }, TestSupport.TakeCalls());
            Assert.Equal(Color.Red, row.BackColor);
            Assert.True(row.IsDimmed());
            Assert.False(row.Selected);

            Refresh(form, false);
            Assert.Equal(Color.Red, row.BackColor);
        }
    }

    [Fact]
    public void RefreshAskedForWhileOneRunsIsDropped()
    {
        using (MainForm form = TestSupport.Form())
        {
            TestSupport.Call(form, "RefreshProcessList");
            Refresh(form, true);
            Assert.Equal(4, TestSupport.Get<ListView>(form, "lstProcess").Items.Count);
        }
    }

    private static void Refresh(MainForm form, bool full)
    {
        BackgroundWorker worker = TestSupport.Get<BackgroundWorker>(form, "processWorker");
        TestSupport.Call(form, full ? "RefreshProcessList" : "OnRefreshTimerTick", full ? new object[0] : new object[] { null, EventArgs.Empty });
        TestSupport.Pump(() => !worker.IsBusy);
    }

    private static ProcessListItem Select(MainForm form, string id)
    {
        // Mono's ListView keeps a selection only once its handle exists, as it does on a shown window.
        Assert.NotEqual(IntPtr.Zero, TestSupport.Get<ListView>(form, "lstProcess").Handle);
        ProcessListItem row = Row(form, id);
        row.Selected = true;
        return row;
    }

    private static ProcessListItem Row(MainForm form, string id)
    {
        return TestSupport.Get<ListView>(form, "lstProcess").Items.Cast<ProcessListItem>().SingleOrDefault(i => i.SubItems[1].Text == id);
    }
}
