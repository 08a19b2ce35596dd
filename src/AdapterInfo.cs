/*
 * Wraps one WMI management object, giving typed reads of its properties, calls to its WMI methods,
 * two cached related-object queries and a registry write for its description. Reads go through the
 * base class getters with keys from StringTable, and text values are mapped to enums by exact
 * comparison with a fallback member. Each action gets the method's parameter object from
 * WmiObject, fills it, calls InvokeMethod and reads a uint result from the returned object, where
 * any non-zero value becomes a WmiException carrying that number. The two relation queries put
 * Name() into the query text and run in the wrapped object's own Scope. SetDescription skips WMI
 * and writes to the LocalMachine registry through a ScopeAccessor.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;

internal sealed class AdapterInfo : WmiObjectBase
{
	/// <summary>
	/// Null until the first GetDependents call on this instance, and after that the list built by
	/// that call.
	/// </summary>
	private List<AdapterInfo> dependents;
	/// <summary>
	/// Null until the first GetDependencies call on this instance, and after that the list built by
	/// that call.
	/// </summary>
	private List<AdapterInfo> dependencies;

	public AdapterInfo(ManagementObject e) : base(e)
	{
	}
	public AdapterInfo[] GetDependents()
	{
		// The query runs only on the first call. Later calls reuse the cached list, so changes on
		// the machine after that call are not seen. An empty result is cached too and is not
		// re-queried; a failed query caches nothing.
		if (this.dependents == null)
		{
			List<AdapterInfo> list = new List<AdapterInfo>();
			string text = StringTable.dia(-934068460);
			// Name() is joined straight into the query text between a fixed prefix and suffix. A
			// null name joins as an empty string, so the query is still built and run.
			ObjectQuery query = new ObjectQuery(text + this.Name() + StringTable.dia(-934068421));
			// Using the wrapped object's Scope sends the search over the same connection and
			// namespace as this object. Every result is wrapped in a new AdapterInfo whose own
			// caches start empty.
			using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(this.WmiObject.Scope, query))
			using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
			{
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					list.Add(new AdapterInfo(managementObject));
				}
			}
			this.dependents = list;
		}
		// ToArray makes a new array on each call, so a caller changing the array does not change
		// the cached list.
		return this.dependents.ToArray();
	}
	/// <summary>
	/// Uses the same prefix as GetDependents but a different suffix, and follows the same caching
	/// rules through its own field.
	/// </summary>
	public AdapterInfo[] GetDependencies()
	{
		if (this.dependencies == null)
		{
			List<AdapterInfo> list = new List<AdapterInfo>();
			string text = StringTable.dia(-934068460);
			// The query text is built the same way as in GetDependents, so a null Name() also
			// joins as empty here.
			ObjectQuery query = new ObjectQuery(text + this.Name() + StringTable.dia(-934068357));
			using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(this.WmiObject.Scope, query))
			using (ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get())
			{
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					list.Add(new AdapterInfo(managementObject));
				}
			}
			this.dependencies = list;
		}
		return this.dependencies.ToArray();
	}
	/// <summary>
	/// Besides being a plain read, this value goes into both relation queries and into the registry
	/// key path in SetDescription.
	/// </summary>
	public string Name()
	{
		return base.GetString(StringTable.dia(-934063270));
	}
	public string PathName()
	{
		return base.GetString(StringTable.dia(-934051869));
	}
	public string ServiceTypeText()
	{
		return base.GetString(StringTable.dia(-934060529));
	}
	public string Description()
	{
		return base.GetString(StringTable.dia(-934060527));
	}
	/// <summary>
	/// The key path is a fixed prefix plus Name(), opened under LocalMachine. Text that is not
	/// empty is written as a string value, while null or empty text removes the value instead of
	/// storing an empty string.
	/// </summary>
	public void SetDescription(string e)
	{
		ScopeAccessor scopeAccessor = this.GetScopeAccessor();
		RegistryHive hive = RegistryHive.LocalMachine;
		string hr = StringTable.dia(-934070033);
		RegistryKey registryKey = scopeAccessor.OpenKey(hive, hr + this.Name());
		if (!string.IsNullOrEmpty(e))
		{
			// The registry value name is the same StringTable entry that Description() uses as the
			// WMI property name.
			registryKey.SetValue(StringTable.dia(-934060527), e, RegistryValueKind.String);
			return;
		}
		// DeleteValue throws when the value does not exist, so an absent description is left as it is.
		if (registryKey.GetValue(StringTable.dia(-934060527), RegistryValueKind.String, null) != null)
		{
			registryKey.DeleteValue(StringTable.dia(-934060527));
		}
	}
	public string DisplayName()
	{
		return base.GetString(StringTable.dia(-934069823));
	}
	public string AccountName()
	{
		return base.GetString(StringTable.dia(-934070233));
	}
	public bool? AcceptsStop()
	{
		return base.GetNullableBool(StringTable.dia(-934068296));
	}
	public bool? AcceptsPause()
	{
		return base.GetNullableBool(StringTable.dia(-934068278));
	}
	public bool? DesktopInteract()
	{
		return base.GetNullableBool(StringTable.dia(-934068264));
	}
	public bool? Started()
	{
		return base.GetNullableBool(StringTable.dia(-934070259));
	}
	/// <summary>
	/// Compares the text exactly and case-sensitively. Null, empty or unmatched text returns
	/// Unknown, one listed text also maps to Unknown, and any exception thrown while reading is
	/// caught and also gives Unknown.
	/// </summary>
	public ServiceState ErrorControl()
	{
		try
		{
			string text = base.GetString(StringTable.dia(-934069778));
			string text2 = text;
			if (!string.IsNullOrEmpty(text2))
			{
				if (text2 == StringTable.dia(-934068247))
				{
					return ServiceState.Ignore;
				}
				if (text2 == StringTable.dia(-934068230))
				{
					return ServiceState.Normal;
				}
				if (text2 == StringTable.dia(-934068721))
				{
					return ServiceState.Severe;
				}
				if (text2 == StringTable.dia(-934068720))
				{
					return ServiceState.Critical;
				}
				if (text2 == StringTable.dia(-934066152))
				{
					return ServiceState.Unknown;
				}
			}
			return ServiceState.Unknown;
		}
		catch (Exception)
		{
		}
		return ServiceState.Unknown;
	}
	/// <summary>
	/// Each matched text gives exactly one member, so a combination of flags is never returned.
	/// Unmatched, empty or null text and any exception during the read all give None.
	/// </summary>
	public ControlsAcceptedFlags AcceptedControls()
	{
		try
		{
			string text = base.GetString(StringTable.dia(-934069808));
			if (!string.IsNullOrEmpty(text))
			{
				if (text == StringTable.dia(-934068701))
				{
					return ControlsAcceptedFlags.Stop;
				}
				if (text == StringTable.dia(-934068673))
				{
					return ControlsAcceptedFlags.PauseContinue;
				}
				if (text == StringTable.dia(-934068652))
				{
					return ControlsAcceptedFlags.Shutdown;
				}
				if (text == StringTable.dia(-934068634))
				{
					return ControlsAcceptedFlags.ParamChange;
				}
				if (text == StringTable.dia(-934068610))
				{
					return ControlsAcceptedFlags.NetBindChange;
				}
				if (text == StringTable.dia(-934068596))
				{
					return ControlsAcceptedFlags.HardwareProfileChange;
				}
				if (text == StringTable.dia(-934068584))
				{
					return ControlsAcceptedFlags.PreShutdown;
				}
			}
			return ControlsAcceptedFlags.None;
		}
		catch (Exception)
		{
		}
		return ControlsAcceptedFlags.None;
	}
	/// <summary>
	/// The same property key is written by ChangeStartMode and ChangeConfiguration as the StartMode
	/// member name. Unmatched text and exceptions give Unknown.
	/// </summary>
	public StartMode StartupType()
	{
		try
		{
			string text = base.GetString(StringTable.dia(-934069763));
			string text2 = text;
			if (!string.IsNullOrEmpty(text2))
			{
				if (text2 == StringTable.dia(-934068546))
				{
					return StartMode.Boot;
				}
				if (text2 == StringTable.dia(-934068539))
				{
					return StartMode.System;
				}
				if (text2 == StringTable.dia(-934068522))
				{
					return StartMode.Automatic;
				}
				if (text2 == StringTable.dia(-934068515))
				{
					return StartMode.Manual;
				}
				if (text2 == StringTable.dia(-934068498))
				{
					return StartMode.Disabled;
				}
			}
			return StartMode.Unknown;
		}
		catch (Exception)
		{
		}
		return StartMode.Unknown;
	}
	/// <summary>
	/// Follows the same pattern as ErrorControl: an exact match on seven texts, with every other
	/// case, including exceptions, returning Unknown.
	/// </summary>
	public ExpectedState State()
	{
		try
		{
			string text = base.GetString(StringTable.dia(-934068495));
			if (!string.IsNullOrEmpty(text))
			{
				if (text == StringTable.dia(-934068987))
				{
					return ExpectedState.Stopped;
				}
				if (text == StringTable.dia(-934068969))
				{
					return ExpectedState.StartPending;
				}
				if (text == StringTable.dia(-934068957))
				{
					return ExpectedState.StopPending;
				}
				if (text == StringTable.dia(-934068930))
				{
					return ExpectedState.Running;
				}
				if (text == StringTable.dia(-934068928))
				{
					return ExpectedState.ContinuePending;
				}
				if (text == StringTable.dia(-934068901))
				{
					return ExpectedState.PausePending;
				}
				if (text == StringTable.dia(-934068873))
				{
					return ExpectedState.Paused;
				}
				if (text == StringTable.dia(-934066152))
				{
					return ExpectedState.Unknown;
				}
			}
			return ExpectedState.Unknown;
		}
		catch (Exception)
		{
		}
		return ExpectedState.Unknown;
	}
	/// <summary>
	/// Follows the same exact-match pattern, and unmatched text or a failed read gives Unknown.
	/// </summary>
	public ServiceKind TypeOfService()
	{
		try
		{
			string text = base.GetString(StringTable.dia(-934067870));
			if (!string.IsNullOrEmpty(text))
			{
				if (text == StringTable.dia(-934068872))
				{
					return ServiceKind.KernelDriver;
				}
				if (text == StringTable.dia(-934068863))
				{
					return ServiceKind.FileSystemDriver;
				}
				if (text == StringTable.dia(-934068843))
				{
					return ServiceKind.Adapter;
				}
				if (text == StringTable.dia(-934068828))
				{
					return ServiceKind.RecognizerDriver;
				}
				if (text == StringTable.dia(-934068812))
				{
					return ServiceKind.OwnProcess;
				}
				if (text == StringTable.dia(-934068793))
				{
					return ServiceKind.ShareProcess;
				}
				if (text == StringTable.dia(-934068778))
				{
					return ServiceKind.InteractiveProcess;
				}
				if (text == StringTable.dia(-934066152))
				{
					return ServiceKind.Unknown;
				}
			}
			return ServiceKind.Unknown;
		}
		catch (Exception)
		{
		}
		return ServiceKind.Unknown;
	}
	/// <summary>
	/// This compares the upper-cased AccountName value, and ToUpper() uses the current culture. Null
	/// or any unmatched text maps to User.
	/// </summary>
	public ConfigMode AccountMode()
	{
		string a = this.AccountName();
		if (a != null)
		{
			a = a.ToUpper();
			if (a == StringTable.dia(-934068776))
			{
				return ConfigMode.LocalSystem;
			}
			if (a == StringTable.dia(-934068746))
			{
				return ConfigMode.NetworkService;
			}
			if (a == StringTable.dia(-934069228))
			{
				return ConfigMode.LocalService;
			}
		}
		return ConfigMode.User;
	}
	/// <summary>
	/// This getter and the next two return the base class's nullable UInt32 read of their own
	/// property.
	/// </summary>
	public uint? ProcessId()
	{
		return base.GetNullableUInt32(StringTable.dia(-934066232));
	}
	public uint? ExitCode()
	{
		return base.GetNullableUInt32(StringTable.dia(-934069196));
	}
	public uint? ServiceSpecificExitCode()
	{
		return base.GetNullableUInt32(StringTable.dia(-934069177));
	}
	/// <summary>
	/// The parameter object is fetched even though nothing is added to it, because InvokeMethod is
	/// passed that object. The result field is unboxed straight to uint, so a null result throws
	/// NullReferenceException and a value of another type throws InvalidCastException.
	/// </summary>
	public void StartService()
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934069159));
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934069159), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			// Zero is the only value treated as success, and any other code is passed unchanged
			// into the exception.
			throw new WmiException(num);
		}
	}
	/// <summary>
	/// StopService, PauseService, ResumeService, InterrogateService and DeleteService follow the
	/// StartService pattern and differ only in the method name they invoke.
	/// </summary>
	public void StopService()
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934069132));
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934069132), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
	public void PauseService()
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934069118));
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934069118), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
	public void ResumeService()
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934069103));
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934069103), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
	public void InterrogateService()
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934069075));
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934069075), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
	/// <summary>
	/// The byte parameter limits the control code to 0 through 255, and it is stored as the
	/// method's one input before the call.
	/// </summary>
	public void SendControlCode(byte e)
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934069054));
		methodParameters[StringTable.dia(-934069029)] = e;
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934069054), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
	public void DeleteService()
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934069015));
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934069015), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
	public void ChangeStartMode(StartMode e)
	{
		// Unknown is rejected with a message exception before any WMI call, since it has no start
		// mode to send.
		if (e == StartMode.Unknown)
		{
			throw new WmiException(StringTable.dia(-934068998));
		}
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934075629));
		// The enum member name is sent as text, for example StartMode.Manual becomes "Manual".
		methodParameters[StringTable.dia(-934069763)] = e.ToString();
		uint num = (uint)this.WmiObject.InvokeMethod(StringTable.dia(-934075629), methodParameters, null)[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
	/// <summary>
	/// Only fields that are set go into the parameter object, and the rest are left unassigned.
	/// Empty strings count as unset here, so this method cannot set those text properties to empty.
	/// </summary>
	public void ChangeConfiguration(ConfigurationSettings e)
	{
		ManagementBaseObject methodParameters = this.WmiObject.GetMethodParameters(StringTable.dia(-934075603));
		if (!string.IsNullOrEmpty(e.bcp))
		{
			methodParameters[StringTable.dia(-934051869)] = e.bcp;
		}
		if (!string.IsNullOrEmpty(e.bcq))
		{
			methodParameters[StringTable.dia(-934069823)] = e.bcq;
		}
		if (e.bcs.HasValue)
		{
			// Both of these enums are sent as their numeric value cast to byte, while the start
			// mode below is sent as its member name.
			methodParameters[StringTable.dia(-934069808)] = (byte)e.bcs.Value;
		}
		if (e.bct.HasValue)
		{
			methodParameters[StringTable.dia(-934069778)] = (byte)e.bct.Value;
		}
		if (e.bcu.HasValue)
		{
			// Calling ToString on a nullable that has a value gives the member name, for example
			// Automatic becomes "Automatic".
			methodParameters[StringTable.dia(-934069763)] = e.bcu.ToString();
		}
		if (e.bcv.HasValue)
		{
			ConfigMode? accountMode = e.bcv;
			// For a user account, the name and the value paired with it are each sent only when
			// not empty. The parameter under the same key that Started() reads is always set to
			// false here.
			if (accountMode == ConfigMode.User)
			{
				if (!string.IsNullOrEmpty(e.bcx))
				{
					methodParameters[StringTable.dia(-934070233)] = e.bcx;
				}
				if (!string.IsNullOrEmpty(e.bcy))
				{
					methodParameters[StringTable.dia(-934070217)] = e.bcy;
				}
				methodParameters[StringTable.dia(-934070259)] = false;
			}
			else
			{
				ConfigMode? builtInMode = e.bcv;
				ConfigMode builtInValue = builtInMode.GetValueOrDefault();
				if (builtInMode != null)
				{
					// LocalService and NetworkService each send a fixed account text and false.
					// LocalSystem sends its own account text and copies bcw only when bcw is set.
					// A member not listed here adds nothing in this switch.
					switch (builtInValue)
					{
					case ConfigMode.LocalService:
						methodParameters[StringTable.dia(-934070233)] = StringTable.dia(-934070205);
						methodParameters[StringTable.dia(-934070259)] = false;
						break;
					case ConfigMode.NetworkService:
						methodParameters[StringTable.dia(-934070233)] = StringTable.dia(-934070173);
						methodParameters[StringTable.dia(-934070259)] = false;
						break;
					case ConfigMode.LocalSystem:
						methodParameters[StringTable.dia(-934070233)] = StringTable.dia(-934070143);
						if (e.bcw.HasValue)
						{
							methodParameters[StringTable.dia(-934070259)] = e.bcw.Value;
						}
						break;
					}
				}
				// Every mode other than User clears this field to an empty string, even when the
				// switch above matched nothing. In the User branch the same field carries bcy.
				methodParameters[StringTable.dia(-934070217)] = string.Empty;
			}
		}
		if (!string.IsNullOrEmpty(e.bcz))
		{
			methodParameters[StringTable.dia(-934070113)] = e.bcz;
		}
		// These two fields are checked only for null, not for being empty like the strings above,
		// so any non-null value is sent.
		if (e.bda != null)
		{
			methodParameters[StringTable.dia(-934070104)] = e.bda;
		}
		if (e.bdb != null)
		{
			methodParameters[StringTable.dia(-934070071)] = e.bdb;
		}
		ManagementBaseObject managementBaseObject = this.WmiObject.InvokeMethod(StringTable.dia(-934075603), methodParameters, null);
		// The result code is handled as in the other actions: zero returns normally and any other
		// value throws WmiException.
		uint num = (uint)managementBaseObject[StringTable.dia(-934067596)];
		if (num != 0u)
		{
			throw new WmiException(num);
		}
	}
}
