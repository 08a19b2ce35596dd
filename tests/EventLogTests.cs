using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

public class EventLogTests
{
    /// <summary>
    /// A main window on a machine whose log System holds 650 records, of each hundred 10 errors, 20
    /// warnings, 50 information and 20 audits; the log is loaded.
    /// </summary>
    private static MainForm LongLog(bool logOnly = false)
    {
        StringBuilder file = new StringBuilder("logon Administrator secret\nclass #-934071116\ninstance os\nclass Win32_NTEventlogFile\ninstance log\n  LogfileName string System\n  related");
        for (int i = 1; i <= 650; i++) file.Append(" e" + i);
        file.Append("\nclass Win32_NTLogEvent\n");
        for (int i = 1; i <= 650; i++)
        {
            int type = i % 10 == 0 ? 1 : i % 10 < 3 ? 2 : i % 10 < 8 ? 3 : 4;
            file.AppendFormat("instance e{0}\n  EventType uint8 {1}\n  RecordNumber uint32 {0}\n  TimeGenerated datetime 20261212083000.000000+000\n", i, type);
        }
        File.WriteAllText(Path.Combine(TestSupport.Machines, "eventlog.machine"), file.ToString());
        MainForm form = TestSupport.Form("eventlog", logOnly);
        TestSupport.Call(form, "LoadHosts");
        return form;
    }

    private static ManagementObject Record(int index)
    {
        TestSupport.Connect();
        return new ManagementClass(AccountLookup.Scope, new ManagementPath("Win32_NTLogEvent"), null).GetInstances().Cast<ManagementObject>().ElementAt(index);
    }

    private static string[] Cells(ManagementObject record)
    {
        ListRowItem row = new ListRowItem(new ItemModel(record), Enum.GetValues(typeof(ColumnKind)).Cast<ColumnKind>().ToList());
        return row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text).Concat(new[] { row.ImageIndex.ToString(), row.ToolTipText }).ToArray();
    }

    [Fact]
    public void LoadingALogShowsItsFirstPageAndPagingFetchesEachPageOnce()
    {
        using (MainForm form = LongLog())
        {
            ListView list = TestSupport.Get<ListView>(form, "logList");
            ToolStripButton previous = TestSupport.Get<ToolStripButton>(form, "previousPageButton");
            ToolStripButton next = TestSupport.Get<ToolStripButton>(form, "nextPageButton");
            Assert.Equal("System", TestSupport.Get<ToolStripComboBox>(form, "logCombo").SelectedItem.ToString());
            ListViewItem first = list.Items[0];
            Assert.Equal(100, list.Items.Count);
            Assert.Equal("1", first.Name);
            Assert.Equal(new[] { false, true }, new[] { previous.Enabled, next.Enabled });

            next.PerformClick();
            ListViewItem second = list.Items[0];
            Assert.Equal("101", second.Name);
            Assert.Equal(new[] { true, true }, new[] { previous.Enabled, next.Enabled });
            next.PerformClick();
            previous.PerformClick();
            Assert.Same(second, list.Items[0]);
            previous.PerformClick();
            Assert.Same(first, list.Items[0]);
            Assert.False(previous.Enabled);
            next.PerformClick();
            Assert.Same(second, list.Items[0]);

            for (int page = 3; page <= 7; page++) next.PerformClick();
            Assert.Equal(50, list.Items.Count);
            Assert.Equal("650", list.Items[49].Name);
            Assert.Equal(new[] { true, false }, new[] { previous.Enabled, next.Enabled });
        }
    }

    [Fact]
    public void AFailedPageFetchShowsTheErrorAndPagingGoesOnFromTheShownPage()
    {
        using (MainForm form = LongLog())
        {
            ListView list = TestSupport.Get<ListView>(form, "logList");
            ToolStripButton next = TestSupport.Get<ToolStripButton>(form, "nextPageButton");
            ComboItem log = (ComboItem)TestSupport.Get<ToolStripComboBox>(form, "logCombo").SelectedItem;
            FieldInfo records = typeof(ComboItem).GetField("records", BindingFlags.Instance | BindingFlags.NonPublic);
            object kept = records.GetValue(log);
            List<int> changed = new List<int>();
            records.SetValue(log, changed.GetEnumerator());
            changed.Add(0); // the connection is lost: the next read throws

            next.PerformClick();
            Assert.Empty(list.Items);
            Assert.True(TestSupport.Get<Dictionary<string, ThumbnailControl>>(form, "thumbnailCache").ContainsKey("SystemLog"));

            records.SetValue(log, kept);
            next.PerformClick();
            Assert.Equal("101", list.Items[0].Name);
            Assert.Equal(new[] { true, true }, new[] { TestSupport.Get<ToolStripButton>(form, "previousPageButton").Enabled, next.Enabled });
        }
    }

    [Fact]
    public void AReadOnlySessionReadsAtMost500RecordsOfALogInAll()
    {
        using (MainForm form = LongLog(true))
        {
            ListView list = TestSupport.Get<ListView>(form, "logList");
            ToolStripButton next = TestSupport.Get<ToolStripButton>(form, "nextPageButton");
            int read = list.Items.Count;
            for (int page = 0; page < 10 && next.Enabled; page++)
            {
                next.PerformClick();
                read += list.Items.Count;
            }
            Assert.Equal(500, read);
        }
    }

    [Fact]
    public void TheStatusCountsErrorsWarningsAndInformationOfTheShownPage()
    {
        using (MainForm form = LongLog())
        {
            Assert.Equal("StringResource237 100 10 20 50", TestSupport.Get<ToolStripStatusLabel>(form, "summaryLabel").Text);
        }
    }

    [Fact]
    public void AnEmptyLogShowsTheWarningOverlayUntilAnotherLogIsShown()
    {
        using (MainForm form = TestSupport.Form())
        {
            TestSupport.Call(form, "LoadHosts");
            Dictionary<string, ThumbnailControl> overlays = TestSupport.Get<Dictionary<string, ThumbnailControl>>(form, "thumbnailCache");
            ToolStripComboBox logs = TestSupport.Get<ToolStripComboBox>(form, "logCombo");
            Assert.False(overlays.ContainsKey("SystemLog"));

            logs.SelectedIndex = 1;
            Assert.Equal("StringResource228", overlays["SystemLog"].Text);
            Assert.Empty(TestSupport.Get<ListView>(form, "logList").Items);
            Assert.False(TestSupport.Get<ToolStripButton>(form, "nextPageButton").Enabled);
            Assert.Equal("StringResource237 0 0 0 0", TestSupport.Get<ToolStripStatusLabel>(form, "summaryLabel").Text);

            logs.SelectedIndex = 0;
            Assert.False(overlays.ContainsKey("SystemLog"));
        }
    }

    [Fact]
    public void ARowShowsTheColumnsOfItsRecordWithTheMessageOnOneLine()
    {
        ManagementObject record = Record(1);
        record["Message"] = " one\rtwo\nthree\tfour ";
        DateTime time = new DateTime(2026, 12, 12, 8, 5, 0);
        string gap = StringTable.dia(-934054655);
        Assert.Equal(new[] { "StringResource165", "2", "1014", "one" + gap + "two" + gap + "three" + gap + "four", "DNS Client Events", time.ToShortDateString(), "08:05:00", time.ToString(), "NETWORK SERVICE", "StringResource158", "1", " one\rtwo\nthree\tfour " }, Cells(record));
    }

    [Fact]
    public void ARowShowsTheTypeTextAndImageOfEachEventType()
    {
        ManagementObject record = Record(0);
        string[] types = { "StringResource164 0", "StringResource163 2", "StringResource165 1", "StringResource164 0", "StringResource162 3", "StringResource161 4" };
        for (byte type = 0; type <= 5; type++)
        {
            record["EventType"] = type;
            string[] cells = Cells(record);
            Assert.Equal(types[type], cells[0] + " " + cells[10]);
        }
    }

    [Fact]
    public void ARowFallsBackForAMissingMessageUserOrDomain()
    {
        ManagementObject record = Record(2);
        record["Message"] = null;
        string[] cells = Cells(record);
        Assert.Equal(new[] { string.Empty, "StringResource159", "None" }, new[] { cells[3], cells[8], cells[9] });
        record["User"] = "alice";
        Assert.Equal("alice", Cells(record)[8]);
    }

    [Fact]
    public void DetailsStepThroughTheLogAndStopAtItsEnds()
    {
        using (MainForm form = TestSupport.Form())
        {
            TestSupport.Call(form, "LoadHosts");
            ListView list = TestSupport.Get<ListView>(form, "logList");
            IntPtr handle = list.Handle; // Mono's list reports its selection once it has a window
            CancelEventArgs opening = new CancelEventArgs();
            TestSupport.Call(form, "OnLogMenuOpening", null, opening);
            Assert.True(opening.Cancel);

            List<string> steps = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                DetailsDialog dialog = Application.OpenForms.OfType<DetailsDialog>().FirstOrDefault();
                if (dialog == null || !dialog.Visible) return;
                timer.Stop();
                Button previous = TestSupport.Get<Button>(dialog, "previousButton");
                Button next = TestSupport.Get<Button>(dialog, "nextButton");
                foreach (Button button in new[] { null, next, previous, previous })
                {
                    if (button != null) button.PerformClick();
                    string text = TestSupport.Get<TextBox>(dialog, "details").Text;
                    steps.Add(text.Substring(text.IndexOf("Record: ") + 8, 1) + previous.Enabled + next.Enabled);
                }
                dialog.Close();
            };
            timer.Start();
            list.Items[1].Selected = true;
            opening = new CancelEventArgs();
            TestSupport.Call(form, "OnLogMenuOpening", null, opening);
            Assert.False(opening.Cancel);
            TestSupport.Call(form, "OnLogItemActivate", null, EventArgs.Empty);

            Assert.Equal(new[] { "2TrueTrue", "1TrueFalse", "2TrueTrue", "3FalseTrue" }, steps);
        }
    }
}
