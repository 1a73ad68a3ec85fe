/*
 * Shows a volume held in a DataContainer as an image in a child form, either as a grayscale
 * cross-section along one axis or as an orthographic ray-cast view. changeDir picks the axis,
 * replaces img with a bitmap of matching size, sets xres and yres to that size and renders at
 * once. renderSlice and renderOrth both fill img pixel by pixel and hand it to the picture box.
 * The free direction and updateRenderBar cast MdiParent to mainForm, so they need this form to be
 * an MDI child of mainForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace volumizer
{
	public enum e_renderMode
	{
		slice,
		ortho
	}

	public enum e_renderDir
	{
		x,
		y,
		z,
		free
	}

   public class view2d : System.Windows.Forms.Form
   {
      private System.Windows.Forms.PictureBox pBox;
		public System.Drawing.Bitmap img;
		public int xres, yres;
		public e_renderMode rm;
		public e_renderDir rd;
		/// <summary>
		/// Multiplies every gray value and ray color; at 2.0 a voxel of 100 shows as 200, and one
		/// of 200 clips to 255 in slice mode.
		/// </summary>
		public float bright = 1.0f;
		public int actslice;
		public DataContainer dc;
		/// <summary>
		/// Indexed by voxel value; each entry gives a weighted color and an opacity w, read only by
		/// renderOrth.
		/// </summary>
		public Histogram hist;
		public bool interp = false;
      private System.ComponentModel.Container components = null;

      public view2d(DataContainer data, int xdim, int ydim, e_renderMode mode)
      {
			InitializeComponent();
			rm = mode;
			dc = data;

			// In slice mode xdim and ydim are ignored: changeDir sizes the bitmap from the volume
			// and draws slice 0.
			switch(mode)
			{
				case e_renderMode.slice:
				{
					rd = e_renderDir.x;
					changeDir(e_renderDir.x);

					break;
				}

				case e_renderMode.ortho:
				{
					xres = xdim;
					yres = ydim;
					img = new Bitmap(xres, yres);
					break;
				}
			}
      }

      protected override void Dispose( bool disposing )
      {
         if( disposing )
            if (components != null) 
               components.Dispose();
         base.Dispose( disposing );
      }

		public void renderSlice(int slice)
		{
			actslice = slice;
			int _col;

			switch(rd)
			{
				case e_renderDir.x:
				{
					// Along x, image column x reads the volume's y index and row y its z index,
					// matching the ydim by zdim bitmap made in changeDir.
					for(int y = 0; y < yres; ++y)
						for(int x = 0; x < xres; ++x)
						{
							_col = (int)System.Math.Min(255, bright*dc.val[actslice, x, y]);
							img.SetPixel(x, y, Color.FromArgb(255, _col, _col, _col));
						}

					break;
				}

				case e_renderDir.y:
				{
					for(int y = 0; y < yres; ++y)
						for(int x = 0; x < xres; ++x)
						{
							_col = (int)System.Math.Min(255, bright*dc.val[x, actslice, y]);
							img.SetPixel(x, y, Color.FromArgb(255, _col, _col, _col));
						}

					break;
				}

				case e_renderDir.z:
				{
					for(int y = 0; y < yres; ++y)
						for(int x = 0; x < xres; ++x)
						{
							_col = (int)System.Math.Min(255, bright*dc.val[x, y, actslice]);
							img.SetPixel(x, y, Color.FromArgb(255, _col, _col, _col));
						}

					break;
				}
			}

			pBox.Image = img;
		}

		public void renderOrth(Camera cam)
		{
			float tmax, tmax2;
			float ax, ay, az;
			Vector v, col;
			int dir, endx, endy, endz;
			float rest;

			rest = 1.0f;

			Ray ray;
			// World width of one pixel, since the window spans 2*win.x; with win.x 75 and xres 150
			// each pixel covers 1 unit.
			float pstep = 2*cam.win.x/xres;

			// Start corner of the pixel grid; pixels then step against cam.left across a row and
			// along cam.up between rows, using win.x for both, so rays are parallel along cam.at.
			Vector corner = cam.pos + cam.win.x*cam.left - cam.win.x*cam.up;
			ray = new Ray(corner, cam.at);

			Vector pixelPos = new Vector(corner.x, corner.y, corner.z);

			for(int y=0; y<yres; ++y)
			{
				for(int x=0; x<xres; ++x)
				{
					col = new Vector();
					rest = 1.0f;

					// If both bounding planes on this axis lie ahead, the ray jumps to the nearer
					// one; z, y and x are handled in turn to reach the volume's entry face.
					tmax = -ray.pos.z/ray.dir.z;
					tmax2 = (dc.zdim-1.001f-ray.pos.z)/ray.dir.z;

					if(tmax > 0 && tmax2 > 0)
					{
						if(tmax > tmax2)
							ray.pos = ray.pos + tmax2*ray.dir;
						else
							ray.pos = ray.pos + tmax*ray.dir;
					}

					tmax = -ray.pos.y/ray.dir.y;
					tmax2 = (dc.ydim-1.001f-ray.pos.y)/ray.dir.y;

					if(tmax > 0 && tmax2 > 0)
					{
						if(tmax > tmax2)
							ray.pos = ray.pos + tmax2*ray.dir;
						else
							ray.pos = ray.pos + tmax*ray.dir;
					}

					tmax = -ray.pos.x/ray.dir.x;
					tmax2 = (dc.xdim-1.001f - ray.pos.x)/ray.dir.x;

					if(tmax > 0 && tmax2 > 0)
					{
						if(tmax > tmax2)
							ray.pos = ray.pos + tmax2*ray.dir;
						else
							ray.pos = ray.pos + tmax*ray.dir;
					}

					// Rays that still lie outside the volume, allowing a small tolerance, keep a
					// black, empty color.
					if(!((ray.pos.x > dc.xdim - 1.001 + 0.0001) || (ray.pos.x < -0.001) ||
						(ray.pos.y > dc.ydim - 1.001 + 0.0001) || (ray.pos.y < -0.001) ||
						(ray.pos.z > dc.zdim - 1.001 + 0.0001) || (ray.pos.z < -0.001)))
					{
						int x1 = (int)ray.pos.x;
						int y1 = (int)ray.pos.y;
						int z1 = (int)ray.pos.z;

						// Pulls a ray on the far face back one cell so index+1 stays valid for the
						// interpolation below.
						if(x1 == dc.xdim - 1) --x1;
						if(y1 == dc.ydim - 1) --y1;
						if(z1 == dc.zdim - 1) --z1;

						int nx, ny, nz;

						// ax, ay and az are the ray distances to the next cell boundary on each
						// axis, and sx, sy and sz the distance per whole cell. endx, endy and endz are
						// the indices at which the ray has left the volume.
						if(ray.dir.x > 0)
						{
							nx = 1;
							ax = System.Math.Abs((x1 + 1 - ray.pos.x)/ray.dir.x);
							endx = dc.xdim - 1;
						}
						else
						{
							nx = -1;
							ax = System.Math.Abs((x1 - ray.pos.x)/ray.dir.x);
							endx = -1;
						}

						// Near-parallel axes get an infinite boundary distance so the traversal
						// never steps along them.
						if(System.Math.Abs(ray.dir.x)< 0.01)
							ax = Single.MaxValue;

						if(ray.dir.y > 0)
						{
							ny = 1;
							ay = System.Math.Abs((y1 + 1 - ray.pos.y)/ray.dir.y);
							endy = dc.ydim - 1;
						}
						else
						{
							ny = -1;
							ay = System.Math.Abs((y1 - ray.pos.y)/ray.dir.y);
							endy = -1;
						}

						if(System.Math.Abs(ray.dir.y) < 0.01)
							ay = Single.MaxValue;

						if(ray.dir.z > 0)
						{
							nz = 1;
							az = z1 + 1 - ray.pos.z;
							az = az/ray.dir.z;
							endz = dc.zdim - 1;
						}
						else
						{
							nz = -1;
							az = z1 - ray.pos.z;
							az = az/ray.dir.z;
							endz = -1;
						}

						if(System.Math.Abs(ray.dir.z)< 0.01)
							az = Single.MaxValue;

						float sx = System.Math.Abs(1/ray.dir.x);
						float sy = System.Math.Abs(1/ray.dir.y);
						float sz = System.Math.Abs(1/ray.dir.z);

						// Steps cell by cell across whichever boundary is nearest, stopping at the
						// volume edge or once remaining transparency falls to 0.01.
						while(rest > 0.01f)
						{
							if(ax < ay)
							{
								if(ax < az)
								{
									x1 = x1 + nx;
									if(x1 == endx)
										break;

									tmax = ax;
									ax += sx;
									dir = 0;
								}
								else
								{
									z1 = z1 + nz;
									if(z1 == endz)
										break;

									tmax = az;
									az += sz;
									dir = 2;
								}
							}
							else
							{
								if(ay < az)
								{
									y1 = y1 + ny;
									if(y1 == endy)
										break;

									tmax = ay;
									ay += sy;
									dir = 1;
								}
								else
								{
									z1 = z1 + nz;

									if(z1 == endz)
										break;

									tmax = az;
									az += sz;
									dir = 2;
								}
							}
							
							// Point where the ray crosses the boundary just stepped over; dir
							// tells which axis that face is normal to.
							v = ray.pos + tmax * ray.dir;

							int tmp_val = 0;

							if(interp)
							{
								int ix = (int)v.x;
								int iy = (int)v.y;
								int iz = (int)v.z;
								float _dx;
								float _dy;	// the decimal part
								float _dz;
								float ug, ul;

								// Bilinear interpolation over the face crossed: an x face blends y
								// and z, a y face blends x and z, a z face blends y and x.
								switch(dir)
								{
									case 0:
									{
										_dy = v.y-(int)v.y;
										_dz = v.z-(int)v.z;

										ug = (1-_dy)*dc.val[ix, iy, iz] + _dy*dc.val[ix, iy+1, iz];
										ul = (1-_dy)*dc.val[ix, iy, iz+1] + _dy*dc.val[ix, iy+1, iz+1];
										tmp_val = (int)(_dz*ul + (1-_dz)*ug);
										break;
									}
									case 1:
									{
										_dx = v.x-(int)v.x;
										_dz = v.z-(int)v.z;

										ug = (1-_dx)*dc.val[ix, iy, iz] + _dx*dc.val[ix+1, iy, iz];
										ul = (1-_dx)*dc.val[ix, iy, iz+1] + _dx*dc.val[ix+1, iy, iz+1];
										tmp_val = (int)(_dz*ul + (1-_dz)*ug);
										break;
									}
									case 2:
									{
										_dy = v.y-(int)v.y;
										_dx = v.x-(int)v.x;

										ug = (1-_dy)*dc.val[ix, iy, iz] + _dy*dc.val[ix, iy+1, iz];
										ul = (1-_dy)*dc.val[ix+1, iy, iz] + _dy*dc.val[ix+1, iy+1, iz];
										tmp_val = (int)(_dx*ul + (1-_dx)*ug);
										break;
									}
								}

								if(tmp_val < 0)
									tmp_val = 0;

								col = col + hist.lookup[tmp_val].getWeighted();
							}
							else
							{
								// Ambient 0.2 plus up to 0.7 from the product of the view
								// direction and the voxel normal, clamped at zero.
								float I_local = 0.2f + System.Math.Max(0, 0.7f * (cam.at*dc.norm[x1, y1, z1]));
								float w = dc.norm[x1, y1, z1].w;

								col = col + I_local*w*rest*hist.lookup[dc.val[x1, y1, z1]].getWeighted();
								// Front-to-back compositing: with opacity 0.5 and normal weight 1,
								// rest goes 1, 0.5, 0.25, and after seven such cells drops below
								// 0.01, ending the loop.
								rest = rest*(1-hist.lookup[dc.val[x1, y1, z1]].w * w);
							}
						}
					}

					col = bright*col;

					// Moves to the next pixel's start before drawing, because the entry step above
					// changed ray.pos.
					pixelPos = pixelPos - pstep*cam.left;

					img.SetPixel(x, y, col.getColor());
					ray.pos = pixelPos;
				}

				// Recomputed from the corner rather than accumulated, restarting each row at its
				// left edge.
				pixelPos = corner + (y+1)*pstep*cam.up;
				ray.pos = pixelPos;
			}

			pBox.Image = img;
			pBox.Refresh();
		}

		public void changeDir(e_renderDir dir)
		{
			rd = dir;
			// Frees the previous bitmap before a differently sized one replaces it.
			if (img != null) img.Dispose();
			
			switch(rd)
			{
				case e_renderDir.x:
				{
					img = new Bitmap(dc.ydim, dc.zdim);
					xres = dc.ydim;
					yres = dc.zdim;
					renderSlice(0);

					break;
				}

				case e_renderDir.y:
				{
					img = new Bitmap(dc.xdim, dc.zdim);
					xres = dc.xdim;
					yres = dc.zdim;
					renderSlice(0);

					break;
				}

				case e_renderDir.z:
				{
					img = new Bitmap(dc.xdim, dc.ydim);
					xres = dc.xdim;
					yres = dc.ydim;
					renderSlice(0);

					break;
				}

				case e_renderDir.free:
				{
					// Free view uses a fixed 150 by 150 image and the parent form's camera.
					img = new Bitmap(150, 150);
					xres = 150;
					yres = 150;
					renderOrth(((mainForm)MdiParent).cam);

					break;
				}
			}
		}

		public void updateRenderBar()
		{
			mainForm pmf = (mainForm)MdiParent;
			// Minimum and Value are set to 0 before Maximum, so Value is already in range when the
			// new maximum applies.
			pmf.trackBar.Minimum = 0;
			pmf.trackBar.Value = 0;

			switch(rd)
			{
				case e_renderDir.x:
				{
					// The slider spans every slice index along the chosen axis, 0 to dimension
					// minus one.
					pmf.trackBar.Maximum = dc.xdim - 1;
					break;
				}

				case e_renderDir.y:
				{
					pmf.trackBar.Maximum = dc.ydim - 1;
					break;
				}

				case e_renderDir.z:
				{
					pmf.trackBar.Maximum = dc.zdim - 1;
					break;
				}

				case e_renderDir.free:
				{
					break;
				}
			}

			// Free view enables the angle controls and disables the slice controls; the axis views
			// do the opposite.
			if(rd == e_renderDir.free)
			{
				pmf.groupSlice.Enabled = false;
				pmf.groupAngles.Enabled = true;
			}
			else
			{
				pmf.groupAngles.Enabled = false;
				pmf.groupSlice.Enabled = true;
			}
		}

		private void InitializeComponent()
		{
			this.pBox = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
				// 
				// pBox
				// 
			this.pBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pBox.Location = new System.Drawing.Point(4, 4);
			this.pBox.Name = "pBox";
			this.pBox.Size = new System.Drawing.Size(272, 304);
			this.pBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pBox.TabIndex = 0;
			this.pBox.TabStop = false;
				// 
				// view2d
				// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 350);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.pBox});
			this.MinimumSize = new System.Drawing.Size(150, 150);
			this.Name = "view2d";
			this.Text = "view2d";
			this.ResumeLayout(false);
		}
	}
}
