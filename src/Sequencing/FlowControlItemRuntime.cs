using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
    /// <summary>
    /// Encapsulates the runtime implementation of an instance of a <see cref="FlowControl"/> in a sequence.
    /// </summary>
    public class FlowControlItemRuntime : SequenceItemRuntime
    {
        #region	Construction, Destruction, and Finalization

        /// <summary>
        /// Constructs a new instance of the <see cref="FlowControlItemRuntime"/> class.
        /// </summary>
        public FlowControlItemRuntime()
        {
            
        }
        
        #endregion	// Construction, Destruction, and Finalization

        #region Protected methods			
	
		/// <summary>
        /// This method is overridden by derived classes in order to execute.  This
        /// is a internal method that is called by <see cref="SequenceItemRuntime.Run"/>.
        /// </summary>
        protected override void UserRun()
        {
            // Only a FlowControl run object with a method binding runs; otherwise this step does
            // nothing.
            FlowControl flowcontrol = RunObject as FlowControl;
            if (flowcontrol != null && this.MethodBinding != null)
            {
                // Property values are copied in before the step request is handed down and the
                // flow control runs, so it starts with the current overrides.
                this.MethodBinding.CopyInPropertyValues();
                ((SequenceExecutable)flowcontrol).StepRequested = this.StepRequested;
                // Reset StepKind that was passed down
                this.StepRequested = StepKind.None;

                ((TmExecutable)flowcontrol).Run();

                // Values are copied back out after the run so the caller sees any changes the flow
                // control made.
                this.MethodBinding.CopyOutPropertyValues(false, true, false);
            }
        }
        
        /// <summary>
        /// Called when the contained executable's state changes.
        /// </summary>
        protected override void TmExecutableStateChanged(object sender, TmExecutableStateChangeEventArgs e)
        {
	        // Copy out property values after break.
			if (e.State == TmExecutableState.Paused && this.MethodBinding != null)
			{
				// Values are also copied out on pause, so that they are current while execution is
				// stopped at a break.
				this.MethodBinding.CopyOutPropertyValues(false, true, false);
			}
		
			// The state change is forwarded as a child-state change, with this runtime as the
			// sender.
			base.TmExecutableChildStateChanged(this, new ComponentModel.Utility.TmExecutableChildStateChangeEventArgs((ITmExecutable)sender, e.PreviousState, e.State));
        }

        #endregion
    }
}
