/*
 * Adds an indexer typed to SequenceNode on top of ArrayList.
 */
using System.Collections;

namespace Agilent.TMFramework.Sequencing.Design
{
	public class SequenceNodes: ArrayList
	{
		public SequenceNodes()
		{
		}

		public SequenceNode this[int index] 
		{
			// Each read casts, so a non-node stored through Add throws InvalidCastException here.
			get {return (SequenceNode) base[index];}
			set {base[index] = value;}
		}
	}
}
