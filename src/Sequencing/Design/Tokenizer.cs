namespace Agilent.TMFramework.Sequencing.Design
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The Tokenizer class extracts one token at a time from an expression
    /// string.  To break the expression into tokens, call the GetNextToken
    /// method repeatedly.
    /// </summary>
    /// <exclude/>
    internal class Tokenizer
    {
        /// <summary>
        /// Position of the next unread character; each successful match advances it by the matched
        /// length, and a failed match leaves it unchanged.
        /// </summary>
        private string m_expressionText;
        private int m_charIndex;
        /// <summary>
        /// The token most recently returned by GetNextToken, or null once nothing more could be
        /// read.
        /// </summary>
        private Token m_currentToken;

        internal Tokenizer(string expressionText)
        {
            m_expressionText = expressionText;
        }

        // Regular expressions for tokenizing the text.
        private Regex m_MathOperator = new Regex(@"\G[\+\-\*/%]", RegexOptions.Compiled);
        /// <summary>
        /// Longer operators come before their one-character prefixes in the alternation, so "=="
        /// and "&lt;=" are read whole rather than as "=" or "&lt;" followed by another token.
        /// </summary>
        private Regex m_RelationalOperator = new Regex(@"\G(==|=|!=|<>|<=|<|>=|>)", RegexOptions.Compiled);
        private Regex m_ConditionalOperator = new Regex(@"\G(&&|\|\||!)", RegexOptions.Compiled);
        private Regex m_GroupingOperator = new Regex(@"\G[\(|\)]", RegexOptions.Compiled);
        private Regex m_SelectionOperator = new Regex(@"\G[\[,\],\,]", RegexOptions.Compiled);
        /// <summary>
        /// An identifier must start with a letter, after an optional '@', so it never competes with
        /// numeric literals. Dots are part of the name, so "a.b.c" becomes one token.
        /// </summary>
        private Regex m_IdentifierGroup = new Regex(@"\G(@?[a-zA-Z][a-zA-Z0-9_\.]*)", RegexOptions.Compiled);
        private Regex m_IntegerGroup = new Regex(@"\G([0-9]+)", RegexOptions.Compiled);
        /// <summary>
        /// Uses '*', so this always succeeds, possibly with a zero-length match.
        /// </summary>
        private Regex m_WhiteSpaceGroup = new Regex(@"\G([ \t\n\r]*)", RegexOptions.Compiled);
        /// <summary>
        /// A dot followed by no digits is not taken, so "1." reads only "1" and leaves the dot
        /// unread.
        /// </summary>
        private Regex m_RealGroup = new Regex(@"\G([0-9]+[\.][0-9]+|[0-9]+)", RegexOptions.Compiled);
        /// <summary>
        /// The exponent is read separately after the mantissa: 'e' or 'E', an optional sign, then
        /// digits.
        /// </summary>
        private Regex m_ExponentGroup = new Regex(@"\G([eE][0-9]+|[eE][\+\-][0-9]+)", RegexOptions.Compiled);
        /// <summary>
        /// A backslash escapes the next character, so \" stays inside the string and an escaped
        /// backslash may end it. The empty string "" also matches.
        /// </summary>
        private Regex m_StringGroup = new Regex(@"\G""((?:\\.|[^""\\\n])*)""", RegexOptions.Compiled);
        /// <summary>
        /// These keyword patterns are anchored at both ends and test only the whole identifier
        /// text. Only the first letter may vary in case, so "AND" or "TRUE" stays a plain
        /// identifier.
        /// </summary>
        private Regex m_AndGroup = new Regex(@"^[aA]nd$");
        private Regex m_OrGroup = new Regex(@"^[oO]r$");
        private Regex m_NotGroup = new Regex(@"^[nN]ot$");
        private Regex m_TrueGroup = new Regex(@"^[tT]rue$");
        private Regex m_FalseGroup = new Regex(@"^[fF]alse$");
        private Regex m_NullGroup = new Regex(@"^[nN]ull$");

        internal int CharIndex
        {
            get
            {
                return m_charIndex;
            }
        }

        internal Token CurrentToken
        {
            get
            {
                return m_currentToken;
            }
        }

        /// <summary>
        /// Resets the character or position pointer for the tokenizer back to
        /// the beginning of the expression text.
        /// </summary>
        internal void ResetCharIndex()
        {
            m_charIndex = 0;
        }

        /// <summary>
        /// Returns the next token found within the expression string.
        /// </summary>
        internal Token GetNextToken()
        {
            // The order of the checks below matters. Identifiers come first so word operators and
            // keywords are recognised. Operators come before literals, so a leading '-' is always
            // a MinusOperator and never part of a number.
            SkipWhiteSpace();
            
            m_currentToken = Identifier();
            if (m_currentToken != null)
            {
                return m_currentToken;
            }

            m_currentToken = Operator();
            if (m_currentToken != null)
            {
                return m_currentToken;
            }

            // Returns null at the end of the text, or at any character no pattern accepts. In that
            // case the position does not advance, so calling again returns null again.
            m_currentToken = Literal();
            return m_currentToken;
        }

        /// <summary>
        /// Checks for any white space characters contained within the
        /// expression text at the current character position.
        /// </summary>
        private void SkipWhiteSpace()
        {
            Match whiteSpaceMatch = m_WhiteSpaceGroup.Match(m_expressionText, m_charIndex);
            if (whiteSpaceMatch.Success)
            {
                m_charIndex += whiteSpaceMatch.Length;
            }
        }

        /// <summary>
        /// Checks for an identifier type token.  May return a number of
        /// different token types depending on the characters contained within
        /// the expression text at the current character position.
        /// </summary>
        private Token Identifier()
        {
            Match identifierMatch = m_IdentifierGroup.Match(m_expressionText, m_charIndex);
            if (!identifierMatch.Success)
            {
                return null;
            }
            // The position advances before the keyword checks, so keywords and names consume their
            // text in the same way.
            m_charIndex += identifierMatch.Length;

            Token identifierToken = new Token();
            identifierToken.Text = identifierMatch.Value;
            identifierToken.Kind = TokenKind.Identifier;

            // Check to see if identifier represents and operator or keyword
            if (m_AndGroup.Match(identifierMatch.Value).Success)
            {
                identifierToken.Kind = TokenKind.AndOperator;
            }
            else if (m_OrGroup.Match(identifierMatch.Value).Success)
            {
                identifierToken.Kind = TokenKind.OrOperator;
            }
            else if (m_NotGroup.Match(identifierMatch.Value).Success)
            {
                identifierToken.Kind = TokenKind.NotOperator;
            }
            else if (m_TrueGroup.Match(identifierMatch.Value).Success)
            {
                identifierToken.Kind = TokenKind.BooleanLiteral;
                identifierToken.Value = true;
            }
            else if (m_FalseGroup.Match(identifierMatch.Value).Success)
            {
                identifierToken.Kind = TokenKind.BooleanLiteral;
                identifierToken.Value = false;
            }
            else if (m_NullGroup.Match(identifierMatch.Value).Success)
            {
                // Assigning null does not set ValueTypeId, so it stays null for this token.
                identifierToken.Kind = TokenKind.NullKeyword;
                identifierToken.Value = null;
            }

            return identifierToken;
        }

        /// <summary>
        /// Checks to see of there is some kind of expression operator in the
        /// text at the current character position.
        /// </summary>
        private Token Operator()
        {
            Token opToken;

            opToken = MathOperator();
            if (opToken != null)
            {
                return opToken;
            }

            // Relational operators are tried before conditional ones so that "!=" becomes one
            // NotEqualOperator instead of "!" followed by "=".
            opToken = RelationalOperator();
            if (opToken != null)
            {
                return opToken;
            }

            opToken = ConditionalOperator();
            if (opToken != null)
            {
                return opToken;
            }

            opToken = GroupingOperator();
            if (opToken != null)
            {
                return opToken;
            }

            opToken = SelectionOperator();
            return opToken;
        }

        /// <summary>
        /// Checks for Math operators in the expression text at the current
        /// character position.  The operators include: *, /, %, -, and +.
        /// </summary>
        private Token MathOperator()
        {
            Match mathOpMatch = m_MathOperator.Match(m_expressionText, m_charIndex);
            if (!mathOpMatch.Success)
            {
                return null;
            }

            m_charIndex += mathOpMatch.Length;
            Token mathOpToken = new Token();
            mathOpToken.Text = mathOpMatch.Value;

            switch (mathOpMatch.Value)
            {
                case "*":
                    mathOpToken.Kind = TokenKind.MultiplyOperator;
                    break;
                case "/":
                    mathOpToken.Kind = TokenKind.DivideOperator;
                    break;
                case "%":
                    mathOpToken.Kind = TokenKind.ModuloOperator;
                    break;
                case "+":
                    mathOpToken.Kind = TokenKind.PlusOperator;
                    break;
                case "-":
                    mathOpToken.Kind = TokenKind.MinusOperator;
                    break;
                default:
                    mathOpToken.Kind = TokenKind.Error;
                    mathOpToken.Text = "Illegal operator";
                    break;
            }
            return mathOpToken;
        }

        /// <summary>
        /// Checks for Relational operators in the expression text at the
        /// current character position.  The operators include: ==, =, !=, <>,
        /// <, <=, >=, and >.
        /// </summary>
        private Token RelationalOperator()
        {
            Match relOpMatch = m_RelationalOperator.Match(m_expressionText, m_charIndex);
            if (!relOpMatch.Success)
            {
                return null;
            }

            m_charIndex += relOpMatch.Length;
            Token relOpToken = new Token();
            relOpToken.Text = relOpMatch.Value;

            switch (relOpMatch.Value)
            {
                case "=":
                case "==":
                    relOpToken.Kind = TokenKind.EqualOperator;
                    break;
                case "!=":
                case "<>":
                    relOpToken.Kind = TokenKind.NotEqualOperator;
                    break;
                case "<":
                    relOpToken.Kind = TokenKind.LessThanOperator;
                    break;
                case "<=":
                    relOpToken.Kind = TokenKind.LessThanOrEqualOperator;
                    break;
                case ">":
                    relOpToken.Kind = TokenKind.GreaterThanOperator;
                    break;
                case ">=":
                    relOpToken.Kind = TokenKind.GreaterThanOrEqualOperator;
                    break;
                default:
                    relOpToken.Kind = TokenKind.Error;
                    relOpToken.Text = "Illegal operator";
                    break;
            }

            return relOpToken;
        }

        /// <summary>
        /// Checks for Conditional operators in the expression text at the
        /// current character position.  The operators include: &&, ||, and
        /// !.
        /// </summary>
        private Token ConditionalOperator()
        {
            Match condOpMatch = m_ConditionalOperator.Match(m_expressionText, m_charIndex);
            if (!condOpMatch.Success)
            {
                return null;
            }

            m_charIndex += condOpMatch.Length;
            Token condOpToken = new Token();
            condOpToken.Text = condOpMatch.Value;

            switch (condOpMatch.Value)
            {
                case "&&":
                    condOpToken.Kind = TokenKind.AndOperator;
                    break;
                case "||":
                    condOpToken.Kind = TokenKind.OrOperator;
                    break;
                case "!":
                    condOpToken.Kind = TokenKind.NotOperator;
                    break;
                default:
                    condOpToken.Kind = TokenKind.Error;
                    condOpToken.Text = "Illegal operator";
                    break;
            }
            return condOpToken;
        }

        /// <summary>
        /// Checks for Grouping operators in the expression text at the
        /// current character position.  The operators include: (, and ).
        /// </summary>
        private Token GroupingOperator()
        {
            Match groupOpMatch = m_GroupingOperator.Match(m_expressionText, m_charIndex);
            if (!groupOpMatch.Success)
            {
                return null;
            }

            m_charIndex += groupOpMatch.Length;
            Token groupOpToken = new Token();
            groupOpToken.Text = groupOpMatch.Value;

            switch (groupOpMatch.Value)
            {
                case "(":
                    groupOpToken.Kind = TokenKind.LeftParen;
                    break;
                case ")":
                    groupOpToken.Kind = TokenKind.RightParen;
                    break;
                default:
                    groupOpToken.Kind = TokenKind.Error;
                    groupOpToken.Text = "Illegal operator";
                    break;
            }
            return groupOpToken;
        }

        /// <summary>
        /// Checks for Selection operators in the expression text at the
        /// current character position.  The operators include: [, comma, and
        /// ].
        /// </summary>
        private Token SelectionOperator()
        {
            Match selOpMatch = m_SelectionOperator.Match(m_expressionText, m_charIndex);
            if (!selOpMatch.Success)
            {
                return null;
            }

            m_charIndex += selOpMatch.Length;
            Token selOpToken = new Token();
            selOpToken.Text = selOpMatch.Value;

            switch (selOpMatch.Value)
            {
                case "[":
                    selOpToken.Kind = TokenKind.LeftBracket;
                    break;
                case "]":
                    selOpToken.Kind = TokenKind.RightBracket;
                    break;
                case ",":
                    selOpToken.Kind = TokenKind.Comma;
                    break;
                default:
                    selOpToken.Kind = TokenKind.Error;
                    selOpToken.Text = "Illegal operator";
                    break;
            }
            return selOpToken;
        }

        /// <summary>
        /// Checks for literal token types.  This includes numeric, string,
        /// and boolean literals.  The boolean literals are actually passed
        /// onto the Identifier token processing.
        /// </summary>
        private Token Literal()
        {
            Token litToken;

            litToken = StringLiteral();
            if (litToken != null)
            {
                return litToken;
            }

            return NumericLiteral();
        }

        /// <summary>
        /// Checks for a numeric literal, preferring the integer reading
        /// unless the real reading covers more characters.
        /// </summary>
        private Token NumericLiteral()
        {
            // Both readings start at the same position. The index reached after the integer
            // reading is saved so it can be restored if that token is chosen.
            int firstCharIndex = m_charIndex;
            Token intLitToken = IntegerLiteral();
            int secondCharIndex = m_charIndex;
            m_charIndex = firstCharIndex;
            Token realLitToken = RealLiteral();
            
            // Keep the integer token unless the real token is longer.
            if (realLitToken == null || (intLitToken != null && realLitToken.Text.Length <= intLitToken.Text.Length))
            {
                m_charIndex = secondCharIndex;
                return intLitToken;
            }
            return realLitToken;
        }

        /// <summary>
        /// Checks for floating point numeric literal token type.  Uses a
        /// regular expression to look for digits and an optional decimal
        /// portion along with an optional exponential portion.
        /// </summary>
        private Token RealLiteral()
        {
            Match realLitMatch = m_RealGroup.Match(m_expressionText, m_charIndex);
            if (!realLitMatch.Success)
            {
                return null;
            }

            m_charIndex += realLitMatch.Length;
            Token realLitToken = new Token();
            realLitToken.Text = realLitMatch.Value;
            realLitToken.Kind = TokenKind.RealLiteral;

            // Note, the value type ID is set to double.
            realLitToken.ValueTypeId = typeof(double).FullName;

            realLitMatch = m_ExponentGroup.Match(m_expressionText, m_charIndex);
            if (realLitMatch.Success)
            {
                m_charIndex += realLitMatch.Length;
                realLitToken.Text += realLitMatch.Value;
            }
            try
            {
                // The invariant culture makes '.' the decimal separator whatever the user's
                // locale.
                realLitToken.Value = double.Parse(realLitToken.Text, CultureInfo.InvariantCulture);
            }
            catch (Exception mathParseException)
            {
                // The position has already moved past the bad text, so tokenizing can continue
                // after an Error token. Its Text holds the exception message instead of the source
                // text.
                realLitToken.Kind = TokenKind.Error;
                realLitToken.Text = mathParseException.Message;
            }
            return realLitToken;
        }

        /// <summary>
        /// Checks for an integer numeric literal token type.  Uses a regular
        /// expression to look for an integral number.  At that point the
        /// token is parsed using long.Parse.
        /// </summary>
        private Token IntegerLiteral()
        {
            Match integerLitMatch = m_IntegerGroup.Match(m_expressionText, m_charIndex);
            if (!integerLitMatch.Success)
            {
                return null;
            }

            m_charIndex += integerLitMatch.Length;
            Token integerLitToken = new Token();
            integerLitToken.Text = integerLitMatch.Value;
            integerLitToken.Kind = TokenKind.IntegerLiteral;

            try
            {
                // The digits are always non-negative here because '-' is read as a separate
                // operator. More than 19 digits, such as 99999999999999999999, overflow long and
                // produce an Error token.
                long data = long.Parse(integerLitToken.Text);

                // Try to store the smallest practical value since it will be 
                // reused (Byte, Int16, Int32, Int64).
                if (data < 0xFF && data > 0x00) 
                {
                    integerLitToken.Value = (byte)data;                    
                }
                else if (data < 0x7FFF && data > -0x8000)
                {
                    integerLitToken.Value = (short)data;
                }
                else if (data < 0x7FFFFFFF && data > -0x80000000)
                {
                    integerLitToken.Value = (int)data;
                }
                else
                {
                    integerLitToken.Value = data;
                }
            }
            catch (Exception mathParseException)
            {
                // As with real literals, the digits stay consumed and Text is replaced with the
                // exception message.
                integerLitToken.Kind = TokenKind.Error;
                integerLitToken.Text = mathParseException.Message;
            }
            return integerLitToken;
        }

        /// <summary>
        /// Checks for a sting literal token type.  Uses a regular
        /// expression to look for text enclosed in quotation marks.
        /// </summary>
        private Token StringLiteral()
        {
            Match strLitMatch = m_StringGroup.Match(m_expressionText, m_charIndex);
            if (!strLitMatch.Success)
            {
                return null;
            }

            m_charIndex += strLitMatch.Length;
            Token strLitToken = new Token();
            // Text keeps the surrounding quotes and any backslashes. Value holds the unescaped
            // contents.
            strLitToken.Text = strLitMatch.Value;
            strLitToken.Kind = TokenKind.StringLiteral;
            strLitToken.ValueTypeId = typeof(string).FullName;
            try
            {
                // Access the string using regular expression groups caputuring on the string
                // group inside of the string escape characters, i.e. "".
                string result = strLitMatch.Groups[1].Value;

                // Still need to parse the result string and remove the single backslashes.  If we
                // find two backslashes in a row then just remove one.
                StringBuilder removedBackslash = new StringBuilder();
                bool foundBackslash = false;

                // Each backslash is dropped and the character after it is kept literally. Inside
                // the quotes, a\\b gives a\b and \" gives ".
                for (int i = 0; i < result.Length; i++)
                {
                    // We haven't found a previous backslash and this is a backslash
                    // which means we found one so set on the flag.
                    if (!foundBackslash && result[i] == '\\')
                    {
                        foundBackslash = true;
                    }
                    else
                    {
                        foundBackslash = false;
                        removedBackslash.Append(result[i]);
                    }
                }

                strLitToken.Value = removedBackslash.ToString();
            }
            catch (Exception mathParseException)
            {
                strLitToken.Kind = TokenKind.Error;
                strLitToken.Text = mathParseException.Message;
            }
            return strLitToken;
        }
    }
}
