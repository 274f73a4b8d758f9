/*
 * Holds one mutable sequence entry with plain get/set properties and no validation. ID and
 * ParentID are bare integers: nothing checks that a parent with that ID exists. The remaining
 * properties carry display text, selection, an image index and an untyped item object.
 */
namespace Agilent.TMFramework.Sequencing.Design
{
	public class SequenceNode
	{
		private int m_ID;
		private int m_parentID;
		private bool m_selected;
		private ResultsUsed m_resultsUsed;
		/// <summary>
		/// Text fields start as empty strings, so unset names and summaries read as "" rather than
		/// null.
		/// </summary>
		private string m_Name = "";
		private string m_itemSummary = "";
		/// <summary>
		/// Untyped, so callers must cast it to whatever item kind they stored.
		/// </summary>
		private object m_seqItem;
		private int m_imageIndex;
		private string m_problemDescription = string.Empty;

		/// <summary>
		/// Leaves the IDs and image index at 0, Selected false and ResultsUsed at its default
		/// value.
		/// </summary>
		public SequenceNode()
		{
		}
		#region Public Properties

		public int ID
		{
			set{ m_ID = value;}
			get{ return m_ID;}
		}
		public int ParentID
		{
			set{ m_parentID = value;}
			get{ return m_parentID;}
		}
		public string Name
		{
			get{ return m_Name; }
			set{ m_Name = value; }
		}
		public bool Selected
		{
			get {return m_selected;}
			set {m_selected = value;}
		}
		public ResultsUsed ResultsUsed
		{
			get {return m_resultsUsed;}
			set {m_resultsUsed = value;}
		}

		public string ItemSummary
		{
			get {return m_itemSummary;}
			set {m_itemSummary = value;}
		}

		public object SeqItem
		{
			get { return m_seqItem; }
			set { m_seqItem = value;}
		}

		public int ImageIndex
		{
			get {return m_imageIndex;}
			set {m_imageIndex = value; }
		}

		public string ProblemDescription
		{
			get {return m_problemDescription;}
			set {m_problemDescription = value;}
		}
		#endregion
	}
}
