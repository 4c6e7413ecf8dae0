/*
 * Holds rendering settings read from a message stream, namely a transparency group and blend
 * information. Each class fills its fields in a Deserialize override that reads from a
 * MessageReader in a fixed order, and exposes the results through read-only properties.
 */
using System.Security;
using System.Security.Permissions;

using WebAlvetor.ABCpdf7.Internal;

namespace WebAlvetor.ABCpdf7.Internal.Render  {
	internal class PdfTransparencyGroup : Deserializable {
		/// <summary>
		/// The read order here (one Int32, four Booleans, then the backdrop colour) has to match
		/// the order the writer used; reading out of order would misalign every later field.
		/// </summary>
		public override void Deserialize(MessageReader reader)  {
			_sMaskId = reader.ReadInt32();
			_isolated = reader.ReadBoolean();
			_knockout = reader.ReadBoolean();
			_sMaskLuminosity = reader.ReadBoolean();
			_sMaskAlpha = reader.ReadBoolean();
			_backdropColor.Deserialize(reader);
		}
		
		public PdfTransparencyGroup() {
		}

		public int SMaskId {
			get  {
				return _sMaskId;
			}
		}
		public bool Isolated {
			get  {
				return _isolated;
			}
		}
		public bool Knockout {
			get  {
				return _knockout;
			}
		}
		public bool SMaskLuminosity {
			get  {
				return _sMaskLuminosity;
			}
		}
		public bool SMaskAlpha {
			get  {
				return _sMaskAlpha;
			}
		}
		public PdfColor BackdropColor {
			get  {
				return _backdropColor;
			}
		}
		private int _sMaskId;
		private bool _isolated;
		private bool _knockout;
		private bool _sMaskLuminosity;
		private bool _sMaskAlpha;
		/// <summary>
		/// Created when the object is constructed, so Deserialize can fill it in place; repeated
		/// Deserialize calls reuse this same PdfColor object.
		/// </summary>
		private PdfColor _backdropColor = new PdfColor();
	}
	
	internal class PdfBlendInfo : Deserializable {
		/// <summary>
		/// Reads three doubles, one byte and one Int32, in that order, which the writer's layout
		/// has to match.
		/// </summary>
		public override void Deserialize(MessageReader reader)  {
			_opacity = reader.ReadDouble();
			_shape = reader.ReadDouble();
			_alpha = reader.ReadDouble();
			// The byte is cast with no range check, so a byte of 20 yields a TBlendMode value with
			// no named member.
			_blendMode = (TBlendMode)reader.ReadByte();
			_softMaskId = reader.ReadInt32();
		}
		public PdfBlendInfo() {
		}

		public enum TBlendMode  {
			Normal     = 0,
			Multiply   = 1,
			Screen     = 2,
			Overlay    = 3,
			Darken     = 4,
			Lighten    = 5,
			Colordodge = 6,
			Colorburn  = 7,
			Hardlight  = 8,
			Softlight  = 9,
			Difference = 10,
			Exclusion  = 11,
			Hue        = 12,
			Saturation = 13,
			Color      = 14,
			Luminosity = 15,
			/// <summary>
			/// Max sits one past Luminosity, the last named mode, at 15.
			/// </summary>
			Max        = 16
		}
		
		public double Opacity {
			get  {
				return _opacity;
			}
		}
		public double Shape {
			get  {
				return _shape;
			}
		}
		public double Alpha {
			get  {
				return _alpha;
			}
		}
		public TBlendMode blendMode {
			get  {
				return _blendMode;
			}
		}
		public int SoftMaskId {
			get  {
				return _softMaskId;
			}
		}
		private double _opacity;
		private double _shape;
		private double _alpha;
		private TBlendMode _blendMode;
		private int _softMaskId;
	}
}
