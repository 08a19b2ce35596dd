using System;
using System.Collections.Generic;
using System.Management;

/// <summary>
/// The scope and class path a repository reads from.
/// </summary>
internal class ManagementBase
{
    protected ManagementScope Scope;
    protected ManagementPath ClassPath;

    /// <summary>
    /// The data worker loads this repository, but nothing in the program shows what it would hold, so
    /// there is nothing to load.
    /// </summary>
    public void LoadDefaults()
    {
    }
}

/// <summary>
/// Holds the instances of one management class, wrapped as T, loaded on first request and kept until
/// Load runs again.
/// </summary>
internal class RepositoryBase<T> : ManagementBase
{
    private readonly Func<ManagementObject, T> create;
    private List<T> loaded;

    protected RepositoryBase()
    {
    }

    public RepositoryBase(ManagementScope scope, string className, Func<ManagementObject, T> create)
    {
        this.Scope = scope;
        this.ClassPath = new ManagementPath(className);
        this.create = create;
    }

    public void Load()
    {
        List<T> list = new List<T>();
        foreach (ManagementObject managementObject in new ManagementClass(this.Scope, this.ClassPath, null).GetInstances())
        {
            list.Add(this.create(managementObject));
        }
        this.loaded = list;
    }

    public T[] Items()
    {
        if (this.loaded == null)
        {
            this.Load();
        }
        return this.loaded.ToArray();
    }

    /// <summary>
    /// The first instance, or null when the class has none.
    /// </summary>
    public T First()
    {
        T[] items = this.Items();
        return items.Length > 0 ? items[0] : default(T);
    }
}
