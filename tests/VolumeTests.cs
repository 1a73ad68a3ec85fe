using System.Drawing;
using System.IO;
using Xunit;
using volumizer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class VolumeTests {
	[Fact]
	public void readFileKeepsOrderAndNormals() {
		string file = Path.GetTempFileName();
		using (BinaryWriter w = new BinaryWriter(File.Create(file))) {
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
		float len = (float)System.Math.Sqrt(2*2 + 20*20 + 200*200);
		Vector n = dc.norm[1,1,1];
		Assert.Equal(2/len, n.x, 4);
		Assert.Equal(200/len, n.z, 4);
		Assert.Equal(len/4096, n.w, 4);
		Vector e = dc.norm[0,1,1];
		Assert.True(e.x == 0 && e.y == 0 && e.z == 0 && e.w == 0);
	}

	[Fact]
	public void makeHistoPutsValuesInTheirColumns() {
		DataContainer dc = new DataContainer();
		dc.xdim = 4; dc.ydim = 1; dc.zdim = 1;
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
}
