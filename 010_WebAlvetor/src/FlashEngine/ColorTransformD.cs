/*
 * Holds the shared contract for the color transforms whose names end in D, and a factory that
 * composes any two color transforms into one. Combine reads the TransformType of both operands,
 * casts each to the class that type names, and hands the pair, in order, to a constructor of
 * RgbTransformD, RgbaTransformD or ColorMatrixD. The result class is the wider of the two inputs:
 * a Matrix or MatrixD operand on either side gives ColorMatrixD. Otherwise an Rgba or RgbaD
 * operand gives RgbaTransformD, and two RGB-only operands give RgbTransformD. The chosen
 * constructor does the actual arithmetic, and an unknown type on either side raises
 * ArgumentException.
 */
using System;

namespace WebAlvetor.FlashEngine
{
    /// <summary>
    /// Combine trusts TransformType to match the concrete class, so a subclass must report RgbD,
    /// RgbaD or MatrixD only if it is RgbTransformD, RgbaTransformD or ColorMatrixD in turn. A
    /// mismatch fails the cast with InvalidCastException.
    /// </summary>
    internal abstract class ColorTransformD : ISwfColorTransform
    {
        public abstract SwfColorTransformType TransformType { get; }
        public abstract AlphaColorTransformD ToAlphaColorTransformD();
        /// <summary>
        /// Exposes the transform as twenty coefficients named row then column, five rows of four,
        /// so each of the three kinds can be read in one common shape.
        /// </summary>
        public abstract void GetColorMatrix(out double m00, out double m01, out double m02, out double m03, out double m10, out double m11, out double m12, out double m13, out double m20, out double m21, out double m22, out double m23, out double m30, out double m31, out double m32, out double m33, out double m40, out double m41, out double m42, out double m43);
        public abstract Argb Transform(Argb v);
        public abstract bool IsIdentity { get; }
        public abstract bool IsOpaque { get; }
        public abstract bool ColorIsIndependent { get; }
        public abstract bool AlphaIsIndependent { get; }
        public abstract double Alpha { get; }
        public abstract ColorTransformD Clone();
        /// <summary>
        /// A null v0 throws NullReferenceException when its TransformType is read, and a null v1
        /// does the same once the outer case is chosen. For example, Rgb with RgbaD reaches new
        /// RgbaTransformD(SwfRgbTransform, RgbaTransformD), with v0 kept as the first argument.
        /// </summary>
        public static ColorTransformD Combine(ISwfColorTransform v0, ISwfColorTransform v1)
        {
            switch (v0.TransformType)
            {
                // With an RGB-only first operand the result follows v1. Rgb and RgbD stay
                // RgbTransformD, Rgba and RgbaD widen it to RgbaTransformD, and Matrix and MatrixD
                // widen it to ColorMatrixD.
                case SwfColorTransformType.Rgb:
                    switch (v1.TransformType)
                    {
                        case SwfColorTransformType.Rgb: return new RgbTransformD((SwfRgbTransform)v0, (SwfRgbTransform)v1);
                        case SwfColorTransformType.Rgba: return new RgbaTransformD((SwfRgbTransform)v0, (SwfRgbaTransform)v1);
                        case SwfColorTransformType.Matrix: return new ColorMatrixD((SwfRgbTransform)v0, (SwfColorMatrix)v1);
                        case SwfColorTransformType.RgbD: return new RgbTransformD((SwfRgbTransform)v0, (RgbTransformD)v1);
                        case SwfColorTransformType.RgbaD: return new RgbaTransformD((SwfRgbTransform)v0, (RgbaTransformD)v1);
                        case SwfColorTransformType.MatrixD: return new ColorMatrixD((SwfRgbTransform)v0, (ColorMatrixD)v1);
                        // Reached when v1 reports a type outside the six handled values. The
                        // message id here differs from the one used for an unknown v0.
                        default: throw new ArgumentException(StringTable.Get(1461121706));
                    }
                // An alpha-carrying first operand never narrows back to RgbTransformD. Only the
                // two matrix kinds change the result, to ColorMatrixD.
                case SwfColorTransformType.Rgba:
                    switch (v1.TransformType)
                    {
                        case SwfColorTransformType.Rgb: return new RgbaTransformD((SwfRgbaTransform)v0, (SwfRgbTransform)v1);
                        case SwfColorTransformType.Rgba: return new RgbaTransformD((SwfRgbaTransform)v0, (SwfRgbaTransform)v1);
                        case SwfColorTransformType.Matrix: return new ColorMatrixD((SwfRgbaTransform)v0, (SwfColorMatrix)v1);
                        case SwfColorTransformType.RgbD: return new RgbaTransformD((SwfRgbaTransform)v0, (RgbTransformD)v1);
                        case SwfColorTransformType.RgbaD: return new RgbaTransformD((SwfRgbaTransform)v0, (RgbaTransformD)v1);
                        case SwfColorTransformType.MatrixD: return new ColorMatrixD((SwfRgbaTransform)v0, (ColorMatrixD)v1);
                        default: throw new ArgumentException(StringTable.Get(1461121706));
                    }
                // A matrix on the left fixes the result as ColorMatrixD whatever v1 is. The cast
                // of v1 still has to match its reported type.
                case SwfColorTransformType.Matrix:
                    switch (v1.TransformType)
                    {
                        case SwfColorTransformType.Rgb: return new ColorMatrixD((SwfColorMatrix)v0, (SwfRgbTransform)v1);
                        case SwfColorTransformType.Rgba: return new ColorMatrixD((SwfColorMatrix)v0, (SwfRgbaTransform)v1);
                        case SwfColorTransformType.Matrix: return new ColorMatrixD((SwfColorMatrix)v0, (SwfColorMatrix)v1);
                        case SwfColorTransformType.RgbD: return new ColorMatrixD((SwfColorMatrix)v0, (RgbTransformD)v1);
                        case SwfColorTransformType.RgbaD: return new ColorMatrixD((SwfColorMatrix)v0, (RgbaTransformD)v1);
                        case SwfColorTransformType.MatrixD: return new ColorMatrixD((SwfColorMatrix)v0, (ColorMatrixD)v1);
                        default: throw new ArgumentException(StringTable.Get(1461121706));
                    }
                // Same result choice as the Rgb branch, but v0 is cast to RgbTransformD, so the
                // constructor overloads taking RgbTransformD first are used.
                case SwfColorTransformType.RgbD:
                    switch (v1.TransformType)
                    {
                        case SwfColorTransformType.Rgb: return new RgbTransformD((RgbTransformD)v0, (SwfRgbTransform)v1);
                        case SwfColorTransformType.Rgba: return new RgbaTransformD((RgbTransformD)v0, (SwfRgbaTransform)v1);
                        case SwfColorTransformType.Matrix: return new ColorMatrixD((RgbTransformD)v0, (SwfColorMatrix)v1);
                        case SwfColorTransformType.RgbD: return new RgbTransformD((RgbTransformD)v0, (RgbTransformD)v1);
                        case SwfColorTransformType.RgbaD: return new RgbaTransformD((RgbTransformD)v0, (RgbaTransformD)v1);
                        case SwfColorTransformType.MatrixD: return new ColorMatrixD((RgbTransformD)v0, (ColorMatrixD)v1);
                        default: throw new ArgumentException(StringTable.Get(1461121706));
                    }
                // Same result choice as the Rgba branch, with v0 cast to RgbaTransformD.
                case SwfColorTransformType.RgbaD:
                    switch (v1.TransformType)
                    {
                        case SwfColorTransformType.Rgb: return new RgbaTransformD((RgbaTransformD)v0, (SwfRgbTransform)v1);
                        case SwfColorTransformType.Rgba: return new RgbaTransformD((RgbaTransformD)v0, (SwfRgbaTransform)v1);
                        case SwfColorTransformType.Matrix: return new ColorMatrixD((RgbaTransformD)v0, (SwfColorMatrix)v1);
                        case SwfColorTransformType.RgbD: return new RgbaTransformD((RgbaTransformD)v0, (RgbTransformD)v1);
                        case SwfColorTransformType.RgbaD: return new RgbaTransformD((RgbaTransformD)v0, (RgbaTransformD)v1);
                        case SwfColorTransformType.MatrixD: return new ColorMatrixD((RgbaTransformD)v0, (ColorMatrixD)v1);
                        default: throw new ArgumentException(StringTable.Get(1461121706));
                    }
                // Same as the Matrix branch, with v0 cast to ColorMatrixD. Every pairing here ends
                // in ColorMatrixD.
                case SwfColorTransformType.MatrixD:
                    switch (v1.TransformType)
                    {
                        case SwfColorTransformType.Rgb: return new ColorMatrixD((ColorMatrixD)v0, (SwfRgbTransform)v1);
                        case SwfColorTransformType.Rgba: return new ColorMatrixD((ColorMatrixD)v0, (SwfRgbaTransform)v1);
                        case SwfColorTransformType.Matrix: return new ColorMatrixD((ColorMatrixD)v0, (SwfColorMatrix)v1);
                        case SwfColorTransformType.RgbD: return new ColorMatrixD((ColorMatrixD)v0, (RgbTransformD)v1);
                        case SwfColorTransformType.RgbaD: return new ColorMatrixD((ColorMatrixD)v0, (RgbaTransformD)v1);
                        case SwfColorTransformType.MatrixD: return new ColorMatrixD((ColorMatrixD)v0, (ColorMatrixD)v1);
                        default: throw new ArgumentException(StringTable.Get(1461121706));
                    }
                // Reached when v0 reports a type outside the six handled values. v1 is not
                // inspected in that case, so its type never affects the error.
                default:
                    throw new ArgumentException(StringTable.Get(1461121396));
            }
        }
    }

}
