using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace volumizer {

	/// <summary>
	/// a class to store the camera position, orientation and view window
	/// </summary>
	public class Camera {
		public Vector pos, at, up, left, win;
		public float scale=1.0f;
		
		public Camera(Vector w) {
			win=w;
		}
	}
	
	
	/// <summary>
	/// encapsulation class storing:
	/// - the volumetric data ( scale: 4096 )
	/// - the gradient vector for gouraud shading
	/// </summary>
	public class DataContainer {
		public ushort[,,] val;
		public Vector[,,] norm;
		public ushort xdim,ydim,zdim;
		public ushort maxval;
		
		//empty constructor - just to allow "DataContainer()"
		public DataContainer() {
		}
		
		/// <summary>
		/// reads volumetric data from file; format: raw, header of three 16bit dimensions, 16bit unsigned values
		/// </summary>
		/// <param name="filename"></param>
		public void readFile(string filename) {
			using (FileStream fs = new FileStream(filename,FileMode.Open,FileAccess.Read)) {
				BinaryReader r = new BinaryReader(fs);
			
				// The three header values give the voxel counts per axis; a zero in any of them makes
				// the edge loops below index -1.
				xdim = r.ReadUInt16();
				ydim= r.ReadUInt16();
				zdim= r.ReadUInt16();
				maxval=0;
			
				val = new ushort[xdim,ydim,zdim];
				// The file stores x fastest, then y, then z, so the loop order must match the layout
				// on disk.
				for (int k=0; k<zdim;k++)
					for (int j=0; j<ydim;j++)
						for (int i=0; i<xdim;i++) {
							val[i,j,k] = r.ReadUInt16();
							if (val[i,j,k]>maxval) maxval = val[i,j,k];
						}
			}
						
			norm = new Vector[xdim,ydim,zdim];
			
			//the edges are all black
			for (int k=0; k<zdim;k++) {
				for (int j=0; j<ydim;j++) {
					norm[  0  ,j,k] = new Vector();
					norm[xdim-1,j,k] = new Vector();
				}
		
				for (int i=0; i<xdim;i++) {
					norm[i,  0  ,k] = new Vector();
					norm[i,ydim-1,k] = new Vector();
				}
			}
			
			for (int j=0; j<ydim;j++)
				for (int i=0; i<xdim;i++) {
					norm[i,j,  0  ] = new Vector();
					norm[i,j,zdim-1] = new Vector();
				}
			
			//calculate the inner ones based on central differences and calculate the lenght as opacity factor
			for (int k=1; k<zdim-1; k++)
				for (int j=1; j<ydim-1; j++)
					for (int i=1; i<xdim-1; i++) {
						// Central differences of the neighbours on each axis. The ushort values
						// are promoted to int, so negative differences survive.
						norm[i,j,k] = new Vector(val[i+1,j,k] - val[i-1,j,k],
							                           val[i,j+1,k] - val[i,j-1,k],
							                           val[i,j,k+1] - val[i,j,k-1]);	
						// The gradient magnitude, scaled by the 4096 data range, is stored in w as
						// an opacity factor. It must be taken before normalize() discards the
						// length.
						norm[i,j,k].w = (norm[i,j,k].lenght())/(4096.0f);
						norm[i,j,k].normalize();
					}
		}
	}
	
	public class Histogram : Form {
		public int xres, yres;
		public Bitmap img;
		public DataContainer dc;
		public ArrayList marks;
		public Graphics graphics;
		public Pen pen;
		private System.Windows.Forms.PictureBox pBox;

		
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton addButton;
		private System.Windows.Forms.RadioButton moveButton;
		private System.Windows.Forms.RadioButton colorButton;
		private System.Windows.Forms.RadioButton clearButton;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ColorDialog colorDialog1;
		
		private System.Boolean isSelected = false;
		private int _X;
		private int _Y;
		public string actbox = "none";
		private System.Windows.Forms.PictureBox barBox;
		
		public Bitmap barimg;
		
		public Vector[] lookup = new Vector[4096];
		
		
		/// <summary>
		/// x and y give the curve area size in pixels; the color bar is placed right under it at
		/// height y.
		/// </summary>
		public Histogram(DataContainer c, int x, int y){
			InitializeComponent();
			
			// create container for display of volume data
			xres = x;
			yres = y;
			dc = c;
			img = new Bitmap(xres,yres);
			
			//create container for display of thf
			barimg = new Bitmap(x,20);
			
			// create area where the  transfer function will be displayed
			barBox = new System.Windows.Forms.PictureBox();
			barBox.BackColor = Color.White;
			barBox.Location = new System.Drawing.Point(52, 8 + y);
			barBox.Size = new System.Drawing.Size(x, 20);
			this.Controls.Add(barBox);
			
			// blue pen for drawing lines
			pen = new Pen(Color.FromArgb(255,0,0,255), 4);
			
			// container for line markers
			marks = new ArrayList();
			
			// create first two line markers
			addMark(0, yres-1, new Vector(0,0,0));
			// The end markers sit at x=0 and x=xres, so the segments cover the whole bar and
			// lookup table. They are pinned in x because they have no neighbour on one side.
			addMark(xres, 0, new Vector(1,1,1));
			((Mark)marks[0]).moveable = false;
			((Mark)marks[1]).moveable = false;
		}

	
		// Clean up any resources being used.
		// Dispose(bool disposing)
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	
		// experimental auto-resizing dialog to fit picture
		public void autoResize() {
			this.AutoScroll = false;
			this.Size = img.Size + this.Bounds.Size - this.ClientSize + new System.Drawing.Size(8+pBox.Location.X, 38);
			this.AutoScroll = true;
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent () {
			this.pBox = new System.Windows.Forms.PictureBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.colorButton = new System.Windows.Forms.RadioButton();
			this.moveButton = new System.Windows.Forms.RadioButton();
			this.addButton = new System.Windows.Forms.RadioButton();
			this.clearButton = new System.Windows.Forms.RadioButton();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pBox
			// 
			this.pBox.BackColor = System.Drawing.Color.White;
			this.pBox.Location = new System.Drawing.Point(52, 4);
			this.pBox.Name = "pBox";
			this.pBox.Size = new System.Drawing.Size(208, 176);
			this.pBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pBox.TabIndex = 0;
			this.pBox.TabStop = false;
			this.pBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pBox_MouseDown);
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.colorButton,
																																						 this.moveButton,
																																						 this.addButton,
																																						 this.clearButton});
			this.groupBox1.Location = new System.Drawing.Point(4, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(48, 108);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;

		
			this.colorButton.Appearance = System.Windows.Forms.Appearance.Button;
			this.colorButton.Location = new System.Drawing.Point(4, 56);
			this.colorButton.Name = "colorButton";
			this.colorButton.Size = new System.Drawing.Size(40, 24);
			this.colorButton.TabIndex = 2;
			this.colorButton.Text = "color";
			this.colorButton.Click += new System.EventHandler(this.radio_Click);
			// 
			// moveButton
			// 
			this.moveButton.Appearance = System.Windows.Forms.Appearance.Button;
			this.moveButton.Location = new System.Drawing.Point(4, 32);
			this.moveButton.Name = "moveButton";
			this.moveButton.Size = new System.Drawing.Size(40, 24);
			this.moveButton.TabIndex = 1;
			this.moveButton.Text = "move";
			this.moveButton.Click += new System.EventHandler(this.radio_Click);
			// 
			// addButton
			// 
			this.addButton.Appearance = System.Windows.Forms.Appearance.Button;
			this.addButton.Location = new System.Drawing.Point(4, 8);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(40, 24);
			this.addButton.TabIndex = 0;
			this.addButton.Text = "add";
			this.addButton.Click += new System.EventHandler(this.radio_Click);
			// 
			// clearButton
			// 
			this.clearButton.Appearance = System.Windows.Forms.Appearance.Button;
			this.clearButton.Location = new System.Drawing.Point(4, 80);
			this.clearButton.Name = "clearButton";
			this.clearButton.Size = new System.Drawing.Size(40, 24);
			this.clearButton.TabIndex = 3;
			this.clearButton.Text = "clear";
			this.clearButton.Click += new System.EventHandler(this.radio_Click);
			// 
			// Histogram
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.groupBox1,
																																	this.pBox});
			this.Name = "Histogram";
			this.Text = "Form1";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//add a new line marker at the mouse position when in add mode
		private void pBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (actbox == "add")
				addMark(e.X, e.Y, new Vector(1,0,0));
		}

		
		//add a new line marker
		public void addMark(int x, int y, Vector c) {
			Mark p = new Mark();
			p.color = c;
			p.setPos(x,y);
			p.BackColor = Color.FromArgb((int)(255*c.x), 
				                          (int)(255*c.y), 
				                          (int)(255*c.z));
			
			// make sure no two markers are at the same position
			bool overlap = false;
			// Markers are kept unique by x, so any two neighbours after sorting span at least one
			// pixel and the interpolations never see a negative width.
			foreach (Mark m in marks) 
				if (m.x==p.x) overlap=true;
				
			// if not, add this marker to images and and regenerate curve
			if (!overlap) {
				pBox.Controls.Add(p);
				p.MouseUp +=new MouseEventHandler(Mark_MouseUp);
				p.MouseDown +=new MouseEventHandler(Mark_MouseDown);
				p.MouseMove+=new MouseEventHandler(Mark_MouseMove);
				marks.Add(p);
				// Sorting restores left-to-right order; drawLines and the drag limits both rely on
				// neighbours in the list being neighbours on screen.
				marks.Sort();
				drawLines();
			}
		}
		
		// counts the values and draws the histogram into img, one column per lookup segment
		public void makeHisto() {
			int[] count = new int[xres];
			int max = 0;
			
			for (int k=0; k<dc.zdim; k++)
				for (int j=0; j<dc.ydim; j++)
					for (int i=0; i<dc.xdim; i++) {
						int x = dc.val[i,j,k]*xres/lookup.Length;
						count[x]++;
						if (count[x]>max) max = count[x];
					}
			
			// logarithmic heights, so every non-empty column shows and the tallest fills img
			for (int x=0; x<xres; x++) {
				if (count[x]==0) continue;
				int h = (int)Math.Ceiling(yres*Math.Log(1+count[x])/Math.Log(1+max));
				for (int j=yres-h; j<yres; j++)
					img.SetPixel(x,j,Color.Gray);
			}
			drawLines();
		}
		
		// generates line and color bar
		public void drawLines() {
			// Drawing goes onto a fresh copy of img each time, so earlier curves never build up on
			// the base image.
			if (pBox.Image != null) pBox.Image.Dispose();
			pBox.Image = (System.Drawing.Bitmap) img.Clone();
			graphics = Graphics.FromImage(pBox.Image);

			for (int i=0; i<marks.Count-1;i++) {
				Mark m1 = (Mark)marks[i];
				Mark m2 = (Mark)marks[i+1];
			
				graphics.DrawLine(pen, m1.x, m1.y, m2.x,m2.y);
				draw2Bar(m1,m2);
			}
			graphics.Dispose();
			// barimg is reused across redraws; every segment repaints its own columns.
			barBox.Image = barimg;
			pBox.Update();
			pBox.Refresh();
		}
		
		//generates color mapping for a portion of barBox and LookUp table for opacity
		public void draw2Bar(Mark m1, Mark m2) {
			Color c;
			float percentage;
			
			// generate color bar
			for (int i=m1.x;i<=m2.x-1; i++) {
				// Interpolation weight for the bar: 0 at m1.x and 1 at m2.x-1. A segment one pixel
				// wide takes m1's colour.
				percentage = (m2.x-1 > m1.x) ? (float)(i-m1.x)/(float)(m2.x-1-m1.x) : 0;
				Vector col = (percentage*m2.color) + ((1-percentage)*m1.color);
				c = Color.FromArgb((int)(255*col.x),(int)(255*col.y),(int)(255*col.z));
				for (int j=0;j<barimg.Height;j++)
					barimg.SetPixel(i,j,c);
			}
			
			
			//generate lookup table
			int index = lookup.Length/xres;
			// Lookup indices run from m1.x*index to m2.x*index-1, so adjacent segments tile the
			// table without overlap; e.g. xres=256 gives index=16 and a marker at x=10 maps to
			// lookup[160].
			for (int i=m1.x*index;i<=m2.x*index-1; i++) {
					// The divisor is the segment's entry count minus one, so the last entry of the
					// segment gets exactly m2.color.
					percentage = (float)(i-m1.x*index)/(float)((m2.x-m1.x)*index-1);
					lookup[i] = (percentage*m2.color) + ((1-percentage)*m1.color);
			}
		}
		
		private void Mark_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			Mark p = (Mark)sender;
			
			switch (actbox) {
				case "move":
					// Layout is suspended for the whole drag and resumed in Mark_MouseUp.
					this.SuspendLayout();
					isSelected=true; 
					_X = e.X; _Y= e.Y;
					break;

				case "color":
					ColorDialog dlg = new ColorDialog();
					dlg.FullOpen=true;
					if (dlg.ShowDialog() != DialogResult.OK)
						break;
					p.BackColor = dlg.Color;
					p.color.x = dlg.Color.R/255.0f;
					p.color.y = dlg.Color.G/255.0f;
					p.color.z = dlg.Color.B/255.0f;
					drawLines();
					break;
				
				case "clear":
					// the end markers stay, as they cannot be moved either
					if (p.moveable) {
						marks.Remove(p);
						pBox.Controls.Remove(p);
						drawLines();
					}
					break;
									
				default:
					break;
			}		
		}
		
		
		//move a line marker during drag&drop
		private void Mark_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (isSelected) {
				Mark p = (Mark)sender;
				// The drag offset captured on mouse down is added to the marker's current
				// position.
				int actX = e.X - _X + p.x;
				int actY = e.Y - _Y + p.y;
								
				if  (p.moveable == true) { 
					// Only inner markers get here, so index-1 and index+1 exist. The strict limits
					// stop a marker from passing or landing on a neighbour, which keeps the list
					// sorted.
					int index = marks.IndexOf(p);
					int rmin = ((Mark)marks[index-1]).x;
					int rmax = ((Mark)marks[index+1]).x;
					if (actX>rmin && actX<rmax && actY>0 && actY<this.yres)   
						p.setPos(actX, actY);
					}
				else  {
					// End markers may only change height, keeping the curve anchored at both
					// edges.
					if (actY>0 && actY<this.yres) 
							p.setPos(p.x,actY);
					}
					
				// redraw curve
				drawLines();
				
			}
		}
		
		// enable drawing after mouse up event
		private void Mark_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			isSelected = false;
			this.ResumeLayout();
		}
		
		// initiate action for choosen line markder
		private void radio_Click(object sender, System.EventArgs e) {
			RadioButton rb = (RadioButton)sender;
			// Clicking the active mode button again unchecks it and sets the mode back to "none".
			if (rb.Text==actbox) rb.Checked = false;
			if (rb.Checked) 
				actbox = rb.Text;
			else
				actbox = "none";
		}
		
	}
}
