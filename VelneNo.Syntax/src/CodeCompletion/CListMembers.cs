/*
 * Makes the member list produce CListMember items, each bound to this list.
 */
using System.Windows.Forms;

namespace VelneNo.Syntax.CodeCompletion
{
	public class CListMembers : ListMembers
	{
		public CListMembers() : base() {}

		public override IListMember CreateListMember()
		{
			return new CListMember(this, true);
		}
	}
}
