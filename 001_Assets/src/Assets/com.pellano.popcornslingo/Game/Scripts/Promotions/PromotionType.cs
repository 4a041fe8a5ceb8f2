/// <summary>
/// The kinds of promotion the server can send; PromotionData parses the server's type text into
/// these names.
/// </summary>
public enum PromotionType
{
  HEARTS_HAPPY_HOUR
}
