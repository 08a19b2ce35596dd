using System;
using System.Management;
using Microsoft.Win32;

/// <summary>
/// Typed access to one management object; getters return null when the property is missing, null or
/// of another type.
/// </summary>
internal class WmiObjectBase
{
	public WmiObjectBase(ManagementObject managementObject)
	{
		this.WmiObject = managementObject;
	}

	protected ScopeAccessor GetScopeAccessor()
	{
		if (this.scopeAccessor == null)
		{
			this.scopeAccessor = new ScopeAccessor(this.WmiObject.Scope);
		}
		return this.scopeAccessor;
	}

	protected ulong? GetNullableUInt64(string propertyName)
	{
		ulong? result;
		try
		{
			// The unboxing cast needs the stored type to be exactly ulong; any other numeric type
			// throws and yields null.
			result = (ulong?)((this.WmiObject[propertyName] == null) ? null : new ulong?((ulong)this.WmiObject[propertyName]));
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected uint? GetNullableUInt32(string propertyName)
	{
		uint? result;
		try
		{
			result = (uint?)((this.WmiObject[propertyName] == null) ? null : new uint?((uint)this.WmiObject[propertyName]));
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected void SetUInt32(string propertyName, uint value)
	{
		try
		{
			this.WmiObject[propertyName] = value;
			// Put writes the whole object back to the remote machine; any failure is swallowed, so
			// the caller gets no signal that the change was lost.
			this.WmiObject.Put();
		}
		catch (Exception)
		{
		}
	}

	protected ushort? GetNullableUInt16(string propertyName)
	{
		ushort? result;
		try
		{
			result = (ushort?)((this.WmiObject[propertyName] == null) ? null : new ushort?((ushort)this.WmiObject[propertyName]));
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected byte? GetNullableByte(string propertyName)
	{
		byte? result;
		try
		{
			result = ((this.WmiObject[propertyName] == null) ? null : new byte?((byte)this.WmiObject[propertyName]));
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected short? GetNullableInt16(string propertyName)
	{
		short? result;
		try
		{
			result = (short?)((this.WmiObject[propertyName] == null) ? null : new short?((short)this.WmiObject[propertyName]));
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected DateTime? GetNullableDateTime(string propertyName)
	{
		DateTime? result;
		try
		{
			result = null;
			if (this.WmiObject[propertyName] != null)
			{
				string value = this.WmiObject[propertyName].ToString();
				// Reads the first fourteen characters as yyyyMMddHHmmss, so
				// "20240131235959.000000+060" gives 31 Jan 23:59:59; the fraction and offset are
				// dropped, and a short or malformed value yields null.
				result = new DateTime?(new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2)), int.Parse(value.Substring(8, 2)), int.Parse(value.Substring(10, 2)), int.Parse(value.Substring(12, 2))));
			}
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected TimeSpan? GetNullableTimeSpan(string propertyName)
	{
		TimeSpan? result;
		try
		{
			result = null;
			if (this.WmiObject[propertyName] != null)
			{
				double milliseconds = Convert.ToDouble(this.WmiObject[propertyName]);
				// The value counts 100-nanosecond ticks, so 10000 ticks make one millisecond;
				// 50000000 becomes five seconds.
				milliseconds /= 10000.0;
				result = new TimeSpan?(TimeSpan.FromMilliseconds(milliseconds));
			}
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected string GetString(string propertyName)
	{
		try
		{
			if (this.WmiObject[propertyName] == null)
			{
				return null;
			}
			return (string)this.WmiObject[propertyName];
		}
		catch (Exception)
		{
		}
		return null;
	}

	protected void SetString(string propertyName, string str)
	{
		try
		{
			if (str == null)
			{
				// Thrown only to reach the empty catch, so a null string leaves the property
				// unchanged without an error.
				throw new ArgumentNullException();
			}
			this.WmiObject[propertyName] = str;
			this.WmiObject.Put();
		}
		catch (Exception)
		{
		}
	}

	protected bool? GetNullableBool(string propertyName)
	{
		bool? result;
		try
		{
			result = (bool?)((this.WmiObject[propertyName] == null) ? null : new bool?((bool)this.WmiObject[propertyName]));
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected void SetBool(string propertyName, bool b)
	{
		try
		{
			this.WmiObject[propertyName] = b;
			this.WmiObject.Put();
		}
		catch (Exception)
		{
		}
	}

	protected string[] GetStringArray(string propertyName)
	{
		try
		{
			if (this.WmiObject[propertyName] == null)
			{
				return null;
			}
			return (string[])this.WmiObject[propertyName];
		}
		catch (Exception)
		{
		}
		return null;
	}

	protected byte[] GetByteArray(string propertyName)
	{
		try
		{
			if (this.WmiObject[propertyName] == null)
			{
				return null;
			}
			return (byte[])this.WmiObject[propertyName];
		}
		catch (Exception)
		{
		}
		return null;
	}

	protected ushort[] GetUInt16Array(string propertyName)
	{
		try
		{
			if (this.WmiObject[propertyName] == null)
			{
				return null;
			}
			return (ushort[])this.WmiObject[propertyName];
		}
		catch (Exception)
		{
		}
		return null;
	}

	protected bool? InvokeBoolMethod(RegistryHive hive, string str, string strType)
	{
		RegistryKey key = this.GetScopeAccessor().OpenKey(hive, str);
		if (key == null)
		{
			return null;
		}
		// The default byte 2 matches neither case, so a missing value gives null rather than
		// false.
		switch (((byte[])key.GetValue(strType, RegistryValueKind.Binary, new byte[]
		{
			2
		}))[0])
		{
		case 0:
			return new bool?(false);
		case 1:
			return new bool?(true);
		}
		return null;
	}

	protected uint? InvokeUInt32Method(RegistryHive hive, string str, string strType)
	{
		RegistryKey key = this.GetScopeAccessor().OpenKey(hive, str);
		if (key == null)
		{
			return null;
		}
		// The default -1 is an int, not a uint, so a missing value fails the type test below and
		// gives null.
		object obj = key.GetValue(strType, RegistryValueKind.DWord, -1);
		if (!(obj is uint))
		{
			return null;
		}
		return new uint?((uint)obj);
	}

	protected string[] InvokeStringArrayMethod(RegistryHive hive, string str, string strType)
	{
		RegistryKey key = this.GetScopeAccessor().OpenKey(hive, str);
		if (key == null)
		{
			return null;
		}
		return (string[])key.GetValue(strType, RegistryValueKind.MultiString, null);
	}

	protected ManagementObject WmiObject;

	private ScopeAccessor scopeAccessor;
}
