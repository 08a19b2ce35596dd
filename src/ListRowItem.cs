internal sealed class ListRowItem : ItemRowBase<ItemModel, ColumnKind> {
    public ListRowItem(ItemModel item, System.Collections.Generic.List<ColumnKind> columns) : base(item, columns) {
    }
    public override void RefreshSubItems() {
        for (int index = 0; index < GetColumns().Count; index++) {
            switch (GetColumns()[index]) {
            case ColumnKind.Type:
                switch (GetItem().GetEventType()) {
                case StatusKind.Warning:
                    SubItems[index].Text = LocalizedResources.StringResource165();
                    ImageIndex = 1;
                    break;
                case StatusKind.Error:
                    SubItems[index].Text = LocalizedResources.StringResource163();
                    ImageIndex = 2;
                    break;
                case StatusKind.AuditSuccess:
                    SubItems[index].Text = LocalizedResources.StringResource162();
                    ImageIndex = 3;
                    break;
                case StatusKind.AuditFailure:
                    SubItems[index].Text = LocalizedResources.StringResource161();
                    ImageIndex = 4;
                    break;
                case StatusKind.Information:
                default:
                    SubItems[index].Text = LocalizedResources.StringResource164();
                    ImageIndex = 0;
                    break;
                }
                break;
            case ColumnKind.RecordNumber:
                SubItems[index].Text = GetItem().GetRecordNumber().ToString();
                break;
            case ColumnKind.EventCode:
                SubItems[index].Text = GetItem().GetEventCode().ToString();
                break;
            case ColumnKind.Message:
                if (GetItem().GetMessage() == null) {
                    SubItems[index].Text = string.Empty;
                    break;
                }
                string[] lines = GetItem().GetMessage().Split(new char[]{'\n', '\t', '\r'});
                SubItems[index].Text = string.Join(StringTable.dia(-934054655), lines).Trim();
                break;
            case ColumnKind.Source:
                SubItems[index].Text = GetItem().GetSource();
                break;
            case ColumnKind.Date:
                SubItems[index].Text = GetItem().GetTimeGenerated().Value.ToShortDateString();
                break;
            case ColumnKind.Time:
                SubItems[index].Text = GetItem().GetTimeGenerated().Value.TimeOfDay.ToString();
                break;
            case ColumnKind.DateTime:
                SubItems[index].Text = GetItem().GetTimeGenerated().Value.ToString();
                break;
            case ColumnKind.User:
                if (GetItem().GetUser() == null) {
                    SubItems[index].Text = LocalizedResources.StringResource159();
                    break;
                }
                int separator = GetItem().GetUser().IndexOf('\\');
                if (separator == -1) {
                    SubItems[index].Text = GetItem().GetUser();
                    break;
                }
                SubItems[index].Text = GetItem().GetUser().Substring(separator + 1);
                break;
            case ColumnKind.Category:
                if (GetItem().GetCategory() == null) {
                    SubItems[index].Text = LocalizedResources.StringResource158();
                } else {
                    SubItems[index].Text = GetItem().GetCategory();
                }
                break;
            default:
                break;
            }
        }
        ToolTipText = GetItem().GetMessage();
        Name = GetItem().GetRecordNumber().ToString();
    }
}
