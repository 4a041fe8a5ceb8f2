/*
 * Star icon whose full-star object is hidden at Start and shown by PlayStarAnimation, which
 * activates it only if it is still inactive.
 */
using UnityEngine;

public class PopupStarController : MonoBehaviour
{
    public GameObject fullStar;

    private void Start()
    {
        fullStar.SetActive(false);
    }

    private void Update()
    {
    }

    public void PlayStarAnimation()
    {
        if (!fullStar.activeSelf)
        {
            fullStar.SetActive(true);
        }
    }
}
