/*
 * ScriptableObject that accumulates serializable MaterialData records, each a set of material,
 * texture and path strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialDataStore : ScriptableObject {
	public List<MaterialData> list;
	
	public MaterialDataStore(){}

	public void AddMaterialDataToList( MaterialData mData )
	{
		// Creates the list lazily so the first add works on a fresh asset.
		if(list == null)
			list = new List<MaterialData>();
		
		list.Add(mData);
	}
}

[System.Serializable]
public class MaterialData
{
	public string material;
	//this one doesn't currently support multiple texture slots
	public string texture;
	public string texturePath;
	public string fixedTexturePath;
	public string materialPath;
	
}
