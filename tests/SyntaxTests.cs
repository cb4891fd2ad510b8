/*
 * xUnit creates a new class instance for each test, so every test gets its own NetEvaluator and no
 * defines or sections carry over. N makes a leaf of type 167, and Op makes a node whose children
 * are its operands. The evaluator picks the operation by node type, so a name alone does not
 * settle which one runs.
 */
using System.Drawing;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;
using VelneNo.Syntax.Parsers;
using Xunit;

namespace Tests
{
    public class SyntaxTests
    {
        private readonly NetEvaluator evaluator = new NetEvaluator();

        private static SyntaxNode N(string name) => new SyntaxNode(name, 167);

        private static SyntaxNode Op(string name, int type, params SyntaxNode[] operands) => new SyntaxNode(name, type, operands);

        private bool Holds(ISyntaxNode node) => evaluator.EvaluateExpression(node);

        [Fact]
        public void DefinesDecideSymbols()
        {
            // VERSION is defined twice, and the == 3 check below shows the later value replaces
            // the earlier one.
            evaluator.AddDefine(N("DEBUG"));
            evaluator.AddDefine(new SyntaxNode("VERSION", 167, N("1")));
            evaluator.AddDefine(new SyntaxNode("VERSION", 167, N("3")));
            Assert.True(Holds(N("DEBUG")));
            Assert.False(Holds(N("TRACE")));
            Assert.True(Holds(Op("==", 155, N("VERSION"), N("3"))));
            Assert.True(Holds(Op("&&", 153, N("DEBUG"), Op(">=", 156, N("VERSION"), N("2")))));
            // After RemoveDefine the name is expected to compare equal to false.
            evaluator.RemoveDefine("VERSION");
            Assert.True(Holds(Op("==", 155, N("VERSION"), N("false"))));
            // Clear drops every define, DEBUG included.
            evaluator.Clear();
            Assert.False(Holds(N("DEBUG")));
        }

        [Fact]
        public void OperatorsOverIntsDoublesBoolsAndStrings()
        {
            // Int and double operands compare by value: 2.5 > 1.
            Assert.True(Holds(Op(">", 156, N("2.5"), N("1"))));
            Assert.True(Holds(Op("&&", 153, Op("<", 156, N("1"), N("1.5")), Op(">=", 156, N("2.5"), N("2.5")))));
            // 3 - 1.5 gives 1.5, so the subtraction yields a double.
            Assert.True(Holds(Op("==", 155, N("1.5"), Op("-", 159, N("3"), N("1.5")))));
            Assert.True(Holds(Op("<>", 213, N("7.5"), Op("/", 160, N("15"), N("2")))));
            // 7 % 4 = 3 and 1.5 * 2 = 3, so 3 <= 3 holds.
            Assert.True(Holds(Op("<=", 156, Op("%", 160, N("7"), N("4")), Op("*", 160, N("1.5"), N("2")))));
            // "^" with type 160 is power here (2^10 = 1024), while "^" with type 152 below is
            // exclusive or: 6 & 3 = 2 and 6 ^ 3 = 5.
            Assert.True(Holds(Op("==", 155, Op("^", 160, N("2"), N("10")), N("1024"))));
            // 1 << 3 = 8 and 8 | 0 = 8.
            Assert.True(Holds(Op("==", 155, Op("<<", 158, N("1"), N("3")), Op("|", 151, N("8"), N("0")))));
            Assert.True(Holds(Op("!=", 155, Op("&", 150, N("6"), N("3")), Op("^", 152, N("6"), N("3")))));
            // With one child, type 161 is unary: ~5 = -6, which equals the negation of 6.
            Assert.True(Holds(Op("==", 155, Op("~", 161, N("5")), Op("-", 161, N("6")))));
            // The "()" node passes its single child through, so !(false) is true and the || holds.
            Assert.True(Holds(Op("||", 149, N("false"), Op("!", 161, Op("()", 182, N("false"))))));
            // + on quoted literals joins them, "ab" + "c" = "abc"; the test expects < on strings
            // to be false.
            Assert.True(Holds(Op("=", 155, Op("+", 159, N("\"ab\""), N("\"c\"")), N("\"abc\""))));
            Assert.False(Holds(Op("<", 156, N("\"a\""), N("\"b\""))));
        }

        [Fact]
        public void NullReachingTheTopIsFalse()
        {
            // 1 == true, 1 / 0 and an && with one operand are expected to give null, which stays
            // null through ! and counts as false at the top.
            Assert.False(Holds(Op("!", 161, Op("==", 155, N("1"), N("true")))));
            Assert.False(Holds(Op("!", 161, Op("==", 155, Op("/", 160, N("1"), N("0")), N("0")))));
            Assert.False(Holds(Op("!", 161, Op("&&", 153, N("true")))));
            // A bare number at the top is not a boolean, so it is expected to count as false.
            Assert.False(Holds(N("3")));
        }

        [Fact]
        public void LiteralNodeCountsOnlyUnderItsParentType()
        {
            // A type-14 node named "true" is expected to hold only when its parent has type 229;
            // standing alone it is false.
            Assert.True(Holds(Op("x", 229, new SyntaxNode("true", 14)).ChildList[0]));
            Assert.False(Holds(new SyntaxNode("true", 14)));
        }

        [Fact]
        public void UndefinedSectionsAreKeptUntilCleared()
        {
            // UndefinedSections is null, not an empty array, before any section is added and again
            // after Clear.
            Assert.Null(evaluator.UndefinedSections);
            evaluator.AddUndefinedSection(new Point(2, 5), new Point(10, 7));
            // (2,5) to (10,7) gives width 10 - 2 = 8 and height 7 - 5 = 2.
            Assert.Equal(new[] { new Rectangle(2, 5, 8, 2) }, evaluator.UndefinedSections);
            evaluator.Clear();
            Assert.Null(evaluator.UndefinedSections);
        }

        [Fact]
        public void CompletionListMakesEntriesBoundToIt()
        {
            CListMembers members = new CListMembers();
            // The entry comes back as a CListMember whose Owner is this same list, and it is the
            // list's only element.
            IListMember member = members.AddMember("ToString");
            Assert.IsType<CListMember>(member);
            Assert.Same(members, member.Owner);
            Assert.Equal("ToString", Assert.Single(members).Name);
        }
    }
}
