/*
 * Maps numeric error codes to localized error definitions that a static constructor builds once.
 * GetErrorDefinition hands out a fresh copy of the matching entry, or of code 0 for an unknown
 * code, and appends a fatal or non-fatal suffix to the copy's message. Working on a copy keeps the
 * suffix from piling up on the shared table entries across calls.
 */
using System.Collections.Generic;

/// <summary>
/// i've moved this array to it's own file, 
/// just to keep the "ErrorHandling" file 
/// from getting too cluttered
/// 
/// the reason that the lookup dictionary is being 
/// used is to make for a faster lookup for the
/// variables when you are setting them in the game.
/// </summary>
public class ErrorMessagingData
{

    private static readonly Dictionary<int, ErrorDefinition> lookup;

    static ErrorMessagingData()
    {
        // variable init
        Dictionary<int, ErrorDefinition> temp = new Dictionary<int, ErrorDefinition>();

        // Dictionary.Add throws on a repeated code, which would fail the static constructor and
        // leave the class unusable. Code 0 must stay in the table because unknown codes fall back
        // to it.
        temp.Add(0, new ErrorDefinition("error_caption", true));
        temp.Add(100, new ErrorDefinition("error_purchase_caption", false));
        temp.Add(101, new ErrorDefinition("error_purchase_caption", false));
        temp.Add(110, new ErrorDefinition("error_caption", false));
        temp.Add(120, new ErrorDefinition("error_caption", false));
        temp.Add(121, new ErrorDefinition("error_caption", false));
        temp.Add(130, new ErrorDefinition("error_caption", true));
        temp.Add(140, new ErrorDefinition("error_caption", false));
        temp.Add(150, new ErrorDefinition("error_caption", false));
        temp.Add(160, new ErrorDefinition("error_caption", false));
        temp.Add(170, new ErrorDefinition("error_caption", false));
        temp.Add(180, new ErrorDefinition("error_caption", false));
        temp.Add(190, new ErrorDefinition("error_caption", false));
        temp.Add(200, new ErrorDefinition("error_caption", false));
        temp.Add(210, new ErrorDefinition("error_caption", false));
        temp.Add(220, new ErrorDefinition("error_caption", false));
        temp.Add(230, new ErrorDefinition("error_caption", false));
        temp.Add(240, new ErrorDefinition("error_caption", false));
        temp.Add(250, new ErrorDefinition("error_session_caption", true));
        temp.Add(400, new ErrorDefinition("error_caption", false));
        temp.Add(500, new ErrorDefinition("error_caption", false));
        temp.Add(60000, new ErrorDefinition("chars_offline_error_caption", false));

        lookup = temp;
    }

    public class ErrorDefinition
    {
        public string ErrorTitle;
        public string ErrorMessage;
        public string ErrorKey;
        public bool Fatal;

        public ErrorDefinition(string errorKey, bool fatal)
        {
            ErrorKey = errorKey;
            // The text is localized when the object is built, so table entries hold text from the
            // class's first use. Clone goes through this constructor and fetches the text again.
            ErrorMessage = Localization.Get(errorKey);
            Fatal = fatal;
        }

        public ErrorDefinition Clone()
        {
            return new ErrorDefinition(ErrorKey, Fatal);
        }
    }

    public static ErrorDefinition GetErrorDefinition(int code, bool forceFatal)
    { 
		ErrorDefinition error;
        if (lookup.ContainsKey(code))
        {
			error = lookup[code].Clone(); 
		}
		else
		{ 
			// Example: code 999 is absent, so this copy of code 0 is used. Code 0 is fatal, so the
			// fatal suffix is added even when forceFatal is false.
			error = lookup[0].Clone(); 
		} 
 		 		
		// forceFatal can only raise severity. A non-fatal entry such as 110 becomes fatal when it
		// is true, and a fatal entry such as 130 stays fatal when it is false.
		if (forceFatal){ error.Fatal = true; }

		if (error.Fatal)
		{ 
			error.ErrorMessage = error.ErrorMessage + Localization.Get("error_fatal"); 
		}
		else
		{
			error.ErrorMessage = error.ErrorMessage + Localization.Get("error_nonfatal"); 
		}

		return error;
    }
}
