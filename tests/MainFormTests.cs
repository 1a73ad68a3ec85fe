using System;
using System.Drawing;
using System.IO;
using Xunit;
using volumizer;

public class MainFormTests {
	// builds the main window as Main does, from the folder that holds lobster.dat
	static mainForm start() {
		Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
		return new mainForm();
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
			Color c = f.v2d.img.GetPixel(0, 0);
			bool flat = true;
			for (int y=0; y<150; y++)
				for (int x=0; x<150; x++)
					if (f.v2d.img.GetPixel(x, y) != c) flat = false;
			Assert.False(flat);
		}
	}
}
