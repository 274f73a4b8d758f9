using System;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Event arguments for definition change event.
	/// </summary>
	public partial class DefinitionChangeEventArgs: EventArgs
	{
		/// <summary>
		/// All three values are set only in the constructor, so handlers see the change as it was
		/// when the event was raised.
		/// </summary>
		private ChangeCode m_change;
		private Definition m_def;
		/// <summary>
		/// The property name is stored as given, and the constructor accepts null.
		/// </summary>
		private string m_propertyName;
						
		/// <summary>
		/// The change code indicates how the definition was changed.
		/// </summary>
		public ChangeCode Change
		{
			get { return m_change; }
		}

		/// <summary>
		/// The definition that has changed.
		/// </summary>
		public Definition Definition
		{
			get { return m_def; }
		}

		/// <summary>
		/// The name of the property that was changed.
		/// </summary>
		public string PropertyName
		{
			get { return m_propertyName; }
		}

		#region Ctor

		/// <summary>
		/// Create with specified change code, definition, and property name.
		/// </summary>
		public DefinitionChangeEventArgs(ChangeCode change, Definition def, string propertyName)
		{			
			m_change = change;
			m_def = def;
			m_propertyName = propertyName;
		}
		#endregion
	}
}
