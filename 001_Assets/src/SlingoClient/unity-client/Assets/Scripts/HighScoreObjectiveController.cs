/*
 * Shows a given picture on a UITexture, or a default texture when the picture is null.
 */
using UnityEngine;
using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;

    public class HighScoreObjectiveController : MonoBehaviour
    {
        public UITexture YourPicture;
        public Texture FBDefaultProfileImg;

        // Use this for initialization
        void Start()
        {
            // Only logs; SetupHighScoreObjective uses YourPicture without a check, so it must be
            // assigned.
            if (YourPicture == null)
            {
                Debug.LogError("YourPicture == null");
            }
        }

        public void SetupHighScoreObjective(Texture picture)
        {
            YourPicture.gameObject.SetActive(true);
            // A null picture falls back to the default image.
            if (picture != null)
            {
                YourPicture.mainTexture = picture;
                
            }
            else
            {
                YourPicture.mainTexture = FBDefaultProfileImg;
            }
        }
    }
