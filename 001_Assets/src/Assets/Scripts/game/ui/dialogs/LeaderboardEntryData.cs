/*
 * Holds one leaderboard row's data: name (null becomes empty), score, global ranking, picture and
 * id. Clone copies all five fields. Equals compares name, score, picture and ranking but not id,
 * so entries with different ids can still be equal.
 */
using System;
using UnityEngine;

public class LeaderboardEntryData : IEquatable<LeaderboardEntryData>
{
    public LeaderboardEntryData(string name, int score, int ranking, Texture picture)
    {
        this.name = (name != null) ? name : string.Empty;
        this.score = score;
        this.globalRanking = ranking;
        this.picture = picture;
    }

    public LeaderboardEntryData()
    {}

    public LeaderboardEntryData Clone()
    {
        LeaderboardEntryData entryData = new LeaderboardEntryData(this.name, this.score, this.globalRanking, this.picture);
        entryData.id = id;

        return entryData;
    }

    public bool Equals(LeaderboardEntryData other)
    {
        return name == other.name &&
            score == other.score &&
            picture == other.picture &&
            globalRanking == other.globalRanking;
    }

    public string id { get; set; }
    public string name;
    public Texture picture;
    public int score;
    public int globalRanking;
}
