using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.ResultsManagement;
using System.Security;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Implements an extended <see cref="TextBox"/>.  This text box supports alternate 
	/// name selection for particular symbols.
	/// </summary>
	public class TypingTextBox:TextBox
	{
		/// <summary>
		/// The text box's parent definition.
		/// </summary>
		private NamedDefinition	m_parentDefinition;

		/// <summary>
		/// Boolean flag that enables close this control when it loses focus.
		/// </summary>
		private bool m_closeOnLeave = true;

		/// <summary>
		/// The text box's typing state.
		/// </summary>
		private TypingState 	m_typingState;

		/// <summary>
		/// The width of the drop down text alternates dialog box.
		/// </summary>
		private int m_dropDownWidth = -1;

		/// <summary>
		/// Boolean flag indicating whether or not the underlying text should contain 
		/// a single reference.  When true the Keyboard typing alternate support will
		/// only replace the text location that was last inserted.  When false alternates
		/// are inserted to the right of any existing text.
		/// </summary>
		private bool 			m_singleReference;

		/// <summary>
		/// The drop down dialog that displays the reference alternates.
		/// </summary>
        private TextAlternateDialog m_alternatesDialog;

		/// <summary>
		/// Caches the parent form, this control is on.  Used to close the alternates dialog
		/// when the main form moves.
		/// </summary>
		private Control m_parentForm;
		/// <summary>
		/// Saved caret position where the reference being typed begins; -1 means none, and
		/// InsertText consumes it once and resets it to -1 so the next insert falls back to
		/// SelectionStart.
		/// </summary>
		private int m_referenceStart = -1;

		/// <summary>
		/// Gets or sets whether the alternates dialog closes when this control loses focus.
		/// </summary>
		public bool CloseOnLeave
		{
			get
			{
				return this.m_closeOnLeave;
			}
			set
			{
				this.m_closeOnLeave = value;
			}
		}

		/// <summary>
		/// Holds the typing text state
		/// </summary>
		public enum TypingState
		{
			/// <summary>
			/// Typing text, alternates box is not displayed.
			/// </summary>
			Text		= 0,

			/// <summary>
			/// Selecting a root reference from the alternates box.
			/// </summary>
			SelectingRoot	= 1,

			/// <summary>
			/// Selecting a child reference from the alternates box.
			/// </summary>
			SelectingChild	= 2
		}

		#region Events

		/// <summary>
		/// Represents the method that handles the TypingStateChanging events.
		/// </summary>
		public delegate void TypingStateChangingEventHandler(object sender, TypingStateChangingEventArgs e);

		/// <summary>
		/// Represents the event data for the TypingTextBox.TypingStateChanging event.
		/// </summary>
		public class TypingStateChangingEventArgs:EventArgs
		{ 
			private TypingState m_newState;
			private TypingState m_prevState;
		
			/// <summary>
			/// Creates a new TypingStateChangingEventArgs object.
			/// </summary>
			public TypingStateChangingEventArgs (TypingState newState, TypingState prevState)
			{
				m_newState = newState;
				m_prevState = prevState;
			}
			/// <summary>
			/// Gets the next state.
			/// </summary>
			public TypingState NewState
			{
				get
				{
						return m_newState;
				}
			}
			/// <summary>
			/// Gets the previous state.
			/// </summary>
			public TypingState PrevState
			{
					get
					{
						return m_prevState;
					}
			}
		}

		/// <summary>
		/// Occurs when the typing state has changed.
		/// </summary>
		public event TypingStateChangingEventHandler TypingStateChanging;

		/// <summary>
		/// Represents the method that handles the InsertingSymbol events.
		/// </summary>
		public delegate void InsertingSymbolEventHandler(object sender, InsertingSymbolEventArgs e);

		/// <summary>
		/// Represents the event data for the TypingTextBox.InsertingSymbol event.
		/// </summary>
		public class InsertingSymbolEventArgs:EventArgs
		{
			private string m_symbol;

			private TypingState m_state = TypingState.SelectingRoot;
			private int m_selectedIndex;
		
			/// <summary>
			/// Creates a new InsertingSymbolEventArgs object.
			/// </summary>
			public InsertingSymbolEventArgs (TypingState state, string symbol, int selectedIndex)
			{
				this.m_state = state;
				Symbol = symbol;
				this.m_selectedIndex = selectedIndex;
			}

			/// <summary>
			/// Gets the typing state.
			/// </summary>
			public TypingState State
			{
				get
				{
					return this.m_state;
				}
			}
			public string Symbol
			{
					get
					{
						return this.m_symbol;
					}
					set
					{
							if (value == null)
							{
									this.m_symbol = string.Empty;
							}
							else
							{
								this.m_symbol = value;
							}
					}
			}

			/// <summary>
			/// Gets the index of the selected alternate.
			/// </summary>
			public int SelectedIndex
			{
				get
				{
					return m_selectedIndex;
				}
			}

		}

		/// <summary>
		/// Occurs when a reference symbol is about to be inserted.
		/// </summary>
		public event InsertingSymbolEventHandler InsertingSymbol;

		/// <summary>
		/// Represents the method that handles the DisplayingAlternates events.
		/// </summary>
		public delegate void DisplayingAlternatesEventHandler(object sender, DisplayingAlternatesEventArgs e);

		/// <summary>
		/// Represents the event data for the TypingTextBox.DisplayingAlternates event.
		/// </summary>
		public class DisplayingAlternatesEventArgs:EventArgs
		{ 
			private TypingState m_state;
			private ListBox.ObjectCollection m_alternates;
		
			/// <summary>
			/// Creates a new DisplayingAlternatesEventArgs object.
			/// </summary>
			/// <param name="state">The state of the typing text box</param>
			/// <param name="alternates">The list collection of all the selections</param>
			public DisplayingAlternatesEventArgs (TypingState state, System.Windows.Forms.ListBox.ObjectCollection alternates)
			{
			  this.m_state = state;
			  this.m_alternates = alternates;
		  }

			/// <summary>
			/// Gets the typing state.
			/// </summary>
			public TypingState State
			{
				get
				{
					return this.m_state;
				}
			}

			/// <summary>
			/// Gets the collection of alternates that the user can select.
			/// </summary>
			public ListBox.ObjectCollection Alternates
			{
				get
				{
					return this.m_alternates;
				}
			}
		}

		/// <summary>
		/// Occurs when the alternates list is about to be displayed.
		/// </summary>
		public event DisplayingAlternatesEventHandler DisplayingAlternates;
		#endregion

		/// <summary>
		/// Initializes a new instance of the TypingTextBox class.
		/// </summary>
		public TypingTextBox()
		{
		}

		/// <summary>
		/// Gets or sets the parent <see cref="NamedDefinition"/> for this text box.  The 
		/// parent definition provides reference alternates to this text box.
		/// </summary>
		[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NamedDefinition ParentDefinition
		{
			get
			{
				return this.m_parentDefinition;
			}
			set
			{
				this.m_parentDefinition = value;
			}
		}

		/// <summary>
		/// Gets or sets the text box's typing state.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected TypingState State
		{
			get
			{
				return this.m_typingState;
			}
			set
			{
				// Handlers see the new state while m_typingState still holds the old one, so they
				// can compare both through the event args.
				if (TypingStateChanging != null)
				{
					  TypingStateChanging(this, new TypingStateChangingEventArgs(value,this.m_typingState));
				}
				this.m_typingState = value;
			}
		}

		/// <summary>
		/// Gets or sets whether or not the text alternates dialog appears.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DroppedDown
		{
			get
			{
				return (this.m_alternatesDialog != null);
			}
			set
			{
				if (value)
				{
					ChooseAlternates();
				}
				else
				{
					CloseAlternates();
				}
			}
		}

		/// <summary>
		/// Gets whether the object or property that the typing text points to has children
		/// references that can be displayed in an alternates dialog.
		/// </summary>
		[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HaveReferenceChildAlternates
		{
			get
			{
				// Looks at the end of the selection so a selected tail of the text counts as part
				// of the reference being inspected.
				string rootReference = GetRootReference(this.SelectionStart + this.SelectionLength);
				if (rootReference.Length > 0)
				{
					if (this.m_parentDefinition != null  &&  this.m_parentDefinition.Builder != null)
					{
						System.Type refType = this.m_parentDefinition.Builder.FindReferenceType(this.m_parentDefinition, rootReference);
						if (refType != null)
							return (refType.GetProperties().Length > 0);
					}
				}
				
				return false;
			}
		}

		/// <summary>
		/// Gets or sets whether the text box should treat its underlying text as a 
		/// single reference.
		/// </summary>
		/// <remarks>
		/// When true the text box will replace any existing text with new reference
		/// text.
		/// 
		/// When false the text box will insert new reference text after any existing
		/// text.
		/// </remarks>
		[DefaultValue(false)]
		public bool SingleReference
		{
			get
			{
				return this.m_singleReference;
			}
			set
			{
				this.m_singleReference = value;
			}
		}

		/// <summary>
		/// Gets or sets the width of the drop down text alternates dialog box.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DropDownWidth
		{
			get
			{
				return this.m_dropDownWidth;
			}
			set
			{
				if ((this.m_dropDownWidth != value)  &&  (this.m_alternatesDialog != null))
					this.m_alternatesDialog.Width = value;					

				this.m_dropDownWidth = value;
			}
		}

		/// <summary>
		/// Called when the control is left-clicked with the mouse.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			if (Selecting())
			{
				CloseAlternates();
		
			}
			base.OnClick (e);
		}

		/// <summary>
		/// Called to process a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message m, Keys keyData)
		{
			// Only key-down messages are routed to SpecialKeyDown; key-up and character messages
			// go straight to the base class.
			const int WM_KEYDOWN = 0x100;
			const int WM_SYSKEYDOWN = 0x104;

			if ((m.Msg == WM_KEYDOWN) || (m.Msg == WM_SYSKEYDOWN))
			{
				KeyEventArgs keyArgs = new KeyEventArgs(keyData);

				SpecialKeyDown(this, keyArgs);
				// Returning true stops the text box from acting on Escape, Tab or the arrow and
				// page keys while the list is open, so they drive the list instead.
				if (keyArgs.Handled)
					return true;
			}
				
			return base.ProcessCmdKey (ref m, keyData);
		}

		/// <summary>
		/// Called when a key is pressed.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Characters inside a double-quoted string never open, drive or close the alternates
			// list.
			if (!InQuote(this.SelectionStart))
			{
				switch (e.KeyChar)
				{
					case '@':
						if (ReferenceStart(this.SelectionStart))
						{
							State = TypingState.SelectingRoot;
							// In single-reference mode the '@' is swallowed, so the inserted
							// alternate supplies it instead of the typed character.
							if (SingleReference)
								e.Handled = true;

							// Under this branch the '@' has not been inserted yet, so
							// SelectionStart is where it would go and the chosen alternate
							// replaces from there.
							this.m_referenceStart = this.SelectionStart;

							DisplayRootAlternatives();
						}
						break;
					case '.':
						string refStr = GetRootReference(this.SelectionStart);
						if (refStr.Length > 0)
						{
							State = TypingState.SelectingChild;
							// Single-reference mode swallows the '.', and the alternates there are
							// full "root.child" names; otherwise the '.' is kept and the child
							// name goes just after it, hence the +1.
							if (SingleReference)
							{
								this.m_referenceStart = this.SelectionStart;
								e.Handled = true;
							}
							else
							{
								this.m_referenceStart = this.SelectionStart + 1;
							}
							DisplayChildAlternatives();
						}
						break;
					case (char)13:
						if (Selecting())
						{
							e.Handled = true;
							InsertSymbol(this.m_alternatesDialog.Text);
						}
						break;
					// Character 8 arrives after nothing has been deleted yet, so prevIndex is the
					// character about to be removed.
					case (char)8:  //Backspace (BS) char
						if (Selecting())
						{
							int prevIndex = this.SelectionStart - 1;
							if ( (prevIndex >= 0)  && (prevIndex < this.Text.Length))
							{
								// Deleting the '@' or '.' that opened the list removes the
								// reference start, so the list closes.
								if( (this.Text[prevIndex] == '.') || (this.Text[prevIndex]== '@'))
								{
									CloseAlternates();
								}
								else
								{
									// Takes the name before the deleted character and drops the
									// lastChar argument again, leaving the name as it will read
									// after the backspace; for "@Ste" this yields "@St".
									string localName = LocalName(prevIndex-1, ' ');
									if (localName.Length > 0)
									{
										localName = localName.Substring(0, localName.Length-1);
										int index = this.m_alternatesDialog.FindString(localName, -1);
										
										if (index >= 0)
										{
											this.m_alternatesDialog.SelectedIndex = index;
										}
									}
								}
							}
						}
						break;
					default:  // Typing local or full name
						if (Selecting())
						{
							if (IsLocalNameChar(e.KeyChar))
							{
								// The list is searched with the name as it will read once this key
								// is applied, because the character is not yet in Text.
								string localName = LocalName(this.SelectionStart, e.KeyChar);
								int index = this.m_alternatesDialog.FindString(localName, -1);

								if (index >= 0)
								{
									this.m_alternatesDialog.SelectedIndex = index;
								}
							}
							else
							{
								// Any character that cannot be part of a name, such as a space,
								// ends selection and closes the list.
								State = TypingState.Text;
								CloseAlternates();

							}
						}
						break;
				}
			}
			base.OnKeyPress(e);
		}

		/// <summary>
		/// Called when the control loses input focus.
		/// </summary>
		protected override void OnLeave(EventArgs e)
		{
			if (m_closeOnLeave)
				CloseAlternates();

			base.OnLeave (e);
		}

		/// <summary>
		/// Called when the control is being disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.m_alternatesDialog != null)
				CloseAlternates();

			base.Dispose (disposing);
		}

		/// <summary>
		/// Chooses the drop down list of alternate text to be displayed to user.
		/// </summary>
		/// <remarks><para>If the SelectionStart position contains a already
		/// reference name the drop down will display the child subnames
		/// for the reference names.</para>
		/// <para>If the SelectionStart is at the end of the text box  or in the
		/// middle of the text box they will be displayed the top level alternate
		/// names.</para></remarks>
		private void ChooseAlternates()
		{
			string rootReference = GetRootReference(this.SelectionStart + this.SelectionLength);
			int startPos = this.SelectionStart;
			// A start saved by an earlier list that closed without an insert is dropped.
			this.m_referenceStart = -1;

			if (SingleReference)
				startPos = 0;

			// In single-reference mode a reference with no child properties shows the root list
			// again, so the whole reference can be replaced.
			if ((rootReference.Length == 0) || (SingleReference && (!HaveReferenceChildAlternates)))
			{  // Typing a root reference
				DisplayRootAlternatives();
				// DisplayAlternates drops the dialog when there are no items, so '@' is inserted
				// and state changed only if the list actually showed.
				if (DroppedDown)
				{
					// InsertText has no saved start yet at this point and so inserts at the caret;
					// the start is saved only afterwards, for the later symbol insert.
					if (!SingleReference)
						InsertText("@");

					this.m_referenceStart = startPos;

					State = TypingState.SelectingRoot;
				}
			}
			else if (HaveReferenceChildAlternates)
			{  // Typing a child reference
				if (!SingleReference)
				{
					InsertText(".");
					// Saved start is just past the inserted '.', so the chosen child name follows
					// it.
					startPos = this.SelectionStart;
				}
				this.m_referenceStart = startPos;
				State = TypingState.SelectingChild;
				DisplayChildAlternatives();
			}

		}

		/// <summary>
		/// Event handler for special keys.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">A <see cref="KeyEventArgs"/> object.</param>
		private void SpecialKeyDown(object sender, KeyEventArgs e)
		{
			if (Selecting())
			{
				if (e.KeyCode == Keys.Escape)
				{
					State = TypingState.Text;
					e.Handled = true;
					CloseAlternates();
				}
				else if (e.KeyCode == Keys.Tab)
				{
					if (this.m_alternatesDialog != null)
					{
						e.Handled = true;
						InsertSymbol(this.m_alternatesDialog.Text);
					}
				}
				else if (e.KeyCode == Keys.Down)
				{
					e.Handled = true;
					if (this.m_alternatesDialog != null)
						this.m_alternatesDialog.MoveDown();
				}
				else if (e.KeyCode == Keys.Up)
				{
					e.Handled = true;
					if (this.m_alternatesDialog != null)
						this.m_alternatesDialog.MoveUp();
				}
				else if (e.KeyCode == Keys.PageDown)
				{
					e.Handled = true;
					if (this.m_alternatesDialog != null)
						this.m_alternatesDialog.PageDown();
				}
				else if (e.KeyCode == Keys.PageUp)
				{
					e.Handled = true;
					if (this.m_alternatesDialog != null)
						this.m_alternatesDialog.PageUp();
				}
			}
		}
		
		/// <summary>
		/// Finds the current cursor or character insert location.
		/// </summary>
		private int CursorLocation()
		{
			// Returns the insertion point only, ignoring any selection length.
			return this.SelectionStart;
		}

		/// <summary>
		/// Determines if the given character position is within a character double quote.
		/// </summary>
		private bool InQuote(int position)
		{
			bool inQuote = false;

			// Clamps the position so the scan never reads past the end of Text; an even count of
			// '"' before the position means outside quotes.
			if (position > this.Text.Length)
				position = this.Text.Length;

			if (position <= 0)
				return false;
			

			for (int index=0; index<position; index++)
			{
				if (this.Text[index] == '"')
					inQuote = !inQuote;
			}

			return inQuote;
		}

		/// <summary>
		/// Determines if the characters are valid for naming an identifier.
		/// </summary>
		private bool IsLocalNameChar(char ch)
		{
			if (char.IsLetterOrDigit(ch))
			{
				return true;
			}
			else if ((ch == '@') || (ch == '_'))
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Determines if the characters are valid for naming a full identifier.
		/// </summary>
		private bool IsFullNameChar(char ch)
		{			
			return IsLocalNameChar(ch) || (ch == '.');
		}

		/// <summary>
		/// Determines if the character position represents the beginning of a reference.
		/// </summary>
		private string GetRootReference(int position)
		{
			string	rootRef = string.Empty;
			int index;

			if (position <= 0)
				return string.Empty;

			if (InQuote(position))
				return string.Empty;

			if (position > this.Text.Length)
				position = this.Text.Length;

			// A trailing '.' is skipped so "@Step1." yields the root "@Step1"; for "x +
			// @Step1.time" at the end the scan yields "@Step1.time".
			index = position-1;

			// is the last char a period? (and backup past it if it is)
			if (this.Text[index] == '.')
			{
				index--;
				position--;
			}

			// find native type reference
			while (index >= 0 && IsFullNameChar(this.Text[index]))
			{
				index--;
			}
			// Do not include the first character if it is not valid
			// native type reference.
			if ((index < 0 || (! IsFullNameChar(this.Text[index]))))
				index++;

			rootRef = this.Text.Substring(index, position-index);

			// is there a root reference?
			if (rootRef.Length > 0  &&  rootRef[0] != '@')
			{
				return string.Empty;
			}
			return rootRef;
		}

		/// <summary>
		/// Determines if the character position is a possible start of a reference.
		/// </summary>
		private bool ReferenceStart(int position)
		{
			if (position < 0)
				return false;
			if (InQuote(position))
				return false;

			if (position > this.Text.Length)
				return false;

			// Already typing a reference, don't allow another one
			if ((this.Text.Length > this.SelectionLength) && SingleReference)
				return false;

			// A reference may only start at the beginning of the text or after a character that
			// cannot belong to a name, so '@' inside "a@b" does not open the list.
			return (position == 0) || (!IsFullNameChar(this.Text[position-1]));
		}

		/// <summary>
		/// Determines if any text is being selected by navigating through 
		/// the drop down alternates dialog.
		/// </summary>
		private bool Selecting()
		{
			return (this.State == TypingState.SelectingRoot || this.State == TypingState.SelectingChild);
		}

		/// <summary>
		/// Inserts the given text at the current insertion point.
		/// </summary>
		private void InsertText(string text)
		{
			InsertText(text,false);
		}

		/// <summary>
		/// Inserts the given text at the current insertion point.
		/// </summary>
		private void InsertText(string text, bool afterSelectedText)
		{
			int start = this.SelectionStart;

			// check if a save position was saved,
			// it should be the beginning of the name.
			if (this.m_referenceStart >= 0)
			{
				// The saved reference start wins over the caret, and is cleared so it applies to
				// one insert only.
				start = this.m_referenceStart;
				this.m_referenceStart = -1;
			}

			if (start > this.Text.Length)
				start = this.Text.Length;

			// Text from start up to the selection end is dropped and replaced; with "@St" typed
			// after a saved start of 0, inserting "@Step1" gives "@Step1".
			string newText = this.Text.Substring(0,start);

			int selPos = newText.Length + text.Length;
			int selLength = 0;

			// Replacing selected text with typing alternate insert
			if (afterSelectedText)
			{
				// This path keeps the selected text before the insert and selects both the kept
				// text and the insert.
				selPos = this.SelectionStart;
				selLength = this.SelectionLength + text.Length;
				newText += this.Text.Substring(this.SelectionStart, this.SelectionLength);
			}

			// Insert typing alternate text
			newText += text;

			// Continue the rest of text if there is anymore?
			int continuePos = this.SelectionStart + this.SelectionLength;
			if (continuePos < this.Text.Length)
				newText += this.Text.Substring(continuePos);

			this.Text = newText;
			this.SelectionStart = selPos;
			this.SelectionLength = selLength;
		}

		/// <summary>
		/// Raises the InsertingSymbol event, then inserts the resulting symbol and
		/// closes the alternates dialog.
		/// </summary>
		private void InsertSymbol(string symbol)
		{
			// Handlers may replace the symbol; a null replacement becomes an empty string through
			// the Symbol setter.
			if (this.InsertingSymbol != null)
			{
				InsertingSymbolEventArgs eventArgs;

				eventArgs = new InsertingSymbolEventArgs(State, this.m_alternatesDialog.Text,
										this.m_alternatesDialog.SelectedIndex);
						 
				InsertingSymbol(this, eventArgs);
				symbol = eventArgs.Symbol;
			}

			// A symbol equal to the dialog's type name means no text is inserted, but the list
			// still closes.
			if (symbol != typeof(TextAlternateDialog).Name)
				InsertText(symbol);
			
			State = TypingState.Text;
			CloseAlternates();
		}
		
		/// <summary>
		/// Determines the current local name, the insertion point letter added to that name.
		/// </summary>
		/// <remarks>
		/// Finds all the characters prior to the position, backward from the position
		/// to form the local name.
		/// </remarks>
		private string LocalName(int position, char lastChar)
		{
			if (position < 0)
				return string.Empty;

			if (InQuote(position))
				return string.Empty;

			if (position > this.Text.Length)
				position = this.Text.Length;

			int index = position-1;

			// find starting position
			while (index >= 0 && IsLocalNameChar(this.Text[index]))
			{
				if (this.Text[index] == '.')
					break;
				
				index--;
			}

			if (index < 0)
				index = 0;
			else
				index++;
		
			// lastChar is appended so the result is the name as it will read after the pending
			// keystroke. In single-reference mode the typed '@' was swallowed, so it is put back
			// in front of a root name, as every root alternate starts with it.
			string prefix = (SingleReference && State == TypingState.SelectingRoot) ? "@" : string.Empty;
			return prefix + this.Text.Substring(index, position-index) + lastChar;

		}

		/// <summary>
		/// Displays a drop down list of possible alternate text.
		/// </summary>
		private void DisplayAlternates()
		{
			if (this.m_alternatesDialog != null)
			{
				// Subscribed every time the list is shown; CloseAlternates removes one
				// subscription when the dialog goes.
				this.m_alternatesDialog.SelectedValueChanged += new EventHandler(m_alternatesDialog_SelectedValueChanged);

				if (DisplayingAlternates != null)
				{
					// Handlers may add or remove items before the count check, so they can keep
					// the list from showing.
					DisplayingAlternates(this, new DisplayingAlternatesEventArgs(this.State, this.m_alternatesDialog.Items));
				}

				if (this.m_alternatesDialog.Items.Count > 0)
				{   // Initialize Text Alternate Dialog
					// Placed just below the text box, one pixel left, in screen coordinates since
					// the dialog is a separate window.
					Point textEditPoint = new Point(-1, this.Height);
					this.m_alternatesDialog.Location = this.PointToScreen(textEditPoint);

					if (this.DropDownWidth == -1)
						this.m_alternatesDialog.Width = this.Width;
					else
						this.m_alternatesDialog.Width = this.DropDownWidth;

					this.m_alternatesDialog.Show();
					// Focus goes back to the text box so typing keeps going to it while the list
					// is visible.
					this.Focus();

					this.m_parentForm = this.TopLevelControl;
					if (this.m_parentForm is Form)
						this.m_parentForm.Move += new EventHandler(CloseAlternates);
				}
				else
				{
					this.m_alternatesDialog.Close();
					this.m_alternatesDialog = null;
					State = TypingState.Text;
				}
			}
			else
				State = TypingState.Text;
		}

		private void m_alternatesDialog_SelectedValueChanged(object sender, EventArgs e)
		{
			// A selection change while the text box lacks focus came from the user using the list
			// itself, so it inserts at once; changes made by typing happen while focused and only
			// move the highlight.
			if (Selecting() && !this.Focused)
				InsertSymbol(this.m_alternatesDialog.Text);
		}

		private void CloseAlternates(Object sender, EventArgs e)
		{
			if (this.m_alternatesDialog == null)
				return;

			CloseAlternates();
		}

		/// <summary>
		/// Closes the alternates dialog if its opened, event..
		/// </summary>
		private void CloseAlternates()
		{
			if (this.m_alternatesDialog != null)
			{
				if (this.m_parentForm is Form)
					this.m_parentForm.Move -= new EventHandler(CloseAlternates);

				this.m_alternatesDialog.SelectedValueChanged -= new EventHandler(m_alternatesDialog_SelectedValueChanged);
				this.m_alternatesDialog.Close();
				this.m_alternatesDialog = null;
			}
			// The state is reset even when no dialog was open.
			State = TypingState.Text;

		}

		/// <summary>
		/// Displays the top level reference alternates (@..., <see cref="NamedDefinition"/>,
		/// <see cref="SequenceItemDefinition"/>, and property).
		/// </summary>
		private void DisplayRootAlternatives()
		{
			if (this.m_alternatesDialog == null)
			{
				this.m_alternatesDialog = new TextAlternateDialog();
			}

			this.m_alternatesDialog.Items.Clear();
			if (this.m_parentDefinition != null  &&  this.m_parentDefinition.Builder != null)
			{
				System.Collections.ICollection referenceNames = this.m_parentDefinition.Builder.Property.
										GetMergedReferenceAlternates(this.m_parentDefinition, false, ReferenceDirection.In);
				foreach (object item in referenceNames)
				{
					this.m_alternatesDialog.Items.Add(item);
				}
			}

			DisplayAlternates();
		}

		/// <summary>
		/// Displays the child reference names.
		/// </summary>
		private void DisplayChildAlternatives()
		{
			if (this.m_alternatesDialog == null)
			{
				this.m_alternatesDialog = new TextAlternateDialog();
			}
			
			if (SingleReference)
			{
				DisplayRootAndChildAlternatives();
				return;
			}

			this.m_alternatesDialog.Items.Clear();

			string rootReference = GetRootReference(this.SelectionStart);

			AddChildAlternates(rootReference, false);

			DisplayAlternates();		
		}

		/// <summary>
		///	Display root and child alternates in a single reference environment.
		/// </summary>
		private void DisplayRootAndChildAlternatives()
		{
			if (this.m_alternatesDialog == null)
			{
				this.m_alternatesDialog = new TextAlternateDialog();
			}

			this.m_alternatesDialog.Items.Clear();

			string rootReference = GetRootReference(this.SelectionStart + this.SelectionLength);
			int	selectIndex = 0;

			// Add the root references with child names at the end.

			if ((rootReference != string.Empty) && (this.m_parentDefinition != null ) && (this.m_parentDefinition.Builder != null))
			{
				System.Collections.ICollection referenceNames = this.m_parentDefinition.Builder.Property.
					GetMergedReferenceAlternates(this.m_parentDefinition, false, ReferenceDirection.In);
				// In single-reference mode every root is followed right after the matching one by
				// the current reference (if it differs) and its "root.child" names, so they sit
				// beside their root in the list.
				foreach (string item in referenceNames)
				{
					int referenceIndex = this.m_alternatesDialog.Items.Add(item);

					if (IsReferenceRoot(item, rootReference))
					{
						selectIndex = referenceIndex;

						if (!rootReference.Equals(item))
						  selectIndex = this.m_alternatesDialog.Items.Add(rootReference);
						AddChildAlternates(rootReference, true);
					}
				}
			}

			DisplayAlternates();

			// DisplayAlternates may have set the dialog to null when the list was empty, hence the
			// check.
			if (this.m_alternatesDialog != null)
				this.m_alternatesDialog.SelectedIndex = selectIndex;

			// Search backward for '@' character
			int start = this.m_referenceStart - rootReference.Length;
			if (start >= 0)
			{
				this.SelectionStart = start;
				this.SelectionLength = this.m_referenceStart + 1;
				this.m_referenceStart = this.SelectionStart;
			}
		}

		/// <summary>
		/// Adds child names of an object or other non-node in the sequence.
		/// </summary>
		/// <param name="refName">The parent reference object for which the child references will be retrieved.</param>
		/// <param name="useRefNamePrefix">
		/// If true adds a parent@object e.g. Command.MinimumValue,  
		/// else adds child e.g. Command.MinimumValue  At end of text box
		/// this will add the child names at some top level below
		/// that level.  False is for non-limit checkers computed or 
		/// non-limitCheckers <see cref="DataItemDefinition"/>.
		/// </param>
		/// <remarks> Gets the sequence item's argument lists to display
		/// into the alternatesDialog.
		/// name@Testname1.time, where Time is the child reference.
		/// </remarks>
		/// <seealso cref="TypingTextBox.DisplayChildAlternatives"/>
		private void AddChildAlternates(string refName, bool useRefNamePrefix)
		{
			if ((refName != string.Empty) &&(this.m_parentDefinition != null ) && (this.m_parentDefinition.Builder != null))
			{
				NamedDefinition refDef = this.m_parentDefinition.Builder.FindReferenceDefinition(this.m_parentDefinition, refName);

				// A flow-control definition is resolved again as a sequence item so its argument
				// list can be offered.
				if (refDef is FlowControlDefinition)
					refDef = this.m_parentDefinition.Builder.FindSequenceItemReferenceDefinition(this.m_parentDefinition, refName);

				if (refDef is SequenceItemDefinition)
				{	
					NamedValueList argumentValues = this.m_parentDefinition.Builder.SequenceItem.
																GetArgumentList(refDef as SequenceItemDefinition);
					if (argumentValues != null)
					{
						foreach (NamedValue nameValue in argumentValues)
						{
						  // With the prefix each entry is "root.child", as the single-reference
						  // list needs; without it the bare child name follows an already typed
						  // '.'.
						  if (useRefNamePrefix)
                            this.m_alternatesDialog.Items.Add(refName + '.' + nameValue.Name);
						  else
                            this.m_alternatesDialog.Items.Add(nameValue.Name);
						}
					}
				}
				else
				{
					System.Type refType = this.m_parentDefinition.Builder.FindReferenceType(this.m_parentDefinition, refName);
					if (refType != null)
					{
						foreach (System.Reflection.PropertyInfo member in refType.GetProperties())
						{
							if (useRefNamePrefix)
								this.m_alternatesDialog.Items.Add(refName + '.'+ member.Name);
							else
								this.m_alternatesDialog.Items.Add(member.Name);
						}
					}
				}
			}

		}
		/// <summary>
		/// Determines if the rootReferenceName is a root reference to the full referenceName.
		/// </summary>
		/// <remarks>Returns true a rootreference e.g.
		/// "@Step1" where referenceName  = "@Step1.time"</remarks>
		private bool IsReferenceRoot(string rootReferenceName, string referenceName)
		{
			// exact reference match
			if (rootReferenceName == referenceName)
				return true;
			
			// A longer name counts only if the next character is '.', so "@Step1" is a root of
			// "@Step1.time" but not of "@Step10".
			int startPos = rootReferenceName.Length;

			if (referenceName.StartsWith(rootReferenceName)  &&  referenceName.Length > startPos)
			{
				if (referenceName[startPos] == '.')
					return true;
			}
			return false;
		}

	}
}
