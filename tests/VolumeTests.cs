/*
 * Tests check how DataContainer reads a raw volume and computes normals, and how Histogram builds
 * its column picture and keeps its marks and its lookup table in step when marks are added,
 * dragged or cleared. Histograms here are 512 wide over 4096 lookup entries, so mark x covers
 * entries from 8*x.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using volumizer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Parallel runs are off because MainFormTests changes the current directory, which is shared by
/// the whole process.
/// </summary>
public class VolumeTests {
	[Fact]
	public void readFileKeepsOrderAndNormals() {
		string file = Path.GetTempFileName();
		using (BinaryWriter w = new BinaryWriter(File.Create(file))) {
			// The file holds three ushort dimensions, then values with x varying fastest, then y,
			// then z; val[2,1,0] is 2+10*1 = 12.
			w.Write((ushort)3); w.Write((ushort)3); w.Write((ushort)3);
			for (int k=0; k<3; k++)
				for (int j=0; j<3; j++)
					for (int i=0; i<3; i++)
						w.Write((ushort)(i + 10*j + 100*k));
		}
		DataContainer dc = new DataContainer();
		dc.readFile(file);
		File.Delete(file);

		Assert.Equal(12, dc.val[2,1,0]);
		Assert.Equal(222, dc.maxval);
		// The normal uses central differences: the neighbours differ by 2 in x, 20 in y and 200 in
		// z. It is scaled to unit length, and w holds the length over 4096.
		float len = (float)System.Math.Sqrt(2*2 + 20*20 + 200*200);
		Vector n = dc.norm[1,1,1];
		Assert.Equal(2/len, n.x, 4);
		Assert.Equal(200/len, n.z, 4);
		Assert.Equal(len/4096, n.w, 4);
		Vector e = dc.norm[0,1,1];
		// Voxels on the volume's border get a zero normal.
		Assert.True(e.x == 0 && e.y == 0 && e.z == 0 && e.w == 0);
	}

	[Fact]
	public void makeHistoPutsValuesInTheirColumns() {
		DataContainer dc = new DataContainer();
		dc.xdim = 4; dc.ydim = 1; dc.zdim = 1;
		// Three voxels are 0 and one is 2047, all along x.
		dc.val = new ushort[,,] {{{0}},{{0}},{{0}},{{2047}}};
		Histogram h = new Histogram(dc, 512, 256);
		h.makeHisto();

		// 2047*512/4096 is column 255, not 256
		Assert.NotEqual(0, h.img.GetPixel(255, 255).A);
		Assert.Equal(0, h.img.GetPixel(256, 255).A);
		Assert.Equal(0, h.img.GetPixel(255, 0).A);
		// column 0 is the tallest
		Assert.NotEqual(0, h.img.GetPixel(0, 0).A);
		h.Dispose();
	}

	// calls one of Histogram's private mouse handlers as the mark's events do
	static void mouse(Histogram h, string handler, Mark m, int x, int y) {
		// The mark itself is passed as the sender, as its own mouse events would pass it.
		typeof(Histogram).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(h, new object[] {m, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)});
	}

	static void sameColor(Vector a, Vector b) {
		Assert.Equal(a.x, b.x, 4);
		Assert.Equal(a.y, b.y, 4);
		Assert.Equal(a.z, b.z, 4);
	}

	[Fact]
	public void addKeepsMarksSortedAndUnique() {
		Histogram h = new Histogram(new DataContainer(), 512, 256);
		h.addMark(300, 100, new Vector(0,1,0));
		h.addMark(100, 55, new Vector(1,0,0));
		h.addMark(100, 10, new Vector(0,0,1));

		// The two end marks plus two new ones; the second mark at x=100 is dropped, and the first
		// one stays.
		Assert.Equal(4, h.marks.Count);
		Assert.Equal(100, ((Mark)h.marks[1]).x);
		Assert.Equal(300, ((Mark)h.marks[2]).x);
		sameColor(new Vector(1,0,0), h.lookup[100*8]);
		// The opacity is (255 - y)/255, so y=55 gives 200/255.
		Assert.Equal(200f/255, h.lookup[100*8].w, 4);
		h.Dispose();
	}

	[Fact]
	public void moveUpToANeighbour() {
		Histogram h = new Histogram(new DataContainer(), 512, 256);
		h.addMark(100, 50, new Vector(1,0,0));
		h.addMark(200, 50, new Vector(0,0,1));
		Mark m = (Mark)h.marks[1];
		h.actbox = "move";
		mouse(h, "Mark_MouseDown", m, 4, 4);
		// A drag of 99 pixels from x=100 stops at 199, one short of the neighbour at 200.
		mouse(h, "Mark_MouseMove", m, 4+99, 4);
		mouse(h, "Mark_MouseUp", m, 4+99, 4);

		Assert.Equal(199, m.x);
		sameColor(new Vector(1,0,0), h.lookup[199*8]);
		sameColor(new Vector(0,0,1), h.lookup[199*8+7]);
		Assert.Equal(Color.FromArgb(255,0,0), h.barimg.GetPixel(199, 0));
		h.Dispose();
	}

	[Fact]
	public void clearRemovesInnerMarksOnly() {
		Histogram h = new Histogram(new DataContainer(), 512, 256);
		h.addMark(256, 10, new Vector(1,0,0));
		Mark m = (Mark)h.marks[1];
		h.actbox = "clear";
		mouse(h, "Mark_MouseDown", m, 4, 4);
		mouse(h, "Mark_MouseDown", (Mark)h.marks[0], 4, 4);

		Assert.Equal(2, h.marks.Count);
		// Clearing detaches the inner mark from its parent; clicking an end mark leaves both end
		// marks in place.
		Assert.Null(m.Parent);
		float ramp = 2048f/4095;
		// With only the end marks left, entry 2048 goes back to the linear grey ramp 2048/4095,
		// with the same value as its opacity.
		sameColor(new Vector(ramp,ramp,ramp), h.lookup[2048]);
		Assert.Equal(ramp, h.lookup[2048].w, 4);
		h.Dispose();
	}
}
