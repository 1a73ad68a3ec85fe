/*
 * Each test builds the main window, changes it through its public fields or by reflection, and
 * checks the picture it draws in v2d.img. The helpers field and call reach private controls and
 * event handlers, pattern writes known values into one z slice, and checkSlice compares that slice
 * with the red channel of the picture. Every test disposes its form with using.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using volumizer;

public class MainFormTests {
	// builds the main window as Main does, from the folder that holds lobster.dat
	static mainForm start() {
		// The working directory must be set before the constructor runs; setting it afterwards
		// would not change the data the form loads.
		Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
		return new mainForm();
	}

	static object field(object o, string name) {
		// GetField returns null for an unknown name, so a renamed field shows up here as a
		// NullReferenceException.
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	// calls a private event handler of the form
	static void call(object o, string name) {
		// Handlers take (sender, EventArgs); a null sender is enough for the handlers these tests
		// call.
		o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] {null, EventArgs.Empty});
	}

	// values under and over 255 in z slice k
	static void pattern(DataContainer d, int k) {
		// The values span both sides of the 255 clamp in checkSlice; for example x=63, y=10 gives
		// 262.
		for (int y=0; y<d.ydim; y++)
			for (int x=0; x<d.xdim; x++)
				d.val[x,y,k] = (ushort)(4*x + y);
	}

	static void checkSlice(mainForm f, int k, float bright) {
		for (int y=0; y<f.data.ydim; y++)
			for (int x=0; x<f.data.xdim; x++)
				Assert.Equal((int)Math.Min(255, bright*f.data.val[x,y,k]), f.v2d.img.GetPixel(x, y).R);
	}

	static int[] pixels(Bitmap b) {
		int[] p = new int[b.Width*b.Height];
		for (int i=0; i<p.Length; i++)
			p[i] = b.GetPixel(i % b.Width, i / b.Width).ToArgb();
		return p;
	}

	[Fact]
	public void startReadsDataAndRenders() {
		using (mainForm f = start()) {
			Assert.Equal(64, f.data.xdim);
			Assert.Equal(2, f.histo.marks.Count);
			Vector first = f.histo.lookup[0], last = f.histo.lookup[4095];
			Assert.True(first.x == 0 && first.y == 0 && first.z == 0 && first.w == 0);
			Assert.True(last.x == 1 && last.y == 1 && last.z == 1 && last.w == 1);
			Assert.Equal(e_renderDir.free, f.v2d.rd);
			Assert.Equal(new Size(150, 150), f.v2d.img.Size);
			int[] p = pixels(f.v2d.img);
			// At least one pixel differs from the first, so the picture is not one flat colour.
			Assert.Contains(p, c => c != p[0]);
		}
	}

	[Fact]
	public void viewModes() {
		using (mainForm f = start()) {
			int[] dims = {f.data.xdim, f.data.ydim, f.data.zdim};
			// Mode i shows slices across axis i, so the picture has the other two dimensions and
			// the track bar runs from 0 to dims[i]-1.
			Size[] sizes = {new Size(dims[1], dims[2]), new Size(dims[0], dims[2]), new Size(dims[0], dims[1])};
			for (int i=0; i<3; i++) {
				f.cbMode.SelectedIndex = i;
				Assert.Equal(sizes[i], f.v2d.img.Size);
				Assert.Equal(dims[i]-1, f.trackBar.Maximum);
				Assert.True(f.groupSlice.Enabled);
				Assert.False(f.groupAngles.Enabled);
			}
			f.cbMode.SelectedIndex = 3;
			Assert.Equal(new Size(150, 150), f.v2d.img.Size);
			Assert.True(f.groupAngles.Enabled);
		}
	}

	[Fact]
	public void sliceTrackBarShowsTheSlice() {
		using (mainForm f = start()) {
			f.cbMode.SelectedIndex = 2;
			pattern(f.data, 5);
			f.trackBar.Value = 5;
			// TrackBar raises Scroll only for user input, so setting Value alone does not run the
			// handler; it is called here directly.
			call(f, "trackBar_Scroll");
			checkSlice(f, 5, 1);
		}
	}

	[Fact]
	public void anglesRenderNewPictures() {
		using (mainForm f = start()) {
			int[] before = pixels(f.v2d.img);
			((TrackBar)field(f, "tbAlpha")).Value = 90;
			int[] turned = pixels(f.v2d.img);
			// Unlike the slice bar, setting the angle bars' Value is enough to redraw the picture.
			Assert.NotEqual(before, turned);
			((TrackBar)field(f, "tbBeta")).Value = 60;
			Assert.NotEqual(turned, pixels(f.v2d.img));
		}
	}

	[Fact]
	public void rayCastRowsAreTheirOwn() {
		// values grow along the camera's up direction
		DataContainer d = new DataContainer();
		d.xdim = 16; d.ydim = 16; d.zdim = 8;
		d.val = new ushort[16,16,8];
		d.norm = new Vector[16,16,8];
		for (int k=0; k<8; k++)
			for (int j=0; j<16; j++)
				for (int i=0; i<16; i++) {
					d.val[i,j,k] = (ushort)(256*j);
					d.norm[i,j,k] = new Vector(0,1,0,1);
				}
		view2d v = new view2d(d, 8, 8, e_renderMode.ortho);
		v.hist = new Histogram(d, 512, 256);
		Camera cam = new Camera(new Vector(4,4,0));
		cam.pos = new Vector(8,8,18);
		cam.at = new Vector(0,0,-1);
		cam.up = new Vector(0,1,0);
		cam.left = new Vector(-1,0,0);
		v.renderOrth(cam);

		// Rows 0 and 1 must differ; if rows shared one ray, they would match.
		Assert.NotEqual(v.img.GetPixel(4, 0), v.img.GetPixel(4, 1));
		v.hist.Dispose();
		v.Dispose();
	}

	[Fact]
	public void resolutionApply() {
		using (mainForm f = start()) {
			foreach (Control l in f.groupAngles.Controls) {
				// The spin boxes are matched to labels by vertical distance: each label takes the
				// NumericUpDown whose Top is closest to its own.
				if (l.Text != "x resolution" && l.Text != "y resolution") continue;
				// the spin box on the label's row
				NumericUpDown box = null;
				foreach (Control c in f.groupAngles.Controls)
					if (c is NumericUpDown && (box == null || Math.Abs(c.Top-l.Top) < Math.Abs(box.Top-l.Top)))
						box = (NumericUpDown)c;
				box.Value = l.Text == "x resolution" ? 200 : 100;
			}
			// The new size applies only when this handler runs, and it gives a 200×100 picture.
			call(f, "button1_Click");
			Assert.Equal(new Size(200, 100), f.v2d.img.Size);
		}
	}

	[Fact]
	public void brightnessAndRender() {
		using (mainForm f = start()) {
			f.cbMode.SelectedIndex = 2;
			pattern(f.data, 0);
			((TextBox)field(f, "brightBox")).Text = "0.5";
			// Leave reads the text box, and button2_Click then renders with the new brightness.
			call(f, "brightBox_Leave");
			call(f, "button2_Click");
			checkSlice(f, 0, 0.5f);
		}
	}
}
