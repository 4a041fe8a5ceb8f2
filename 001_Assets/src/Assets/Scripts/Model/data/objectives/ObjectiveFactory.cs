/*
 * Turns an objective type and its config string into the matching ObjectiveData subtype, looking
 * pattern names up in the given config.
 */
namespace com.pellano.slingo.data.objectives
{
    public static class ObjectiveFactory
    {
        public static ObjectiveData Create(ObjectiveType objType, string objValue, SlingoConfig conf)
        {
            switch (objType)
            {
                case ObjectiveType.POINTS:
                    // int.Parse throws on non-numeric text, so POINTS and SLINGOS values must be
                    // plain integers.
                    int score = int.Parse(objValue);
                    return new PointsObjectiveData(objType, score);
                case ObjectiveType.PATTERN:
                    if (conf.Patterns.ContainsKey(objValue))
                        return new PatternObjectiveData(objType, conf.Patterns[objValue]);
                    
                    throw new System.Exception("Invalid object pattern '" + objValue + "' specified as part of a level objective.");
                case ObjectiveType.SLINGOS:
                    int slingoCount = int.Parse(objValue);
                    return new SlingosObjectiveData(objType, slingoCount);
            }

            // Any type without a case here throws instead of returning null.
            throw new System.Exception("Objective type not implemented: " + objType.ToString());
        }
    }
}
