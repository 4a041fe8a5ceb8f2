/*
 * Keeps the outcomes in a new list sorted by descending Weight, along with their summed weight, so
 * weights 5, 3 and 2 give a TotalWeight of 10.
 */
using System.Collections.Generic;
using System.Linq;

public class MysteryBoxProfile
{
    public MysteryBoxProfile(List<MysteryBoxOutcome> outcomes)
    {
        Outcomes = outcomes.OrderByDescending(x => x.Weight).ToList();
        foreach (var outcome in outcomes)
        {
            TotalWeight += outcome.Weight;
        }
    }

    public List<MysteryBoxOutcome> Outcomes { get; private set; }

    public int TotalWeight { get; private set; }
}
