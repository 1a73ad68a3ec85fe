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
			xdim = dc.xdim;
			ydim = dc.ydim;
			Bitmap bmp = new Bitmap(xdim, ydim);
			int color;
			for (int i=0;i<xdim;++i)
				for (int j=0;j<ydim;++j) {
					// reads only depth index 10
					color = dc.val[i,j,10];
					if (color > 255) color = 255;
					bmp.SetPixel(i,j, Color.FromArgb(255, color, color, color));
				}
			return bmp;
		}
	}
}
