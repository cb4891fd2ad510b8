using System.Collections.Generic;

namespace VelneNo.Syntax
{
	/// <summary>
	/// A node of the syntax tree that a parser hands in; NodeType tells what it is.
	/// </summary>
	public interface ISyntaxNode
	{
		string Name { get; }
		int NodeType { get; }
		ISyntaxNode Parent { get; }
		ISyntaxNodes ChildList { get; }
		int ChildCount { get; }
		bool HasChildren { get; }
	}

	public interface ISyntaxNodes : IList<ISyntaxNode>
	{
	}
}
