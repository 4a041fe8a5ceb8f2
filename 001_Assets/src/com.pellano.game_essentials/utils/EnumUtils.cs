/*
 * Parses an enum value from its name. Null or empty input gives default(T); unknown names make
 * Enum.Parse throw.
 */
using UnityEngine;

public static class EnumUtils  
{
	public static T FindByName<T>(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return default(T);
		}
		return (T)System.Enum.Parse(typeof(T), name);
	}
}
