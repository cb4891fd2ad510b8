using System.Drawing;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Evaluates the conditions of preprocessor directives against the recorded defines, and keeps
	/// the ranges of excluded code.
	/// </summary>
	public interface IExpressionEvaluator
	{
		bool IsLiteral(string value, out object obj);
		object EvaluateExpression(string value);
		bool EvaluateExpression(ISyntaxNode node);
		void Clear();
		void RemoveDefine(string name);
		void AddDefine(ISyntaxNode node);
		void AddUndefinedSection(Point start, Point end);
		Rectangle[] UndefinedSections { get; }
	}
}
