using System.Collections.Generic;

namespace VelneNo.Syntax.CodeCompletion
{
	/// <summary>
	/// An entry of a completion list.
	/// </summary>
	public interface IListMember
	{
		string Name { get; set; }
		ListMembers Owner { get; }
	}

	/// <summary>
	/// A completion list; AddMember makes each entry through CreateListMember and adds it.
	/// </summary>
	public abstract class ListMembers : List<IListMember>
	{
		public abstract IListMember CreateListMember();

		public IListMember AddMember(string name)
		{
			IListMember member = CreateListMember();
			member.Name = name;
			Add(member);
			return member;
		}
	}

	public class CListMember : IListMember
	{
		/// <summary>
		/// A bound entry keeps its list as Owner.
		/// </summary>
		public CListMember(ListMembers owner, bool bound)
		{
			if( bound )
				Owner = owner;
		}

		public string Name { get; set; }

		public ListMembers Owner { get; private set; }
	}
}
