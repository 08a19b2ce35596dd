// Stand-in for the Windows object picker, the system's COM dialog behind ObjectPickerDialog, which
// does not exist off Windows. It is a plain dialog where the user types account names (DOMAIN\name
// or a name of the target computer, several separated by ';'). The picks come back the way the real
// picker hands them over: a data object whose GetData fills one global memory block with the
// selection list (count of picks, count of fetched attributes, one row per pick with the name,
// ADsPath, class and UPN, then the texts). It resolves nothing itself: the class and UPN stay empty.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using RemoteMaster;

internal static class ObjectPicker
{
    /// <summary>
    /// Shows the dialog; 0 (S_OK) with the picks in data, or 1 (S_FALSE) when the user cancelled.
    /// </summary>
    public static int InvokeDialog(IntPtr owner, DSOP_SCOPE_INIT_INFO[] scopes, string targetComputer, bool multiSelect, out IDataObject data)
    {
        data = null;
        using (Form form = new Form())
        {
            TextBox names = new TextBox { Left = 12, Top = 36, Width = 360 };
            Button ok = new Button { Text = "OK", Left = 216, Top = 70, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Left = 297, Top = 70, DialogResult = DialogResult.Cancel };
            form.Text = "Select Users or Groups";
            form.ClientSize = new System.Drawing.Size(384, 105);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Controls.Add(new Label { Text = "Enter the object names on " + targetComputer + ":", Left = 12, Top = 12, AutoSize = true });
            form.Controls.AddRange(new Control[] { names, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            if (form.ShowDialog(Control.FromHandle(owner)) != DialogResult.OK)
            {
                return 1;
            }
            List<string> picks = new List<string>();
            foreach (string name in names.Text.Split(';'))
            {
                if (name.Trim().Length != 0 && (multiSelect || picks.Count == 0))
                {
                    picks.Add(name.Trim());
                }
            }
            data = new SelectionList(picks, targetComputer, scopes[0].flType);
            return 0;
        }
    }

    private sealed class SelectionList : IDataObject
    {
        private const int NotImplemented = unchecked((int)0x80004001);
        private readonly List<string[]> rows = new List<string[]>();
        private readonly uint scopeType;

        public SelectionList(List<string> picks, string targetComputer, uint scopeType)
        {
            this.scopeType = scopeType;
            foreach (string pick in picks)
            {
                int separator = pick.IndexOf('\\');
                string domain = separator == -1 ? targetComputer : pick.Substring(0, separator);
                string name = pick.Substring(separator + 1);
                this.rows.Add(new[] { name, "WinNT://" + domain + "/" + name, string.Empty, string.Empty });
            }
        }

        public int GetData(ref FORMATETC format, ref STGMEDIUM medium)
        {
            if (format.cfFormat != (short)DataFormats.GetFormat("CFSTR_DSOP_DS_SELECTION_LIST").Id)
            {
                return unchecked((int)0x80040064);
            }
            int rowSize = Marshal.SizeOf(typeof(DS_SELECTION));
            int size = 8 + this.rows.Count * rowSize;
            foreach (string[] row in this.rows)
            {
                foreach (string text in row)
                {
                    size += 2 * (text.Length + 1);
                }
            }
            IntPtr block = Marshal.AllocHGlobal(size);
            Marshal.WriteInt32(block, this.rows.Count);
            Marshal.WriteInt32(block, 4, 0);
            int textOffset = 8 + this.rows.Count * rowSize;
            for (int i = 0; i < this.rows.Count; i++)
            {
                int rowOffset = 8 + i * rowSize;
                for (int j = 0; j < 4; j++)
                {
                    IntPtr text = new IntPtr(block.ToInt64() + textOffset);
                    char[] chars = (this.rows[i][j] + "\0").ToCharArray();
                    Marshal.Copy(chars, 0, text, chars.Length);
                    Marshal.WriteIntPtr(block, rowOffset + j * IntPtr.Size, text);
                    textOffset += 2 * chars.Length;
                }
                Marshal.WriteIntPtr(block, rowOffset + 4 * IntPtr.Size, IntPtr.Zero);
                Marshal.WriteInt32(block, rowOffset + 5 * IntPtr.Size, (int)this.scopeType);
            }
            medium.tymed = TYMED.TYMED_HGLOBAL;
            medium.unionmember = block;
            return 0;
        }

        public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) { throw new NotImplementedException(); }

        public int QueryGetData(IntPtr format) { return NotImplemented; }

        public int GetCanonicalFormatEtc(IntPtr formatIn, IntPtr formatOut) { return NotImplemented; }

        public int SetData(IntPtr format, IntPtr medium, int release) { return NotImplemented; }

        public int EnumFormatEtc(uint direction, IntPtr enumerator) { return NotImplemented; }

        public int DAdvise(IntPtr format, uint flags, IntPtr sink, ref uint connection) { return NotImplemented; }

        public int DUnadvise(uint connection) { return NotImplemented; }

        public int EnumDAdvise(IntPtr enumerator) { return NotImplemented; }
    }
}
