using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Connects the store to a machine, keeps the connection settings a user asked to keep, and finds
/// the machine's accounts by name.
/// </summary>
internal sealed class AccountDirectory
{
    private readonly AppState store;

    public AccountDirectory(AppState store)
    {
        this.store = store;
    }

    /// <summary>
    /// The file the connection settings are kept in, beside the user's data.
    /// </summary>
    internal static string SettingsPath
    {
        get { return Path.Combine(AppState.DataFolder, "connection.settings"); }
    }

    /// <summary>
    /// Connects to \\host\root\cimv2 as the current user or as domain\user, then keeps the settings
    /// when the password is to be saved or the connection made at start, and forgets them otherwise.
    /// </summary>
    public void Connect(string host, string password, string user, string domain, bool useCurrentUser, bool savePassword, bool autoConnect, bool logOnly)
    {
        ConnectionOptions options = new ConnectionOptions();
        string account = null;
        if (!useCurrentUser)
        {
            account = string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
            options.Username = account;
            options.Password = password;
        }
        ManagementScope scope = new ManagementScope("\\\\" + host + "\\root\\cimv2", options);
        scope.Connect();
        this.store.Open(scope, host, account, logOnly);
        AccountLookup.Scope = scope;

        if (!savePassword && !autoConnect)
        {
            if (File.Exists(SettingsPath)) File.Delete(SettingsPath);
            return;
        }
        Directory.CreateDirectory(AppState.DataFolder);
        string kept = savePassword ? Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password ?? string.Empty), null, DataProtectionScope.CurrentUser)) : string.Empty;
        File.WriteAllLines(SettingsPath, new[] { host, user, domain, kept, savePassword.ToString(), autoConnect.ToString(), logOnly.ToString() });
    }

    /// <summary>
    /// Connects with the kept settings when they ask to connect at start; false when they do not.
    /// </summary>
    public bool ConnectSaved()
    {
        if (!File.Exists(SettingsPath))
        {
            return false;
        }
        string[] kept = File.ReadAllLines(SettingsPath);
        if (!bool.Parse(kept[5]))
        {
            return false;
        }
        string password = kept[3].Length == 0 ? string.Empty : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(kept[3]), null, DataProtectionScope.CurrentUser));
        this.Connect(kept[0], password, kept[1], kept[2], false, bool.Parse(kept[4]), true, bool.Parse(kept[6]));
        return true;
    }

    /// <summary>
    /// The ADsPath of a picked account: its own path, or one built from the name (domain\name or a
    /// name of the connected machine); null when the pick has no name.
    /// </summary>
    public string ResolvePath(string name, string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            return path;
        }
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        int separator = name.IndexOf('\\');
        return separator == -1 ? "WinNT://" + this.store.GetMachineName() + "/" + name : "WinNT://" + name.Substring(0, separator) + "/" + name.Substring(separator + 1);
    }

    /// <summary>
    /// The account whose domain and name, joined as the key is, match the key, or whose name alone
    /// does when the key has no domain; null when none does.
    /// </summary>
    public AccountInfo FindAccount(string key)
    {
        foreach (AccountInfo account in AccountLookup.GetAccounts())
        {
            if (string.Compare(account.Domain + StringTable.dia(-934055384) + account.Name, key, true) == 0 || string.Compare(account.Name, key, true) == 0)
            {
                return account;
            }
        }
        return null;
    }

    /// <summary>
    /// The first account of that name in any domain.
    /// </summary>
    public AccountDetails FindByName(string name)
    {
        foreach (AccountInfo account in AccountLookup.GetAccounts())
        {
            if (string.Compare(account.Name, name, true) == 0)
            {
                return new AccountDetails(account);
            }
        }
        return new AccountDetails(null);
    }
}
