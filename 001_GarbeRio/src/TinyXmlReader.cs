using UnityEngine;

/// <summary>
/// Forward-only scanner: idx keeps the position between calls. Everything between '&lt;' and
/// '&gt;', attributes included, becomes tagName.
/// </summary>
public class TinyXmlReader
{
	private string xmlString = string.Empty;
	private int idx = 0;
	
	public string tagName = string.Empty;
	public bool isOpeningTag = false;
	public string content = string.Empty;
	
	public TinyXmlReader(string newXmlString)
	{
		xmlString = newXmlString;
	}
	
	/// <summary>
	/// Returns false at the end of the text or on an unclosed tag. content changes only for opening
	/// tags, so after a closing tag it keeps the earlier value.
	/// </summary>
	public bool Read()
	{
		// find '<'
		idx = xmlString.IndexOf("<", idx);
		if(idx == -1)
		{
			return false;	
		}
		// next char after '<'
		++idx; 
		
		// find '>'
		int endIdx = xmlString.IndexOf(">", idx);
		if(endIdx == -1)
		{
			return false;	
		}
		
		// tagname is between '<' and '>'
		tagName = xmlString.Substring(idx, endIdx - idx);
		// index is at '>'
		idx = endIdx;
		
		if(tagName.StartsWith("/"))
		{
			isOpeningTag = false;
			// remove '/' (assume it's at the start of the tag as per xml standard)
			tagName = tagName.Remove(0, 1);
		}
		else
		{
			isOpeningTag = true;
		}
		
		if(isOpeningTag)
		{
			// next '<' (index at '>')
			int contentEndIdx = xmlString.IndexOf("<", idx);
			// An opening tag with no later '<' ends reading, though tagName is already set.
			if(contentEndIdx == -1)
			{
				return false;	
			}
			// skip '>' so idx+1
			content = xmlString.Substring(idx+1, contentEndIdx - idx-1);
			// trim just in case the xml include spaces between the tags
			content = content.Trim();
			
		}
		return true;
	}
	
	/// <summary>
	/// Returns false on the closing tag named endingTag, which has already been consumed.
	/// </summary>
	public bool Read(string endingTag)
	{
		bool hasNext = Read();
		// reached end
		if(tagName == endingTag && isOpeningTag == false)
		{
			hasNext = false;
		}
		return hasNext;
	}
}
