/*
 * Objective tied to one PatternData, which the factory takes from the config's pattern table;
 * ToString names it by its patternId.
 */
namespace com.pellano.slingo.data.objectives
{
    public class PatternObjectiveData : ObjectiveData
    {
        public PatternObjectiveData(ObjectiveType type, PatternData pd) : base(type)
        {
            this.PatternData = pd;
        }

        public PatternData PatternData { get; private set; }

        public override string ToString()
        {
            return "Pattern '" + this.PatternData.patternId + "' objective";
        }
    }
}
