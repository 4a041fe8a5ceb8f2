/// <summary>
/// Holds integer error codes as compile-time constants, grouped into numeric bands so callers can
/// match a received code against a named value.
/// </summary>
public class ErrorCodes
{
	public const int UNKNOWN_ERROR = 0;
	/// <summary>
	/// This band is written as 1*100 plus an offset, so the values run from 100 (this general
	/// entry) to 190.
	/// </summary>
	public const int CURRENCY_GENERAL_ERROR = 1*100;
	public const int INSUFFICIENT_CURRENCY = 1*100 + 1;
	public const int INSUFFICIENT_INVENTORY = 1*100 + 10;
	public const int INVALID_PARAMETERS = 1*100 + 20;
	public const int LIMIT_EXCEEDED = 1*100 + 21;
	public const int INVALID_TOKEN = 1*100 + 30;
	public const int INVALID_PLAY_TIME = 1*100 + 40;
	public const int INVALID_USER = 1*100 + 50;
	public const int SERVICE_UNAVAILABLE = 1*100 + 60;
	public const int MESSAGE_SEQUENCE_NUM_ERROR  = 1*100 + 70;
	public const int IN_MAINTENANCE_MODE = 1*100 + 80;
	public const int ACCOUNT_MERGE_DETECTED = 1*100 + 90;
	/// <summary>
	/// From here to 250, codes are plain literals spaced ten apart.
	/// </summary>
	public const int BAD_DATA = 200;
	public const int UNKNOWN_CONFIG_ENTRY = 210;
	public const int INSUFFICIENT_STARS = 220;
	public const int GIFT_TYPE_NOT_EXIST = 230;
	public const int INVALID_RESUME_OPERATION_TS = 240;
	public const int SESSION_SUPERSEDED = 250;
	/// <summary>
	/// Each value equals the first status of its HTTP class, 400 or 500.
	/// </summary>
	public const int HTTP_4XX_ERROR = 400;
	public const int HTTP_5XX_ERROR = 500;
	public const int SESSION_INVALID = 998;
	public const int SESSION_EXPIRED = 999;
	public const int CHALLENGE_REQUIRES_ONLINE_CONNECTION = 60000;
}
