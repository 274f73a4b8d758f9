using System;
using System.ComponentModel;
using System.Collections;
using System.Xml.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
    /// <summary>
    /// Stores meta-information about the sequence file.
    /// </summary>
    /// <remarks>Using this class you can add description, designer, keyword, and other meta information
    /// about a given sequence file.  
    /// </remarks>
    /// <seealso cref="SequenceFileDefinition.Header">SequenceFileDefinition.Header</seealso>
    /// <seealso cref="SequenceFileDefinition.ReportText">SequenceFileDefinition.ReportText</seealso>		
    /// <seealso cref="NamedDefinition">Agilent.TMFramework.Sequencing.Design.NamedDefinition</seealso>
	public class HeaderDefinition : NamedDefinition, ISequenceSerializable
    {
        #region	Construction, Destruction, and Finalization

		/// <summary>
        /// Construction of Header object instance.
        /// </summary>
        public HeaderDefinition()
        {
            this.m_serializedName = s_headerDefinitionDefaultName;
		}
        #endregion	// Construction, Destruction, and Finalization

		#region Overridden methods from Object

		// Documented in the MSDN documentation for the Object class.
		public override string ToString()
		{
			// Null fields concatenate as empty, so a blank header shows " by ".
			string items = this.m_description + " by " + this.m_creator;

			return TruncateSummary(items);
		}

		#endregion	// Overridden methods from Object

        #region	Properties
		
		// Documented in the Interface.
		[Browsable(false)]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}
		
		// Documented in the Interface.
		[Browsable(false)]
		public override string Comment
		{
			get
			{
				// Headers carry no comment, so the setter discards any value and the getter always
				// returns an empty string.
				return string.Empty;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets and sets the description.
		/// </summary>
		public string Description
		{
			get { return this.m_description; }
			set
			{
				if (this.m_description == value)
				{
					return;
				}

				if (this.AllowUndo)
				{
					this.RegisterUndoAction(new ComponentModel.PropertyUndoAction(this, s_descriptionName));
				}
				this.m_description = value;
				this.RaiseDefinitionChangeEvent();
			}
		}

		/// <summary>
		/// Gets and sets the creator.
		/// </summary>
		public string Creator
		{
			get { return this.m_creator; }
			set
			{
				if (this.m_creator == value)
				{
					return;
				}

				if (this.AllowUndo)
				{
					this.RegisterUndoAction(new ComponentModel.PropertyUndoAction(this, s_creatorName));
				}
				this.m_creator = value;
				this.RaiseDefinitionChangeEvent();
			}
		}

		/// <summary>
		/// Gets and sets the keywords.
		/// </summary>
		[XmlArrayItem("Keyword", IsNullable = false)]
		public string[] Keywords
		{
			get { return this.m_keywords; }
			set
			{
				// Comparison is by reference, so assigning a new array with the same contents
				// still registers undo and raises a change.
				if (this.m_keywords == value)
				{
					return;
				}

				if (this.AllowUndo)
				{
					this.RegisterUndoAction(new ComponentModel.PropertyUndoAction(this, s_keywordsName));
				}
				this.m_keywords = value;
				this.RaiseDefinitionChangeEvent();
			}
		}

		/// <summary>
		/// gets and sets the document URL.
		/// </summary>
		public string DocumentURL
		{
			get { return this.m_documentUrl; }
			set
			{
				if (this.m_documentUrl == value)
				{
					return;
				}

				if (this.AllowUndo)
				{
					this.RegisterUndoAction(new ComponentModel.PropertyUndoAction(this, s_documentUrlName));
				}
				this.m_documentUrl = value;
				this.RaiseDefinitionChangeEvent();
			}
		}

		#endregion	// Properties
	
		#region Protected methods

		/// <summary>
		/// Called to serialize the members of this instance.
		/// </summary>
		protected override void SerializeData(SequenceSerializer serializer)
		{
			serializer.SetDataVersion(typeof(HeaderDefinition).FullName,
				s_headerDefinitionVersion);
			
			base.SerializeData(serializer);

			serializer.AddValue(s_descriptionName, this.m_description, false);
			serializer.AddValue(s_creatorName, this.m_creator, false);
			// The Keywords element is written only when there is at least one keyword, which is
			// why loading checks Contains first.
			if (this.m_keywords != null && this.m_keywords.Length > 0)
			{
				serializer.StartAddValue(s_keywordsName);
			
				foreach (string keyword in m_keywords)
				{
					serializer.AddValue(s_keywordName, keyword, false);
				}
			
				serializer.StopAddValue(s_keywordsName);
			}
			
			serializer.AddValue(s_documentUrlName, this.m_documentUrl, false);
		}

		/// <summary>
		/// Called to deserialize the members of this instance.
		/// </summary>
		protected override void DeserializeData(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_headerDefinitionVersion, typeof(HeaderDefinition).FullName);

			base.DeserializeData(serializer);

			this.m_description = serializer.GetString(s_descriptionName);
			this.m_creator = serializer.GetString(s_creatorName);
			if (serializer.Contains(s_keywordsName))
			{
				serializer.StartGetValue(s_keywordsName);
				
				ArrayList keywords = new ArrayList();
				// Each GetString appears to consume one Keyword entry; the loop relies on that to
				// end.
				while (serializer.Contains(s_keywordName))
				{
					keywords.Add(serializer.GetString(s_keywordName));
				}
				this.m_keywords = new string[keywords.Count];
				for (int i = 0; i < keywords.Count; i++)
					this.m_keywords[i] = (string)keywords[i];

				serializer.StopGetValue(s_keywordsName);
			}
			// DocumentURL is read after Keywords, in the same order SerializeData writes it.
			this.m_documentUrl = serializer.GetString(s_documentUrlName);
		}

		/// <summary>
		/// Called to deserialize the attributes of this instance.
		/// </summary>
		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_headerDefinitionVersion, typeof(HeaderDefinition).FullName);
			base.DeserializeAttributes(serializer);
		}

		#endregion

		#region Private members

		private const string s_headerDefinitionDefaultName = "Header";
		private const int s_headerDefinitionVersion = 1;
		private const string s_descriptionName = "Description";
		private const string s_creatorName = "Creator";
		private const string s_keywordsName = "Keywords";
		private const string s_keywordName = "Keyword";
		private const string s_documentUrlName = "DocumentURL";

		private string m_description;
		private string m_creator;
		private string[] m_keywords;
		private string m_documentUrl;

		#endregion
	}
}
