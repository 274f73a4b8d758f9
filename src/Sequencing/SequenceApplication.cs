/*
 * Gives callers a view of one running sequence, built around a single SequenceRuntime. Because
 * both classes derive from MarshalByRefObject, other application domains reach them by reference.
 * AppRuntime reads live counters and locators from the root each time they are asked for, and
 * falls back to 0 or an empty string when there is no root. AppEnvironment stores station,
 * operator and unit identifiers that callers set. It also shows message boxes, moving onto the UI
 * thread of a registered top-level control when needed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid expand Runtime and Environment into their
	/// members.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class SequenceApplication : MarshalByRefObject
	{
        private SequenceRuntime m_root;
        private AppRuntime      m_runtime;
        private AppEnvironment  m_environment;

        /// <summary>
        /// root may be null, since the nested views check for it themselves. Both views are created
        /// once here, so Runtime and Environment return the same instances on every call.
        /// </summary>
        public SequenceApplication(SequenceRuntime root)
        {
            m_root = root;
            m_runtime = new AppRuntime(root);
            m_environment = new AppEnvironment(root);
        }

        /// <summary>
        /// A null lease means the remoting lifetime never expires, so proxies held by other domains
        /// keep working after idle periods.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // return null indicates infinite lifetime
            return null;
        }

        public AppRuntime Runtime
        {
            get
            {
                return m_runtime;
            }
        }

        public AppEnvironment Environment
        {
            get
            {
                return m_environment;
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public sealed class AppRuntime : MarshalByRefObject
        {
            private SequenceRuntime m_root;

            public AppRuntime(SequenceRuntime root)
            {
                m_root = root;
            }

            /// <summary>
            /// Each counter is read from the root at call time with no caching, so two reads during
            /// a run can differ. With no root, every counter reports 0.
            /// </summary>
            public int RunCount
            {
                get
                {
                    if (m_root != null)
                    {
                        return m_root.RunCount;
                    }
                    return 0;
                }
            }

            public int PassingItems
            {
                get
                {
                    if (m_root != null)
                    {
                        return m_root.PassingItems;
                    }
                    return 0;
                }
            }

            public int FailingItems
            {
                get
                {
                    if (m_root != null)
                    {
                        return m_root.FailingItems;
                    }
                    return 0;
                }
            }

            public int CompletedItems
            {
                get
                {
                    if (m_root != null)
                    {
                        return m_root.CompletedItems;
                    }
                    return 0;
                }
            }

            public string LastFailingLocator
            {
                get
                {
                    if (m_root != null)
                    {
                        return m_root.LastFailingLocator;
                    }
                    return string.Empty;
                }
            }

            public string FirstErrorLocator
            {
                get
                {
                    if (m_root != null)
                    {
                        return m_root.FirstErrorLocator;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Each link in the chain is checked, so an idle runtime with no current item yields an
            /// empty string instead of throwing.
            /// </summary>
            public string CurrentSequenceItemLocator
            {
                get
                {
                    if (m_root != null && m_root.CurrentSequenceItem != null && m_root.CurrentSequenceItem.Locator != null)
                    {
                        return m_root.CurrentSequenceItem.Locator;
                    }
                    return string.Empty;
                }
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public sealed class AppEnvironment : MarshalByRefObject
        {
            private SequenceRuntime m_root;
            /// <summary>
            /// The identifier fields start as empty strings, so getters return "" until a caller
            /// sets them. A null assigned later is stored as null.
            /// </summary>
            private string m_operatorID = string.Empty;
            private string m_testStationID = string.Empty;
            private string m_uutID = string.Empty;
            private string m_uutTypeID = string.Empty;
            private string m_fixtureID = string.Empty;
            private string m_sequenceFileName = string.Empty;
            private string m_sequenceName = string.Empty;
            private Control m_topLevelControl;

            public AppEnvironment(SequenceRuntime root)
            {
                m_root = root;
            }

            public string OperatorID
            {
                get
                {
                    return m_operatorID;
                }

                set
                {
                    m_operatorID = value;
                }
            }

            public string TestStationID
            {
                get
                {
                    return m_testStationID;
                }

                set
                {
                    m_testStationID = value;
                }
            }

            public string UutID
            {
                get
                {
                    return m_uutID;
                }

                set
                {
                    m_uutID = value;
                }
            }

            public string UutTypeID
            {
                get
                {
                    return m_uutTypeID;
                }

                set
                {
                    m_uutTypeID = value;
                }
            }

            public string FixtureID
            {
                get
                {
                    return m_fixtureID;
                }

                set
                {
                    m_fixtureID = value;
                }
            }

            public string SequenceFileName
            {
                get
                {
                    return m_sequenceFileName;
                }

                set
                {
                    m_sequenceFileName = value;
                }
            }

            /// <summary>
            /// The definition's Name wins whenever the root and its Definition both exist. The
            /// stored value is only returned when either one is null, so the setter has no visible
            /// effect while a definition is loaded.
            /// </summary>
            public string SequenceName
            {
                get
                {
                    if (m_root != null && m_root.Definition != null)
                    {
                        return m_root.Definition.Name;
                    }
                    return m_sequenceName;
                }
                set
                {
                    m_sequenceName = value;
                }
            }

            /// <summary>
            /// This property is write-only and is read only by ShowMessage, which uses it as both
            /// the owner window and the thread to marshal onto.
            /// </summary>
            public Control TopLevelControl
            {
                set
                {
                    m_topLevelControl = value;
                }
            }

            /// <summary>
            /// These overloads default to an empty caption and an OK button, and they discard the
            /// dialog result.
            /// </summary>
            public void ShowMessage(string message)
            {
                ShowMessage(message, string.Empty, MessageBoxButtons.OK);
            }

            public void ShowMessage(string message, string caption)
            {
                ShowMessage(message, caption, MessageBoxButtons.OK);
            }

            /// <summary>
            /// Example: called from a worker thread with a control set, InvokeRequired is true.
            /// Invoke then reruns this overload on the UI thread, where InvokeRequired is false, so
            /// the box is shown owned by the control. The boxed result comes back through Invoke
            /// and is cast. With no control set, an unowned box is shown on the calling thread.
            /// </summary>
            public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
            {
                if (m_topLevelControl != null)
                {
                    if (m_topLevelControl.InvokeRequired)
                    {
                        return (DialogResult)m_topLevelControl.Invoke(new ShowMessageDelegate(ShowMessage), new object[] { message, caption, buttons });
                    }

                    return MessageBox.Show(m_topLevelControl, message, caption, buttons);
                }

                return MessageBox.Show(message, caption, buttons);
            }
        }
        /// <summary>
        /// This signature matches only the three-argument ShowMessage overload, so the method group
        /// binds to it when building the delegate for Invoke.
        /// </summary>
        internal delegate DialogResult ShowMessageDelegate(string message, string caption, MessageBoxButtons buttons);
    }
}
