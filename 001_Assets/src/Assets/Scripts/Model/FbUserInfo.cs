/*
 * Facebook user profile record built from a parsed JSON dictionary, plus string constants for its
 * keys, permission names and permission statuses. The dictionary constructor stores each known
 * key's ToString value, or an empty string when the key is absent. It takes imageUrl from
 * picture.data.url. Properties with private setters are filled only by that constructor. Name,
 * imageUrl, image and curLevelId are public fields that other code can set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FbUserInfo{
	private string _id;
	public string id {
		get{ return _id; }
		private set{ _id = value; }
	}


	/// <summary>
	/// The only property with a public setter; neither constructor fills it.
	/// </summary>
	private IEnumerable<string> _permissions;
	public IEnumerable<string> Permissions{
		get{ return _permissions; }
		set{ _permissions = value; }
	}
	
	
	private string _firstName;
	public string FirstName{
		get{ return _firstName; }
		private set{ _firstName = value; }
	}
	
	private string _lastName;
	public string LastName{
		get{ return _lastName; }
		private set{ _lastName = value; }
	}
	
	private string _gender;
	public string Gender{
		get{ return _gender; }
		private set{ _gender = value; }
	}

	private string _locale;
	public string Locale{
		get{ return _locale; }
		private set{ _locale = value; }
	}

	private string _timezone;
	public string TimeZone{
		get{ return _timezone; }
		private set{ _timezone = value; }
	}
	
	private string _age;
	public string Age{
		get{ return _age; }
		private set{ _age = value; }
	}

	private string _email;
	public string Email{
		get{ return _email; }
		private set{ _email = value; }
	}

	public FbUserInfo () {
	}

	public FbUserInfo (Dictionary<string, object> json) {
		// Absent keys become string.Empty. A key that is present with a null value throws on
		// ToString.
		this.id = json.ContainsKey(FacebookPlayerDataKeys.ID) ? json[FacebookPlayerDataKeys.ID].ToString() : string.Empty;
		this.name = json.ContainsKey(FacebookPlayerDataKeys.NAME) ? json[FacebookPlayerDataKeys.NAME].ToString() : string.Empty;
		this.FirstName = json.ContainsKey(FacebookPlayerDataKeys.FIRST_NAME) ? json[FacebookPlayerDataKeys.FIRST_NAME].ToString() : string.Empty;
		this.LastName = json.ContainsKey(FacebookPlayerDataKeys.LAST_NAME) ? json[FacebookPlayerDataKeys.LAST_NAME].ToString() : string.Empty;
		this.Gender = json.ContainsKey(FacebookPlayerDataKeys.GENDER) ? json[FacebookPlayerDataKeys.GENDER].ToString() : string.Empty;
		this.Locale = json.ContainsKey(FacebookPlayerDataKeys.LOCALE) ? json[FacebookPlayerDataKeys.LOCALE].ToString() : string.Empty;
		this.TimeZone = json.ContainsKey(FacebookPlayerDataKeys.TIMEZONE) ? json[FacebookPlayerDataKeys.TIMEZONE].ToString() : string.Empty;
		this.Age = json.ContainsKey(FacebookPlayerDataKeys.AGE) ? json[FacebookPlayerDataKeys.AGE].ToString() : string.Empty;
		this.Email = json.ContainsKey(FacebookPlayerDataKeys.EMAIL) ? json[FacebookPlayerDataKeys.EMAIL].ToString() : string.Empty;
		if(json.ContainsKey(FacebookPlayerDataKeys.PICTURE)){
			// Both picture and data must be nested dictionaries. imageUrl stays null when picture
			// or data is absent, and becomes empty when url is absent.
			var pictureJson = json[FacebookPlayerDataKeys.PICTURE] as Dictionary<string, object>;
			if(pictureJson.ContainsKey("data")){
				var dataJson = pictureJson["data"] as Dictionary<string, object>;
				this.imageUrl = dataJson.ContainsKey("url")?  dataJson["url"].ToString() : string.Empty;
			}
		}

	}

	/// <summary>
	/// Filled from the NAME key by the dictionary constructor.
	/// </summary>
	public string name;
	public string imageUrl;
	public Texture image;
	/// <summary>
	/// Not set by either constructor.
	/// </summary>
	public string curLevelId;

	

}


public class FacebookPlayerDataKeys {
	
	/// <summary>
	/// These key names match the user fields of Facebook's Graph API.
	/// </summary>
	public const string ID = "id";
	public const string NAME = "name";
	public const string FIRST_NAME = "first_name";
	public const string LAST_NAME = "last_name";
	public const string GENDER = "gender";
	public const string PICTURE = "picture";
	public const string LOCALE = "locale";
	public const string TIMEZONE = "timezone";
	public const string AGE = "age";
	public const string EMAIL = "email";

}

public class FacebookPermissions {
	public const string EMAIL = "email";
	public const string PUBLIC_PROFILE = "public_profile";
	public const string PUBLISH_ACTIONS = "publish_actions";
	public const string USER_FRIENDS = "user_friends";
}

public class FacebookPermissionStatus {
	/// <summary>
	/// Values that Facebook reports for each permission's status.
	/// </summary>
	public const string GRANTED = "granted";
	public const string DECLINED = "declined";
}
