using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace volumizer {
	/// <summary>
	/// Summary description for Mark.
	/// </summary>
	public class Mark : System.Windows.Forms.UserControl, IComparable {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public int x,y,a;
		public Vector color;
		public bool moveable = true;

		public Mark() {
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			this.BackColor = System.Drawing.Color.Red;
		}

		public void setPos(int nx, int ny) {
			x = nx;
			y = ny;
			// Maps y to intensity: 0 gives 1.0 and 255 gives 0.0. color must be set before this
			// call, or it throws.
			color.w = (float)(255-ny)/255;
			// The control is 8x8, so offsetting by 4 centres it on (nx, ny).
			this.Location = new Point(nx-4, ny-4);
		}

		int IComparable.CompareTo(object obj) {
			Mark m = (Mark)obj;
			// Orders marks by x only, so marks sharing an x compare as equal. The cast throws if
			// obj is not a Mark.
			if (x>m.x) return 1;
			else if (x<m.x) return -1;
			else return 0;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code

		private void InitializeComponent()
		{
			// 
			// Mark
			// 
			this.Location = new System.Drawing.Point(4, 4);
			this.Name = "Mark";
			this.Size = new System.Drawing.Size(8, 8);
		}

		#endregion
	}
}
