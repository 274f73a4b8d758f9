/*
 * Wraps a type id for a drop-down, keeping the full id and showing a shortened name through
 * ToString.
 */
using System;

namespace Agilent.TMFramework.Sequencing.Design
{
	internal class TypeDropDownItem
	{
		public override string ToString()
		{
			return m_shortName;
		}

		private string m_typeId = string.Empty;
		private string m_shortName = string.Empty;
		internal TypeDropDownItem(string typeId) 
		{
			m_typeId = typeId;
			// Example: "Ns.List[Ns.Item], Asm" is cut after the first ']' to "Ns.List[Ns.Item]",
			// then the text after the last dot gives "Item]"; "Ns.Widget, Asm" gives "Widget".
			if (typeId.IndexOf(']') > 0)
			{
				typeId = typeId.Substring(0, typeId.IndexOf(']')+1);
			}
			else if (typeId.IndexOf(',') > 0)
			{
				typeId = typeId.Substring(0, typeId.IndexOf(','));
			}
			m_shortName = typeId.Substring(typeId.LastIndexOf('.')+1);
		}

		internal string TypeId
		{
			get {return m_typeId;}
		}

		internal string ShortName
		{
			get {return m_shortName;}
		}

	}
}
