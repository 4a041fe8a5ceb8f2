/*
 * Booster offer component that receives a level's data through the public Configure overload and
 * keeps it. It then looks up that level's index, the last unlocked level index and the game config
 * from the DataManager singleton.
 */
using UnityEngine;

using com.pellano.slingo.data;
using com.pellano.slingo.events;

public class GetBoostersController : MonoBehaviour
{
    const string dialogPrefabPath = "Prefabs/Popups/GetBoostersDialog";
    const string slotPrefabPath = "Prefabs/Popups/BoosterSlot";
    public BoosterSlotController[] slotControllers;
    LevelData levelData;
    
    
    
    void Start()
    {
	
	}
	
	void Update()
	{
		
	}
	
    public void Configure(LevelData levelData)
    {
        this.levelData = levelData;
        Configure();
    }

	void Configure()
	{		
		DataManager data = DataManager.Instance;
		int levelIndex = data.GetLevelIndexById(levelData.levelId);
		int unlockedIndex = data.GetLastUnlockedLevelIndex();
        SlingoConfig elreviaConfig = data.GetSlingoConfig();
        
    }
}
