/*
 * Holds the key strings for a level's matrix canvas data: its type, column and row counts, pattern
 * set, and pattern ids.
 */
namespace com.pellano.slingo.data
{
    internal class LevelMatrixKeys
    {
        public const string MATRIX = "matrixCanvas";
        public const string TYPE = "type";
        public const string NUM_COLUMNS = "numCols";
        public const string NUM_ROWS = "numRows";
        public const string PATTERN_SET = "patternSet";
        public const string PATTERN_SET_ID = "patternSetId";
        public const string PATTERN_ID = "patternId";
    }
}
