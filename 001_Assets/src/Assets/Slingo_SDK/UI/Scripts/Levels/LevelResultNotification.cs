/*
 * Carries a level result, the kind of notification to show for it, and an optional challenge that
 * defaults to null.
 */
using com.pellano.challenge;
using com.pellano.slingo.data;

public class LevelResultNotification
{
    public LevelResult result;
    public ResultNotificationType type;
    public Challenge challenge;
    public LevelResultNotification(LevelResult result, ResultNotificationType type, Challenge challenge = null)
    {
        this.result = result;
        this.type = type;
        this.challenge = challenge;
    }

}
