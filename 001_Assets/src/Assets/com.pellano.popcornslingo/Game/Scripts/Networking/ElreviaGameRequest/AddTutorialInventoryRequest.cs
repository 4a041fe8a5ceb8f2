/*
 * Awards tutorial power-ups. Each entry of AddedPowerups becomes one item of category POWER_UP
 * with the power-up's name and quantity, and the items are sent as a list under items to the
 * inventory award path.
 */
using System;
using System.Collections.Generic;

public class AddTutorialInventoryRequest : AbstractElreviaGameRequest
{
  public Dictionary<PowerupType, int> AddedPowerups { get; private set; }

  private const string ITEMS = "items";
  private const string CATEGORY = "category";
  private const string ITEM = "item";
  private const string QUANTITY = "quantity";

  public AddTutorialInventoryRequest(Dictionary<PowerupType, int> addedPowerups, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) :
    base(successCallback, failCallback)
  {
    path = "elrevia/game/service/inventory/award.json";
    AddedPowerups = addedPowerups;
  }

  public override ElreviaRequestType GetRequestType()
  {
    return ElreviaRequestType.AWARD_INVENTORY;
  }

  /// <summary>
  /// A null dictionary still sends an empty items list. Example: one key K with value 3 gives items
  /// [{category: POWER_UP, item: "K", quantity: 3}]. levelId and mapId are not sent.
  /// </summary>
  protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
  {
    List<Dictionary<string, object>> items = new List<Dictionary<string, object>>();

    if (AddedPowerups != null)
    {
      foreach (KeyValuePair<PowerupType, int> pair in AddedPowerups)
      {
        Dictionary<string, object> item = new Dictionary<string, object>();
        item.Add(CATEGORY, "POWER_UP");
        item.Add(ITEM, pair.Key.ToString());
        item.Add(QUANTITY, pair.Value);
        items.Add(item);
      }
    }

    formData.Add(ITEMS, items);

    return formData;
  }
}
