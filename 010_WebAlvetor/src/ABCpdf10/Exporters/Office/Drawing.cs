/*
 * Abstract base for drawing objects exported into a Word XML document: subclasses take PDF paths,
 * serialize into a run element with a style, and report an id and section coordinates. It holds
 * the exporter and XML document fields that subclasses set.
 */
using System;

using System.Drawing;
using System.Xml;


namespace WebAlvetor.ABCpdf10.Exporters.Office
{
	internal abstract class Drawing: HashableObject, IDisposable
	{
		protected const int	ZOrderingBase = 25160000;
		protected const int	ZOrderingInterval = 1024;

		protected WordExporter	mExporter;
		protected XmlDocument mDocument;

		public abstract string	AddPath( PdfPath inPath );

		// Object data
		public abstract bool		Serialize( XmlElement inRun, Style inStyle );

		~Drawing()
		{
			this.Dispose( false );
		}
		public void Dispose()
		{
			this.Dispose( true );
			// Suppressing finalization stops the finalizer from calling Dispose a second time
			// after explicit disposal.
			GC.SuppressFinalize( this );
		}
		protected virtual void Dispose( bool inDisposing )
		{
			GC.KeepAlive( this );
		}

		//////
		// Public Properties
		//////

		public abstract uint	Id
		{
			get;
		}

		// Section coords
		public abstract double	Left
		{
			get;
		}
		public abstract double	Top
		{
			get;
		}
		public abstract double	Width
		{
			get;
		}
		public abstract double	Height
		{
			get;
		}

		public virtual void	DecodeInfo( string inObjectInfo ) {}
		public virtual IEmbeddedImage Image	{ get { return null; } }
		/// <summary>
		/// Reads through mExporter, so a subclass must set it before this is used or it throws.
		/// </summary>
		public WordPage Page				{ get { return mExporter.WordPage; } }
		public WordExporter Exporter		{ get { return mExporter; } }

		public virtual bool UseFixedPar		{ get {return false;} }
	}
}
