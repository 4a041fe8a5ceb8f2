using System;

namespace com.pellano.slingo.data
{
    /// <summary>
    /// A symbol of a reel or a cell: its type and its value (the number, the coins, the free spins...).
    /// Two symbols with the same type and value are equal (reel weights are keyed by symbol).
    /// </summary>
    [Serializable]
    public class SymbolData : ICloneable
    {
        public SymbolData(SymbolType type, int value)
        {
            symbolType = type;
            symbolValue = value;
        }

        public SymbolType symbolType { get; private set; }

        public int symbolValue { get; private set; }

        public override bool Equals(object obj)
        {
            SymbolData other = obj as SymbolData;
            return other != null && other.symbolType == symbolType && other.symbolValue == symbolValue;
        }

        public override int GetHashCode()
        {
            return ((int)symbolType * 397) ^ symbolValue;
        }

        public override string ToString()
        {
            return symbolValue.ToString();
        }

        public object Clone()
        {
            return DeepClone();
        }

        public SymbolData DeepClone()
        {
            return new SymbolData(symbolType, symbolValue);
        }
    }
}
