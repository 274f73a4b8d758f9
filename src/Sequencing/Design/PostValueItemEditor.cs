using System;
using Agilent.TMFramework.ComponentModel.LimitCheckers;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The editor of the "Result Publish" kind: a limit check item whose new items only save
	/// (publish) their value, without checking it.
	/// </summary>
	public class PostValueItemEditor : LimitCheckItemEditor
	{
		/// <summary>
		/// Creates a new limit check item set to save its value only.
		/// </summary>
		/// <param name="kind">Kind of the new object.</param>
		/// <param name="proposedIndex">Index of the new sequence item</param>
		public override object CreateNewSelectedObject( SequenceContentKind kind, int proposedIndex )
		{
			SequenceItemDefinition newObject = (SequenceItemDefinition) base.CreateNewSelectedObject( kind, proposedIndex );
			((NamedValue) newObject.Properties.Find( "ComparisonType" )).SetValue( TwoSidedComparisonType.Save_Only );
			SelectedObject = newObject;
			return newObject;
		}

		/// <summary>
		/// Dialog mode starts a new item as save-only.
		/// </summary>
		protected override bool CheckingDefault()
		{
			return false;
		}
	}
}
