namespace WebAlvetor.ABCpdf6.Objects{
	/// <summary>
	/// The type of resampling filter used for some image operations.
	/// </summary>
	public enum Interpolation {
		/// <summary>
		/// Auto the best filter is chosen heuristically.
		/// </summary>
		Auto,
		/// <summary>
		/// Interpolate by selecting the closest point.
		/// </summary>
		NearestNeighbor,
		/// <summary>
		/// Linear interpolation between neighbors.
		/// </summary>
		Linear,
		/// <summary>
		/// Use 16 samples and cubic interpolation in 2 dimensions.
		/// </summary>
		Cubic = 4,
		/// <summary>
		/// Use 25 samples and quadratic interpolation in 2 dimensions.
		/// </summary>
		Super = 8,
		/// <summary>
		/// Use 64 samples and cubic interpolation in one dimension.
		/// </summary>
		Lanczos = 16
	}
}
