/*
 * Holds FlowControlDefinition objects in a typed collection over the List inherited from
 * DefinitionCollectionBase. Each typed member forwards to List, and the indexer casts on reading.
 * ItemName returns the Name of a FlowControlDefinition and an empty string for anything else. The
 * nested enumerator wraps the base collection's enumerator and casts Current to
 * FlowControlDefinition, so foreach over a FlowControlList yields typed items.
 */
using System;
using System.Collections;
using Agilent.TMFramework.Configuration;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// A strongly-typed collection of FlowControlDefinition objects
	/// </summary>
    [Serializable]
	public class FlowControlList : DefinitionCollectionBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public FlowControlList()
		{
		}

		/// <summary>
		/// Constructor from another FlowControlList
		/// </summary>
		public FlowControlList( FlowControlList value )
		{
			// Copies the elements of value in order through Add, and a null value throws when its
			// Count is read.
			this.AddRange( value );
		}

		/// <summary>
		/// Constructor from an array.
		/// </summary>
		public FlowControlList( FlowControlDefinition[] value )
		{
			this.AddRange( value );
		}

        /// <summary>
        /// Any item that is not a FlowControlDefinition, null included, gives an empty string.
        /// </summary>
        protected override string ItemName(object item)
        {
            if( item is Agilent.TMFramework.Sequencing.Design.FlowControlDefinition )
                return ((FlowControlDefinition)item).Name;
            return String.Empty;
        }


        #region Access Methods
        /// <summary>
		/// Indexer
		/// </summary>
		public FlowControlDefinition this[ int index ] 
		{
			get 
			{
				// If List holds an object of another type at this index, the cast throws
				// InvalidCastException.
				return ( (FlowControlDefinition) List[index] );
			}
			set 
			{
				List[index] = value;
			}
		}

        public int Add(FlowControlDefinition value)
        {
            // Returns the index that List reports for the new item.
            return  List.Add( value );
        }

        public void AddRange(FlowControlDefinition[] value)
        {
            // Elements are added one at a time through Add, so they keep the array's order.
            for (int i = 0; (i < value.Length); i = (i + 1))
            {
                this.Add(value[i]);
            }
        }

        public void AddRange(FlowControlList value)
        {
            for (int i = 0; (i < value.Count); i = (i + 1))
            {
                this.Add(value[i]);
            }
        }
        public bool Contains(FlowControlDefinition value)
        {
            return  List.Contains(value);
        }

        public void CopyTo(FlowControlDefinition[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(FlowControlDefinition value)
        {
            return  List.IndexOf(value);
        }

        public void Insert(int index, FlowControlDefinition value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Because new hides the base GetEnumerator, foreach over a FlowControlList gets typed
        /// items, while the base enumerator stays reachable through IEnumerable.
        /// </summary>
        public new FlowControlDefinitionEnumerator GetEnumerator()
        {
            return new FlowControlDefinitionEnumerator(this);
        }

        public void Remove(FlowControlDefinition value)
        {
            List.Remove(value);
        }

        public class FlowControlDefinitionEnumerator : System.Collections.IEnumerator
        {
            
            private System.Collections.IEnumerator baseEnumerator;
            
            private System.Collections.IEnumerable temp;
            
            public FlowControlDefinitionEnumerator(FlowControlList mappings)
            {
                // Calling through IEnumerable reaches the base GetEnumerator; calling
                // mappings.GetEnumerator() directly would construct this enumerator again and
                // recurse without end.
                this.temp = ((System.Collections.IEnumerable)(mappings));
                this.baseEnumerator = temp.GetEnumerator();
            }
            
            public FlowControlDefinition Current
            {
                get
                {
                    // The cast throws InvalidCastException if the current element is not a
                    // FlowControlDefinition.
                    return ((FlowControlDefinition)(this.baseEnumerator.Current));
                }
            }
            
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.baseEnumerator.Current;
                }
            }
            
            public bool MoveNext()
            {
                return this.baseEnumerator.MoveNext();
            }
            
            /// <summary>
            /// The explicit interface members forward to the same base enumerator, so typed and
            /// untyped calls share one position.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext()
            {
                return this.baseEnumerator.MoveNext();
            }
            
            public void Reset()
            {
                this.baseEnumerator.Reset();
            }
            
            void System.Collections.IEnumerator.Reset()
            {
                this.baseEnumerator.Reset();
            }
        }
        #endregion
    }
}
