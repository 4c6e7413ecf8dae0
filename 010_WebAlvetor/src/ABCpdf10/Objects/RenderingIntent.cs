namespace WebAlvetor.ABCpdf10.Objects {
	/// <include file='documentation.xml' path='doc/objects/RenderingIntent/*'/> 
	public enum RenderingIntent {
		/// <include file='documentation.xml' path='doc/objects/LinearizationIntent/Perceptual/*'/> 
		Perceptual = 0,
		/// <include file='documentation.xml' path='doc/objects/LinearizationIntent/RelativeColorimetric/*'/> 
		RelativeColorimetric = 1,
		/// <include file='documentation.xml' path='doc/objects/LinearizationIntent/Saturation/*'/> 
		Saturation = 2,
		/// <include file='documentation.xml' path='doc/objects/LinearizationIntent/AbsoluteColorimetric/*'/> 
		AbsoluteColorimetric = 3
	}
}
