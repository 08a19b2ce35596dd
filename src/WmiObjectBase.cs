/*
 * Wraps one ManagementObject and gives subclasses typed helpers that read and write its properties
 * and read registry values through its scope. Each getter returns null when the property is null
 * or when any exception is thrown, including a failed cast. Each setter assigns the property and
 * calls Put at once, and it swallows any failure, so the caller cannot tell whether the write
 * happened. The registry helpers share one ScopeAccessor, built lazily from the wrapped object's
 * scope, and return null when the key cannot be opened.
 */
using System;
using System.Management;
using Microsoft.Win32;

internal class WmiObjectBase
{
	public WmiObjectBase(ManagementObject managementObject)
	{
		this.WmiObject = managementObject;
	}

	/// <summary>
	/// The accessor is built on first use and then reused for every later registry read.
	/// </summary>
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
			// Unboxing to ulong? works only for a boxed ulong or null, so a value of another
			// numeric type throws here and the method returns null.
			result = (ulong?)this.WmiObject[propertyName];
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
			result = (uint?)this.WmiObject[propertyName];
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
			// Put runs once per setter call, so setting several properties writes the object once
			// for each of them.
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
			result = (ushort?)this.WmiObject[propertyName];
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
			result = (byte?)this.WmiObject[propertyName];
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
			result = (short?)this.WmiObject[propertyName];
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
				// Reads only the first fourteen digits as year, month, day, hour, minute and
				// second. Any fraction or offset after them is ignored, and a string that is too
				// short or not numeric gives null.
				result = new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2)), int.Parse(value.Substring(8, 2)), int.Parse(value.Substring(10, 2)), int.Parse(value.Substring(12, 2)));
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
				// The raw value is treated as 100-nanosecond units, so 25,000,000 becomes 2,500
				// milliseconds.
				milliseconds /= 10000.0;
				result = TimeSpan.FromMilliseconds(milliseconds);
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
			// A value that is not a string makes this cast throw, and the method then falls
			// through to null.
			return (string)this.WmiObject[propertyName];
		}
		catch (Exception)
		{
		}
		return null;
	}

	protected void SetString(string propertyName, string value)
	{
		try
		{
			if (value == null)
			{
				// The catch just below swallows this exception, so a null value skips both the
				// assignment and the Put.
				throw new ArgumentNullException();
			}
			this.WmiObject[propertyName] = value;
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
			result = (bool?)this.WmiObject[propertyName];
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	protected void SetBool(string propertyName, bool value)
	{
		try
		{
			this.WmiObject[propertyName] = value;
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

	protected bool? GetRegistryBool(RegistryHive hive, string keyPath, string valueName)
	{
		RegistryKey key = this.GetScopeAccessor().OpenKey(hive, keyPath);
		if (key == null)
		{
			return null;
		}
		// The fallback is a one-byte array holding 2, so a missing value returns null. Only a
		// first byte of 0 or 1 maps to false or true.
		switch (((byte[])key.GetValue(valueName, RegistryValueKind.Binary, new byte[]
		{
			2
		}))[0])
		{
		case 0:
			return false;
		case 1:
			return true;
		}
		return null;
	}

	protected uint? GetRegistryUInt32(RegistryHive hive, string keyPath, string valueName)
	{
		RegistryKey key = this.GetScopeAccessor().OpenKey(hive, keyPath);
		if (key == null)
		{
			return null;
		}
		// The fallback -1 is a boxed int rather than a uint, so a missing value fails the uint
		// test and returns null.
		object obj = key.GetValue(valueName, RegistryValueKind.DWord, -1);
		if (!(obj is uint))
		{
			return null;
		}
		return (uint)obj;
	}

	protected string[] GetRegistryStringArray(RegistryHive hive, string keyPath, string valueName)
	{
		RegistryKey key = this.GetScopeAccessor().OpenKey(hive, keyPath);
		if (key == null)
		{
			return null;
		}
		return (string[])key.GetValue(valueName, RegistryValueKind.MultiString, null);
	}

	/// <summary>
	/// Subclasses may replace this object, but the cached accessor keeps the scope it was first
	/// built from.
	/// </summary>
	protected ManagementObject WmiObject;

	private ScopeAccessor scopeAccessor;
}
