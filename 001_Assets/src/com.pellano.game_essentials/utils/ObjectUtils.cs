/*
 * Null checks that use reference equality, so a destroyed Unity object that is still referenced
 * does not count as null. One overload also reports an analytics error event that names the
 * object. ToDictionaryOfStrings converts each value with ToString, maps null values to empty
 * strings, and returns an empty dictionary for null input.
 */
using System.Collections.Generic;
using com.pellano.slingo.analytics;


public class ObjectUtils 
{ 
	public static bool IsNull( object targetObject, string objectName )
	{
		if (object.ReferenceEquals(targetObject, null))
		{
			DrareVanManager.Instance.ErrorEvent( "Handled Null Reference", "\"" + objectName + "\" was null." );

			return true;
		}
		return false;
	}

    public static bool IsNull(object targetObject)
    {
        if (object.ReferenceEquals(targetObject, null))
        {
            return true;
        }
        return false;
    }

    public static Dictionary<string, string> ToDictionaryOfStrings( Dictionary<string, object> dict )
    {
        Dictionary<string, string> newDict = new Dictionary<string, string>();

        if ( dict != null )
        {
            foreach (KeyValuePair<string, object> item in dict)
            {
                newDict.Add(item.Key, item.Value != null ? item.Value.ToString() : string.Empty);
            }
        }

        return newDict;
    }
}
