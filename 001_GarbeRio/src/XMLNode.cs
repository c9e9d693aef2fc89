using UnityEngine;
using System.Collections;

/// <summary>
/// Hashtable with extended access path functionality.
/// Designed so that when creating XMLNodeList its parent inherits it.
/// 
/// In above situation parent hash is known only after the XMLNodeList 
/// has been completed (MyHashTable[nodeName] = myNewNodeList).
/// 
/// Stange behavior is expected when altering added nodes in this case.
/// </summary>
public class XMLNode : System.Collections.Hashtable
{
	/// <summary>
	/// Gets the node list in path specfied.
	/// </summary>
	/// <returns>Null if not found</returns>
	/// <param name="path">Path.</param>
	public XMLNodeList GetNodeList(string path)
	{
		return GetObject(path) as XMLNodeList;
	}

	/// <summary>
	/// Gets the node in path specfied.
	/// </summary>
	/// <returns>Null if not found</returns>
	/// <param name="path">Path.</param>
	public XMLNode GetNode(string path)
	{
		return GetObject(path) as XMLNode;
	}

	/// <summary>
	/// Gets the value in path specfied.
	/// </summary>
	/// <returns>Null if not found</returns>
	/// <param name="path">Path.</param>
	public string GetValue(string path)
	{
		return GetObject(path) as string;
	}

	/// <summary>
	/// Segments are split on '&gt;'. After a segment that yields a list, the next segment is an
	/// index. "items&gt;2&gt;name" takes the list items, its element 2, then key name.
	/// </summary>
	private object GetObject(string path)
	{
		XMLNode node = this;
		XMLNodeList list = null;
		bool wasList = false;
		object result = null;
		string[] pathArray = path.Split('>');

		for(int i = 0; i < pathArray.Length; i++)
		{
			if(wasList)
			{
				// A non-numeric segment makes int.Parse throw, and an out-of-range index throws
				// from the list.
				result = node = list[int.Parse(pathArray[i])] as XMLNode;
				wasList = false;
			}
			else
			{
				result = node[pathArray[i]];

				if(result is XMLNodeList)
				{
					list = result as XMLNodeList;
					wasList = true;
				}
				else
				{
					// A string or missing key before the last segment ends the search early. The
					// partial path is logged and that result, possibly null, is returned.
					if(i != (pathArray.Length - 1))
					{
						string wantedPath = string.Empty;
						for(int j = 0; j <= i; j++) wantedPath += ">" + pathArray[j];

						Debug.Log("xml path search truncated. Wanted: " + path + " got: " + wantedPath);
					}
					
					return result;
				}
			}
		}

		// A path ending on a list returns the list itself.
		if(wasList) return list;
		
		return node;
	}
}
