using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
    /// Provides designer support for the editor.
	/// </summary>
	/// <remarks>
    /// Provides visual cues to the developer within the
    /// Visual Studio environment during development.
    /// </remarks>
	public class EditorDesigner : ControlDesigner
	{
        private Editor m_editor;

        /// <summary>
        /// Used to specify the control containing this designer.
        /// </summary>
        /// <param name="component">The component being designed by this <see cref="EditorDesigner"/> object.</param>
        /// <remarks>
        /// Always invoked before any other methods when an instance of EditorDesigner is created.  
        /// </remarks>
        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);
            // The cast throws if the designer is attached to anything other than an Editor.
            m_editor = (Editor)component;
        }

		/// <summary>
		/// Paint the outline around the control to show dimensions in the form designer.
		/// </summary>
		/// <param name="e">Tells how to paint the control.</param>
		/// <remarks>Called by the Framework during the design mode to illustrate the dimensions.</remarks>
        protected override void OnPaintAdornments(PaintEventArgs e)
		{
			base.OnPaintAdornments(e);
			Graphics g = e.Graphics;
			// The pen is disposed after each paint because adornments are redrawn often.
			using (Pen p = new Pen(Color.FromKnownColor(KnownColor.ControlDark), 1))
			{
				p.DashStyle = DashStyle.Dash;
				// One pixel is taken off the width and height so the one-pixel pen draws inside
				// the control bounds; for example, a 100 by 40 control gets a rectangle from 0,0
				// to 99,39.
				g.DrawRectangle(p, 0, 0, m_editor.Width - 1, m_editor.Height - 1);
			}
		}
	}
}
