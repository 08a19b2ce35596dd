using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensTheConnectDialogOverTheWindowAndConnectingShowsTheSummary()
    {
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        using (MainForm form = new MainForm())
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                CredentialsForm dialog = Application.OpenForms.OfType<CredentialsForm>().FirstOrDefault();
                if (dialog == null || !dialog.Visible) return;
                timer.Stop();
                Assert.True(dialog.GetUseCurrentUser());
                dialog.SetHostText("localhost");
                TestSupport.Get<Button>(dialog, "okButton").PerformClick();
            };
            timer.Start();
            form.Show();

            ListView items = TestSupport.Get<ListView>(form, "itemList");
            TestSupport.Pump(() => TestSupport.Get<bool>(form, "allWorkersDone") && items.Items.Count > 20);
            Assert.StartsWith("DEMO-PC", items.Items.Cast<ListViewItem>().First(i => i.Text == "StringResource171").SubItems[1].Text);
            Assert.Contains(items.Items.Cast<ListViewItem>(), i => i.Text == "C:#-934054761");
            Assert.Equal(@"\\localhost\root\cimv2", TestSupport.Get<ToolStripStatusLabel>(form, "pathLabel").Text);
            Assert.Contains("LOCALHOST", form.Text);
            Assert.EndsWith("#-934058383", form.Text);
        }
    }
}
