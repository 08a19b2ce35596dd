using System.Collections.Generic;
using System.Management;
using RemoteMaster;

/// <summary>
/// One process of the machine.
/// </summary>
internal sealed class ProcessRecord : WmiObjectBase
{
    public ProcessRecord(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetName() { return this.GetString("Name"); }

    public uint? GetProcessId() { return this.GetNullableUInt32("ProcessId"); }

    public uint? GetThreadCount() { return this.GetNullableUInt32("ThreadCount"); }

    /// <summary>
    /// Working set in bytes.
    /// </summary>
    public ulong? GetWorkingSetSize() { return this.GetNullableUInt64("WorkingSetSize"); }

    public uint? GetHandleCount() { return this.GetNullableUInt32("HandleCount"); }

    public string GetExecutablePath() { return this.GetString("ExecutablePath"); }

    public string GetCommandLine() { return this.GetString("CommandLine"); }

    /// <summary>
    /// The priority class of the process's base priority; other priorities give Unknown.
    /// </summary>
    public PriorityClass GetPriority()
    {
        switch (this.GetNullableUInt32("Priority") ?? 0)
        {
            case 4: return PriorityClass.Idle;
            case 6: return PriorityClass.BelowNormal;
            case 8: return PriorityClass.Normal;
            case 10: return PriorityClass.AboveNormal;
            case 13: return PriorityClass.High;
            case 24: return PriorityClass.RealTime;
            default: return PriorityClass.Unknown;
        }
    }

    /// <summary>
    /// Sets the priority class; the machine takes it as the class's Windows value.
    /// </summary>
    public void SetPriority(PriorityClass priority)
    {
        uint[] values = { 64, 16384, 32, 32768, 128, 256 };
        ManagementBaseObject inParams = this.WmiObject.GetMethodParameters("SetPriority");
        inParams["Priority"] = values[(int)priority];
        this.Invoke("SetPriority", inParams);
    }

    /// <summary>
    /// Ends the process.
    /// </summary>
    public void Terminate()
    {
        ManagementBaseObject inParams = this.WmiObject.GetMethodParameters("Terminate");
        inParams["Reason"] = 0u;
        this.Invoke("Terminate", inParams);
    }

    private void Invoke(string method, ManagementBaseObject inParams)
    {
        uint result = (uint)this.WmiObject.InvokeMethod(method, inParams, null)[StringTable.dia(-934067596)];
        if (result != 0u)
        {
            throw new WmiException(result);
        }
    }
}

/// <summary>
/// A row of the process list. Its hash is built from the texts it shows plus the priority, the same
/// way MainForm.ComputeRecordHash builds it from a record, so an unchanged process is not refilled.
/// </summary>
internal sealed class ProcessListItem : System.Windows.Forms.ListViewItem
{
    private ProcessRecord record;
    private bool highlighted;
    private bool dimmed;

    public ProcessListItem(ProcessRecord record, int imageIndex, List<ColumnKind2> columns)
    {
        this.FillColumns(record, imageIndex, columns);
    }

    public static string FormatValue(object value)
    {
        return value == null ? string.Empty : value.ToString();
    }

    public void FillColumns(ProcessRecord record, int imageIndex, List<ColumnKind2> columns)
    {
        this.record = record;
        this.ImageIndex = imageIndex;
        while (this.SubItems.Count < columns.Count)
        {
            this.SubItems.Add(string.Empty);
        }
        for (int index = 0; index < columns.Count; index++)
        {
            string text;
            switch (columns[index])
            {
                case ColumnKind2.Name: text = FormatValue(record.GetName()); break;
                case ColumnKind2.Id: text = FormatValue(record.GetProcessId()); break;
                case ColumnKind2.CategoryId: text = FormatValue(record.GetThreadCount()); break;
                case ColumnKind2.ItemType: text = FormatValue(record.GetWorkingSetSize() / 1024) + StringTable.dia(-934054655) + LocalizedResources.StringResource060(); break;
                case ColumnKind2.Source: text = FormatValue(record.GetHandleCount()); break;
                case ColumnKind2.EventLog: text = FormatValue(record.GetExecutablePath()); break;
                default: text = FormatValue(record.GetCommandLine()); break;
            }
            this.SubItems[index].Text = text;
        }
    }

    public ProcessRecord GetRecord() { return this.record; }

    public bool IsHighlighted() { return this.highlighted; }

    public void SetHighlighted(bool value) { this.highlighted = value; }

    public bool IsDimmed() { return this.dimmed; }

    /// <summary>
    /// A dimmed row belongs to a process the user ended; its text turns grey.
    /// </summary>
    public void SetDimmed(bool value)
    {
        this.dimmed = value;
        this.ForeColor = value ? System.Drawing.SystemColors.GrayText : System.Drawing.SystemColors.WindowText;
    }

    public override int GetHashCode()
    {
        int hash = 0;
        foreach (System.Windows.Forms.ListViewItem.ListViewSubItem subItem in this.SubItems)
        {
            hash += subItem.Text.GetHashCode();
        }
        return hash + (int)this.record.GetPriority();
    }
}

/// <summary>
/// The columns of the process list: name, id, threads, memory, handles, path and command line.
/// </summary>
internal enum ColumnKind2
{
    Name,
    Id,
    CategoryId,
    ItemType,
    Source,
    EventLog,
    Message
}
