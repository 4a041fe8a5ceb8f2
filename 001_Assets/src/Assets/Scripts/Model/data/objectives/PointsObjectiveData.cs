/*
 * Objective holding a target Score; GameData reads these to build its star thresholds.
 */
namespace com.pellano.slingo.data.objectives
{
    public class PointsObjectiveData : ObjectiveData
    {
        public PointsObjectiveData(ObjectiveType type, int score) : base(type)
        {
            Score = score;
        }

        public int Score { get; private set; }

        public override string ToString()
        {
            return Score.ToString() + " Points objective";
        }
    }
}
