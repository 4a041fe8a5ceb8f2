/*
 * Draws a blocker over a board cell from the cell's first blocker item. Configure activates or
 * hides the object, picks the text and particle colors for the blocker type, instantiates the
 * blocker sprite once and writes the cell symbol into the label. Break plays a type-specific sound
 * and the break animation, and when that animation finishes, OnBroken refreshes the matrix and
 * hides the object. BlockerEnter staggers the entry animation by column. isConfigured and
 * IsDaubable decide how much of Configure runs again on later calls.
 */
using System;
using System.Collections;
using UnityEngine;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.engine.game;


public class CellBlockerController : MonoBehaviour
{
    public SpriteLoader blockerSpritePrefab;

    public GameObject blockerPlacementObject;
    public GameObject blockerSpriteParent;
    public Animator blockerBreakAnimation;
    public UILabel blockerLabel;
    public ParticleSystem blockerParticle;

    /// <summary>
    /// Set in Configure and restored by ResetLabelColor after SetLabelColor has overridden the
    /// label.
    /// </summary>
    private Color DefaultColor;
    private Color DefaultOutlineColor;

    /// <summary>
    /// The color Configure reapplies each call: DefaultColor on the first configuration, and for
    /// daubable blockers afterwards whatever color the label currently has, so an override from
    /// SetLabelColor survives reconfiguration.
    /// </summary>
    private Color blockerLabelColor;
    private bool isConfigured = false;
    private Color blockerLabelShadowColor = new Color(1, 1, 1);

    /// <summary>
    /// Matched by index: when BlockerTextColors[i] matches the type, BlockerParticleColors[i] is
    /// used too, so both arrays need the same order and the particle array at least as many
    /// entries.
    /// </summary>
    public BlockerColorEntry[] BlockerTextColors;
    public BlockerColorEntry[] BlockerParticleColors;

    [HideInInspector]
    public bool IsDaubable;

    [Serializable]
    public class BlockerColorEntry
    {
        public CellItemType Blocker;
        public Color BlockerColor;
    }


    void Start()
    {
        // Unity's built-in Ignore Raycast layer keeps raycasts from hitting the blocker.
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        if (blockerPlacementObject != null)
        {
            blockerPlacementObject.SetActive(false);
        }
    }

    public void OnBroken()
    {
        // Reached from WaitForAnimation once the break animation ends, so the matrix refreshes
        // after the visual break.
        UIManager.instance.matrixController.UpdateMatrix();
        blockerBreakAnimation.SetTrigger("Disable");
        gameObject.SetActive(false);
    }

    public void Break(Cell cell)
    {
		// Only the first blocker is used; a cell with none just hides this object without sound or
		// animation.
		var cellItems = cell.getBlockers();
        if (cellItems.Count == 0) {
            gameObject.SetActive(false);
            return;
        }
		var item = cellItems[0] as CellItemBlocker;

        // Jelly and gelato share the candy sound; boulder and any type not listed fall through to
        // the boulder sound.
        switch (item.ItemType)
        {
            case CellItemType.BLK_SWAMP:
            case CellItemType.BLK_VINES:
                AudioManager.instance.Play("GSKBoardItemVines");
                break;
            case CellItemType.BLK_HAY_STACK:
                AudioManager.instance.Play("GSKBoardItemHayStack");
                break;
            case CellItemType.BLK_ICE:
                AudioManager.instance.Play("GSKBoardItemIce");
                break;
            case CellItemType.BLK_VOLCANIC_ROCK:
                AudioManager.instance.Play("GSKBoardItemVolcanicRock");
                break;
            case CellItemType.BLK_WOOD:
                AudioManager.instance.Play("GSKBoardItemWood");
                break;
            case CellItemType.BLK_COBBLESTONE:
                AudioManager.instance.Play("GSKBoardItemCobblestone");
                break;
            case CellItemType.BLK_GRASS:
                AudioManager.instance.Play("GSKBoardItemGrass");
                break;
            case CellItemType.BLK_DINO_EGG:
                AudioManager.instance.Play("GSKBoardItemDinoEgg");
                break;
            case CellItemType.BLK_SLINGO_ROCK:
                AudioManager.instance.Play("GSKBoardItemSlingoRock");
                break;
            case CellItemType.BLK_JELLY:
                AudioManager.instance.Play("GSKBoardItemCandy");
                break;
            case CellItemType.BLK_GELATO_ALPS:
                AudioManager.instance.Play("GSKBoardItemCandy");
                break;
            case CellItemType.BLK_BOULDER:
            default:
                AudioManager.instance.Play("GSKBoardItemBoulder");
                break;
        }

        blockerBreakAnimation.SetTrigger("Break");
        // Hiding is deferred to OnBroken so the break animation can play out first.
        StartCoroutine(WaitForAnimation());
    }

    public void Configure(Cell cell)
    {
        // A non-daubable blocker configures once; a daubable one reruns to refresh its number and
        // color.
        if (isConfigured && !IsDaubable)
        {
            return;
        }

        if (cell.getBlockers().Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        var item = cell.getBlockers()[0] as CellItemBlocker;

        // If no entry matches, DefaultColor and the particle color keep their previous values.
        for (int i = 0; i < BlockerTextColors.Length; i++)
        {
            var blockerType = BlockerTextColors[i].Blocker;
            if (blockerType == item.ItemType)
            {
                DefaultColor = BlockerTextColors[i].BlockerColor;
                blockerParticle.startColor = BlockerParticleColors[i].BlockerColor;
                break;
            }
        }
        DefaultOutlineColor = blockerLabelShadowColor;

        if (IsDaubable)
        {
            blockerLabelColor = blockerLabel.color;
        }

        if (!isConfigured)
        {
            // Only on first configuration: the sprite is parented, placed at local origin and unit
            // scale, so repeated calls add no duplicate sprites.
            var spriteLoader = Instantiate(blockerSpritePrefab) as SpriteLoader;
            spriteLoader.OnChangeState(item.ItemType.ToString());
            spriteLoader.transform.parent = blockerSpriteParent.transform;
            spriteLoader.transform.localPosition = Vector3.zero;
            spriteLoader.transform.localScale = Vector3.one;

            isConfigured = true;

            blockerLabelColor = DefaultColor;
        }
        SetNumber(cell.symbol.ToString());
        SetLabelColor(blockerLabelColor, blockerLabelShadowColor);
    }

    public void SetLabelColor(Color color, Color effectColor)
    {
        if (blockerLabel != null)
        {
            blockerLabel.color = color;
            blockerLabel.effectColor = effectColor;
        }
    }

    public void ResetLabelColor()
    {
        if (blockerLabel != null)
        {
            blockerLabel.color = DefaultColor;
            blockerLabel.effectColor = DefaultOutlineColor;
        }
    }

    /// <summary>
    /// A null number hides the label instead of showing empty text.
    /// </summary>
    private void SetNumber(string number)
    {
        if (number == null)
        {
            blockerLabel.gameObject.SetActive(false);
        }
        else
        {
            blockerLabel.gameObject.SetActive(true);
            blockerLabel.text = number;
        }
    }

    IEnumerator WaitForAnimation()
    {
        yield return StartCoroutine(blockerBreakAnimation.WaitAnimatorFinish("Base Layer.BlockerBreak"));
        OnBroken();
    }

    public IEnumerator BlockerEnter(CellCoordinate coord)
    {
        if (blockerBreakAnimation != null)
        {
            // Delay grows 0.2 s per column, e.g. x = 3 waits 0.6 s, so blockers land left to
            // right.
            var delay = coord.x * 0.2f;
            yield return new WaitForSeconds(delay);
            blockerBreakAnimation.SetTrigger("Enter");
            AudioManager.instance.Play("GSKBoardBlockLand");
        }
        yield return null;
    }
}
