// Stand-in for the results-management library: the listeners that published results go to.
using System;
using System.Collections;

namespace Agilent.TMFramework.ResultsManagement
{
	/// <summary>
	/// The listeners that receive published results, each known by its name.
	/// </summary>
	/// <remarks>
	/// Listeners are added and removed by the host while the runtime thread publishes, so every
	/// member locks the collection.
	/// </remarks>
	public class ResultsListenerCollection
	{
		private ArrayList m_listeners = new ArrayList();

		internal ResultsListenerCollection()
		{
		}

		/// <summary>
		/// The number of listeners.
		/// </summary>
		public int Count
		{
			get
			{
				lock (m_listeners)
				{
					return m_listeners.Count;
				}
			}
		}

		/// <summary>
		/// Adds a listener.
		/// </summary>
		/// <param name="listener">The listener.</param>
		/// <exception cref="ArgumentException">A listener of the same name is already added.</exception>
		public void Add(ResultsListener listener)
		{
			lock (m_listeners)
			{
				if (IndexOf(listener.Name) >= 0)
				{
					throw new ArgumentException(string.Format(
						"A results listener named '{0}' is already added.", listener.Name), "listener");
				}
				m_listeners.Add(listener);
			}
		}

		/// <summary>
		/// Removes the listener of the given name; does nothing if there is none.
		/// </summary>
		/// <param name="name">The listener's name.</param>
		public void Remove(string name)
		{
			lock (m_listeners)
			{
				int index = IndexOf(name);
				if (index >= 0)
				{
					m_listeners.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Removes every listener.
		/// </summary>
		public void Clear()
		{
			lock (m_listeners)
			{
				m_listeners.Clear();
			}
		}

		/// <summary>
		/// The listeners as they are now, to publish to without holding the lock.
		/// </summary>
		internal ResultsListener[] ToArray()
		{
			lock (m_listeners)
			{
				return (ResultsListener[])m_listeners.ToArray(typeof(ResultsListener));
			}
		}

		private int IndexOf(string name)
		{
			for (int i = 0; i < m_listeners.Count; i++)
			{
				if (((ResultsListener)m_listeners[i]).Name == name)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
