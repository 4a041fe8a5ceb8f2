/*
 * Shows the next-ringo objective: a score target with up to three ringo icons and a localized
 * caption. ObjectiveIndicatorController calls SetupNextRingoObjective when the objective is shown
 * and SetComplete when its score is reached. Both share NumRingos, which decides how many icons
 * are lit.
 */
using UnityEngine;

public class NextRingoObjectiveController : MonoBehaviour
{
    public GameObject Ringo1;
    public GameObject Ringo2;
    public GameObject Ringo3;

    public GameObject Backing;
    public GameObject PointsTextObject;

    public UILabel PointsText;
    public UILabel PointsLabel;

    private int NumRingos = 0;
    private string LocFirstRingoAt;
    private string LocNextRingoAt;
    private string LocGotRingo;

    void Awake()
    {
        Localize();
    }

	void Start ()
    {
	    if (Ringo1 == null)
        {
            Debug.LogError("Ringo1 == null");
        }

        if (Ringo2 == null)
        {
            Debug.LogError("Ringo2 == null");
        }

        if (Ringo3 == null)
        {
            Debug.LogError("Ringo3 == null");
        }

        if (Backing == null)
        {
            Debug.LogError("Backing == null");
        }

        if (PointsTextObject == null)
        {
            Debug.LogError("PointsTextObject == null");
        }

        if (PointsLabel == null)
        {
            Debug.LogError("PointsLabel == null");
        }
    }

    private void Localize()
    {
        LocFirstRingoAt = Localization.Localize("objective_first_ringo_at");
        LocNextRingoAt = Localization.Localize("objective_next_ringo_at");
        LocGotRingo = Localization.Localize("objective_got_ringo");
    }

    public void SetupNextRingoObjective(int numRingos, int score, bool complete)
    {
        NumRingos = numRingos;
        // Reloads the localized strings if they are still null, so setup also works when it runs
        // before Awake has filled them.
        if (LocFirstRingoAt == null)
        {
            Localize();
        }

        // Out-of-range counts are only logged. ActivateRingos still treats anything above 2 as
        // three icons and anything below 1 as none.
        if (NumRingos < 0 || NumRingos > 3)
        {
            Debug.LogError("numRingos is out of range!");
        }

        Backing.SetActive(true);

        PointsTextObject.SetActive(true);
        // The n0 format groups thousands and shows no decimals, so 20000 shows as 20,000 under a
        // comma-grouping culture.
        PointsLabel.text = string.Format("{0:n0}", score);
        SetPointsText(complete);

        ActivateRingos();
    }

    public void SetComplete()
    {
        SetPointsText(true);
        // Capped at 3 so repeated completions never exceed the number of icons.
        if (NumRingos < 3)
        {
            NumRingos++;
        }

        ActivateRingos();
    }

    private void SetPointsText(bool complete)
    {
        if (complete)
        {
            PointsText.text = LocGotRingo;
        }
        else
        {
            PointsText.text = (NumRingos == 0) ? LocFirstRingoAt : LocNextRingoAt;
        }
    }

    private void ActivateRingos()
    {
        Ringo1.SetActive(NumRingos > 0);
        Ringo2.SetActive(NumRingos > 1);
        Ringo3.SetActive(NumRingos > 2);
    }
  
}
