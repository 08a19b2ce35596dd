internal sealed class ListRowItem : ItemRowBase<ItemModel, ColumnKind> {
    public ListRowItem(ItemModel item, System.Collections.Generic.List<ColumnKind> columns) : base(item, columns) {
    }
    public override void RefreshSubItems() {
        for (int index = 0; index < cjt().Count; index++) {
            switch (cjt()[index]) {
            case ColumnKind.Type:
                switch (cjr().awu()) {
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
                SubItems[index].Text = cjr().awm().ToString();
                break;
            case ColumnKind.EventCode:
                SubItems[index].Text = cjr().awp().ToString();
                break;
            case ColumnKind.Message:
                if (cjr().awq() == null) {
                    SubItems[index].Text = string.Empty;
                    break;
                }
                string[] lines = cjr().awq().Split(new char[]{'\n', '\t', '\r'});
                SubItems[index].Text = string.Join(StringTable.dia(-934054655), lines).Trim();
                break;
            case ColumnKind.Source:
                SubItems[index].Text = cjr().awr();
                break;
            case ColumnKind.Date:
                SubItems[index].Text = cjr().awx().Value.ToShortDateString();
                break;
            case ColumnKind.Time:
                SubItems[index].Text = cjr().awx().Value.TimeOfDay.ToString();
                break;
            case ColumnKind.DateTime:
                SubItems[index].Text = cjr().awx().Value.ToString();
                break;
            case ColumnKind.User:
                if (cjr().awz() == null) {
                    SubItems[index].Text = LocalizedResources.StringResource159();
                    break;
                }
                int separator = cjr().awz().IndexOf('\\');
                if (separator == -1) {
                    SubItems[index].Text = cjr().awz();
                    break;
                }
                SubItems[index].Text = cjr().awz().Substring(separator + 1);
                break;
            case ColumnKind.Category:
                if (cjr().awt() == null) {
                    SubItems[index].Text = LocalizedResources.StringResource158();
                } else {
                    SubItems[index].Text = cjr().awt();
                }
                break;
            default:
                break;
            }
        }
        ToolTipText = cjr().awq();
        Name = cjr().awm().ToString();
    }
}
