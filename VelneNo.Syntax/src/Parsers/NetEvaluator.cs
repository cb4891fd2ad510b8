/*
 * Evaluates syntax-tree expressions whose leaves are literals or the names of stored define nodes,
 * and keeps a list of rectangular regions recorded as undefined sections. Eval switches on each
 * node's NodeType, evaluates children recursively and hands the boxed results to one typed
 * operator helper per operation. Each helper checks the exact runtime type of its operands and
 * returns null for any mismatch, null or zero divisor, so a single bad leaf makes the whole result
 * null. The bool overload of EvaluateExpression turns that null, or any other non-bool result,
 * into false. Defines added through AddDefine are looked up by name during evaluation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Evaluator for .NET language expressions
	/// </summary>
	public class NetEvaluator: IExpressionEvaluator
	{
		private bool IsBool(object obj)
		{
			return (obj == null)? false: obj.GetType() == typeof(Boolean);
		}

		private bool IsInteger(object obj)
		{
			return (obj == null)? false: obj.GetType() == typeof(Int32);
		}

		private bool IsString(object obj)
		{
			return (obj == null)? false: obj.GetType() == typeof(String);
		}

		/// <summary>
		/// Only exact Int32 or Double count, so boxed long, float or decimal values are not numeric
		/// here.
		/// </summary>
		private bool IsNumeric(object obj)
		{
			return (IsInteger(obj) || ((obj != null) && (obj.GetType() == typeof(Double))));
		}

		/// <summary>
		/// Both operands have already been evaluated by Eval before this call, so there is no
		/// short-circuiting.
		/// </summary>
		private object EvaluateLogicalOr(object obj1, object obj2)
		{
			if( IsBool(obj1) && IsBool(obj2) )
				return (bool)obj1 || (bool)obj2;
			
			return null;
		}

		private object EvaluateLogicalAnd(object obj1, object obj2)
		{
			if( IsBool(obj1) && IsBool(obj2) )
				return (bool)obj1 && (bool)obj2;
			
			return null;
		}

		private object EvaluateEqual(object obj1, object obj2)
		{
			if( IsBool(obj1) && IsBool(obj2) )
				return (bool)obj1 == (bool)obj2;
			else if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) == Convert.ToDouble(obj2);
			else if( IsString(obj1) && IsString(obj2) )
				return (string)obj1 == (string)obj2;
			
			return null;
		}

		private object EvaluateNotEqual(object obj1, object obj2)
		{
			if( IsBool(obj1) && IsBool(obj2) )
				return (bool)obj1 != (bool)obj2;
			else if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) != Convert.ToDouble(obj2);
			else if( IsString(obj1) && IsString(obj2) )
				return (string)obj1 != (string)obj2;
			
			return null;
		}

		private object EvaluateLess(object obj1, object obj2)
		{
			if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) < Convert.ToDouble(obj2);
			
			return null;
		}

		private object EvaluateMore(object obj1, object obj2)
		{
			if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) > Convert.ToDouble(obj2);
			
			return null;
		}
		
		private object EvaluateLessOrEqual(object obj1, object obj2)
		{
			if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) <= Convert.ToDouble(obj2);
			
			return null;
		}

		private object EvaluateMoreOrEqual(object obj1, object obj2)
		{
			if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) >= Convert.ToDouble(obj2);
			
			return null;
		}

		private object EvaluateOr(object obj1, object obj2)
		{
			if( IsBool(obj1) && IsBool(obj2) )
				return (bool)obj1 | (bool)obj2;
			else if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 | (int)obj2;
			
			return null;
		}

		private object EvaluateAnd(object obj1, object obj2)
		{
			if( IsBool(obj1) && IsBool(obj2) )
				return (bool)obj1 & (bool)obj2;
			else if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 & (int)obj2;
			
			return null;
		}

		private object EvaluateXor(object obj1, object obj2)
		{
			if( IsBool(obj1) && IsBool(obj2) )
				return (bool)obj1 ^ (bool)obj2;
			else if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 ^ (int)obj2;
			
			return null;
		}

		private object EvaluateShiftLeft(object obj1, object obj2)
		{
			if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 << (int)obj2;
			
			return null;
		}

		private object EvaluateShiftRight(object obj1, object obj2)
		{
			if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 >> (int)obj2;
			
			return null;
		}

		private object EvaluatePlus(object obj1, object obj2)
		{
			// Two ints stay int; an int and a double widen to double, so 2 + 1.5 gives 3.5.
			// Strings concatenate, but a string plus a number yields null.
			if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 + (int)obj2;
			else if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) + Convert.ToDouble(obj2);
			else if( IsString(obj1) && IsString(obj2) )
				return (string)obj1 + (string)obj2;
			
			return null;
		}

		private object EvaluateMinus(object obj1, object obj2)
		{
			if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 - (int)obj2;
			else if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) - Convert.ToDouble(obj2);
			
			return null;
		}

		private object EvaluateMul(object obj1, object obj2)
		{
			if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)obj1 * (int)obj2;
			else if( IsNumeric(obj1) && IsNumeric(obj2) )
				return Convert.ToDouble(obj1) * Convert.ToDouble(obj2);
			
			return null;
		}

		private object EvaluateDiv(object obj1, object obj2)
		{
			if( IsInteger(obj1) && IsInteger(obj2) ) {
				// A zero divisor yields null rather than throwing DivideByZeroException; in the
				// double branch it also prevents an infinity or NaN result.
				if( (int)obj2 == 0 )
					return null;
				
				// Integer division truncates toward zero, so 7 / 2 gives 3 and -7 / 2 gives -3.
				return (int)obj1 / (int)obj2;
			} else if( IsNumeric(obj1) && IsNumeric(obj2) ) {
				if( Convert.ToDouble(obj2) == 0.0 )
					return null;
				
				return Convert.ToDouble(obj1) / Convert.ToDouble(obj2);
			}
			
			return null;
		}

		private object EvaluateMod(object obj1, object obj2)
		{
			if( IsInteger(obj1) && IsInteger(obj2) ) {
				if( (int)obj2 == 0 )
					return null;
				
				// The result takes the sign of the dividend, so -7 % 3 gives -1.
				return (int)obj1 % (int)obj2;
			} else if( IsNumeric(obj1) && IsNumeric(obj2) ) {
				if( Convert.ToDouble(obj2) == 0.0 )
					return null;
				
				return Convert.ToDouble(obj1) % Convert.ToDouble(obj2);
			}
			
			return null;
		}

		/// <summary>
		/// Raises to the power; the result is truncated to an int, as integer division is.
		/// </summary>
		private object EvaluateExp(object obj1, object obj2)
		{
			// Math.Pow works in doubles before the cast, so 2 ^ 10 gives 1024 and 2 ^ -1 gives 0.
			if( IsInteger(obj1) && IsInteger(obj2) )
				return (int)Math.Pow((int)obj1, (int)obj2);
			
			return null;
		}

		private object EvaluatePlus(object obj)
		{
			if( IsInteger(obj) )
				return +(int)obj;
			else if( IsNumeric(obj) )
				return +Convert.ToDouble(obj);
			
			return null;
		}

		private object EvaluateMinus(object obj)
		{
			if( IsInteger(obj) )
				return -(int)obj;
			else if( IsNumeric(obj) )
				return -Convert.ToDouble(obj);
			
			return null;
		}

		/// <summary>
		/// Reuses the binary addition with a boxed int 1, so an int stays int, 2.5 becomes 3.5, and
		/// a non-numeric operand yields null.
		/// </summary>
		private object EvaluateInc(object obj)
		{
			return EvaluatePlus(obj, 1);
		}

		private object EvaluateDec(object obj)
		{
			return EvaluateMinus(obj, 1);
		}

		/// <summary>
		/// The same helper serves "~", "!" and "not": it is logical negation for a bool and bitwise
		/// complement for an int, so ~5 gives -6.
		/// </summary>
		private object EvaluateNot(object obj)
		{
			if( IsBool(obj) )
				return !(bool)obj;
			else if( IsInteger(obj) )
				return ~(int)obj;
			
			return null;
		}

		private object EvaluatePrimaryExpression(string value)
		{
			object obj = null;
			
			if( this.IsLiteral(value, out obj) )
				return obj;
			
			return null;
		}
		
		/// <summary>
		/// A name with no matching define evaluates to false, so an unknown identifier reads as
		/// false rather than null.
		/// </summary>
		protected virtual object EvaluateDefine(string name)
		{
			foreach (ISyntaxNode node in defines) {
				if( node.Name == name )
					return EvaluateMacro(node);
			}
			
			return false;
		}
		
		/// <summary>
		/// A define with no children counts as true; otherwise only its first child is evaluated,
		/// and any further children are ignored.
		/// </summary>
		protected virtual object EvaluateMacro(ISyntaxNode node)
		{
			if( node.HasChildren == false )
				return true;
			
			return this.Eval(node.ChildList[0]);
		}
		
		protected virtual object Eval(ISyntaxNode node)
		{
			switch (node.NodeType)
			{
				// The node's Name text is evaluated as a literal first and then as a define name.
				case 167:
					return EvaluateExpression(node.Name);
				
				case 182:
					if( node.ChildCount != 1 )
						return null;
					return Eval(node.ChildList[0]);
				
				case 151:
					if( node.ChildCount != 2 )
						return null;
					return EvaluateOr(Eval(node.ChildList[0]), Eval(node.ChildList[1]));

				// Both children are evaluated before the call, so the right side is always
				// computed.
				case 149:
					if( node.ChildCount != 2 )
						return null;
					return EvaluateLogicalOr(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
					
				case 150:
					if( node.ChildCount != 2 )
						return null;
					return EvaluateAnd(Eval(node.ChildList[0]), Eval(node.ChildList[1]));

				case 153:
					if( node.ChildCount != 2 )
						return null;
					return EvaluateLogicalAnd(Eval(node.ChildList[0]), Eval(node.ChildList[1]));

				case 152:
					if( node.ChildCount != 2 )
						return null;
					return EvaluateXor(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
					
				case 155:
				case 213:
					if( node.ChildCount != 2 )
						return null;
					
					// The classic spellings "=" and "<>" are accepted alongside "==" and "!=". Any
					// other operator name yields null.
					switch (node.Name)
					{
						case "=":
						case "==":
							return EvaluateEqual(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case "<>":
						case "!=":
							return EvaluateNotEqual(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
					}
					
					return null;
					
				case 156:
					if( node.ChildCount != 2 )
						return null;
					
					switch (node.Name)
					{
						case "<":
							return EvaluateLess(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case ">":
							return EvaluateMore(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case "<=":
							return EvaluateLessOrEqual(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case ">=":
							return EvaluateMoreOrEqual(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
					}
					
					return null;
					
				case 158:
					if( node.ChildCount != 2 )
						return null;
					
					switch (node.Name)
					{
						case "<<":
							// C# uses only the low five bits of an int shift count, so 1 << 33
							// gives 2.
							return EvaluateShiftLeft(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case ">>":
							return EvaluateShiftRight(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
					}
					
					return null;

				case 159:
					if( node.ChildCount != 2 )
						return null;
					
					switch (node.Name)
					{
						case "+":
							return EvaluatePlus(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case "-":
							return EvaluateMinus(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
					}
					
					return null;
					
				case 160:
					if( node.ChildCount != 2 )
						return null;
					
					// Lowercasing lets "MOD" or "Mod" match "mod". A backslash is treated as plain
					// division.
					switch (node.Name.ToLower())
					{
						case "*":
							return EvaluateMul(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case "/":
						case @"\":
							return EvaluateDiv(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case "%":
						case "mod":
							return EvaluateMod(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
						case "^":
							return EvaluateExp(Eval(node.ChildList[0]), Eval(node.ChildList[1]));
					}
					
					return null;
					
				case 177:
					// defined or defined(value)
					if( node.ChildCount == 2 && node.ChildList[0].Name == "defined" ) {
						// Walks down the second child, then that child's first child, and
						// evaluates its first child in turn. If any level lacks children the
						// result is null.
						node = node.ChildList[1];
						if( node.HasChildren ) {
							node = node.ChildList[0];
							if( node.HasChildren )
								return Eval(node.ChildList[0]);
						}
					}
					return null;
				
				case 161:
					if( node.ChildCount != 1 )
						return null;
					
					switch (node.Name.ToLower())
					{
						case "+":
							return EvaluatePlus(Eval(node.ChildList[0]));
						case "-":
							return EvaluateMinus(Eval(node.ChildList[0]));
						case "++":
							return EvaluateInc(Eval(node.ChildList[0]));
						case "--":
							return EvaluateDec(Eval(node.ChildList[0]));
						case "~":
						case "!":
						case "not":
							return EvaluateNot(Eval(node.ChildList[0]));
					}
					
					return null;

				case 183:
					if( node.ChildCount != 1 )
						return null;
					return EvaluateInc(Eval(node.ChildList[0]));

				case 184:
					if( node.ChildCount != 1 )
						return null;
					return EvaluateDec(Eval(node.ChildList[0]));
					
				case 14:
					// A node of this type is evaluated only when its parent has NodeType 229;
					// anywhere else it yields null.
					if( node.Parent == null || node.Parent.NodeType != 229 ) 
						return null;
					return EvaluatePrimaryExpression(node.Name);
				
				default:
					return null;
			}
		}

		#region IExpressionEvaluator Members
		
		/// <summary>
		/// Order matters: "true" and "false" (any case) become bool before numbers are tried, and
		/// "3" becomes an int before the double parse, so "3" is Int32 while "3.5" is Double.
		/// Numeric parsing uses the current culture.
		/// </summary>
		public virtual bool IsLiteral(string value, out object obj)
		{
			obj = null;
			bool value_bool;
			if (Boolean.TryParse(value, out value_bool)) {
				obj = value_bool;
				return true;
			}
			int value_int;
			if (Int32.TryParse(value, out value_int)) {
				obj = value_int;
				return true;
			}
			double value_double;
			if (Double.TryParse(value, out value_double)) {
				obj = value_double;
				return true;
			}
			// A value wrapped in double quotes becomes the text between them, so "\"abc\"" yields
			// abc.
			if( value.StartsWith("\"") && value.EndsWith("\"") ) {
				obj = value.Substring(1, value.Length-2);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// A literal wins over a define of the same name. A literal "false" is a non-null boxed
		/// bool, so it does not fall through to the define lookup.
		/// </summary>
		public virtual object EvaluateExpression(string value)
		{
			object obj = EvaluatePrimaryExpression(value);
			
			if( obj == null )
				obj = EvaluateDefine(value);
			
			return obj;
		}

		/// <summary>
		/// Any non-bool result, including null from a type mismatch or an int such as 1, is
		/// reported as false.
		/// </summary>
		public virtual bool EvaluateExpression(ISyntaxNode node)
		{
			object obj = this.Eval(node);
			return (IsBool(obj)? (bool)obj: false);
		}

		public virtual void Clear()
		{
			defines.Clear();
			undefinedSections.Clear();
		}

		/// <summary>
		/// Scans from the end and stops at the first match, so only one entry with that name is
		/// removed.
		/// </summary>
		public virtual void RemoveDefine(string name)
		{
			for( int i = defines.Count-1; i >= 0; i-- ) {
				if( defines[i].Name == name ) {
					defines.RemoveAt(i);
					return;
				}
			}
		}
		
		/// <summary>
		/// Removing any earlier define first means that, through this method, each name appears at
		/// most once and the newest node replaces the old.
		/// </summary>
		public virtual void AddDefine(ISyntaxNode node)
		{
			RemoveDefine(node.Name);
			defines.Add(node);
		}

		public void AddUndefinedSection(Point start, Point end)
		{
			// Width and height are the differences between the points, so start (2,5) and end
			// (10,8) give Rectangle(2,5,8,3). The points are not reordered, so an end before the
			// start gives negative sizes.
			undefinedSections.Add(new Rectangle(start.X, start.Y, end.X-start.X, end.Y-start.Y));
		}

		public Rectangle[] UndefinedSections
		{
			get {
				// Callers get null, not an empty array, when nothing has been recorded.
				if (undefinedSections.Count == 0)
					return null;
				
				// Returns a new array copied from the list, so changing it does not alter the
				// stored sections.
				Rectangle[] undefined_sections = new Rectangle[undefinedSections.Count];
				undefinedSections.CopyTo(undefined_sections, 0);
				return undefined_sections;
			}
		}

		/// <summary>
		/// Named define nodes searched by EvaluateDefine. Clear empties this list together with the
		/// undefined sections.
		/// </summary>
		private ISyntaxNodes defines = new SyntaxNodes();
		private IList<Rectangle> undefinedSections = new List<Rectangle>();
		
		#endregion
	}
}
