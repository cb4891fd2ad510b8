using System.Collections.Generic;

namespace VelneNo.Syntax
{
	public class SyntaxNodes : List<ISyntaxNode>, ISyntaxNodes
	{
	}

	/// <summary>
	/// A node with a name and a node type; each child given to it knows it as its Parent.
	/// </summary>
	public class SyntaxNode : ISyntaxNode
	{
		private ISyntaxNodes childList = new SyntaxNodes();

		public SyntaxNode(string name, int nodeType, params SyntaxNode[] children)
		{
			Name = name;
			NodeType = nodeType;
			foreach (SyntaxNode child in children) {
				child.Parent = this;
				childList.Add(child);
			}
		}

		public string Name { get; private set; }

		public int NodeType { get; private set; }

		public ISyntaxNode Parent { get; private set; }

		public ISyntaxNodes ChildList
		{
			get { return childList; }
		}

		public int ChildCount
		{
			get { return childList.Count; }
		}

		public bool HasChildren
		{
			get { return childList.Count > 0; }
		}
	}
}
