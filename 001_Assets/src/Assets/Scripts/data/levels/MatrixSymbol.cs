/*
 * Wraps one SymbolData as a cell's symbol. Matrix.ToString pads this object's forwarded text to
 * draw the grid, and the cascade matrix assigns new instances when it replaces a cell's number.
 */
namespace com.pellano.slingo.engine.game
{
    using System;
    using com.pellano.slingo.data;
    using com.pellano.slingo.data.cellItems;

    [Serializable]
    public class MatrixSymbol : ICloneable
    {
        public MatrixSymbol(SymbolData symbol)
        {
            symbolData = symbol;
        }

        public SymbolData getSymbolData()
        {
            return symbolData;
        }

        public override string ToString()
        {
            return symbolData.ToString();
        }

        public object Clone()
        {
            return DeepClone();
        }

        public MatrixSymbol DeepClone()
        {
            // Clone also routes here, so both copy the wrapped SymbolData through its DeepClone
            // rather than reusing it.
            MatrixSymbol symbol = new MatrixSymbol(symbolData.DeepClone());
            return symbol;
        }

        protected SymbolData symbolData;
    }
}
