using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;

/// <summary>
/// An account of the machine: name, domain, SID and the kind of account.
/// </summary>
internal sealed class AccountInfo
{
    public string Name;
    public string Domain;
    public byte[] Sid;
    public string SidString;
    public AccountKind Kind;

    public AccountInfo(ManagementBaseObject account)
    {
        this.Name = (string)account["Name"];
        this.Domain = (string)account["Domain"];
        this.SidString = (string)account["SID"];
        this.Sid = AccountLookup.TextToSid(this.SidString);
        this.Kind = (AccountKind)Convert.ToInt32(account["SIDType"]);
    }
}

/// <summary>
/// The kinds of account a SID can name, numbered as the machine reports them.
/// </summary>
internal enum AccountKind
{
    User = 1,
    Group = 2,
    Domain = 3,
    Alias = 4,
    WellKnownGroup = 5,
    DeletedAccount = 6,
    Invalid = 7,
    Unknown = 8,
    Computer = 9
}

/// <summary>
/// An account found by name, as AccountDirectory.FindByName gives it; GetSidString is empty when none was found.
/// </summary>
internal sealed class AccountDetails
{
    public readonly AccountInfo Account;

    public AccountDetails(AccountInfo account)
    {
        this.Account = account;
    }

    public string GetSidString()
    {
        return this.Account == null ? string.Empty : this.Account.SidString;
    }
}

/// <summary>
/// Turns SIDs into accounts and back through the accounts of the connected machine.
/// </summary>
internal static class AccountLookup
{
    /// <summary>
    /// The connected machine, set on every connect.
    /// </summary>
    internal static ManagementScope Scope;

    internal static AccountInfo[] GetAccounts()
    {
        List<AccountInfo> accounts = new List<AccountInfo>();
        foreach (ManagementObject account in new ManagementClass(Scope, new ManagementPath("Win32_Account"), null).GetInstances())
        {
            accounts.Add(new AccountInfo(account));
        }
        return accounts.ToArray();
    }

    /// <summary>
    /// The account of the SID on the named machine, or null when it has none.
    /// </summary>
    public static AccountInfo FindAccount(byte[] sid, string machineName)
    {
        if (sid == null)
        {
            return null;
        }
        string text = SidToText(sid);
        foreach (AccountInfo account in GetAccounts())
        {
            if (string.Compare(account.SidString, text, true) == 0)
            {
                return account;
            }
        }
        return null;
    }

    /// <summary>
    /// The binary form of a SID written as text (S-1-5-32-544): revision, count of sub-authorities,
    /// the authority in six big-endian bytes, then each sub-authority in four little-endian bytes.
    /// </summary>
    public static byte[] TextToSid(string text)
    {
        string[] parts = text.Split('-');
        byte[] sid = new byte[8 + 4 * (parts.Length - 3)];
        sid[0] = byte.Parse(parts[1], CultureInfo.InvariantCulture);
        sid[1] = (byte)(parts.Length - 3);
        ulong authority = ulong.Parse(parts[2], CultureInfo.InvariantCulture);
        for (int i = 0; i < 6; i++)
        {
            sid[7 - i] = (byte)(authority >> (8 * i));
        }
        for (int i = 3; i < parts.Length; i++)
        {
            BitConverter.GetBytes(uint.Parse(parts[i], CultureInfo.InvariantCulture)).CopyTo(sid, 8 + 4 * (i - 3));
        }
        return sid;
    }

    private static string SidToText(byte[] sid)
    {
        ulong authority = 0;
        for (int i = 2; i < 8; i++)
        {
            authority = (authority << 8) | sid[i];
        }
        string text = "S-" + sid[0] + "-" + authority;
        for (int i = 0; i < sid[1]; i++)
        {
            text += "-" + BitConverter.ToUInt32(sid, 8 + 4 * i);
        }
        return text;
    }
}

/// <summary>
/// A pick of the object picker: name, ADsPath, class and user principal name.
/// </summary>
internal sealed class LookupItem
{
    private readonly string name;
    private readonly string path;
    private readonly string className;
    private readonly string upn;

    public LookupItem(string name, string path, string className, string upn)
    {
        this.name = name;
        this.path = path;
        this.className = className;
        this.upn = upn;
    }

    public string GetName() { return this.name; }

    public string GetPath() { return this.path; }

    public string GetClassName() { return this.className; }

    public string GetUpn() { return this.upn; }
}

/// <summary>
/// A directory entry whose domain and name are read from its path (WinNT://DOMAIN/name).
/// </summary>
internal sealed class DirectoryEntryWrapper
{
    private readonly System.DirectoryServices.DirectoryEntry entry;

    public DirectoryEntryWrapper(System.DirectoryServices.DirectoryEntry entry)
    {
        this.entry = entry;
    }

    public string GetDomain() { return GetDomainFromPath(this.entry.Path); }

    public string GetName() { return GetNameFromPath(this.entry.Path); }

    public string GetSchemaClassName() { return this.entry.SchemaClassName; }

    /// <summary>
    /// The part of the path before the name, or empty when the path holds the name alone.
    /// </summary>
    public static string GetDomainFromPath(string path)
    {
        string[] parts = Segments(path);
        return parts.Length > 1 ? parts[parts.Length - 2] : string.Empty;
    }

    /// <summary>
    /// The last part of the path, the name.
    /// </summary>
    public static string GetNameFromPath(string path)
    {
        string[] parts = Segments(path);
        return parts[parts.Length - 1];
    }

    private static string[] Segments(string path)
    {
        int scheme = path.IndexOf("://", StringComparison.Ordinal);
        return path.Substring(scheme < 0 ? 0 : scheme + 3).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
    }
}
