/*
 * Holds a 3d position or direction in x, y and z plus an intensity in w, with operators for the
 * vector arithmetic used by the camera code. Sum, difference, negation and scaling act on all four
 * components, while the scalar and vector products read only x, y and z, so a cross product's w is
 * left at 0.
 */
using System;
using System.Drawing;

namespace volumizer {
	/// <summary>
	/// Summary description for Vector.
	/// </summary>
	public class Vector {

		public Vector()
		{

		}

		public float x;			// 3d vector
		public float y;
		public float z;
		public float w;			// intensity
		
		public Vector(float a, float b, float c) {
			x = a;
			y = b;
			z = c;
		}

		public Vector(float a, float b, float c, float d) {
			x = a;
			y = b;
			z = c;
			w = d;
		}

		// operators were used just for best clarity
		public static Vector operator +(Vector a, Vector b) {
			return new Vector(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
		}

		public static Vector operator -(Vector a, Vector b) {
			return new Vector(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		}

		public static Vector operator -(Vector b)
		{
			return new Vector(-b.x, -b.y, -b.z, -b.w);
		}

		public static Vector operator *(float a, Vector b)
		{
			return new Vector(a*b.x, a*b.y, a*b.z, a*b.w);
		}

		// scalar product
		public static float operator *(Vector a, Vector b)
		{
			return a.x*b.x+a.y*b.y+a.z*b.z;
		}

		// vector product
		public static Vector operator %(Vector a, Vector b)
		{
			// Cross product of the xyz parts, for example (1,0,0) % (0,1,0) gives (0,0,1).
			return new Vector(a.y*b.z-b.y*a.z, a.z*b.x-b.z*a.x, a.x*b.y-b.x*a.y);
		}

		public float lenght()
		{
			return (float) Math.Sqrt(x*x+y*y+z*z);
		}

		public void normalize()
		{
			float l = (float) Math.Sqrt(x*x+y*y+z*z);
			// Vectors shorter than this threshold are left as they are rather than divided by
			// their length; w is never scaled.
			if (l > 0.00000000000000000001) {
				x /= l;
				y /= l;
				z /= l;
			}
		}

		// clipping converter to color
		public Color getColor()
		{
			int r = Math.Min((int)(x*255),255);
			int g = Math.Min((int)(y*255),255);
			int b = Math.Min((int)(z*255),255);
			return Color.FromArgb(r,g,b);
		}

		// makes weighted vector from emissive, count and position storings
		public Vector getWeighted() {
			// Scales xyz by the intensity w and resets w to 1 in the result.
			return new Vector(x * w, y * w, z * w, 1);
		}
	}
}
