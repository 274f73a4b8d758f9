#region Using Directives
using System.ComponentModel;
#endregion

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Control applied to user interface controls to provide callback information for Sequence Editing support.
	/// </summary>
	public interface ISequenceGuiControl
	{
		/// <summary> The helper object which provides the sequence editing controller object. </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		SequenceGuiHelper Helper {set;}
	}
}
