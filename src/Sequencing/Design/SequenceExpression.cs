using System;
using System.Collections;
using System.Reflection;

namespace Agilent.TMFramework.Sequencing.Design 
{

	/// <summary>
	/// Model class for performing operations on sequencing expressions
	/// </summary>
	/// <remarks>
	/// This class is designed and implemented for performing operations
	/// on Agilent.TMFramework.Sequencing expressions.  No attempt was made to 
	/// make this class something that could be used outside the context of
	/// the sequencing scenario.
	/// </remarks>
	public class SequenceExpression
	{

		private string						m_expressionText;
		private Token						m_parseRoot;
		private Tokenizer					m_tokenizer;
		private string[]					m_identifiers; // unique identifiers in the expression

		//------------------------------------------------------------------
		// Public Methods
		//------------------------------------------------------------------

		/// <summary>
		/// Creates a new sequencing expression from a string
		/// </summary>
		/// <param name="expressionText">
		/// The string to parse as an expression
		/// </param>
		/// <remarks>
		/// The string is parsed as an expression immediately.  If a parsing error
		/// occurrs, then an exception is thrown as part of the constructor.
		/// </remarks>
		public SequenceExpression(string expressionText)
		{
			m_expressionText = expressionText;
			m_tokenizer = new Tokenizer(expressionText);
			Parse();
		}

		/// <summary>
		/// The list of unique identifiers contained in the expression.
		/// </summary>
		/// <remarks>
		/// This property is set when Parse is performed.
		/// </remarks>
		public string[] Identifiers
		{
			get
			{
				return m_identifiers;
			}
		}

		/// <summary>
		/// Computes the expression type id given a list of type ids for each
		/// identifier.
		/// </summary>
		/// <param name="identifierTypeIds">
		/// A list of type id's for each identifier in the unique identifiers
		/// list
		/// </param>
		/// <remarks>
		/// 1) There is an entry in identifierTypeIds for each entry in 
		/// m_identifiers.
		/// </remarks>
		public string ExpressionTypeId(string[] identifierTypeIds) 
		{
			int nextIndex = 0;
			// The counter starts at 0 on every call. Type ids stay on the tokens afterwards, and
			// Evaluate relies on them for its result types.
			InsertIdentifierTypeIds(identifierTypeIds, m_parseRoot, ref nextIndex);
			return GetExpressionTypeId(m_parseRoot);
		}

		
		/// <summary>
		/// Evaluates the expression given a list of values for each identifier
		/// </summary>
		/// <param name="identifierValues">
		/// A list of values for each identifier in the unique identifiers list
		/// </param>
		/// <remarks>
		/// 1) There is an entry in identifierValues for each entry in 
		/// m_identifiers.
		/// </remarks>
		public object Evaluate(object[] identifierValues)
		{
			int nextIndex = 0;
			// Values are overwritten on each call, so the same parsed tree can be re-evaluated
			// with new inputs.
			InsertValues(identifierValues, m_parseRoot, ref nextIndex);
			return Evaluate(m_parseRoot);
		}

		/// <summary>
		/// Gets a summary string for the expression tree
		/// </summary>
		public string GetExpressionTreeSummary()
		{
			return GetTokenSummary(0, m_parseRoot);
		}

		//------------------------------------------------------------------
		// Private Methods
		//------------------------------------------------------------------
		
		/// <summary>
		/// Gets the next token from the tokenizer.
		/// </summary>
		/// <remarks>
		/// If the next token gotten is the Error token, then the appropriate
		/// exception is thrown if the error is examined.
		/// </remarks>
		private Token GetNextToken()
		{
			Token nextToken;
			nextToken = m_tokenizer.GetNextToken();
			if (nextToken != null && nextToken.Kind == TokenKind.Error)
			{
				// Tokenizer errors become ArgumentException, the same exception type as grammar
				// errors, so callers catch only one type.
				throw new ArgumentException(ParseErrorMessage(nextToken.Text));
			}
			return nextToken;
		}

		/// <summary>
		/// Parse the expression text into it's tokens
		/// </summary>
		/// <exception cref="System.ArgumentException">
		/// Thrown when an error during the parse has occurred.
		/// </exception>
		private void Parse() 
		{
			// Primes the tokenizer so CurrentToken holds the first token. Every parse method reads
			// CurrentToken before it advances, so Expression() would see nothing without this
			// call.
			GetNextToken();
			m_parseRoot = Expression();
			if (m_parseRoot == null)
			{
				// Empty or operand-less input such as "" or ")" yields no root and is rejected
				// here.
				throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or expression"));
			}
			if (m_tokenizer.CurrentToken != null)
			{
				throw new ArgumentException(ParseErrorMessage("Unexpected token after end of expression."));
			}
			BuildIdentifiersList();
		}

		/// <summary>
		/// Builds the unique identifiers list from the parse tree.
		/// </summary>
		private void BuildIdentifiersList()
		{
			ArrayList identifiers = new ArrayList();
			AddTokenTreeIdentifiers(m_parseRoot, identifiers);
			m_identifiers = new string[identifiers.Count];
			for (int identifierIndex = 0; identifierIndex < identifiers.Count; identifierIndex++)
			{
				m_identifiers[identifierIndex] = identifiers[identifierIndex] as string;
			}
		}

		/// <summary>
		/// Adds uniquely identifier token text to the 
		/// ArrayList parameter based on what is in the parse tree.
		/// </summary>
		private void AddTokenTreeIdentifiers(Token token, ArrayList identifiers)
		{
			if (token == null)
			{
				return;
			}
			AddTokenTreeIdentifiers(token.LeftChild, identifiers);
			if (token.Kind == TokenKind.Identifier)
			{
				// One entry is added per occurrence, in left-to-right (in-order) tree order, so a
				// name that appears twice gets two entries. InsertValues and
				// InsertIdentifierTypeIds walk the tree in the same order, which is what lets
				// callers pass arrays aligned by position with Identifiers.
				identifiers.Add(token.Text);
			}
			AddTokenTreeIdentifiers(token.RightChild, identifiers);
		}

		/// <summary>
		/// Parses out the expression
		/// </summary>
		private Token Expression()
		{
			Token currentToken = m_tokenizer.CurrentToken;
			
			// we just ignore an equal sign if it starts the expression
			if (currentToken != null && currentToken.Kind == TokenKind.EqualOperator)
			{
				GetNextToken();
			}
			return ConditionalOrExpression();
		}

		/// <summary>
		/// Parse a conditional-or expression
		/// </summary>
		private Token ConditionalOrExpression()
		{
			Token leftChild;
			leftChild = ConditionalAndExpression();
			return ConditionalOrRoot(leftChild);
		}

		/// <summary>
		/// Parse the tail right subexpression for a conditional-or expression
		/// </summary>
		/// <remarks>
		/// Yes, this should be done as a loop.  But since we are building the
		/// expression tree, we will instead keep descending 
		/// </remarks>
		private Token ConditionalOrRoot(Token leftChild)
		{
			// Each recursion makes the previous tree the left child, so "a || b || c" builds ((a
			// || b) || c), which is left-associative. The same shape holds for every *Root method.
			if (m_tokenizer.CurrentToken != null && m_tokenizer.CurrentToken.Kind == TokenKind.OrOperator)
			{
				Token orToken = m_tokenizer.CurrentToken;
				orToken.LeftChild = leftChild;
				GetNextToken();
				orToken.RightChild = ConditionalAndExpression();
				if (orToken.RightChild == null)
				{ 
					throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
				}
				return ConditionalOrRoot(orToken);
			}
			else
			{
				return leftChild;
			}
		}

		/// <summary>
		/// Parse a conditional-and expression
		/// </summary>
		private Token ConditionalAndExpression()
		{
			Token leftChild;
			leftChild = EqualityExpression();
			return ConditionalAndRoot(leftChild);
		}

		/// <summary>
		/// Parse the tail right subexpression for a conditional-and expression
		/// </summary>
		/// <remarks>
		/// Yes, this should be done as a loop.  But since we are building the
		/// expression tree, we will instead keep descending 
		/// </remarks>
		private Token ConditionalAndRoot(Token leftChild)
		{
			if (m_tokenizer.CurrentToken != null && m_tokenizer.CurrentToken.Kind == TokenKind.AndOperator)
			{
				Token andToken = m_tokenizer.CurrentToken;
				andToken.LeftChild = leftChild;
				GetNextToken();
				andToken.RightChild = EqualityExpression();
				if (andToken.RightChild == null)
				{ 
					throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
				}
				return ConditionalAndRoot(andToken);
			}
			else
			{
				return leftChild;
			}
		}

		/// <summary>
		/// Parse a equality expression
		/// </summary>
		private Token EqualityExpression()
		{
			Token leftChild;
			leftChild = RelationalExpression();
			return EqualityRoot(leftChild);
		}

		/// <summary>
		/// Parse the tail right subexpression for an equality-or expression
		/// </summary>
		/// <remarks>
		/// Yes, this should be done as a loop.  But since we are building the
		/// expression tree, we will instead keep descending 
		/// </remarks>
		private Token EqualityRoot(Token leftChild)
		{
			if (m_tokenizer.CurrentToken != null)
			{
				// Equality binds looser than relational operators, so "a < b == c" compares (a <
				// b) with c.
				if (m_tokenizer.CurrentToken.Kind == TokenKind.EqualOperator ||
					m_tokenizer.CurrentToken.Kind == TokenKind.NotEqualOperator)
				{
					Token relationalToken = m_tokenizer.CurrentToken;
					relationalToken.LeftChild = leftChild;
					GetNextToken();
					relationalToken.RightChild = RelationalExpression();
					if (relationalToken.RightChild == null)
					{
						throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
					}
					return EqualityRoot(relationalToken);
				}
			}
			return leftChild;
		}

		/// <summary>
		/// Parse a relational expression
		/// </summary>
		private Token RelationalExpression()
		{
			Token leftChild;
			leftChild = AdditiveExpression();
			return RelationalRoot(leftChild);
		}

		/// <summary>
		/// Parse the tail right subexpression for a relational-or expression
		/// </summary>
		/// <remarks>
		/// Yes, this should be done as a loop.  But since we are building the
		/// expression tree, we will instead keep descending 
		/// </remarks>
		private Token RelationalRoot(Token leftChild)
		{
			if (m_tokenizer.CurrentToken != null)
			{
				if (m_tokenizer.CurrentToken.Kind == TokenKind.LessThanOperator ||
					m_tokenizer.CurrentToken.Kind == TokenKind.LessThanOrEqualOperator ||
					m_tokenizer.CurrentToken.Kind == TokenKind.GreaterThanOperator ||
					m_tokenizer.CurrentToken.Kind == TokenKind.GreaterThanOrEqualOperator)
				{
					Token relationalToken = m_tokenizer.CurrentToken;
					relationalToken.LeftChild = leftChild;
					GetNextToken();
					relationalToken.RightChild = AdditiveExpression();
					if (relationalToken.RightChild == null)
					{
						throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
					}
					return RelationalRoot(relationalToken);
				}
			}
			return leftChild;
		}


		/// <summary>
		/// Parse an additive expression
		/// </summary>
		private Token AdditiveExpression()
		{
			Token leftChild;
			leftChild = MultiplicativeExpression();
			return AdditiveRoot(leftChild);
		}

		/// <summary>
		/// Parse the tail right subexpression for an additive expression
		/// </summary>
		/// <remarks>
		/// Yes, this should be done as a loop.  But since we are building the
		/// expression tree, we will instead keep descending 
		/// </remarks>
		private Token AdditiveRoot(Token leftChild)
		{
			if (m_tokenizer.CurrentToken != null)
			{
				if (m_tokenizer.CurrentToken.Kind == TokenKind.PlusOperator ||
					m_tokenizer.CurrentToken.Kind == TokenKind.MinusOperator)
				{
					Token additiveToken = m_tokenizer.CurrentToken;
					additiveToken.LeftChild = leftChild;
					GetNextToken();
					additiveToken.RightChild = MultiplicativeExpression();
					if (additiveToken.RightChild == null)
					{
						throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
					}
					return AdditiveRoot(additiveToken);
				}
			}
			return leftChild;
		}
		
		/// <summary>
		/// Parse a multiplicative expression
		/// </summary>
		private Token MultiplicativeExpression()
		{
			Token leftChild;
			leftChild = UnaryExpression();
			return MultiplicativeRoot(leftChild);
		}
		
		/// <summary>
		/// Parse the tail right subexpression for a multiplicative or divisive expression
		/// </summary>
		/// <remarks>
		/// Yes, this should be done as a loop.  But since we are building the
		/// expression tree, we will instead keep descending 
		/// </remarks>
		private Token MultiplicativeRoot(Token leftChild)
		{
			if (m_tokenizer.CurrentToken != null)
			{
				// Multiplicative operators take unary operands, so they bind tighter than + and -.
				// For example, "1 + 2 * 3" groups as 1 + (2 * 3).
				if (m_tokenizer.CurrentToken.Kind == TokenKind.MultiplyOperator ||
					m_tokenizer.CurrentToken.Kind == TokenKind.DivideOperator ||
					m_tokenizer.CurrentToken.Kind == TokenKind.ModuloOperator)
				{
					Token mulToken = m_tokenizer.CurrentToken;
					mulToken.LeftChild = leftChild;
					GetNextToken();
					mulToken.RightChild = UnaryExpression();
					if (mulToken.RightChild == null)
					{
						throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
					}
					return MultiplicativeRoot(mulToken);
				}
			}
			return leftChild;
		}
		
		/// <summary>
		/// Parse a unary expression
		/// </summary>
		/// <remarks>
		/// This can return null if no strict unary expression is found.  
		/// This function will fall through to a primary expression
		/// if none of the specified unary leaders is present.
		/// </remarks>
		private Token UnaryExpression()
		{
			Token unaryToken = m_tokenizer.CurrentToken;
			if (unaryToken == null)
			{
				return null;
			}
			if (unaryToken.Kind == TokenKind.PlusOperator || 
				unaryToken.Kind == TokenKind.MinusOperator || 
				unaryToken.Kind == TokenKind.NotOperator)
			{
				GetNextToken();
				// The operand of a unary operator is only a primary expression. So "-a*b" negates
				// just a, and a second unary sign such as "--a" fails here with the error below.
				unaryToken.RightChild = PrimaryExpression();
				if (unaryToken.RightChild == null)
				{
					throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
				}
			}
			else // Fall through for non-unary expressions. (allowed by definition of Unary object).
			{
				unaryToken = PrimaryExpression();
			}
			return unaryToken;
		}

		/// <summary>
		/// Parse a primary expression
		/// </summary>
		/// <remarks>
		/// This can return null if no strict primary expression is found.
		/// </remarks>
		private Token PrimaryExpression()
		{
			Token primaryToken = m_tokenizer.CurrentToken;
			if (primaryToken == null)
			{
				return null;
			}
			
			// Parentheses are tried before literals, and literals before identifiers. Each try
			// returns null without consuming anything when it does not match.
			primaryToken = ParenthesizedExpression();
			if (primaryToken != null)
			{
				return primaryToken;
			}

			primaryToken = Literal();
			if (primaryToken != null)
			{
				return primaryToken;
			}

			primaryToken = ElementAccessExpression();
			return primaryToken;
		}

		/// <summary>
		/// Parse a parenthesized expression
		/// </summary>
		/// <remarks>
		/// This can return null if no strict parenthesized expression is found.
		/// </remarks>
		private Token ParenthesizedExpression()
		{
			if (m_tokenizer.CurrentToken == null || m_tokenizer.CurrentToken.Kind != TokenKind.LeftParen)
			{
				return null;
			}
			GetNextToken();
			
			Token expressionToken = Expression();
			if (expressionToken == null)
			{
				throw new ArgumentException(ParseErrorMessage("Expected constant, identifier, or subexpression."));
			}

			if (m_tokenizer.CurrentToken == null || m_tokenizer.CurrentToken.Kind != TokenKind.RightParen)
			{
				throw new ArgumentException(ParseErrorMessage("Expected ')'"));
			}
			GetNextToken();
			return expressionToken;
		}

		/// <summary>
		/// Parse an element access expression
		/// </summary>
		/// <remarks>
		/// This can return null if no strict element access expression is found.
		/// </remarks>
		private Token ElementAccessExpression()
		{
			Token primaryExpressionToken = m_tokenizer.CurrentToken;
			if (primaryExpressionToken == null || (primaryExpressionToken.Kind != TokenKind.Identifier))
			{
				return null;
			}
			// An identifier followed by '[' or '(' is parsed as an element access, so "name(1,2)"
			// indexes just like "name[1,2]". Otherwise the bare identifier is returned, and the
			// token after it is already current.
			Token nextToken = GetNextToken();
			if (nextToken == null || (nextToken.Kind != TokenKind.LeftBracket && nextToken.Kind != TokenKind.LeftParen))
			{
				return primaryExpressionToken;
			}
			GetNextToken();
			
			// Indices form a chain of Index tokens linked through RightChild. Each one holds its
			// index expression in LeftChild. For "a[i,j]" the chain is a -> Index(i) -> Index(j).
			Token indexListContainer = new Token();
			indexListContainer.Kind = TokenKind.Index;
			indexListContainer.LeftChild = Expression();
			if (indexListContainer.LeftChild == null) 
			{
				throw new ArgumentException(ParseErrorMessage("Expected index expression."));
			}
			primaryExpressionToken.RightChild = indexListContainer;
			while (m_tokenizer.CurrentToken != null && m_tokenizer.CurrentToken.Kind == TokenKind.Comma)
			{
				GetNextToken();
				indexListContainer.RightChild = new Token();
				indexListContainer = indexListContainer.RightChild;
				indexListContainer.Kind = TokenKind.Index;
				indexListContainer.LeftChild = Expression();
				if (indexListContainer.LeftChild == null) 
				{
					throw new ArgumentException(ParseErrorMessage("Expected index expression."));
				}
			}
			// The closing token must match the opener, so "a[1)" and "a(1]" are both rejected.
			if (m_tokenizer.CurrentToken == null || 
				(nextToken.Kind == TokenKind.LeftBracket && m_tokenizer.CurrentToken.Kind != TokenKind.RightBracket) ||
				(nextToken.Kind == TokenKind.LeftParen && m_tokenizer.CurrentToken.Kind != TokenKind.RightParen))
			{
				throw new ArgumentException(ParseErrorMessage("Expected right bracket or parenthesis."));
			}
			GetNextToken();
			return primaryExpressionToken;
		}

		/// <summary>
		/// Parse a literal
		/// </summary>
		/// <remarks>
		/// This can return null if no strict literal is found.
		/// </remarks>
		private Token Literal()
		{
			Token literalToken = m_tokenizer.CurrentToken;
			if (literalToken != null)
			{
				if (literalToken.Kind == TokenKind.IntegerLiteral ||
					literalToken.Kind == TokenKind.RealLiteral ||
					literalToken.Kind == TokenKind.BooleanLiteral ||
					literalToken.Kind == TokenKind.StringLiteral ||
					literalToken.Kind == TokenKind.NullKeyword)
				{
					// The null keyword is accepted as an operand, but Evaluate has no case for it,
					// so it evaluates through the default branch to null.
					GetNextToken();
					return literalToken;
				}
			}
			return null;
		}

		/// <summary>
		/// Parses an error message and inserts it into the a standard expression
		/// parsing error statement
		/// </summary>
		private string ParseErrorMessage(string errorDetails)
		{
			// The message shows the text split at CharIndex with "???" marking the spot. For
			// example, with "x + )" and CharIndex 4, the second line reads "x + ???)". CharIndex
			// must not exceed the text length, or Substring throws.
			return string.Format(
				"Expression error: {0} at position {1}\r\n{2}???{3}",
				errorDetails,
				m_tokenizer.CharIndex,
				m_expressionText.Substring(0, m_tokenizer.CharIndex),
				m_expressionText.Remove(0, m_tokenizer.CharIndex)
				);
		}

		/// <summary>
		/// Inserts the value of each identifier into the parse tree
		/// </summary>
		/// <param name="identifierValues">
		/// The list of values to insert.  This list must contain one entry for
		/// each identifier in the m_identifiers list.
		/// </param>
		/// <param name="token">
		/// The current Token in the parse tree
		/// </param>
		/// <param name="nextIdentifierIndex">
		/// This will be the index of the identifier to insert when a Token
		/// with the Identifier Token.Kind is found
		/// </param>
		/// <remarks>
		/// This function recursively walks the parse tree calling itself and
		/// starting in the left most children.  
		/// </remarks>
		private void InsertValues(object[] identifierValues, Token token, ref int nextIdentifierIndex)
		{
			if (token == null) 
			{
				return;
			}
			InsertValues(identifierValues, token.LeftChild, ref nextIdentifierIndex);
			if (token.Kind == TokenKind.Identifier)
			{
				// The index advances in the same in-order walk as AddTokenTreeIdentifiers, so
				// identifierValues[i] lands on the i-th occurrence. Identifiers inside index
				// expressions are reached through the Index chain. The array must have at least as
				// many entries as Identifiers.
				token.Value = identifierValues[nextIdentifierIndex++];
			}
			InsertValues(identifierValues, token.RightChild, ref nextIdentifierIndex);
		}

		/// <summary>
		/// Computes the result of the expression tree specified by the
		/// token
		/// </summary>
		/// <param name="token">
		/// The root token for a subtree in the parse tree
		/// </param>
		/// <returns>
		/// The value of the subexpression defined by the token subtree
		/// </returns>
		private object Evaluate(Token token)
		{
			object result = null;
			object leftHandSide = null;
			if (token == null)
			{
				return null;
			}
			switch (token.Kind)
			{
				case TokenKind.Identifier:
					if (token.RightChild != null)
					{
						result = EvaluateElementValue(token);
					}
					else
					{
						result = token.Value;
					}
					return result;
				case TokenKind.BooleanLiteral:
				case TokenKind.RealLiteral:
				case TokenKind.IntegerLiteral:
				case TokenKind.StringLiteral:
					result = token.Value;
					return result;
				case TokenKind.AndOperator:
					result = Assignment.Assign(UnaryExpressionOp.NA, Evaluate(token.LeftChild), BinaryExpressionOp.And, Evaluate(token.RightChild), GetExpressionTypeId(token));
					break;
				case TokenKind.OrOperator:
					result = Assignment.Assign(UnaryExpressionOp.NA, Evaluate(token.LeftChild), BinaryExpressionOp.Or, Evaluate(token.RightChild), GetExpressionTypeId(token));
					break;
				case TokenKind.NotOperator:
					result = Assignment.Assign(UnaryExpressionOp.Not, Evaluate(token.RightChild), BinaryExpressionOp.NA, null, GetExpressionTypeId(token));
					break;
				case TokenKind.PlusOperator:
					leftHandSide = Evaluate(token.LeftChild);
					if (leftHandSide == null)
					{
						// A unary plus has no left child, so its left side evaluates to null and
						// the result is just the operand. A binary plus whose left operand
						// evaluates to null takes this branch too.
						result = Evaluate(token.RightChild);
					}
					else
					{
						result = Assignment.Assign(UnaryExpressionOp.NA, leftHandSide, BinaryExpressionOp.Plus, Evaluate(token.RightChild), GetExpressionTypeId(token));
					}
					break;
				case TokenKind.MinusOperator:
					leftHandSide = Evaluate(token.LeftChild);
					if (leftHandSide == null)
					{
						// This is unary minus: there is no left child, or the left evaluated to
						// null. The operand is negated on its own.
						result = Assignment.Assign(UnaryExpressionOp.Minus, Evaluate(token.RightChild), BinaryExpressionOp.NA, null, GetExpressionTypeId(token));
					}
					else
					{
						result = Assignment.Assign(UnaryExpressionOp.NA, leftHandSide, BinaryExpressionOp.Minus, Evaluate(token.RightChild), GetExpressionTypeId(token));
					}
					break;
				case TokenKind.MultiplyOperator:
					result = Assignment.Assign(UnaryExpressionOp.NA, Evaluate(token.LeftChild), BinaryExpressionOp.Multiply, Evaluate(token.RightChild), GetExpressionTypeId(token));
					break;
				case TokenKind.DivideOperator:
					result = Assignment.Assign(UnaryExpressionOp.NA, Evaluate(token.LeftChild), BinaryExpressionOp.Divide, Evaluate(token.RightChild), GetExpressionTypeId(token));
					break;
				case TokenKind.ModuloOperator:
					result = Assignment.Assign(UnaryExpressionOp.NA, Evaluate(token.LeftChild), BinaryExpressionOp.Modulo, Evaluate(token.RightChild), GetExpressionTypeId(token));
					break;
				case TokenKind.EqualOperator:
					result = Assignment.AssignBooleanComparison(UnaryExpressionOp.NA, Evaluate(token.LeftChild), CompareOp.EQ, Evaluate(token.RightChild));
					break;
				case TokenKind.NotEqualOperator:
					result = Assignment.AssignBooleanComparison(UnaryExpressionOp.NA, Evaluate(token.LeftChild), CompareOp.NEQ, Evaluate(token.RightChild));
					break;
				case TokenKind.LessThanOperator:
					result = Assignment.AssignBooleanComparison(UnaryExpressionOp.NA, Evaluate(token.LeftChild), CompareOp.LT, Evaluate(token.RightChild));
					break;
				case TokenKind.LessThanOrEqualOperator:
					result = Assignment.AssignBooleanComparison(UnaryExpressionOp.NA, Evaluate(token.LeftChild), CompareOp.LE, Evaluate(token.RightChild));
					break;
				case TokenKind.GreaterThanOperator:
					result = Assignment.AssignBooleanComparison(UnaryExpressionOp.NA, Evaluate(token.LeftChild), CompareOp.GT, Evaluate(token.RightChild));
					break;
				case TokenKind.GreaterThanOrEqualOperator:
					result = Assignment.AssignBooleanComparison(UnaryExpressionOp.NA, Evaluate(token.LeftChild), CompareOp.GE, Evaluate(token.RightChild));
					break;
				default:
					result = null;
					break;
			}
			// The computed value is cached on the operator token. GetExpressionTypeId later reads
			// child Values when it test-converts operands.
			token.Value = result;
			return result;
		}

		/// <summary>
		/// Evaluates a single element from arrayToken
		/// </summary>
		/// <remarks>
		/// This is specifically used in the case of an ElementAccessExpression constructed
		/// parse tree where the right child of the Identifier token is an Index Token with
		/// an expression as the left child
		/// </remarks>
		private object EvaluateElementValue(Token arrayToken)
		{
			if (arrayToken.Kind != TokenKind.Identifier)
			{
				return null;
			}
			// An identifier whose value is not an Array evaluates to null rather than throwing.
			Array arrayValue = arrayToken.Value as Array;
			if (arrayValue == null)
			{
				return null;
			}

			// first evaluate the indices
			ArrayList indices = new ArrayList();
			Token indexToken;

			for (indexToken = arrayToken.RightChild; indexToken != null; indexToken = indexToken.RightChild)
			{
				Object indexValue = Evaluate(indexToken.LeftChild);
				// Each index is converted to int. A value that cannot convert, including a null
				// from an unset identifier, throws here, not as a parse error.
				int index = (int) Convert.ChangeType(indexValue, typeof(int));
				indices.Add(index);
			}
			int[] indexArray = new int[indices.Count];
			for (int indexArrayCount = 0; indexArrayCount < indices.Count; indexArrayCount++)
			{
				indexArray[indexArrayCount] = (int) indices[indexArrayCount];
			}
			// The number of indices must equal the array's rank. For example, two indices are
			// needed for a 2-D array. Out-of-range indices throw from Array.GetValue.
			return arrayValue.GetValue(indexArray);
		}

		/// <summary>
		/// Compute and set the expression type for the token and it's
		/// subexpressions
		/// </summary>
		/// <returns>
		/// The type id for the expression at token
		/// </returns>
		/// <remarks>
		/// This function tries to ensure that the resultant expression type is
		/// the greatest argument type possible for holding computed values. 
		/// </remarks>
		private string GetExpressionTypeId(Token token) 
		{
			if (token == null)
			{
				return string.Empty;
			}
			// if we have the value type id then return it
			if (token.ValueTypeId != null && token.ValueTypeId.Length > 0)
			{
				if (token.RightChild == null || token.RightChild.Kind != TokenKind.Index)
				{
					return token.ValueTypeId;
				}
				// its an array thing so adjust the type id
				Type arrayType;
				arrayType = SequenceDefinition.GetType(token.ValueTypeId);
				if (arrayType != null && arrayType.IsArray)
				{
					// Indexing yields the element type, so an identifier typed "System.Double[]"
					// and used as "a[0]" gives "System.Double".
					return arrayType.GetElementType().FullName;
				}
				return token.ValueTypeId;
			}
			string leftTypeId;
			string rightTypeId;
			leftTypeId = GetExpressionTypeId(token.LeftChild);
			rightTypeId = GetExpressionTypeId(token.RightChild);
			Type leftType;
			Type rightType;
			// A type id that SequenceDefinition cannot resolve, such as the empty id of a missing
			// child, makes that side drop out. The other side's id is then used unchanged.
			leftType = SequenceDefinition.GetType(leftTypeId);
			rightType = SequenceDefinition.GetType(rightTypeId);
			if (leftType == null)
			{
				return rightTypeId;
			}
			if (rightType == null)
			{
				return leftTypeId;
			}
			string resultantTypeId = string.Empty;
			// When one type can hold the other, the wider one wins. For example, left
			// System.Object and right System.String give System.Object.
			if (leftType.IsAssignableFrom(rightType))
			{
				resultantTypeId = leftTypeId;
			}
			else if (rightType.IsAssignableFrom(leftType))
			{
				resultantTypeId = rightTypeId;
			}
			else
			{
				// then we have to try to convert
				try 
				{
					// For unrelated types, this tries converting the right operand's current value
					// to the left type first. A failure is ignored, and the reverse direction is
					// tried next.
					Convert.ChangeType(token.RightChild.Value, leftType);
					resultantTypeId = leftTypeId;
				}
				catch
				{
					// eat it
				}
				if (resultantTypeId.Length == 0)
				{
					try 
					{
						Convert.ChangeType(token.LeftChild.Value, rightType);
						resultantTypeId = rightTypeId;
					}
					catch (Exception ex)
					{
						// If neither direction converts, the conversion error is reported as a
						// parse error at the tokenizer's final position.
						throw new ArgumentException(ParseErrorMessage(ex.Message));
					}
				}
			}
			// Byte and short results widen to int, so byte + byte is typed System.Int32.
			if (resultantTypeId == typeof(byte).FullName || resultantTypeId == typeof(short).FullName)
			{
				resultantTypeId = typeof(int).FullName;
			}
			return resultantTypeId;
		}

		/// <summary>
		/// Builds a string from the parse tree where each token in the tree is represented out
		/// </summary>
		private string GetTokenSummary(int currentIndentIndex, Token token)
		{
			string buildup = string.Empty;
			if (token == null)
			{
				buildup = "None\r\n";
			}
			else
			{
				if (token.Value == null)
				{
					buildup = "Value = null ";
				}
				else
				{
					buildup = "Value = '" + token.Value.ToString() + "' ";
				}
				buildup = buildup + "Text = '" + token.Text + "' Kind = " + token.Kind + "\r\n";
				buildup = buildup + GetIndent(currentIndentIndex + 2) + "LeftChild: ";
				// Children are indented four more columns than their parent, and the "LeftChild:"
				// and "RightChild:" labels two more.
				buildup = buildup + GetTokenSummary(currentIndentIndex + 4, token.LeftChild);
				buildup = buildup + GetIndent(currentIndentIndex + 2) + "RightChild: ";
				buildup = buildup + GetTokenSummary(currentIndentIndex + 4, token.RightChild);
			}
			return buildup;
		}

		/// <summary>
		/// Used for formatting purposes to insert a certain number of spaces
		/// when recursively building the parse tree out
		/// </summary>
		/// <param name="indentIndex">
		/// The number of spaces to place in the string as indenture
		/// </param>
		private string GetIndent(int indentIndex)
		{
			// This builds a format such as "{0,6}" that right-aligns a single space in a field of
			// indentIndex characters, giving that many spaces. For example, 6 gives six spaces.
			return string.Format("{0," + indentIndex.ToString() + "}", " ");
		}

		/// <summary>
		/// Inserts the given type ids as the type of each identifier in the
		/// parse tree
		/// </summary>
		/// <param name="identifierTypeIds">
		/// The list of type ids to insert.  This list must contain one entry for
		/// each identifier in the m_identifiers list.
		/// </param>
		/// <param name="token">
		/// The current Token in the parse tree
		/// </param>
		/// <param name="nextIdentifierIndex">
		/// This will be the index of the identifier to insert when a Token
		/// with the Identifier Token.Kind is found
		/// </param>
		/// <remarks>
		/// This function recursively walks the parse tree calling itself and
		/// starting in the left most children.  
		/// </remarks>
		private void InsertIdentifierTypeIds(string[] identifierTypeIds, Token token, ref int nextIdentifierIndex)
		{
			if (token == null) 
			{
				return;
			}
			InsertIdentifierTypeIds(identifierTypeIds, token.LeftChild, ref nextIdentifierIndex);
			if (token.Kind == TokenKind.Identifier)
			{
				// This uses the same walk and ordering rule as InsertValues. The type id set here
				// is what GetExpressionTypeId returns first for identifier tokens.
				token.ValueTypeId = identifierTypeIds[nextIdentifierIndex++];
			}
			InsertIdentifierTypeIds(identifierTypeIds, token.RightChild, ref nextIdentifierIndex);
		}
	}
}
