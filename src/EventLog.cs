using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;

/// <summary>
/// One event log of the machine. ReadPage reads its records a page at a time; Rewind starts over and SetLimit
/// caps how many records are read in all.
/// </summary>
internal sealed class ComboItem : WmiObjectBase
{
    public const int PageSize = 100;

    private IEnumerator records;
    private int read;
    private int limit = int.MaxValue;

    public ComboItem(ManagementObject managementObject) : base(managementObject)
    {
    }

    public string GetLogName() { return this.GetString("LogfileName"); }

    public void Rewind()
    {
        this.records = null;
        this.read = 0;
        this.limit = int.MaxValue;
    }

    public void SetLimit(int count)
    {
        this.limit = count;
    }

    public ItemModel[] ReadPage()
    {
        if (this.records == null)
        {
            this.records = this.WmiObject.GetRelated("Win32_NTLogEvent").GetEnumerator();
        }
        List<ItemModel> page = new List<ItemModel>();
        while (page.Count < PageSize && this.read < this.limit && this.records.MoveNext())
        {
            page.Add(new ItemModel((ManagementObject)this.records.Current));
            this.read++;
        }
        return page.ToArray();
    }

    public override string ToString()
    {
        return this.GetLogName();
    }
}

/// <summary>
/// One record of an event log.
/// </summary>
internal sealed class ItemModel : WmiObjectBase
{
    public ItemModel(ManagementObject managementObject) : base(managementObject)
    {
    }

    public StatusKind GetEventType() { return (StatusKind)(this.GetNullableByte("EventType") ?? 0); }

    public uint? GetRecordNumber() { return this.GetNullableUInt32("RecordNumber"); }

    public ushort? GetEventCode() { return this.GetNullableUInt16("EventCode"); }

    public string GetMessage() { return this.GetString("Message"); }

    public string GetSource() { return this.GetString("SourceName"); }

    public DateTime? GetTimeGenerated() { return this.GetNullableDateTime("TimeGenerated"); }

    public string GetUser() { return this.GetString("User"); }

    public string GetCategory() { return this.GetString("CategoryString"); }
}

/// <summary>
/// Event types, numbered as the machine reports them.
/// </summary>
internal enum StatusKind
{
    Error = 1,
    Warning = 2,
    Information = 3,
    AuditSuccess = 4,
    AuditFailure = 5
}

internal enum ColumnKind
{
    Type,
    RecordNumber,
    EventCode,
    Message,
    Source,
    Date,
    Time,
    DateTime,
    User,
    Category
}

/// <summary>
/// A list row showing one item, with one sub-item for each of the given columns.
/// </summary>
internal abstract class ItemRowBase<TItem, TColumn> : ListViewItem
{
    private readonly TItem item;
    private readonly List<TColumn> columns;

    protected ItemRowBase(TItem item, List<TColumn> columns)
    {
        this.item = item;
        this.columns = columns;
        while (this.SubItems.Count < columns.Count)
        {
            this.SubItems.Add(string.Empty);
        }
        this.RefreshSubItems();
    }

    public TItem GetItem() { return this.item; }

    public List<TColumn> GetColumns() { return this.columns; }

    public abstract void RefreshSubItems();
}
