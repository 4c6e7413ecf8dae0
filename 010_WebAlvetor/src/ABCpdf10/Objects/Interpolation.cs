namespace WebAlvetor.ABCpdf10.Objects {
	/// <include file='documentation.xml' path='doc/objects/Interpolation/*'/> 
	public enum Interpolation {
		/// <include file='documentation.xml' path='doc/objects/Interpolation/Auto/*'/> 
		Auto = 0,
		/// <include file='documentation.xml' path='doc/objects/Interpolation/NearestNeighbor/*'/> 
		NearestNeighbor = 1,
		/// <include file='documentation.xml' path='doc/objects/Interpolation/Linear/*'/> 
		Linear = 2,
		/// <include file='documentation.xml' path='doc/objects/Interpolation/Cubic/*'/> 
		Cubic = 4,
		/// <include file='documentation.xml' path='doc/objects/Interpolation/Super/*'/> 
		Super = 8,
		/// <include file='documentation.xml' path='doc/objects/Interpolation/Lanczos/*'/> 
		Lanczos = 16
	}
}
