using System;
using System.Collections;

using Agilent.TMFramework.Configuration;
using Agilent.TMFramework.InstrumentIO;

using Agilent.TMFramework.ComponentModel;


namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// A collection of sequence items
	/// </summary>
    [Serializable]
	public class ItemList : DefinitionCollectionBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ItemList()
		{
		}

		/// <summary>
		/// Constructor from another ItemList
		/// </summary>
		public ItemList( ItemList value )
		{
			// Adds the same item references, so both lists share their definitions. A null source
			// throws NullReferenceException.
			this.AddRange( value );
		}

        protected override string ItemName(object item)
        {
            // Gives the base collection a name for each item; anything that is not a
            // SequenceItemDefinition gets an empty string.
            if( item is Agilent.TMFramework.Sequencing.Design.SequenceItemDefinition )
                return ((SequenceItemDefinition)item).Name;
            return String.Empty;
        }

        /// <summary>
		/// Constructor from an array.
		/// </summary>
		public ItemList( SequenceItemDefinition[] value )
		{
			// Items keep their array order. A null array throws NullReferenceException.
			this.AddRange( value );
		}


        #region Access Methods
		#region Type Safe Access methods
		/// <summary>
		/// Indexer. We need to replace the base Indexer's return type.
		/// </summary>
		public SequenceItemDefinition this[ int index ] 
		{
			get 
			{
				// The cast throws InvalidCastException if an item of another type was stored
				// through the untyped list.
				return ( (SequenceItemDefinition) List[index] );
			}
			set 
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Add
		/// </summary>
		/// <param name="value">SequenceItem item to add</param>
		/// <returns></returns>
		public int Add( SequenceItemDefinition value )
		{
			return  List.Add(value);
		}

		/// <summary>
		/// AddRange from SequenceItem array
		/// </summary>
		public void AddRange( SequenceItemDefinition[] value )
		{
			for (int i = 0; (i < value.Length); i = (i + 1))
			{
				this.Add(value[i]);
			}
		}

		/// <summary>
		/// AddRange, from another ItemList
		/// </summary>
		public void AddRange( ItemList value )
		{
			for (int i = 0; (i < value.Count); i = (i + 1))
			{
				this.Add(value[i]);
			}
		}

		/// <summary>
		/// Determines if Collection contains the value.
		/// </summary>
		public bool Contains( SequenceItemDefinition value)
		{
			return  List.Contains( value );
		}

		/// <summary>
		/// Copies entire Collection to an array starting at the specified index of the target array.
		/// </summary>
		public void CopyTo( SequenceItemDefinition[] array, int index)
		{
			List.CopyTo( array, index );
		}
		
		/// <summary>
		/// Returns the index of the item.
		/// </summary>
		public int IndexOf( SequenceItemDefinition value )
		{
			return  List.IndexOf( value );
		}

		/// <summary>
		/// Inserts item at index.
		/// </summary>
		public void Insert( int index, SequenceItemDefinition value)
		{
			List.Insert( index, value);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the Collection.
		/// </summary>
		new public SequenceItemEnumerator GetEnumerator()
		{
			// Hides the base enumerator, so foreach over an ItemList variable yields
			// SequenceItemDefinition values. Code holding the list as IEnumerable still gets the
			// base enumerator.
			return new SequenceItemEnumerator( this );
		}

		/// <summary>
		/// Remove item from collection.
		/// </summary>
		public void Remove( SequenceItemDefinition value)
		{
			List.Remove( value );
		}
		
		/// <summary>
		/// Type-safe enumerator
		/// </summary>
		public class SequenceItemEnumerator : System.Collections.IEnumerator
		{
			private  System.Collections.IEnumerator baseEnumerator;
			private System.Collections.IEnumerable temp;
			
			/// <summary>
			/// Constructor
			/// </summary>
			public SequenceItemEnumerator(ItemList mappings)
			{
				// The cast to IEnumerable reaches the base enumerator. Calling GetEnumerator on
				// the list itself would return another typed enumerator instead.
				temp = ((System.Collections.IEnumerable)(mappings));
				baseEnumerator = temp.GetEnumerator();
			}
			
			/// <summary>
			/// Returns current item
			/// </summary>
			public SequenceItemDefinition Current
			{
				get
				{
					// A stored null comes back as null; an item of any other type throws
					// InvalidCastException.
					return ((SequenceItemDefinition)(baseEnumerator.Current));
				}
			}
			
			/// <summary>
			/// Returns current item
			/// </summary>
			object System.Collections.IEnumerator.Current
			{
				get
				{
					return baseEnumerator.Current;
				}
			}
			
			/// <summary>
			/// Gets next item
			/// </summary>
			public bool MoveNext()
			{
				return baseEnumerator.MoveNext();
			}
			
			/// <summary>
			/// Typed and interface members forward to one base enumerator, so mixing them moves a
			/// single shared position.
			/// </summary>
			bool System.Collections.IEnumerator.MoveNext()
			{
				return baseEnumerator.MoveNext();
			}
			
			/// <summary>
			/// Resets the collection
			/// </summary>
			public void Reset()
			{
				baseEnumerator.Reset();
			}
			
			void System.Collections.IEnumerator.Reset()
			{
				baseEnumerator.Reset();
			}
		}
		#endregion
        #endregion

    }
}
