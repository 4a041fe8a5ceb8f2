/*
 * Serializable containers describe single atlases and group them into named lists, where each list
 * wraps a List<AtlasData> and passes add, remove, count, search and enumeration straight through
 * to it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AtlasData {
	public string id;
	public string group;
	public int version;
	public string contentHash;
	/// <summary>
	/// Nullable, so an unknown checksum stays distinct from a checksum of zero.
	/// </summary>
	public uint? crc;
	public UIAtlas atlas;
  public GameObject atlasObject;
  public string url;
  public string targetPath;
  public Texture2D alphaTexture;
}

[System.Serializable]	
public class AtlasList {
  public string name;
  [HideInInspector]
  public bool isLoaded;
  [HideInInspector]
  public int expectedNumberOfAtlases;
  public List<AtlasData> atlasList;

  public AtlasList(int i)
  {
    // The list is named after the LoadMode member whose value is i; for a value LoadMode does not
    // define, Enum.GetName returns null.
    name = Enum.GetName(typeof(LoadMode),(LoadMode)i);
    atlasList = new List<AtlasData>();
      isLoaded = false;
      expectedNumberOfAtlases = 0;
  }

  public void Add(AtlasData ad)
  {
    atlasList.Add(ad);
  }

  public void Remove(AtlasData ad)
  {
    atlasList.Remove(ad);
  }

  public int Count {
    get { return atlasList.Count; }
  }

  public bool Exists(Predicate<AtlasData> match)
  {
    return atlasList.Exists(match);
  }

  public AtlasData Find(Predicate<AtlasData> match)
  {
    return atlasList.Find(match);
  }

  /// <summary>
  /// A public GetEnumerator lets foreach run directly over an AtlasList.
  /// </summary>
  public IEnumerator<AtlasData> GetEnumerator () {
    return atlasList.GetEnumerator();
  }

}
