using System;
using System.ComponentModel;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Base of the framework components: a <see cref="Component"/> with a locator, a reporting name
	/// and a container of its own child components.
	/// </summary>
	/// <remarks>
	/// The constructors call the virtual <see cref="InitializeProperties"/>. A derived class whose
	/// override needs its own fields initialized calls it again from its own constructor.
	/// </remarks>
	public class TmComponent : Component, ITmComponent
	{
		/// <summary>
		/// Null until set or until InitializeProperties gives it the type name.
		/// </summary>
		private string m_locator;
		private string m_reportingName;
		/// <summary>
		/// Children added by the component itself; removed when this component is disposed.
		/// </summary>
		private Container m_components = new Container();

		#region Construction

		/// <summary>
		/// Creates the component and initializes its properties.
		/// </summary>
		public TmComponent()
		{
			InitializeProperties();
		}

		/// <summary>
		/// Creates the component, adds it to a container and initializes its properties.
		/// </summary>
		/// <param name="container">The container that the component joins.</param>
		public TmComponent(IContainer container)
		{
			if (container != null)
				container.Add(this);

			InitializeProperties();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// The path that identifies this component in the results. Defaults to the type name.
		/// </summary>
		public string Locator
		{
			get { return m_locator; }
			set { m_locator = value; }
		}

		/// <summary>
		/// The name under which the component reports its results. Defaults to the type name.
		/// </summary>
		public string ReportingName
		{
			get { return m_reportingName; }
			set { m_reportingName = value; }
		}

		/// <summary>
		/// The child components of this component.
		/// </summary>
		public Container Components
		{
			get { return m_components; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns the component to its initial state. A plain component holds no run state, so
		/// this does nothing here.
		/// </summary>
		public virtual void Clear()
		{
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Gives the properties that are still unset their defaults: the locator and the reporting
		/// name take the type name.
		/// </summary>
		protected virtual void InitializeProperties()
		{
			if (m_locator == null)
				m_locator = GetType().Name;

			if (m_reportingName == null)
				m_reportingName = GetType().Name;
		}

		/// <summary>
		/// Removes every child from <see cref="Components"/>. The children are not disposed: some
		/// of them are values that belong to others (the variables of a sequence).
		/// </summary>
		protected void RemoveComponents()
		{
			IComponent[] children = new IComponent[m_components.Components.Count];
			m_components.Components.CopyTo(children, 0);

			foreach (IComponent child in children)
				m_components.Remove(child);
		}

		/// <summary>
		/// Lets go of the child components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				RemoveComponents();

			base.Dispose(disposing);
		}

		#endregion
	}
}
