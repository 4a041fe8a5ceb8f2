/*
 * Serializable mini game settings: MaxGames (default 4), the MiniGameRestrictedSpins ints and one
 * MiniGameData entry per mini game type. MiniGameDevilCoinData is a MiniGameData subtype that
 * fills in its own defaults.
 */
using System;
using System.Collections.Generic;

namespace com.pellano.slingo.data
{
    [Serializable]
    public class MiniGameConfig : ICloneable
    {
        public int MaxGames { get; set; }

        public List<int> MiniGameRestrictedSpins { get; set; }

        public Dictionary<MiniGameType, MiniGameData> MiniGames { get; set; }

        public MiniGameConfig()
        {
            MaxGames = 4;
            MiniGames = new Dictionary<MiniGameType, MiniGameData>();
            MiniGameRestrictedSpins = new List<int>();
        }

        public MiniGameData GetMiniGameData(MiniGameType gameType)
        {
            // Returns null when no data is registered for that type.
            return MiniGames.ContainsKey(gameType) ? MiniGames[gameType] : null;
        }

        public object Clone()
        {
            return DeepClone();
        }

        public MiniGameConfig DeepClone()
        {
            MiniGameConfig returnObject = (MiniGameConfig)MemberwiseClone();

            returnObject.MiniGameRestrictedSpins = new List<int>();
            foreach (int restrictedSpin in MiniGameRestrictedSpins)
                returnObject.MiniGameRestrictedSpins.Add(restrictedSpin);

            // The dictionary is rebuilt, but its MiniGameData values are shared with the source,
            // not cloned.
            returnObject.MiniGames = new Dictionary<MiniGameType, MiniGameData>();
            foreach (var miniGameData in MiniGames.Keys)
                returnObject.MiniGames.Add(miniGameData, MiniGames[miniGameData]);
            
            return returnObject;
        }
    }

    [Serializable]
    public class MiniGameData : ICloneable
    {
        protected MiniGameType MiniGameType;

        public MiniGameData() { }

        public virtual object Clone()
        {
            return DeepClone();
        }

        public virtual MiniGameData DeepClone()
        {
            // MemberwiseClone keeps the runtime type, so this also returns a copy of any subtype.
            return (MiniGameData) MemberwiseClone();
        }
    }


    [Serializable]
    public class MiniGameDevilCoinData : MiniGameData, ICloneable
    {
        public int MaxDevils { get; set; }

        public float WinOdds { get; set; }

        public float MaxWinOdds { get; set; }

        public float LosingModifier { get; set; }

        /// <summary>
        /// Sets the COINS type and starting values; callers can overwrite them through the setters.
        /// </summary>
        public MiniGameDevilCoinData()
        {
            MiniGameType = MiniGameType.COINS;
            MaxDevils = 4;
            WinOdds = .50f;
            MaxWinOdds = 0.6f;
            LosingModifier = 0.02f;            
        }

        /// <summary>
        /// Declared without override, so it hides the base method: calls through a MiniGameData
        /// reference, including Clone, run the base DeepClone, which gives the same memberwise
        /// copy.
        /// </summary>
        public MiniGameDevilCoinData DeepClone()
        {
            MiniGameDevilCoinData returnObject = (MiniGameDevilCoinData)MemberwiseClone();
            return returnObject;
        }
    }
}
