/*
 * Holds one node of an expression tree: the token's kind, its source text and parsed value, plus
 * parent and child links that other code sets. Setting Value also records the value's runtime type
 * name, so ValueTypeId follows Value unless it is set afterwards.
 */
namespace Agilent.TMFramework.Sequencing.Design
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The Token class is used to by an Expression object
    /// to build a binary expression tree.
    /// </summary>
    /// <exclude/>
    internal class Token
    {      
        /// <summary>
        /// Each link is an independent field, so assigning a child does not set that child's
        /// Parent; callers must keep both directions in step.
        /// </summary>
        private Token m_parent;
        private Token m_leftChild;
        private Token m_rightChild;
        /// <summary>
        /// A new token starts as None with empty Text and a null Value until a scanner fills it in.
        /// </summary>
        private TokenKind m_kind = TokenKind.None;
        private string m_text = string.Empty;
        private object m_value;
        private string m_valueTypeId;

        internal Token()
        {
        } 

        internal Token Parent
        {
            get
            {
                return m_parent;
            }
            set
            {
                m_parent = value;
            }
        }

        internal Token LeftChild
        {
            get
            {
                return m_leftChild;
            }
            set
            {
                m_leftChild = value;
            }
        }

        internal Token RightChild
        {
            get
            {
                return m_rightChild;
            }
            set
            {
                m_rightChild = value;
            }
        }

        internal TokenKind Kind
        {
            get
            {
                return m_kind;
            }
            set
            {
                m_kind = value;
            }
        }

        internal string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value;
            }
        }

        internal object Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
                // A null value leaves any earlier type name in place, so a token that was given a
                // type name and then null keeps that name.
                if (m_value != null)
                {
                    m_valueTypeId = m_value.GetType().FullName;
                }
            }
        }

        internal string ValueTypeId
        {
            get
            {
                return m_valueTypeId;
            }
            // Setting this after Value overrides the recorded type, while a later non-null Value
            // overwrites it; for example, a real literal first set to double and then given 2.5
            // ends up as "System.Double".
            set
            {
                m_valueTypeId = value;
            }
        }
    }
}
