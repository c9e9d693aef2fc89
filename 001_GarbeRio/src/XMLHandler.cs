/*
 * Unity component that, on Start, parses the assigned XML text asset and logs each opening tag
 * found inside every renrelio element, together with its trimmed content.
 */
using UnityEngine;

public class XMLHandler : MonoBehaviour 
{
	public TextAsset xmlfile;
	// Use this for initialization
	void Start () 
	{
		readData();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void readData()
	{
		TinyXmlReader xmlReader = new TinyXmlReader(xmlfile.text);
		string word = "begin:\n";
		string[] findableTagNames = new string[]{"renrelio"};
		int findableIndex = 0;
		while(xmlReader.Read())
		{
			if(xmlReader.tagName == findableTagNames[findableIndex] && xmlReader.isOpeningTag)
			{
				string endingTag = findableTagNames[findableIndex];
				// Read(endingTag) returns false at the matching closing tag, so this loop only
				// visits that element's contents.
				while(xmlReader.Read(endingTag))
				{
					if(xmlReader.isOpeningTag)
					{
						word = word +  findableTagNames[findableIndex] + " " +
							xmlReader.tagName + " \"" +
								xmlReader.content + "\"\n";
					}
				}
			}
				
		}
		// The log holds everything collected, starting with "begin:".
		Debug.Log(word);
	}
}
