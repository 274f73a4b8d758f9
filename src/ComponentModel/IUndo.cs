namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// The IUndo interface specifies interaction for classes that provide undo/redo
	/// capability for operations they provide.
	/// </summary>
	public interface IUndo
	{
		/// <summary>
		/// Get and set the undo action manager the object will use.
		/// </summary>
		UndoActionManager UndoActionManager {get; set;}
	}
}
