using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows one event log record; previous and next move through the owner's log list.
/// </summary>
internal sealed class DetailsDialog : Form
{
    private readonly TextBox details;
    private readonly Button previousButton;
    private readonly Button nextButton;

    public DetailsDialog()
    {
        details = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, TabStop = false, Location = new Point(12, 12), Size = new Size(460, 260) };
        previousButton = new Button { Text = "Previous", Location = new Point(12, 284) };
        nextButton = new Button { Text = "Next", Location = new Point(93, 284) };
        Button closeButton = new Button { Text = "Close", Location = new Point(397, 284), DialogResult = DialogResult.Cancel };
        previousButton.Click += (sender, e) => ShowRecord(((MainForm)Owner).SelectPreviousEntry());
        nextButton.Click += (sender, e) => ShowRecord(((MainForm)Owner).SelectNextEntry());
        Controls.AddRange(new Control[] { details, previousButton, nextButton, closeButton });
        CancelButton = closeButton;
        ClientSize = new Size(484, 319);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Event details";
    }

    /// <summary>
    /// Shows the record; previous and next are enabled only where the list goes on.
    /// </summary>
    public void ShowRecord(ItemModel record)
    {
        details.Text = string.Join(Environment.NewLine, new[]
        {
            "Type: " + record.GetEventType(),
            "Date: " + record.GetTimeGenerated(),
            "Source: " + record.GetSource(),
            "Category: " + record.GetCategory(),
            "Event: " + record.GetEventCode(),
            "Record: " + record.GetRecordNumber(),
            "User: " + record.GetUser(),
            string.Empty,
            record.GetMessage()
        });
        MainForm owner = (MainForm)Owner;
        previousButton.Enabled = owner.HasPreviousItem();
        nextButton.Enabled = owner.HasNextItem();
    }
}
