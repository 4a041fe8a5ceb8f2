namespace com.pellano.slingo.data
{
    // designed to surface minimal map data to allow for API users
    // to create a client for a given arbitrary map format
    public class MapData
    {
        public int nodeCount;
        /// <summary>
        /// These bounds hold -1 until assigned, unlike nodeCount, which starts at zero.
        /// </summary>
        public int maxLevel = -1;
        public int minLevel = -1;
        public int maxGate = -1;
        public int minGate = -1;
        
        public MapData()
        {
        }
    }
}
