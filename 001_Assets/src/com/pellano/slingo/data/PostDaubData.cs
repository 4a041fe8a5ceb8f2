/*
 * Holds a PestMoves map from each DevilkinPest to a Cell, created empty by the constructor.
 */
using com.pellano.slingo.engine.game;
using com.pellano.slingo.utils;
using System.Collections.Generic;
using UnityEngine;
namespace com.pellano.slingo.data
{
	public class PostDaubData
	{
		public PostDaubData()
		{
			PestMoves = new Dictionary<DevilkinPest, Cell>();
		}
		
		public Dictionary<DevilkinPest, Cell> PestMoves { get; set; }
	}
}
