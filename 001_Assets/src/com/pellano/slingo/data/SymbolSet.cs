using System;
using System.Collections.Generic;

namespace com.pellano.slingo.data
{
	/// <summary>
	/// A weighted set of symbols; a reel first rolls one of its sets, then a symbol of that set.
	/// </summary>
	[Serializable]
	public class SymbolSet : ICloneable
	{
		public Dictionary<SymbolData, int> symbolWeights { get; set; }

		public SymbolSet()
		{
			symbolWeights = new Dictionary<SymbolData, int>();
		}

		public object Clone()
		{
			return DeepClone();
		}

		/// <summary>
		/// Each key goes through SymbolData.DeepClone. Weights are ints, so they are copied by
		/// value.
		/// </summary>
		public SymbolSet DeepClone()
		{
			SymbolSet symbolSetClone = new SymbolSet();
			foreach (var symbol in symbolWeights.Keys)
			{
				symbolSetClone.symbolWeights.Add(symbol.DeepClone(), symbolWeights[symbol]);
			}
			return symbolSetClone;
		}

		/// <summary>
		/// Gives each symbolType of the keys once, in key enumeration order. An empty set gives an
		/// empty list.
		/// </summary>
		public List<SymbolType> GetUsedSymbolTypes()
		{
			var usedSymbolTypes = new List<SymbolType>();
			foreach (var symbol in symbolWeights.Keys)
			{
				if (!usedSymbolTypes.Contains(symbol.symbolType))
				{
					usedSymbolTypes.Add(symbol.symbolType);
				}
			}
			return usedSymbolTypes;
		}
	}
}
