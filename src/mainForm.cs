/*
 * Main MDI window that loads a default volume, builds the histogram and view2d child windows, and
 * drives rendering from its controls. The slice trackbar and mode box render slices, the two angle
 * trackbars turn alpha and beta into a camera position through updateCam and re-render the
 * orthographic view, and the apply button rebuilds the output bitmap at a new resolution. Loading
 * a file replaces the volume contents, rebuilds the camera and histogram, and renders again. The
 * fields cam, v2d, data, alpha and beta are shared by all these handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;

namespace volumizer {
	/// <summary>
	/// main window
	/// </summary>
	public class mainForm : System.Windows.Forms.Form {
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem fileItem;
		private System.Windows.Forms.MenuItem loadItem;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar mainBar;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TrackBar trackBar;
		public view2d v2d;				// rendered view	
		public Histogram histo;			// histogram
		private System.Drawing.Bitmap img;
		private System.Windows.Forms.Timer clock;
		private System.DateTime start;
		private System.Windows.Forms.Label labelSlice;
		private int frames = 0;
		private double alpha = 0;		// slider angles
		private double beta = 0;

		public Camera cam;
		private System.Windows.Forms.TrackBar tbAlpha;
		private System.Windows.Forms.TrackBar tbBeta;
		public System.Windows.Forms.GroupBox groupAngles;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.ComboBox cbMode;
		public System.Windows.Forms.GroupBox groupSlice;
		private System.Windows.Forms.NumericUpDown numXres;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.NumericUpDown numYres;
		private System.Windows.Forms.TextBox brightBox;
		public DataContainer data;

		public mainForm() {
			InitializeComponent();

			// setting paint methods
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			
			// creating default picture box and loading first part of cube
			img = new Bitmap(150,150,PixelFormat.Format32bppArgb);
			start = DateTime.Now;
			data = new DataContainer();
			// The default file is read from the working directory before either child window is
			// built, because both are constructed from this data.
			data.readFile("lobster.dat");

			// first histogram render
			histo = new Histogram(data, 512,256);
			histo.MdiParent = this;
			histo.makeHisto();
			histo.autoResize();
			histo.Show();
			
			v2d = new view2d(data, 150, 150, e_renderMode.slice);
			v2d.hist = histo;
			v2d.MdiParent = this;
			cam = new Camera(new Vector(data.xdim/2+40, data.ydim/2+40, 0f));
			// updateCam reads v2d.dc, so it can only run once v2d exists; it then sets the
			// camera's pos, at, left and up from the current angles.
			updateCam();

			// Setting index 3 fires cbMode_SelectedIndexChanged, so the view's direction is
			// changed and the window resized before the first orthographic render below.
			cbMode.SelectedIndex = 3;
			v2d.Show();
			v2d.renderOrth(cam);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.fileItem = new System.Windows.Forms.MenuItem();
			this.loadItem = new System.Windows.Forms.MenuItem();
			this.mainBar = new System.Windows.Forms.StatusBar();
			this.labelSlice = new System.Windows.Forms.Label();
			this.trackBar = new System.Windows.Forms.TrackBar();
			this.cbMode = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tbAlpha = new System.Windows.Forms.TrackBar();
			this.groupAngles = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.numYres = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbBeta = new System.Windows.Forms.TrackBar();
			this.numXres = new System.Windows.Forms.NumericUpDown();
			this.button1 = new System.Windows.Forms.Button();
			this.groupSlice = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.brightBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbAlpha)).BeginInit();
			this.groupAngles.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numYres)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tbBeta)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numXres)).BeginInit();
			this.groupSlice.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.fileItem});
			// 
			// fileItem
			// 
			this.fileItem.Index = 0;
			this.fileItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.loadItem});
			this.fileItem.Text = "file";
			// 
			// loadItem
			// 
			this.loadItem.Index = 0;
			this.loadItem.Text = "load";
			this.loadItem.Click += new System.EventHandler(this.loadItem_Click);
			// 
			// mainBar
			// 
			this.mainBar.Dock = System.Windows.Forms.DockStyle.Left;
			this.mainBar.Name = "mainBar";
			this.mainBar.Size = new System.Drawing.Size(144, 445);
			this.mainBar.SizingGrip = false;
			this.mainBar.TabIndex = 1;
			// 
			// labelSlice
			// 
			this.labelSlice.Location = new System.Drawing.Point(4, 64);
			this.labelSlice.Name = "labelSlice";
			this.labelSlice.Size = new System.Drawing.Size(100, 12);
			this.labelSlice.TabIndex = 8;
			this.labelSlice.Text = "viewing slice 1";
			// 
			// trackBar
			// 
			this.trackBar.Location = new System.Drawing.Point(4, 20);
			this.trackBar.Name = "trackBar";
			this.trackBar.Size = new System.Drawing.Size(128, 45);
			this.trackBar.TabIndex = 7;
			this.trackBar.Scroll += new System.EventHandler(this.trackBar_Scroll);
			// 
			// cbMode
			// 
			this.cbMode.Items.AddRange(new object[] {
														"x slice",
														"y slice",
														"z slice",
														"free orthognonal"});
			this.cbMode.Location = new System.Drawing.Point(4, 24);
			this.cbMode.Name = "cbMode";
			this.cbMode.Size = new System.Drawing.Size(136, 21);
			this.cbMode.TabIndex = 6;
			this.cbMode.Text = "asd";
			this.cbMode.SelectedIndexChanged += new System.EventHandler(this.cbMode_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "view mode";
			this.label1.Click += new System.EventHandler(this.label1_Click);
			// 
			// tbAlpha
			// 
			this.tbAlpha.LargeChange = 20;
			this.tbAlpha.Location = new System.Drawing.Point(4, 28);
			this.tbAlpha.Maximum = 360;
			this.tbAlpha.Name = "tbAlpha";
			this.tbAlpha.Size = new System.Drawing.Size(128, 45);
			this.tbAlpha.TabIndex = 5;
			this.tbAlpha.TickFrequency = 20;
			this.tbAlpha.ValueChanged += new System.EventHandler(this.tbAlpha_ValueChanged);
			// 
			// groupAngles
			// 
			this.groupAngles.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.label6,
																					  this.label5,
																					  this.numYres,
																					  this.label4,
																					  this.label3,
																					  this.tbBeta,
																					  this.tbAlpha,
																					  this.numXres,
																					  this.button1});
			this.groupAngles.Location = new System.Drawing.Point(4, 140);
			this.groupAngles.Name = "groupAngles";
			this.groupAngles.Size = new System.Drawing.Size(136, 220);
			this.groupAngles.TabIndex = 11;
			this.groupAngles.TabStop = false;
			this.groupAngles.Text = "view angles";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 160);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(64, 20);
			this.label6.TabIndex = 18;
			this.label6.Text = "y resolution";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 136);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 20);
			this.label5.TabIndex = 17;
			this.label5.Text = "x resolution";
			// 
			// numYres
			// 
			this.numYres.Increment = new System.Decimal(new int[] {
																	  10,
																	  0,
																	  0,
																	  0});
			this.numYres.Location = new System.Drawing.Point(80, 160);
			this.numYres.Maximum = new System.Decimal(new int[] {
																	1000,
																	0,
																	0,
																	0});
			this.numYres.Minimum = new System.Decimal(new int[] {
																	60,
																	0,
																	0,
																	0});
			this.numYres.Name = "numYres";
			this.numYres.Size = new System.Drawing.Size(52, 20);
			this.numYres.TabIndex = 16;
			this.numYres.Value = new System.Decimal(new int[] {
																  60,
																  0,
																  0,
																  0});
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 68);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(92, 16);
			this.label4.TabIndex = 8;
			this.label4.Text = "horizontal";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(76, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "vertical";
			// 
			// tbBeta
			// 
			this.tbBeta.LargeChange = 20;
			this.tbBeta.Location = new System.Drawing.Point(4, 80);
			this.tbBeta.Maximum = 180;
			this.tbBeta.Name = "tbBeta";
			this.tbBeta.Size = new System.Drawing.Size(128, 45);
			this.tbBeta.TabIndex = 6;
			this.tbBeta.TickFrequency = 20;
			this.tbBeta.ValueChanged += new System.EventHandler(this.tbBeta_ValueChanged);
			this.tbBeta.Scroll += new System.EventHandler(this.tbBeta_Scroll);
			// 
			// numXres
			// 
			this.numXres.Increment = new System.Decimal(new int[] {
																	  10,
																	  0,
																	  0,
																	  0});
			this.numXres.Location = new System.Drawing.Point(80, 132);
			this.numXres.Maximum = new System.Decimal(new int[] {
																	1000,
																	0,
																	0,
																	0});
			this.numXres.Minimum = new System.Decimal(new int[] {
																	60,
																	0,
																	0,
																	0});
			this.numXres.Name = "numXres";
			this.numXres.Size = new System.Drawing.Size(52, 20);
			this.numXres.TabIndex = 14;
			this.numXres.Value = new System.Decimal(new int[] {
																  60,
																  0,
																  0,
																  0});
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(80, 184);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(48, 24);
			this.button1.TabIndex = 15;
			this.button1.Text = "apply";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// groupSlice
			// 
			this.groupSlice.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.trackBar,
																					 this.labelSlice});
			this.groupSlice.Location = new System.Drawing.Point(4, 52);
			this.groupSlice.Name = "groupSlice";
			this.groupSlice.Size = new System.Drawing.Size(136, 80);
			this.groupSlice.TabIndex = 12;
			this.groupSlice.TabStop = false;
			this.groupSlice.Text = "slice control";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 368);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(92, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "Brighness";
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(28, 396);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(76, 24);
			this.button2.TabIndex = 14;
			this.button2.Text = "render";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// brightBox
			// 
			this.brightBox.Location = new System.Drawing.Point(76, 364);
			this.brightBox.Name = "brightBox";
			this.brightBox.Size = new System.Drawing.Size(56, 20);
			this.brightBox.TabIndex = 17;
			this.brightBox.Text = "1.0";
			this.brightBox.Leave += new System.EventHandler(this.brightBox_Leave);
			// 
			// mainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 445);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.brightBox,
																		  this.button2,
																		  this.groupAngles,
																		  this.groupSlice,
																		  this.cbMode,
																		  this.label1,
																		  this.label2,
																		  this.mainBar});
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu1;
			this.Name = "mainForm";
			this.Text = "volume render";
			((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbAlpha)).EndInit();
			this.groupAngles.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numYres)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tbBeta)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numXres)).EndInit();
			this.groupSlice.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// painting on form
		protected override void OnPaint(PaintEventArgs e) {
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			mainForm main = new mainForm();
			main.Show();
			Application.Run(main);
		}

		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e) {
		}

		private void label1_Click(object sender, System.EventArgs e) {
		}

		// slice viewing trackbar
		private void trackBar_Scroll(object sender, System.EventArgs e) {
			// Slider values are zero-based; the label shows them one-based.
			labelSlice.Text = "viewing slice " + (trackBar.Value+1);
			v2d.renderSlice(trackBar.Value);
		}

		// render mode change
		private void cbMode_SelectedIndexChanged(object sender, System.EventArgs e) {
			// The combo index is cast straight to e_renderDir, so the order of cbMode's items must
			// match that enum's order.
			v2d.changeDir((e_renderDir)cbMode.SelectedIndex);
			v2d.updateRenderBar();
			v2d.renderSlice(0);
			// The window size is the image size plus the frame border (Bounds minus
			// ClientRectangle) plus an 8-pixel margin.
			v2d.Size = v2d.img.Size + v2d.Bounds.Size - v2d.ClientRectangle.Size + new System.Drawing.Size(8,8);

			v2d.Size = v2d.img.Size + v2d.Bounds.Size - v2d.ClientRectangle.Size + new System.Drawing.Size(8,8);
		}

		private void updateCam() {
			// alpha (0 to 360) is the horizontal angle in degrees and beta (0 to 180) the angle
			// from the +z axis; for alpha 0 and beta 90, sinb is 0 and cosb is 1, so c is (1,0,0).
			float sina = (float) Math.Sin((Math.PI*2)*alpha/360);
			float cosa = (float) Math.Cos((Math.PI*2)*alpha/360);
			float sinb = (float) Math.Sin(Math.PI*(90-beta)/180);
			float cosb = (float) Math.Cos(Math.PI*(90-beta)/180);
			Vector c = new Vector(cosa*cosb, -sina*cosb, sinb);

			Vector d = 0.5f * new Vector(v2d.dc.xdim, v2d.dc.ydim, v2d.dc.zdim);
			// The camera orbits the volume centre at distance 500 and looks back at it; with c
			// (1,0,0), at is (-1,0,0), left is (0,1,0) and up is (0,0,-1).
			cam.pos = d + 500f * c;
			cam.at = -c;

			cam.left = new Vector(0,0,-1) % cam.at;
			cam.left.normalize();
			cam.up = cam.at % cam.left;
			cam.up.normalize();
		}

		// alpha trackbar changed
		private void tbAlpha_ValueChanged(object sender, System.EventArgs e) {
			alpha = ((TrackBar)sender).Value;
			updateCam();
			v2d.renderOrth(cam);
		}

		// beta trackbar
		private void tbBeta_ValueChanged(object sender, System.EventArgs e) {
			beta = ((TrackBar)sender).Value;
			updateCam();
			v2d.renderOrth(cam);
		}

		// apply button
		private void button1_Click(object sender, System.EventArgs e) {
			v2d.xres = (int) this.numXres.Value;
			v2d.yres = (int) this.numYres.Value;
			// The old bitmap is disposed before being replaced by one at the spinner resolution
			// (60 to 1000 in steps of 10), which renderOrth then fills.
			v2d.img.Dispose();
			v2d.img = new Bitmap(v2d.xres, v2d.yres);
			v2d.renderOrth(cam);
			v2d.Size = v2d.img.Size + v2d.Bounds.Size - v2d.ClientRectangle.Size + new System.Drawing.Size(8,8);
			v2d.Size = v2d.img.Size + v2d.Bounds.Size - v2d.ClientRectangle.Size + new System.Drawing.Size(8,8);
		}

		// render button
		private void button2_Click(object sender, System.EventArgs e) {
			// Re-renders whichever mode is active, keeping the current slice in the slice modes.
			if (v2d.rd == e_renderDir.free)
				v2d.renderOrth(cam);
			else
				v2d.renderSlice(v2d.actslice);
		}

		// parsing brighness from string, if not standart format, error
		private void brightBox_Leave(object sender, System.EventArgs e) {
			// en-US parsing accepts a dot as the decimal point whatever the system locale; on a
			// parse failure bright keeps its previous value.
			IFormatProvider culture = new CultureInfo("en-US", true);
			try {
				v2d.bright = float.Parse(brightBox.Text, NumberStyles.Float, culture);
			}
			catch (Exception) {
				MessageBox.Show("invalid bright number");
			}
		}

		// load item clicked
		private void loadItem_Click(object sender, System.EventArgs e) {
			// loads data
			OpenFileDialog d = new OpenFileDialog();
			d.Filter = "volume data (*.dat)|*.dat";
			if (d.ShowDialog() != DialogResult.OK)
				return;
			// The same DataContainer is refilled; the histogram window is disposed and rebuilt for
			// the new data, and v2d.hist is pointed at the new one.
			data.readFile(d.FileName);
			cam = new Camera(new Vector(data.xdim/2+20, data.ydim/2+20, 0f));
			updateCam();

			// redraw histogram
			histo.Dispose();
			histo = new Histogram(data, 512,256);
			histo.MdiParent = this;
			histo.makeHisto();
			histo.autoResize();
			histo.Show();
			v2d.hist = histo;

			// rerenders view
			v2d.renderOrth(cam);
		}

		private void tbBeta_Scroll(object sender, System.EventArgs e) {
		
		}

	}
}
