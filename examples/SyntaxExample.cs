/*
 * Defines DEBUG and VERSION on a NetEvaluator, prints three #if conditions built as SyntaxNode
 * trees, records one excluded section and fills a completion list. In these trees an operator node
 * holds its operands as children.
 */
using System;
using System.Drawing;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;
using VelneNo.Syntax.Parsers;

namespace Examples
{
    /// <summary>
    /// Evaluates #if conditions over the nodes a parser would hand in, records an excluded
    /// section and fills a completion list.
    /// </summary>
    public static class SyntaxExample
    {
        public static void Run()
        {
            NetEvaluator evaluator = new NetEvaluator();
            evaluator.AddDefine(new SyntaxNode("DEBUG", 167));
            // The child "3" is the value that VERSION takes in the comparisons below.
            evaluator.AddDefine(new SyntaxNode("VERSION", 167, new SyntaxNode("3", 167)));

            Console.WriteLine("DEBUG && VERSION >= 2: " + evaluator.EvaluateExpression(new SyntaxNode("&&", 153,
                new SyntaxNode("DEBUG", 167), new SyntaxNode(">=", 156, new SyntaxNode("VERSION", 167), new SyntaxNode("2", 167)))));
            Console.WriteLine("VERSION < 2.5: " + evaluator.EvaluateExpression(new SyntaxNode("<", 156, new SyntaxNode("VERSION", 167), new SyntaxNode("2.5", 167))));
            // TRACE is never defined, and the tests expect an undefined name to evaluate to false.
            Console.WriteLine("TRACE: " + evaluator.EvaluateExpression(new SyntaxNode("TRACE", 167)));

            // As SyntaxTests shows, the section becomes a Rectangle at the start point whose size
            // is end minus start, so this prints X=0, Y=4, Width=0, Height=5.
            evaluator.AddUndefinedSection(new Point(0, 4), new Point(0, 9));
            Console.WriteLine("undefined section: " + evaluator.UndefinedSections[0]);

            // AddMember goes through CListMembers.CreateListMember, so the printed type name shows
            // which entry class it makes.
            CListMembers members = new CListMembers();
            members.AddMember("ToString");
            members.AddMember("GetHashCode");
            foreach (IListMember member in members)
                Console.WriteLine(member.Name + ": " + member.GetType().Name);
        }
    }
}
