using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace volumizer
{
	/// <summary>
	/// Summary description for MarkControl.
	/// </summary>
	public class MarkControl : System.Windows.Forms.UserControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MarkControl() {
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			this.BackColor = System.Drawing.Color.Red;
		}

		public System.Drawing.Point Center {
			get {
				// Returns the middle of the control, four pixels in from its top-left corner.
				return new Point(this.Location.X + 4, Location.Y+4);
			}
		}

		/// <summary>
		/// An empty override draws nothing, so only the red BackColor shows.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			// 
			// MarkControl
			// 
			this.Name = "MarkControl";
			this.Size = new System.Drawing.Size(9, 9);
		}
		#endregion
	}
}
