/*
 * Holds the key strings for reward settings, covering cell rewards, reward ids, values, locations,
 * probabilities, types and weights, along with matrix item probabilities.
 */
namespace com.pellano.slingo.data
{
    internal class RewardKeys
    {
        public const string CELL_REWARDS = "cellRewards";
        public const string ID = "rewardId";
        public const string PROBABILITY = "probability";
        public const string VALUE = "value";
        public const string LOCATION = "loc";
        public const string MATRIX_ITEM_PROBABILITIES = "mobileMatrixItemProbabilities";
        public const string TYPE = "type";
        public const string WEIGHT = "weight";
    }
}
