using System;

namespace Agilent.TMFramework.Sequencing.Design
{
    /// <summary>
    /// Event delegate type used to signal a definition change event.
    /// </summary>
    public delegate void DefinitionChangeEventHandler(object sender, DefinitionChangeEventArgs data);

    /// <summary>
    /// <see cref="EventArgs"/> subclass to support <see cref="Editor.DefinitionChanged"/> event.
    /// </summary>
    [Serializable]
    public partial class DefinitionChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="definitionChanged">The <see cref="Sequencing.Definition"/> that was changed.</param>
        /// <param name="changeCode">The <see cref="ChangeCode"/> that indicates what information is changing.</param>
        public DefinitionChangeEventArgs(Definition definitionChanged, ChangeCode changeCode)
        {
            // Both values are stored as given, with no null check, and cannot change after
            // construction.
            m_definitionChanged = definitionChanged;
            m_changeCode = changeCode;
        }

        /// <summary>
        /// Because the class is Serializable, serializing an instance also serializes this
        /// Definition, which must be serializable itself.
        /// </summary>
        private Definition m_definitionChanged;
        private ChangeCode m_changeCode;

        /// <summary>
        /// The <see cref="Sequencing.Definition"/> being changeed.
        /// </summary>
        public Definition DefinitionChanged
        {
            get { return m_definitionChanged; }
        }

        /// <summary>
        /// The <see cref="ChangeCode"/> that indicates what type of information is changing with respect
        /// to the <see cref="DefinitionChanged"/>
        /// </summary>
        public ChangeCode ChangeCode
        {
            get { return m_changeCode; }
        }
    }
}
