/*
 * Exposes a document's save settings as one value type, sending most flags to the document's own
 * info store and keeping the rest in a managed side object. The bool and int properties read and
 * write info entries on object 0 under fixed string keys, so their values live with the document
 * rather than in the struct. File extension, folder, graphics, font and export-argument settings
 * sit in a ManagedOptions instance instead. Equality and hashing depend only on the wrapped
 * document.
 */
using WebAlvetor.MDynamic;
using WebAlvetor.ABCpdf10.Exporters.Text;
using WebAlvetor.ABCpdf10.Exporters.HTML;
using System.Runtime.InteropServices;
using WebAlvetor.ABCpdf10.Images;

namespace WebAlvetor.ABCpdf10.Internal {
	[StructLayout( LayoutKind.Auto )]
	internal struct NSaveOptions : INPtr {
		NDoc _doc;
		/// <summary>
		/// Created only for a non-null document; because it is a class reference, copies of this
		/// struct share it and see each other's changes to these settings.
		/// </summary>
		ManagedOptions _options;

		internal NSaveOptions( NDoc doc ) {
			_doc = doc;
			_options = _doc.IsNull ? null : new ManagedOptions();
		}

		public bool IsNull {
			get {
				return _doc.IsNull;
			}
		}

		/// <summary>
		/// Two wrappers are equal when they wrap the same document, even if each holds its own
		/// ManagedOptions instance with different values.
		/// </summary>
		public override bool Equals( object obj ) {
			return obj is NSaveOptions && this == (NSaveOptions) obj;
		}

		public override int GetHashCode() {
			return _doc.GetHashCode();
		}
		public static bool operator ==( NSaveOptions v0, NSaveOptions v1 ) {
			return v0._doc == v1._doc;
		}

		public static bool operator !=( NSaveOptions v0, NSaveOptions v1 ) {
			return v0._doc != v1._doc;
		}

		public bool Remap {
			get {
				// The info key here is OptimizeSize, not the property name.
				return _doc.GetInfoBool( 0, "OptimizeSize" );
			}
			set {
				_doc.SetInfoBool( 0, "OptimizeSize", value );
			}
		}

		public bool Linearize {
			get {
				return _doc.GetInfoBool( 0, "Linearize" );
			}
			set {
				_doc.SetInfoBool( 0, "Linearize", value );
			}
		}

		public bool Incremental {
			get {
				return _doc.GetInfoBool( 0, "IncrementalUpdate" );
			}
			set {
				_doc.SetInfoBool( 0, "IncrementalUpdate", value );
			}
		}

		public bool CompressObjects {
			get {
				return _doc.GetInfoBool( 0, "AddObjectStreams" );
			}
			set {
				_doc.SetInfoBool( 0, "AddObjectStreams", value );
			}
		}

		public bool IDUpdate {
			get {
				return _doc.GetInfoBool( 0, "UpdateID" );
			}
			set {
				_doc.SetInfoBool( 0, "UpdateID", value );
			}
		}

		public bool IDConstant {
			get {
				return _doc.GetInfoBool( 0, "ConstantID" );
			}
			set {
				_doc.SetInfoBool( 0, "ConstantID", value );
			}
		}

		public bool IDHexadecimal {
			get {
				return _doc.GetInfoBool( 0, "HexID" );
			}
			set {
				_doc.SetInfoBool( 0, "HexID", value );
			}
		}

		/// <summary>
		/// These managed-side properties use _options directly, so they need a wrapper built from a
		/// non-null document; otherwise _options is null.
		/// </summary>
		public string FileExtension {
			get {
				return _options.FileExtension;
			}
			set {
				_options.FileExtension = value;
			}
		}

		public string Folder {
			get {
				return _options.Folder;
			}
			set {
				_options.Folder = value;
			}
		}

		public XSaveOptions.EmbeddedGraphicsType EmbeddedGraphics {
			get {
				return _options.EmbeddedGraphics;
			}
			set {
				_options.EmbeddedGraphics = value;
			}
		}

		public XSaveOptions.FontSubstitutionType FontSubstitution {
			get {
				return _options.FontSubstitution;
			}
			set {
				_options.FontSubstitution = value;
			}
		}

		public int SaveQuality {
			get {
				return _doc.GetInfoInt( 0, "SaveOptionsSaveQuality" );
			}
			set {
				_doc.SetInfoInt( 0, "SaveOptionsSaveQuality", value );
			}
		}

		public IExportArgs ExportArgs {
			get {
				return _options.ExportArgs;
			}
			set {
				_options.ExportArgs = value;
			}
		}

		private sealed class ManagedOptions {
			public string FileExtension;
			public string Folder;
			public XSaveOptions.EmbeddedGraphicsType EmbeddedGraphics;
			public XSaveOptions.FontSubstitutionType FontSubstitution;
			public IExportArgs ExportArgs;
		}

		/// <summary>
		/// Callback contract used during export: it is handed the HTML exporter and asked to write
		/// a separator for a given page number.
		/// </summary>
		public interface IExportArgs {
			void SetExporter( HTMLExporter exporter );
			void WritePageSeparator( uint pageNum );
		}
	}

}
