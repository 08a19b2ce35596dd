using System.Security.AccessControl;
using Microsoft.Win32;

internal sealed class RegistryKey {
    private System.Management.ManagementClass registry;
    private RegistryHive hive;
    private string path;
    public RegistryKey(System.Management.ManagementClass registry, RegistryHive hive, string path) {
        this.registry = registry;
        this.hive = hive;
        this.path = path;
    }
    public bool Exists() {
        try {
            return CheckAccess(RegistryRights.QueryValues);
        } catch (System.Exception) {
            return false;
        }
    }
    public bool CheckAccess(RegistryRights access) {
        try {
            System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934077366));
            inParams[StringTable.dia(-934077352)] = (uint)hive;
            inParams[StringTable.dia(-934077334)] = path;
            inParams[StringTable.dia(-934077320)] = (uint)access;
            System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934077366), inParams, null);
            bool granted = (bool)outParams[StringTable.dia(-934077304)];
            uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
            if (returnValue != 0u) {
                return false;
            }
            return granted;
        } catch {
            return false;
        }
    }
    public RegistryKey OpenSubKey(string name) {
        RegistryKey subKey = new RegistryKey(registry, hive, path + StringTable.dia(-934055384) + name);
        if (subKey.Exists()) {
            return subKey;
        }
        throw new System.Exception(StringTable.dia(-934077285));
    }
    public RegistryKey CreateSubKey(string name) {
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934077254));
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path + StringTable.dia(-934055384) + name;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934077254), inParams, null);
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
        return new RegistryKey(registry, hive, path + StringTable.dia(-934055384) + name);
    }
    public void DeleteSubKey(string name) {
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934077238));
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path + StringTable.dia(-934055384) + name;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934077238), inParams, null);
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
    }
    private void DeleteSubKeysRecursive() {
        string[] names = GetSubKeyNames();
        for (int i = 0; i < names.Length; i++) {
            string name = names[i];
            RegistryKey child = new RegistryKey(registry, hive, string.Concat(path, StringTable.dia(-934055384), name));
            child.DeleteSubKeysRecursive();
            DeleteSubKey(name);
        }
    }
    public void DeleteSubKeyTree(string name) {
        RegistryKey subKey = OpenSubKey(name);
        subKey.DeleteSubKeysRecursive();
        DeleteSubKey(name);
    }
    public string[] GetSubKeyNames() {
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934077222));
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934077222), inParams, null);
        string[] names = (string[])outParams[StringTable.dia(-934077204)];
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
        return names ?? new string[0];
    }
    public string[] GetValueNames() {
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934077199));
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934077199), inParams, null);
        string[] names = (string[])outParams[StringTable.dia(-934077204)];
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
        return names ?? new string[0];
    }
    public string[] GetValueKinds(out RegistryValueKind[] kinds) {
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934077199));
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934077199), inParams, null);
        string[] names = (string[])outParams[StringTable.dia(-934077204)];
        int[] types = (int[])outParams[StringTable.dia(-934083826)] ?? new int[0];
        RegistryValueKind[] result = new RegistryValueKind[types.Length];
        for (int i = 0; i < types.Length; i++) {
            result[i] = (RegistryValueKind)types[i];
        }
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
        kinds = result;
        return names ?? new string[0];
    }
    public RegistryValueKind GetValueKind(string name) {
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934077199));
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934077199), inParams, null);
        string[] names = (string[])outParams[StringTable.dia(-934077204)] ?? new string[0];
        int[] types = (int[])outParams[StringTable.dia(-934083826)];
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
        for (int i = 0; i < names.Length; i++) {
            if (string.Compare(names[i], name, true) == 0) {
                return (RegistryValueKind)types[i];
            }
        }
        throw new System.IO.IOException(StringTable.dia(-934083822));
    }
    public object GetValue(string name, RegistryValueKind kind, object defaultValue) {
        string methodName = string.Empty;
        string valueParameter = string.Empty;
        switch (kind) {
        case RegistryValueKind.String:
            methodName = StringTable.dia(-934083780);
            valueParameter = StringTable.dia(-934083767);
            break;
        case RegistryValueKind.ExpandString:
            methodName = StringTable.dia(-934083750);
            valueParameter = StringTable.dia(-934083767);
            break;
        case RegistryValueKind.Binary:
            methodName = StringTable.dia(-934083713);
            valueParameter = StringTable.dia(-934083704);
            break;
        case RegistryValueKind.DWord:
            methodName = StringTable.dia(-934083683);
            valueParameter = StringTable.dia(-934083704);
            break;
        case RegistryValueKind.MultiString:
            methodName = StringTable.dia(-934083671);
            valueParameter = StringTable.dia(-934083767);
            break;
        }
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(methodName);
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path;
        inParams[StringTable.dia(-934083633)] = name;
        try {
            System.Management.ManagementBaseObject outParams = registry.InvokeMethod(methodName, inParams, null);
            uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
            if (returnValue != 0u) {
                return defaultValue;
            }
            return outParams[valueParameter];
        } catch {
            return defaultValue;
        }
    }
    public void SetValue(string name, object value, RegistryValueKind kind) {
        string methodName = string.Empty;
        string valueParameter = string.Empty;
        switch (kind) {
        case RegistryValueKind.String:
            methodName = StringTable.dia(-934083620);
            valueParameter = StringTable.dia(-934083767);
            break;
        case RegistryValueKind.ExpandString:
            methodName = StringTable.dia(-934083607);
            valueParameter = StringTable.dia(-934083767);
            break;
        case RegistryValueKind.Binary:
            methodName = StringTable.dia(-934084086);
            valueParameter = StringTable.dia(-934083704);
            break;
        case RegistryValueKind.DWord:
            methodName = StringTable.dia(-934084057);
            valueParameter = StringTable.dia(-934083704);
            break;
        case RegistryValueKind.MultiString:
            methodName = StringTable.dia(-934084045);
            valueParameter = StringTable.dia(-934084023);
            break;
        }
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(methodName);
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path;
        inParams[StringTable.dia(-934083633)] = name;
        inParams[valueParameter] = value;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(methodName, inParams, null);
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
    }
    public void DeleteValue(string name) {
        System.Management.ManagementBaseObject inParams = registry.GetMethodParameters(StringTable.dia(-934084005));
        inParams[StringTable.dia(-934077352)] = (uint)hive;
        inParams[StringTable.dia(-934077334)] = path;
        inParams[StringTable.dia(-934083633)] = name;
        System.Management.ManagementBaseObject outParams = registry.InvokeMethod(StringTable.dia(-934084005), inParams, null);
        uint returnValue = (uint)outParams[StringTable.dia(-934067596)];
        if (returnValue != 0u) {
            throw new System.ComponentModel.Win32Exception((int)returnValue);
        }
    }
}
