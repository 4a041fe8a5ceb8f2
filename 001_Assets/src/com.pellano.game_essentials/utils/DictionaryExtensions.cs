using System.Collections.Generic;
using System;

public static class DictionaryExtensions 
{
	/// <summary>
	/// Gets object that matches TKey and check for safe Convert.To()
	/// </summary>
	/// <returns>converted to generic T</returns>
	public static T TryGetValue<T>( this Dictionary<string, object> dictionary, string key)  
	{
		T tmpVal = default(T);
		
		try
		{
			object value = dictionary[key];
			tmpVal = value is T ? (T)value : (T)System.Convert.ChangeType(value, typeof(T));
		}
		catch( Exception )
		{
		}
		
		return tmpVal;
	}
	
	/// <summary>
	/// Always goes through ChangeType, and any failure returns defaultValue.
	/// </summary>
	public static T TryGetValue<T>( this Dictionary<string, object> dictionary, string key, T defaultValue )
	{
		T tmpVal = defaultValue;
		
		try
		{
			tmpVal = (T)System.Convert.ChangeType(dictionary[key], typeof(T));
		}
		catch( Exception )
		{
		}

		return tmpVal;
	}
}
