/// <summary>A Facebook app request sent to friends and the gift it carries.</summary>
public class FacebookAppRequest
{
    public Gift gift;

    public FacebookAppRequest(Gift gift)
    {
        this.gift = gift;
    }
}
