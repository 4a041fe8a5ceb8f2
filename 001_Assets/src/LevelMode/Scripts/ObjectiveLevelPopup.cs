/*
 * Holds leaderboard entries without any UI, since configuration, panel fetching and controller
 * setup are overridden to do nothing. Data arrives through SetLeaderboadData or through the base
 * leaderboard callback. Both paths keep a copy ordered by ascending score and set
 * sortedListIsReady, which callers can poll. The query methods search that sorted copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectiveLevelPopup : BaseLevelPopup
{
    private List<LeaderboardEntryData> sortedList;
    public bool sortedListIsReady;

    private void Awake()
    {
        sortedList = new List<LeaderboardEntryData>();
    }

    public void SetLeaderboadData(List<LeaderboardEntryData> data)
    {
        if (data != null)
        {
            leaderboardData = data;
            sortedList = new List<LeaderboardEntryData>(leaderboardData);
            // OrderBy is a stable sort, so entries with equal scores keep their original order.
            sortedList = sortedList.OrderBy((LeaderboardEntryData o) => o.score).ToList();
        }
        // This is set even when data is null, and in that case both lists keep their previous
        // contents.
        sortedListIsReady = true;
    }

    public List<LeaderboardEntryData> GetRawLeaderboardData()
    {
        return leaderboardData;
    }

    public List<LeaderboardEntryData> GetSortedLeaderboardData()
    {
        return sortedList;
    }

    public LeaderboardEntryData FindFriendWithScoreInRange(int min, int max)
    {
        // Both bounds are exclusive, and because the list is ascending, FindLast returns the
        // highest score inside the range, or null. For example, scores 10, 20 and 30 with min 10
        // and max 30 give the entry with 20.
        return sortedList.FindLast((LeaderboardEntryData x) => x.score > min && x.score < max);
    }

    public List<LeaderboardEntryData> FindFriendsWithScoreGreaterThan(int min)
    {
        return sortedList.FindAll((LeaderboardEntryData x) => x.score > min);
    }

    protected override void OnLeaderBoardData(List<object> data)
    {
        base.OnLeaderBoardData(data);
        sortedList = new List<LeaderboardEntryData>(leaderboardData);
        sortedList = sortedList.OrderBy((LeaderboardEntryData o) => o.score).ToList();
        sortedListIsReady = true;
    }

    protected override void ConfigureLeaderboardController()
    {
    }

    protected override void ConfigureDialogController()
    {
    }

    protected override void FetchPanels()
    {
    }

    protected override void Configure()
    {
    }
}
