using System.Drawing;

namespace volumizer {
	/// <summary>
	/// Summary description for Renderer.
	/// </summary>
	public class Renderer {
		// data dimensions
		private ushort xdim;
		private ushort ydim;
		private ushort zdim;

		public Renderer()
		{

		}

		// just for testing
		public Bitmap drawTo(DataContainer dc)
		{
			// The bitmap is fixed at 120x120 while the loops run to xdim and ydim, so SetPixel
			// throws when either is larger than 120.
			Bitmap bmp = new Bitmap(120, 120);
			int color;
			for (int i=0;i<xdim;++i)
				for (int j=0;j<ydim;++j) {
					// Reads only depth index 10 and swaps the indices, so the slice is drawn
					// transposed.
					color = dc.val[j,i,10];
					if (color > 255) color = 255;
					bmp.SetPixel(j,i, Color.FromArgb(255, color, color, color));
				}
			return bmp;
		}
	}
}
