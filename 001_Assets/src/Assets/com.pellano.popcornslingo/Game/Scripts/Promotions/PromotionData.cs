using System;
using System.Collections.Generic;

// One promotion of the player, as the server sends it in player-data "promotions": {type, startTime, endTime} (ms).
public class PromotionData
{
  public PromotionType Type { get; private set; }
  public long StartTimeMS { get; private set; }
  public long EndTimeMS { get; private set; }

  public PromotionData(Dictionary<string, object> data)
  {
    Type = (PromotionType)Enum.Parse(typeof(PromotionType), data["type"].ToString());
    StartTimeMS = Convert.ToInt64(data["startTime"]);
    EndTimeMS = Convert.ToInt64(data["endTime"]);
  }
}
