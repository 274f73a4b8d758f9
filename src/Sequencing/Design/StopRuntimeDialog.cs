/*
 * Shows a dialog that asks a SequenceRuntime to stop and then polls it, closing with OK once
 * IsExecuting reports false. The stop request comes from the stop button, or runs automatically
 * from Load when StopOnShow is set. A 300 ms timer does the polling and cycles the progress bar.
 * If a stop cannot be made, the abort button calls Abort and sets a flag. The timer tick then
 * closes the dialog with Abort the next time the bar reaches its end.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel.Exceptions;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Dialog that is displayed while the run-time is being stopped.
	/// </summary>
	public class StopRuntimeDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by the abort click handler, which also uses it to refuse a second Abort call. The
		/// timer tick reads it and clears it before closing with Abort.
		/// </summary>
		private bool m_abortRequested    = false;
		private System.Windows.Forms.Button m_abortButton;
		private System.Windows.Forms.ProgressBar m_progressBar;
		private System.Windows.Forms.Timer m_progressTimer;
		private System.Windows.Forms.Button m_stopButton;
		private System.Windows.Forms.Label m_stopLabel;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.Label m_statusLabel;
		private SequenceRuntime m_sequenceRuntime;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Read only in the Load handler, so it must be set before the dialog is shown.
		/// </summary>
		private bool m_stopOnShow         = false;

		/// <summary>
		/// Initializes a new instance of the StopRuntimeDialog class.
		/// </summary>
		/// <param name="sequenceRuntime">
		/// The sequence runtime to stop.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="sequenceRuntime"/> is a null reference.
		/// </exception>
		public StopRuntimeDialog(SequenceRuntime sequenceRuntime) {
			// Check case when runtime is null
			if (sequenceRuntime == null) {
				throw new ArgumentNullException("sequenceRuntime");
			}

			m_sequenceRuntime = sequenceRuntime;
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary/>
		protected override void Dispose(bool disposing) {
			// components owns the progress timer, which is created with this container, so
			// disposing it also disposes the timer.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		//══════════════════════════════════════════════════════════════════════
		#region			[Public Methods]

		/// <summary>
		/// Gets or sets whether a stop will be initiated when the dialog is shown.
		/// </summary>
		/// <value>
		/// <c>true</c> if a stop will be initiated automatically when the dialog is shown; otherwise <c>false</c>.
		/// </value>
		public bool StopOnShow {
			get {
				return m_stopOnShow;
			}
			set {
				m_stopOnShow = value;
			}
		}

		#endregion

		//══════════════════════════════════════════════════════════════════════
		#region			[Private Methods]

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StopRuntimeDialog));
			this.m_abortButton = new System.Windows.Forms.Button();
			this.m_progressBar = new System.Windows.Forms.ProgressBar();
			this.m_stopLabel = new System.Windows.Forms.Label();
			this.m_progressTimer = new System.Windows.Forms.Timer(this.components);
			this.m_stopButton = new System.Windows.Forms.Button();
			this.m_statusLabel = new System.Windows.Forms.Label();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_abortButton
			// 
			this.m_abortButton.AccessibleDescription = resources.GetString("m_abortButton.AccessibleDescription");
			this.m_abortButton.AccessibleName = resources.GetString("m_abortButton.AccessibleName");
			this.m_abortButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_abortButton.Anchor")));
			this.m_abortButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_abortButton.BackgroundImage")));
			this.m_abortButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_abortButton.Dock")));
			this.m_abortButton.Enabled = ((bool)(resources.GetObject("m_abortButton.Enabled")));
			this.m_abortButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_abortButton.FlatStyle")));
			this.m_abortButton.Font = ((System.Drawing.Font)(resources.GetObject("m_abortButton.Font")));
			this.m_abortButton.Image = ((System.Drawing.Image)(resources.GetObject("m_abortButton.Image")));
			this.m_abortButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_abortButton.ImageAlign")));
			this.m_abortButton.ImageIndex = ((int)(resources.GetObject("m_abortButton.ImageIndex")));
			this.m_abortButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_abortButton.ImeMode")));
			this.m_abortButton.Location = ((System.Drawing.Point)(resources.GetObject("m_abortButton.Location")));
			this.m_abortButton.Name = "m_abortButton";
			this.m_abortButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_abortButton.RightToLeft")));
			this.m_abortButton.Size = ((System.Drawing.Size)(resources.GetObject("m_abortButton.Size")));
			this.m_abortButton.TabIndex = ((int)(resources.GetObject("m_abortButton.TabIndex")));
			this.m_abortButton.Text = resources.GetString("m_abortButton.Text");
			this.m_abortButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_abortButton.TextAlign")));
			this.m_abortButton.Visible = ((bool)(resources.GetObject("m_abortButton.Visible")));
			this.m_abortButton.Click += new System.EventHandler(this.m_abortButton_Click);
			// 
			// m_progressBar
			// 
			this.m_progressBar.AccessibleDescription = resources.GetString("m_progressBar.AccessibleDescription");
			this.m_progressBar.AccessibleName = resources.GetString("m_progressBar.AccessibleName");
			this.m_progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_progressBar.Anchor")));
			this.m_progressBar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_progressBar.BackgroundImage")));
			this.m_progressBar.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_progressBar.Dock")));
			this.m_progressBar.Enabled = ((bool)(resources.GetObject("m_progressBar.Enabled")));
			this.m_progressBar.Font = ((System.Drawing.Font)(resources.GetObject("m_progressBar.Font")));
			this.m_progressBar.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_progressBar.ImeMode")));
			this.m_progressBar.Location = ((System.Drawing.Point)(resources.GetObject("m_progressBar.Location")));
			this.m_progressBar.Name = "m_progressBar";
			this.m_progressBar.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_progressBar.RightToLeft")));
			this.m_progressBar.Size = ((System.Drawing.Size)(resources.GetObject("m_progressBar.Size")));
			this.m_progressBar.TabIndex = ((int)(resources.GetObject("m_progressBar.TabIndex")));
			this.m_progressBar.Text = resources.GetString("m_progressBar.Text");
			this.m_progressBar.Visible = ((bool)(resources.GetObject("m_progressBar.Visible")));
			// 
			// m_stopLabel
			// 
			this.m_stopLabel.AccessibleDescription = resources.GetString("m_stopLabel.AccessibleDescription");
			this.m_stopLabel.AccessibleName = resources.GetString("m_stopLabel.AccessibleName");
			this.m_stopLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_stopLabel.Anchor")));
			this.m_stopLabel.AutoSize = ((bool)(resources.GetObject("m_stopLabel.AutoSize")));
			this.m_stopLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_stopLabel.Dock")));
			this.m_stopLabel.Enabled = ((bool)(resources.GetObject("m_stopLabel.Enabled")));
			this.m_stopLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_stopLabel.Font")));
			this.m_stopLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_stopLabel.Image")));
			this.m_stopLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_stopLabel.ImageAlign")));
			this.m_stopLabel.ImageIndex = ((int)(resources.GetObject("m_stopLabel.ImageIndex")));
			this.m_stopLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_stopLabel.ImeMode")));
			this.m_stopLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_stopLabel.Location")));
			this.m_stopLabel.Name = "m_stopLabel";
			this.m_stopLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_stopLabel.RightToLeft")));
			this.m_stopLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_stopLabel.Size")));
			this.m_stopLabel.TabIndex = ((int)(resources.GetObject("m_stopLabel.TabIndex")));
			this.m_stopLabel.Text = resources.GetString("m_stopLabel.Text");
			this.m_stopLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_stopLabel.TextAlign")));
			this.m_stopLabel.Visible = ((bool)(resources.GetObject("m_stopLabel.Visible")));
			// 
			// m_progressTimer
			// 
			this.m_progressTimer.Tick += new System.EventHandler(this.m_progressTimer_Tick);
			// 
			// m_stopButton
			// 
			this.m_stopButton.AccessibleDescription = resources.GetString("m_stopButton.AccessibleDescription");
			this.m_stopButton.AccessibleName = resources.GetString("m_stopButton.AccessibleName");
			this.m_stopButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_stopButton.Anchor")));
			this.m_stopButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_stopButton.BackgroundImage")));
			this.m_stopButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_stopButton.Dock")));
			this.m_stopButton.Enabled = ((bool)(resources.GetObject("m_stopButton.Enabled")));
			this.m_stopButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_stopButton.FlatStyle")));
			this.m_stopButton.Font = ((System.Drawing.Font)(resources.GetObject("m_stopButton.Font")));
			this.m_stopButton.Image = ((System.Drawing.Image)(resources.GetObject("m_stopButton.Image")));
			this.m_stopButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_stopButton.ImageAlign")));
			this.m_stopButton.ImageIndex = ((int)(resources.GetObject("m_stopButton.ImageIndex")));
			this.m_stopButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_stopButton.ImeMode")));
			this.m_stopButton.Location = ((System.Drawing.Point)(resources.GetObject("m_stopButton.Location")));
			this.m_stopButton.Name = "m_stopButton";
			this.m_stopButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_stopButton.RightToLeft")));
			this.m_stopButton.Size = ((System.Drawing.Size)(resources.GetObject("m_stopButton.Size")));
			this.m_stopButton.TabIndex = ((int)(resources.GetObject("m_stopButton.TabIndex")));
			this.m_stopButton.Text = resources.GetString("m_stopButton.Text");
			this.m_stopButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_stopButton.TextAlign")));
			this.m_stopButton.Visible = ((bool)(resources.GetObject("m_stopButton.Visible")));
			this.m_stopButton.Click += new System.EventHandler(this.m_stopButton_Click);
			// 
			// m_statusLabel
			// 
			this.m_statusLabel.AccessibleDescription = resources.GetString("m_statusLabel.AccessibleDescription");
			this.m_statusLabel.AccessibleName = resources.GetString("m_statusLabel.AccessibleName");
			this.m_statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_statusLabel.Anchor")));
			this.m_statusLabel.AutoSize = ((bool)(resources.GetObject("m_statusLabel.AutoSize")));
			this.m_statusLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_statusLabel.Dock")));
			this.m_statusLabel.Enabled = ((bool)(resources.GetObject("m_statusLabel.Enabled")));
			this.m_statusLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_statusLabel.Font")));
			this.m_statusLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_statusLabel.Image")));
			this.m_statusLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_statusLabel.ImageAlign")));
			this.m_statusLabel.ImageIndex = ((int)(resources.GetObject("m_statusLabel.ImageIndex")));
			this.m_statusLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_statusLabel.ImeMode")));
			this.m_statusLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_statusLabel.Location")));
			this.m_statusLabel.Name = "m_statusLabel";
			this.m_statusLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_statusLabel.RightToLeft")));
			this.m_statusLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_statusLabel.Size")));
			this.m_statusLabel.TabIndex = ((int)(resources.GetObject("m_statusLabel.TabIndex")));
			this.m_statusLabel.Text = resources.GetString("m_statusLabel.Text");
			this.m_statusLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_statusLabel.TextAlign")));
			this.m_statusLabel.Visible = ((bool)(resources.GetObject("m_statusLabel.Visible")));
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.AccessibleDescription = resources.GetString("m_cancelButton.AccessibleDescription");
			this.m_cancelButton.AccessibleName = resources.GetString("m_cancelButton.AccessibleName");
			this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cancelButton.Anchor")));
			this.m_cancelButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cancelButton.BackgroundImage")));
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cancelButton.Dock")));
			this.m_cancelButton.Enabled = ((bool)(resources.GetObject("m_cancelButton.Enabled")));
			this.m_cancelButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_cancelButton.FlatStyle")));
			this.m_cancelButton.Font = ((System.Drawing.Font)(resources.GetObject("m_cancelButton.Font")));
			this.m_cancelButton.Image = ((System.Drawing.Image)(resources.GetObject("m_cancelButton.Image")));
			this.m_cancelButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cancelButton.ImageAlign")));
			this.m_cancelButton.ImageIndex = ((int)(resources.GetObject("m_cancelButton.ImageIndex")));
			this.m_cancelButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cancelButton.ImeMode")));
			this.m_cancelButton.Location = ((System.Drawing.Point)(resources.GetObject("m_cancelButton.Location")));
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cancelButton.RightToLeft")));
			this.m_cancelButton.Size = ((System.Drawing.Size)(resources.GetObject("m_cancelButton.Size")));
			this.m_cancelButton.TabIndex = ((int)(resources.GetObject("m_cancelButton.TabIndex")));
			this.m_cancelButton.Text = resources.GetString("m_cancelButton.Text");
			this.m_cancelButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cancelButton.TextAlign")));
			this.m_cancelButton.Visible = ((bool)(resources.GetObject("m_cancelButton.Visible")));
			// 
			// StopRuntimeDialog
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.ControlBox = false;
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_statusLabel);
			this.Controls.Add(this.m_stopButton);
			this.Controls.Add(this.m_stopLabel);
			this.Controls.Add(this.m_progressBar);
			this.Controls.Add(this.m_abortButton);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "StopRuntimeDialog";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.StopRuntimeDialog_Load);
			this.ResumeLayout(false);

		}



		/// <summary>
		/// The timer is disabled before closing so that no later tick polls the runtime or touches
		/// the progress bar.
		/// </summary>
		private void CloseForm() {
			m_progressTimer.Enabled = false;
			Close();
		}



		/// <summary>
		/// The bar has the default range 0 to 100 and steps by 10. From 0 it climbs to 90, and at
		/// 90 the check 100 &lt; 100 fails, so it wraps to the minimum. Only at that wrap point can
		/// a pending abort close the dialog.
		/// </summary>
		private void m_progressTimer_Tick(object sender, EventArgs e) {
			// If we are no longer executing then close the dialog
			if(m_sequenceRuntime.IsExecuting() == false) {
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				CloseForm();
				return;
			}

			// Keep the progress bar moving until the sequence is actually done
			if((m_progressBar.Value+10) < m_progressBar.Maximum) {
				m_progressBar.Value += 10;
			}
			else {
				// If an abort has been requested, don't bother waiting for the sequence to stop
				if(m_abortRequested == true) {
					m_abortRequested           = false;
					this.DialogResult          = System.Windows.Forms.DialogResult.Abort;
					CloseForm();
				}

				// reset the progress bar to minimum
				m_progressBar.Value = m_progressBar.Minimum;
			}
		}



		/// <summary>
		/// PerformClick sends the automatic stop through the same handler as a manual click, so
		/// both share the same checks and UI updates.
		/// </summary>
		private void StopRuntimeDialog_Load(object sender, EventArgs e) {
			// If we are no longer executing, don't bother starting the timer
			if(m_sequenceRuntime.IsExecuting() == false) {
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				CloseForm();
			}

			// Start the process of stopping the sequence if requested
			if(m_stopOnShow == true) {
				m_stopButton.PerformClick();
			}
		}



		private void m_abortButton_Click(object sender, EventArgs e) {
			// Don't allow the same abort request to go out multiple times
			if(m_abortRequested == true) {
				return;
			}

			try {
				// Indicate than an abort has been requested
				m_abortRequested = true;

				// Call the sequence abort
				m_sequenceRuntime.Abort();

				// Move the progress bar like the sequence has already stopped to give a feeling of responsiveness
				m_progressBar.Value = m_progressBar.Maximum - 11;
				// The timer is started only if it is not already running, so an interval set by
				// the stop handler stays as it is.
				if(m_progressTimer.Enabled == false) {
					m_progressTimer.Interval = 300;
					m_progressTimer.Enabled = true;
				}
			}
			catch(Exception exception) {
				// Case where the sequence was actually already stopped
				if((exception is AbortedException) || (exception is StoppedException)) {
					DialogResult = DialogResult.OK;
				}
				else {
					DialogResult = DialogResult.Abort;
				}
				CloseForm();
			}
		}



		private void m_stopButton_Click(object sender, EventArgs e) {
			// If we are no longer executing don't bother calling stop
			if(m_sequenceRuntime.IsExecuting() == false) {
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				CloseForm();
				return;
			}

			// Call the sequence stop
			try {
				m_sequenceRuntime.Stop();
			}
			catch(Exception exception) {
				// The dialog stays open with the stop button still enabled, so the user can retry
				// Stop or fall back to Abort.
				if(exception is InvalidStateTransitionException) {
					m_statusLabel.Text = "Sequence can't stop from its current state.";
					m_stopLabel.Text   = "Click 'Stop' to try stop again or 'Abort' to force a stop.";
					m_abortButton.Enabled = true;
					return;
				}
				else {
					// This will result in the run-time configuration to fall out of sync, a better system is needed
					DialogResult = DialogResult.Abort;
					CloseForm();
				}
			}

			// Allow the button to be clicked again if needed
			m_progressTimer.Interval = 300;
			// Polling starts here. The stop button is disabled so Stop cannot be requested twice
			// while the timer waits.
			m_progressTimer.Enabled  = true;
			m_abortButton.Enabled    = true;
			m_stopButton.Enabled     = false;
			m_statusLabel.Text       = "Waiting for the sequence to stop. Dialog will close on stop.";
			m_stopLabel.Text         = "Click 'Abort' to force the sequence to stop.";
		}

		#endregion
	}
}
