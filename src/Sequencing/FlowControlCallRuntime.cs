/*
 * Runs a flow control call item. When the run object is a FlowControl with a non-empty RunPolicy,
 * that policy is applied through a PolicyOverride for the base run and reset in the finally block,
 * even if the run throws.
 */
using System;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Configuration;
using Agilent.TMFramework.InstrumentIO;

namespace Agilent.TMFramework.Sequencing
{
    public class FlowControlCallRuntime : SequenceItemRuntime
    {
        #region Constructor
        
        public FlowControlCallRuntime()
		{
		}
		#endregion
		
		#region Overridden Methods
		/// <summary>Execute the seqeuence</summary>
		protected override void UserRun()
		{
			PolicyOverride policyOverride = null;
			try
			{
				FlowControl flowControl = this.RunObject as FlowControl;
				if(flowControl != null && flowControl.RunPolicy != String.Empty)
					policyOverride = new PolicyOverride(flowControl.RunPolicy, true);
			
				base.UserRun();
			}
			finally 
			{
				if(policyOverride != null)
					policyOverride.Reset();
			}
		}
		#endregion	
   
    }
}
