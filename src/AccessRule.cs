using System;
using System.Collections.Generic;
using System.Management;

/// <summary>
/// One access entry of a security descriptor: mask, type, flags and trustee.
/// </summary>
internal sealed class AccessRule
{
    private readonly ManagementBaseObject ace;

    public AccessRule(ManagementBaseObject ace)
    {
        this.ace = ace;
    }

    public AccessMask GetMask() { return (AccessMask)Convert.ToUInt32(this.ace[StringTable.dia(-934063193)]); }

    public AceAccessType GetAceType() { return (AceAccessType)Convert.ToUInt32(this.ace[StringTable.dia(-934063180)]); }

    public AceFlags GetFlags() { return (AceFlags)Convert.ToUInt32(this.ace[StringTable.dia(-934063160)]); }

    public Trustee GetTrustee() { return new Trustee((ManagementBaseObject)this.ace[StringTable.dia(-934063162)]); }

    /// <summary>
    /// The account an access entry is for.
    /// </summary>
    internal sealed class Trustee
    {
        public readonly string Domain;
        public readonly string Name;
        public readonly byte[] Sid;
        public readonly uint SidLength;
        public readonly string SidString;

        public Trustee(ManagementBaseObject trustee)
        {
            this.Domain = (string)trustee[StringTable.dia(-934063287)];
            this.Name = (string)trustee[StringTable.dia(-934063270)];
            this.Sid = (byte[])trustee[StringTable.dia(-934063263)];
            this.SidLength = Convert.ToUInt32(trustee[StringTable.dia(-934063241)]);
            this.SidString = (string)trustee[StringTable.dia(-934063225)];
        }
    }

    /// <summary>
    /// Read, change and full control as shares grant them, and the folder read and write rights.
    /// </summary>
    [Flags]
    internal enum AccessMask : uint
    {
        FOLDER_WRITE = 0x100116,
        FOLDER_READ = 0x120089,
        GENERIC_READ = 0x1200A9,
        GENERIC_MODIFY = 0x1301BF,
        GENERIC_FULL = 0x1F01FF
    }

    internal enum AceAccessType : uint
    {
        AccessAllowed = 0,
        AccessDenied = 1
    }

    [Flags]
    internal enum AceFlags : uint
    {
        OBJECT_INHERIT_ACE = 0x1,
        CONTAINER_INHERIT_ACE = 0x2,
        INHERITED_ACE = 0x10
    }
}

/// <summary>
/// The access list of a security descriptor.
/// </summary>
internal sealed class AclSource
{
    private readonly ManagementBaseObject[] aces;

    public AclSource(ManagementBaseObject[] aces)
    {
        this.aces = aces;
    }

    /// <summary>
    /// The entries in order; none when the descriptor has no access list.
    /// </summary>
    public AccessRule[] GetDacl()
    {
        List<AccessRule> rules = new List<AccessRule>();
        foreach (ManagementBaseObject ace in this.aces ?? new ManagementBaseObject[0])
        {
            rules.Add(new AccessRule(ace));
        }
        return rules.ToArray();
    }
}

/// <summary>
/// An editable access entry: the trustee's account, the type, mask and flags, and Kind, the kind of
/// account. Entries sort by the name they show, domain first.
/// </summary>
internal sealed class AccessEntry : IComparable
{
    public string Domain;
    public string Name;
    public byte[] Sid;
    public uint SidLength;
    public string SidString;
    public AccessRule.AceAccessType AceType;
    public AccessRule.AccessMask Mask;
    public AccessRule.AceFlags Flags;
    public string Kind;

    public AccessEntry(string domain, string name, byte[] sid, uint sidLength, string sidString, AccessRule.AceAccessType aceType, AccessRule.AccessMask mask, AccessRule.AceFlags flags, string kind)
    {
        this.Domain = domain;
        this.Name = name;
        this.Sid = sid;
        this.SidLength = sidLength;
        this.SidString = sidString;
        this.AceType = aceType;
        this.Mask = mask;
        this.Flags = flags;
        this.Kind = kind;
    }

    public AccessEntry(AccessRule rule, string kind)
        : this(rule.GetTrustee().Domain, rule.GetTrustee().Name, rule.GetTrustee().Sid, rule.GetTrustee().SidLength, rule.GetTrustee().SidString, rule.GetAceType(), rule.GetMask(), rule.GetFlags(), kind)
    {
    }

    public AccessEntry(AccountDetails details, AccessRule.AceAccessType aceType, AccessRule.AccessMask mask, AccessRule.AceFlags flags)
        : this(details.Account.Domain, details.Account.Name, details.Account.Sid, (uint)details.Account.Sid.Length, details.Account.SidString, aceType, mask, flags, details.Account.Kind.ToString())
    {
    }

    public string TrusteeSid
    {
        get { return this.SidString; }
    }

    /// <summary>
    /// The SID a picked name stands for when the name is itself a SID written as text, else null.
    /// </summary>
    public static string GetSidFromName(string name)
    {
        return name != null && name.StartsWith("S-1-", StringComparison.OrdinalIgnoreCase) ? name : null;
    }

    public int CompareTo(object other)
    {
        AccessEntry entry = (AccessEntry)other;
        int result = string.Compare(this.Domain ?? string.Empty, entry.Domain ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        return result != 0 ? result : string.Compare(this.Name, entry.Name, StringComparison.OrdinalIgnoreCase);
    }
}
