using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A row of the summary list: a label, an optional value beside it and an icon.
/// </summary>
internal sealed class EntryItem : ListViewItem
{
    public EntryItem(string text, string subText, int imageIndex) : base(text ?? string.Empty, imageIndex)
    {
        if (subText != null)
        {
            this.SubItems.Add(subText);
        }
    }
}

/// <summary>
/// A message laid over a list while it is loading, empty or failed.
/// </summary>
internal sealed class ThumbnailControl : Label
{
    private readonly Control container;

    public ThumbnailControl(Control container, OutputKind kind, string text)
    {
        this.container = container;
        this.AutoSize = true;
        this.Padding = new Padding(8);
        this.BorderStyle = BorderStyle.FixedSingle;
        this.BackColor = kind == OutputKind.ItemError ? Color.MistyRose : kind == OutputKind.ItemWarning ? Color.LightYellow : SystemColors.Info;
        this.Text = text;
        this.UseCompatibleTextRendering = true;
    }

    internal enum OutputKind
    {
        ItemError,
        ItemWarning,
        ItemInformation
    }

    /// <summary>
    /// Shows the message on top of its list, beside it in the list's parent.
    /// </summary>
    public void ShowOnList()
    {
        this.container.Parent.Controls.Add(this);
        this.BringToFront();
    }

    public Size GetSize() { return this.PreferredSize; }

    /// <summary>
    /// Places the message at a point of the list.
    /// </summary>
    public void SetLocation(Point location) { this.Location = location + (Size)this.container.Location; }
}

/// <summary>
/// The caption and value shown in the status bar.
/// </summary>
internal sealed class StatusReporter
{
    private readonly ToolStripStatusLabel caption;
    private readonly ToolStripStatusLabel value;

    public StatusReporter(ToolStripStatusLabel caption, ToolStripStatusLabel value)
    {
        this.caption = caption;
        this.value = value;
    }

    public void SetCaption(string text) { this.caption.Text = text; }

    public void SetValue(string text) { this.value.Text = text; }
}

/// <summary>
/// A row of the list on the last page, showing one item.
/// </summary>
internal sealed class ListEntry : ListViewItem
{
    private readonly ExecutableItem target;

    public ListEntry(ExecutableItem target) : base(target.GetName())
    {
        this.target = target;
    }

    public ExecutableItem GetTarget() { return this.target; }
}

/// <summary>
/// An item that shows its own properties.
/// </summary>
internal class ExecutableItem
{
    private readonly string name;

    public ExecutableItem(string name)
    {
        this.name = name;
    }

    public string GetName() { return this.name; }

    public virtual void ShowProperties() { MainForm.ShowAboutBox(this); }
}

/// <summary>
/// Commands run on items by name.
/// </summary>
internal sealed class CacheCommands
{
    internal enum CacheCommand
    {
        ShowProperties
    }

    public void Execute(CacheCommand command, string name)
    {
        if (command == CacheCommand.ShowProperties)
        {
            MainForm.ShowAboutBox(new ExecutableItem(name));
        }
    }
}

/// <summary>
/// The texts of the program that its code names.
/// </summary>
internal static class Strings
{
    public const string Colon = ":";
    public const string Domain2 = "{1}\\{0}";
    public const string ViaTwoHopLoginEquals = " (via two-hop login = {0})";
    public const string NotEnoughPrivileges = "Not enough privileges. ";
    public const string WindowsInstallerPackage = " Windows Installer package";
    public const string LogFileTryingToChangeRemoteMasterCredentials = "Tried to change the logon name to {0}";
}

internal static class Program
{
    [System.STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new MainForm());
    }
}

/// <summary>
/// Extra data paired with a service; the program stores none.
/// </summary>
internal sealed class ExtraInfo
{
}
