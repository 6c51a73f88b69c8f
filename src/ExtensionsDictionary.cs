using System;
using System.Collections.Generic;

public static class ExtensionsDictionary
{
	/// <summary>
	/// Reads an entry of a JSON-style dictionary as T. A value of another type is converted when it can be;
	/// asked for a string, anything else gives its text.
	/// </summary>
	public static bool TryGetValue<T>(this IDictionary<string, object> dict, string key, out T value)
	{
		object obj;
		value = default(T);
		if (!dict.TryGetValue(key, out obj) || obj == null)
		{
			return false;
		}
		if (obj is T)
		{
			value = (T)obj;
			return true;
		}
		if (typeof(T) == typeof(string))
		{
			value = (T)(object)obj.ToString();
			return true;
		}
		if (obj is IConvertible)
		{
			try
			{
				value = (T)Convert.ChangeType(obj, typeof(T));
				return true;
			}
			catch (Exception)
			{
			}
		}
		return false;
	}
}
