namespace volumizer {
	/// <summary>
	/// position vector and unit vector pair for storing direction
	/// </summary>
	public class Ray{		
		public Vector dir;
		public Vector pos;

		public Ray()
		{

		}

		/// <summary>
		/// The constructor takes position first and direction second, the reverse of the field
		/// order.
		/// </summary>
		public Ray(Vector p, Vector d) {
			dir = d;
			pos = p;
		}
	}
}
