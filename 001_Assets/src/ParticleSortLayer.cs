/*
 * Places the attached particle system's renderer on the Foreground sorting layer at Start, with an
 * order within that layer that defaults to 2.
 */
using UnityEngine;

/// <summary>
/// 
/// Sets the sorting layer of the Particle's Renderer component
/// 
/// </summary>
public class ParticleSortLayer : MonoBehaviour
{
    int sortingOrder = 2;

    public int SortOrder
    {
        set
        {
            sortingOrder = value;
            // Setting the property applies the order at once, and Start reapplies the stored
            // value.
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;
        }

        get
        {
            return sortingOrder;
        }
    }

    void Start()
    {
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Foreground";
        GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder;
    }
}
