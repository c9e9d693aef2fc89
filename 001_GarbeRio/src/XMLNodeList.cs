using System.Collections;

/// <summary>
/// XML Node list. ArrayList extension with some hastable functionality.
/// </summary>
/// <description>
/// XML illustration:
/// <MyNodeList>
///    <MyNode>
///        <MyValue>First</MyValue>
///    </MyNode>
///    <MyNode>
///        <MyValue>Second</MyValue>
///    </MyNode>
/// <MyNodeList>
/// 
/// In this case XMLNodeList would contain
/// two XMLNodes with key "MyValue" which contain:
/// 
/// WITHOUT ATTRIBUTES (No exceptions)
/// MyNode[0]["MyValue"] = "First"
/// MyNode[1]["MyValue"] = "Second"
/// MyNode[1]["MyValue"] = "Third" (Creates new node with key "MyValue")
/// 
/// WITH ATTRIBUTES (Exceptions with duplicate nodes)
/// MyNode<"MyValue">[0] = "First"
/// MyNode<"MyValue">[1] = "Second"
/// MyNode<"MyValue">[2] = "Third"
/// </description>
public class XMLNodeList : ArrayList
{
	/// <summary>
	/// Pops a node from back of the NodeList.
	/// </summary>
	/// <returns>The pop.</returns>
	public XMLNode Pop()
	{
		// Pop on an empty list throws. An element that is not an XMLNode is still removed, but
		// null is returned.
		XMLNode node = this[this.Count-1] as XMLNode;
		this.RemoveAt(this.Count-1);
		return node;
	}
	
	/// <summary>
	/// Pushes a node to back of the NodeList.
	/// </summary>
	/// <param name="node">Node.</param>
	public void Push(XMLNode node)
	{
		// Adds at the end, so Pop returns the most recent push.
		this.Add(node);
	}
}
