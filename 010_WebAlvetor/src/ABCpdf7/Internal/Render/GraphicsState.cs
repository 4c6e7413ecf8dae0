/*
 * Holds the mutable set of drawing parameters a renderer tracks while it walks a content stream:
 * the current transform, the stroke and fill colour spaces with their components and patterns,
 * text, line and dash settings, blending, the soft mask and alpha. The copy constructor (and
 * Clone) makes a snapshot that can be saved and restored. It copies the transform and the colour
 * arrays deeply but shares atoms, patterns, fonts, dash arrays and the soft mask by reference.
 * Device-dependent parameters live in a nested DeviceState that is created only when a setter
 * stores a non-default value. Until then the outer getters report the defaults, so most states
 * never allocate or copy it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using WebAlvetor.ABCpdf7.Atoms;
using WebAlvetor.ABCpdf7.Objects;
using WebAlvetor.FlashEngine;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal class GraphicsState
    {
        //----------------------------------------------------------------------

        public static readonly NameAtom DefaultDeviceGray = new NameAtom("DeviceGray");
        /// <summary>
        /// Static atoms, so every state that chooses a device colour space refers to one shared
        /// instance; the gray atom above is the starting space for both stroke and fill.
        /// </summary>
        public static readonly NameAtom DefaultDeviceRgb = new NameAtom("DeviceRGB");
        public static readonly NameAtom DefaultDeviceCmyk = new NameAtom("DeviceCMYK");
        /// <summary>
        /// Name for a colour space whose colour comes from a pattern; the state keeps a pattern
        /// reference next to the components for such a space.
        /// </summary>
        public static readonly NameAtom PatternColorSpace = new NameAtom("Pattern");

        //----------------------------------------------------------------------

        private MatrixD _transform;
        /// <summary>
        /// Replaced only together with the stroke colour and pattern, through SetStrokeColorSpace.
        /// </summary>
        private Atom _strokeColorSpace;
        private Atom _fillColorSpace;
        /// <summary>
        /// Null until a Set call supplies it; the array is stored as given, so later changes made
        /// by the caller to that array show in this state.
        /// </summary>
        private double[] _strokeColor;
        /// <summary>
        /// Shared by reference between a state and its copies.
        /// </summary>
        private AtomOrObject _strokePattern;
        private double[] _fillColor;
        private AtomOrObject _fillPattern;
        /// <summary>
        /// Zero until set; no font is chosen by default either.
        /// </summary>
        private double _fontSize;
        private double _charSpacing;
        private double _wordSpacing;
        /// <summary>
        /// Percentage of normal glyph width, so 100 leaves text unscaled and 50 halves its width.
        /// </summary>
        private double _horzTextScale;
        private double _textLeading;
        private TextRenderingMode _textRender;
        private double _textRise;
        private double _lineWidth;
        private LineCap _lineCap;
        private LineJoin _lineJoin;
        private double _miterLimit;
        /// <summary>
        /// Null until set; copies share the same array rather than duplicating it.
        /// </summary>
        private double[] _dashPattern;
        private double _dashStart;
        private RenderingIntent _renderingIntent;
        private AtomOrObject _font;
        private bool _strokeAdjustment;
        private BlendMode _blendMode;
        /// <summary>
        /// Typed as object and shared by reference with copies, together with its transform.
        /// </summary>
        private object _softMask;
        private MatrixD _softMaskTransform;
        private double _strokeAlpha;
        private double _fillAlpha;
        /// <summary>
        /// Multiplier applied on top of both stroke and fill alpha through the Combined properties.
        /// </summary>
        private double _pendingAlpha;
        private bool _alphaIsShape;
        private bool _textKnockout;
        /// <summary>
        /// Null until some device parameter receives a non-default value; while null, the related
        /// getters return fixed defaults.
        /// </summary>
        private DeviceState _deviceState;

        //----------------------------------------------------------------------

        public GraphicsState()
        {
            // Each state starts with its own matrix, so no two new states share one.
            _transform = new MatrixD();
            // Both colour spaces start as DeviceGray with no component array; colours stay null
            // until a Set call.
            _strokeColorSpace = DefaultDeviceGray;
            _fillColorSpace = DefaultDeviceGray;
            // 100 means text is drawn at its natural width.
            _horzTextScale = 100.0;
            _textRender = TextRenderingMode.Fill;
            _lineWidth = 1.0;
            _lineCap = LineCap.Flat;
            _lineJoin = LineJoin.MiterClipped;
            _miterLimit = 10.0;
            _renderingIntent = RenderingIntent.RelativeColorimetric;
            // All three alphas start fully opaque, so both combined alphas start at 1.
            _strokeAlpha = 1.0;
            _fillAlpha = 1.0;
            _pendingAlpha = 1.0;
            // Text knockout starts on, while AlphaIsShape, StrokeAdjustment and the font keep
            // their field defaults of false and null.
            _textKnockout = true;
        }

        //----------------------------------------------------------------------
        // State could be edited by later objects, thus clone.
        //----------------------------------------------------------------------

        public GraphicsState(GraphicsState v)
        {
            // The matrix is cloned, so a change made through one state's Transform getter does not
            // appear in the other state.
            _transform = v._transform.Clone();
            _strokeColorSpace = v._strokeColorSpace;
            _fillColorSpace = v._fillColorSpace;
            // Colour arrays are duplicated element by element when present; a null array stays
            // null in the copy.
            if (v._strokeColor != null) {
                _strokeColor = new double[v._strokeColor.Length];
                Array.Copy(v._strokeColor, _strokeColor, _strokeColor.Length);
            }
            // Patterns, the font and the colour-space atoms are copied as references, not
            // duplicated.
            _strokePattern = v._strokePattern;
            if (v._fillColor != null) {
                _fillColor = new double[v._fillColor.Length];
                Array.Copy(v._fillColor, _fillColor, _fillColor.Length);
            }
            _fillPattern = v._fillPattern;
            _font = v._font;
            _fontSize = v._fontSize;
            _charSpacing = v._charSpacing;
            _wordSpacing = v._wordSpacing;
            _horzTextScale = v._horzTextScale;
            _textLeading = v._textLeading;
            _textRender = v._textRender;
            _textRise = v._textRise;
            _lineWidth = v._lineWidth;
            _lineCap = v._lineCap;
            _lineJoin = v._lineJoin;
            _miterLimit = v._miterLimit;
            // The dash array is shared with the source state, unlike the colour arrays above.
            _dashPattern = v._dashPattern;
            _dashStart = v._dashStart;
            _renderingIntent = v._renderingIntent;
            // The device block is copied only when the source has one, so a source that never set
            // device parameters yields a copy without one too.
            if (v._deviceState != null) {
                _deviceState = new DeviceState(v._deviceState);
            }
            _strokeAdjustment = v._strokeAdjustment;
            _blendMode = v._blendMode;
            _softMask = v._softMask;
            // The soft-mask transform is shared by reference, unlike the main transform, which is
            // cloned.
            _softMaskTransform = v._softMaskTransform;
            _strokeAlpha = v._strokeAlpha;
            _fillAlpha = v._fillAlpha;
            _pendingAlpha = v._pendingAlpha;
            _alphaIsShape = v._alphaIsShape;
            _textKnockout = v._textKnockout;
        }

        //----------------------------------------------------------------------

        public virtual GraphicsState Clone()
        {
            // Virtual so a derived state can return its own type; the base version delegates to
            // the copy constructor.
            return new GraphicsState(this);
        }

        //----------------------------------------------------------------------
        // Cloning things takes time. The new version is to clone something
        // if that something is different. Used for transform at moment.
        //----------------------------------------------------------------------

        public MatrixD CloneTransformIfDifferent(MatrixD original)
        {
            // Returns null when this state holds no matrix.
            if (_transform == null) {
                return null;
            }
            // When MatrixD.Equals reports the two equal, the caller's own instance is returned and
            // nothing is allocated. A reference comparison against original then shows whether the
            // transform changed.
            if (original != null && _transform.Equals(original)) {
                return original;
            }
            // Otherwise a fresh clone is returned, so the caller never receives this state's live
            // matrix.
            return _transform.Clone();
        }

        //----------------------------------------------------------------------

        public MatrixD Transform
        {
            // Returns the live instance, not a copy, so changing it changes this state.
            get { return _transform; }
        }

        //----------------------------------------------------------------------

        public WebAlvetor.ABCpdf7.Atoms.Atom StrokeColorSpace
        {
            get { return _strokeColorSpace; }
        }

        //----------------------------------------------------------------------

        public void SetStrokeColorSpace(Atom colorSpace, double[] color, AtomOrObject pattern)
        {
            // All three are replaced together, so a pattern from an earlier space does not linger
            // after a switch to a device space.
            _strokeColorSpace = colorSpace;
            _strokeColor = color;
            _strokePattern = pattern;
        }

        //----------------------------------------------------------------------

        public Atom FillColorSpace
        {
            get { return _fillColorSpace; }
        }

        //----------------------------------------------------------------------

        public void SetFillColorSpace(Atom colorSpace, double[] color, AtomOrObject pattern)
        {
            // Same rule as for stroke: space, components and pattern change together.
            _fillColorSpace = colorSpace;
            _fillColor = color;
            _fillPattern = pattern;
        }

        //----------------------------------------------------------------------

        public double[] StrokeColor
        {
            get { return _strokeColor; }
        }

        //----------------------------------------------------------------------

        public AtomOrObject StrokePattern
        {
            get { return _strokePattern; }
        }

        //----------------------------------------------------------------------

        public void SetStrokeColor(double[] color, AtomOrObject pattern)
        {
            // Keeps the current stroke colour space; only the components and the pattern change.
            _strokeColor = color;
            _strokePattern = pattern;
        }

        //----------------------------------------------------------------------

        public double[] FillColor
        {
            get { return _fillColor; }
        }

        //----------------------------------------------------------------------

        public AtomOrObject FillPattern
        {
            get { return _fillPattern; }
        }

        //----------------------------------------------------------------------

        public void SetFillColor(double[] color, AtomOrObject pattern)
        {
            // Keeps the current fill colour space; only the components and the pattern change.
            _fillColor = color;
            _fillPattern = pattern;
        }

        //----------------------------------------------------------------------

        public AtomOrObject Font
        {
            get { return _font; }
            set { _font = value; }
        }

        //----------------------------------------------------------------------

        public double FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        //----------------------------------------------------------------------

        public double CharSpacing
        {
            get { return _charSpacing; }
            set { _charSpacing = value; }
        }

        //----------------------------------------------------------------------

        public double WordSpacing
        {
            get { return _wordSpacing; }
            set { _wordSpacing = value; }
        }

        //----------------------------------------------------------------------

        public double HorzTextScale
        {
            get { return _horzTextScale; }
            set { _horzTextScale = value; }
        }

        //----------------------------------------------------------------------

        public double TextLeading
        {
            get { return _textLeading; }
            set { _textLeading = value; }
        }

        //----------------------------------------------------------------------

        public TextRenderingMode TextRender
        {
            get { return _textRender; }
            set { _textRender = value; }
        }

        //----------------------------------------------------------------------

        public double TextRise
        {
            get { return _textRise; }
            set { _textRise = value; }
        }

        //----------------------------------------------------------------------

        public double LineWidth
        {
            get { return _lineWidth; }
            set { _lineWidth = value; }
        }

        //----------------------------------------------------------------------

        public LineCap LineCap
        {
            get { return _lineCap; }
            set { _lineCap = value; }
        }

        //----------------------------------------------------------------------

        public LineJoin LineJoin
        {
            get { return _lineJoin; }
            set { _lineJoin = value; }
        }

        //----------------------------------------------------------------------

        public double MiterLimit
        {
            get { return _miterLimit; }
            set { _miterLimit = value; }
        }

        //----------------------------------------------------------------------

        public double[] DashPattern
        {
            get { return _dashPattern; }
            set { _dashPattern = value; }
        }

        //----------------------------------------------------------------------

        public double DashStart
        {
            get { return _dashStart; }
            set { _dashStart = value; }
        }

        //----------------------------------------------------------------------

        public RenderingIntent RenderingIntent
        {
            get { return _renderingIntent; }
            set { _renderingIntent = value; }
        }

        //----------------------------------------------------------------------

        public bool StrokeAdjustment
        {
            get { return _strokeAdjustment; }
            set { _strokeAdjustment = value; }
        }

        //----------------------------------------------------------------------

        public BlendMode BlendMode
        {
            get { return _blendMode; }
            set { _blendMode = value; }
        }

        //----------------------------------------------------------------------

        public object SoftMask
        {
            get { return _softMask; }
        }

        //----------------------------------------------------------------------

        public MatrixD SoftMaskTransform
        {
            get { return _softMaskTransform; }
        }

        //----------------------------------------------------------------------

        public void SetSoftMask(object mask, MatrixD transform)
        {
            _softMask = mask;
            _softMaskTransform = transform;
        }

        //----------------------------------------------------------------------

        public double StrokeAlpha
        {
            get { return _strokeAlpha; }
            set { _strokeAlpha = value; }
        }

        //----------------------------------------------------------------------

        public double FillAlpha
        {
            get { return _fillAlpha; }
            set { _fillAlpha = value; }
        }

        //----------------------------------------------------------------------

        public double PendingAlpha
        {
            get { return _pendingAlpha; }
            set { _pendingAlpha = value; }
        }

        //----------------------------------------------------------------------

        public double CombinedStrokeAlpha
        {
            // For example, pending 0.5 with stroke alpha 0.8 gives 0.4.
            get { return _pendingAlpha * _strokeAlpha; }
        }

        //----------------------------------------------------------------------

        public double CombinedFillAlpha
        {
            // For example, pending 1.0 with fill alpha 0.3 gives 0.3.
            get { return _pendingAlpha * _fillAlpha; }
        }

        //----------------------------------------------------------------------

        public bool AlphaIsShape
        {
            get { return _alphaIsShape; }
            set { _alphaIsShape = value; }
        }

        //----------------------------------------------------------------------

        public bool TextKnockout
        {
            get { return _textKnockout; }
            set { _textKnockout = value; }
        }

        //----------------------------------------------------------------------

        public bool StrokeOverprint
        {
            // Without a device block, this reports false.
            get { return _deviceState != null && _deviceState.StrokeOverprint; }
            set {
                if (_deviceState != null) {
                    _deviceState.StrokeOverprint = value;
                } else if (value == true) {
                    _deviceState = new DeviceState();
                    _deviceState.StrokeOverprint = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public bool FillOverprint
        {
            get { return _deviceState != null && _deviceState.FillOverprint; }
            set {
                if (_deviceState != null) {
                    _deviceState.FillOverprint = value;
                } else if (value == true) {
                    _deviceState = new DeviceState();
                    _deviceState.FillOverprint = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public int OverprintMode
        {
            // Without a device block, the mode reads 0, and storing 0 then allocates nothing.
            get { return _deviceState != null ? _deviceState.OverprintMode : 0; }
            set {
                if (_deviceState != null) {
                    _deviceState.OverprintMode = value;
                } else if (value != 0) {
                    _deviceState = new DeviceState();
                    _deviceState.OverprintMode = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public AtomOrObject BlackGenerationFunction
        {
            // Null is both the fallback and the value that leaves the block unallocated; the same
            // rule holds for the other function and halftone properties below.
            get { return _deviceState != null ? _deviceState.BlackGenerationFunction : null; }
            set {
                if (_deviceState != null) {
                    _deviceState.BlackGenerationFunction = value;
                } else if (value != null) {
                    _deviceState = new DeviceState();
                    _deviceState.BlackGenerationFunction = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public AtomOrObject UndercolorRemovalFunction
        {
            get { return _deviceState != null ? _deviceState.UndercolorRemovalFunction : null; }
            set {
                if (_deviceState != null) {
                    _deviceState.UndercolorRemovalFunction = value;
                } else if (value != null) {
                    _deviceState = new DeviceState();
                    _deviceState.UndercolorRemovalFunction = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public AtomOrObject TransferFunction
        {
            get { return _deviceState != null ? _deviceState.TransferFunction : null; }
            set {
                if (_deviceState != null) {
                    _deviceState.TransferFunction = value;
                } else if (value != null) {
                    _deviceState = new DeviceState();
                    _deviceState.TransferFunction = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public AtomOrObject Halftone
        {
            get { return _deviceState != null ? _deviceState.Halftone : null; }
            set {
                if (_deviceState != null) {
                    _deviceState.Halftone = value;
                } else if (value != null) {
                    _deviceState = new DeviceState();
                    _deviceState.Halftone = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public double Flatness
        {
            // Without a device block, this reports InitialFlatness, which is 1.0.
            get { return _deviceState != null ? _deviceState.Flatness : DeviceState.InitialFlatness; }
            set {
                if (_deviceState != null) {
                    _deviceState.Flatness = value;
                } else if (value != DeviceState.InitialFlatness) {
                    _deviceState = new DeviceState();
                    _deviceState.Flatness = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public double? Smoothness
        {
            // Null means no smoothness was ever given.
            get { return _deviceState != null ? _deviceState.Smoothness : null; }
            set {
                if (_deviceState != null) {
                    _deviceState.Smoothness = value;
                } else if (value != null) {
                    _deviceState = new DeviceState();
                    _deviceState.Smoothness = value;
                }
            }
        }

        //----------------------------------------------------------------------

        public void MultiplyTransform(MatrixD transform)
        {
            // Builds a new matrix from the current one and the given one instead of editing in
            // place. An instance already handed out by Transform or CloneTransformIfDifferent is
            // therefore left unchanged.
            _transform = new MatrixD(_transform, transform);
        }

        //----------------------------------------------------------------------

        private sealed class DeviceState
        {
            /// <summary>
            /// Serves both as the block's starting flatness and as the outer getter's fallback,
            /// which keeps reads consistent whether or not the block exists.
            /// </summary>
            public const double InitialFlatness = 1.0;

            private bool _strokeOverprint;
            private bool _fillOverprint;
            private int _overprintMode;
            private AtomOrObject _blackGenFunc;
            private AtomOrObject _undercolorRemovalFunc;
            private AtomOrObject _transferFunc;
            private AtomOrObject _halftone;
            private double _flatness;
            private double? _smoothness;

            public DeviceState()
            {
                // With flatness at 1.0 and every other field at false, 0 or null, a newly created
                // block reads the same as having none; only the value just set differs.
                _flatness = InitialFlatness;
            }

            /// <summary>
            /// Function and halftone references are shared with the source, not duplicated.
            /// </summary>
            public DeviceState(DeviceState v)
            {
                _strokeOverprint = v._strokeOverprint;
                _fillOverprint = v._fillOverprint;
                _overprintMode = v._overprintMode;
                _blackGenFunc = v._blackGenFunc;
                _undercolorRemovalFunc = v._undercolorRemovalFunc;
                _transferFunc = v._transferFunc;
                _halftone = v._halftone;
                _flatness = v._flatness;
                _smoothness = v._smoothness;
            }

            public bool StrokeOverprint
            {
                get { return _strokeOverprint; }
                set { _strokeOverprint = value; }
            }

            public bool FillOverprint
            {
                get { return _fillOverprint; }
                set { _fillOverprint = value; }
            }

            public int OverprintMode
            {
                get { return _overprintMode; }
                set { _overprintMode = value; }
            }

            public AtomOrObject BlackGenerationFunction
            {
                get { return _blackGenFunc; }
                set { _blackGenFunc = value; }
            }

            public AtomOrObject UndercolorRemovalFunction
            {
                get { return _undercolorRemovalFunc; }
                set { _undercolorRemovalFunc = value; }
            }

            public AtomOrObject TransferFunction
            {
                get { return _transferFunc; }
                set { _transferFunc = value; }
            }

            public AtomOrObject Halftone
            {
                get { return _halftone; }
                set { _halftone = value; }
            }

            public double Flatness
            {
                get { return _flatness; }
                set { _flatness = value; }
            }

            public double? Smoothness
            {
                get { return _smoothness; }
                set { _smoothness = value; }
            }
        }
    }
}
