/*
 * Runs in both edit and play mode, and on Awake walks the sprite loader's pairs, renaming the
 * fireworks box sprite from its current firework count.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PowerupSpriteLoader : MonoBehaviour {
    public SpriteLoader spriteLoader; 

    void Awake() {
        if(spriteLoader != null) {
            for(int i = 0; i < spriteLoader.pairList.Count; ++i) {
			    SpritePairData spd = spriteLoader.pairList[i];                
				DetermineSpriteName(spd);
            }        
        }
    }

    private void DetermineSpriteName(SpritePairData spd) {
        if(spd != null) {
			PowerupType type = PowerupType.PUP_NONE;
			// Strings that name no PowerupType keep PUP_NONE and fall through the switch
			// unchanged.
			if(System.Enum.IsDefined(typeof(PowerupType), spd.enumString)) {
				type = (PowerupType)System.Enum.Parse(typeof(PowerupType), spd.enumString, true);
			} 
			
			switch (type) {
				case PowerupType.PUP_FIREWORKS_BOX:
				// The count is appended to the name, so a count of 3 gives FireworksCrate3.
				spd.spriteName = "FireworksCrate" + com.pellano.slingo.data.powerups.FireworksBox.GetFireworksInBox();
				break;
			}
        }
    }
}
