/*
 * Holds a pattern's id, type and list of board cell coordinates, prints them for debugging, and
 * clones itself.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.engine.game;
using UnityEngine;

namespace com.pellano.slingo.data
{
	[Serializable]
	public class PatternData : ICloneable
	{
		public PatternData(string patternId, PatternType ptype)
		{
			this.patternId = patternId;
			patternType = ptype;
			cellCoordinates = new List<CellCoordinate>();
		}
		public string patternId { get; set; }
		public PatternType patternType { get; set; }
		public List<CellCoordinate> cellCoordinates { get; set; }
		/// <summary>
		/// Produces for example "P1: [ [0,1] [2,3] ]" for id P1 and two coordinates, and "P1: [ ]"
		/// when the list is empty.
		/// </summary>
		public override string ToString()
		{
			String result = patternId.ToString()+": [";
			foreach(CellCoordinate cc in cellCoordinates)
			{
				result+=" ["+cc.x+","+cc.y+"]";
			}
			result +=" ]";
			return result;
		}
		public object Clone(){
			return DeepClone();
		}
		/// <summary>
		/// The clone gets a new list holding the same coordinates, so adding or removing
		/// coordinates on one object leaves the other's list unchanged.
		/// </summary>
		public PatternData DeepClone(){
			PatternData patternClone = new PatternData(patternId,patternType);
			//Clones list
			patternClone.cellCoordinates = new List<CellCoordinate>(cellCoordinates);
			return patternClone;
		}
	}
}
