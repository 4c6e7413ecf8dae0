/*
 * Implements script-visible constructor functions of the global object: for strings, numbers,
 * booleans, errors, XML, text, movie clips, geometry values and bitmap filters, along with the
 * Int32 number value, a windowed view over call arguments and the invocation record that carries
 * the receiver. Several constructors link themselves to their prototype when they are built, then
 * create or fill native objects when the script calls them. Arguments are read one index at a time
 * through CallArgs.Get and typed conversions that share one convention: a null return means
 * success with the value in the out parameter, and a non-null return is an error value that stops
 * further work and is passed back. Some paths first hand that error to a context helper that can
 * substitute a default instead. Results reach the script by being pushed onto the SwfContext.
 */
namespace WebAlvetor.FlashEngine
{
    internal abstract partial class SwfData : SwfFreeData
    {
        public sealed partial class GlobalObject : Object
        {
            /// <summary>
            /// Function whose plain call and construction both ignore their arguments and push
            /// undefined. Its constructor stores funcPrototype on itself under ad.bjx(1461119180)
            /// and adds itself to funcPrototype under ad.bjx(1461119164), so the two objects refer
            /// to each other.
            /// </summary>
            internal sealed class azx : Function
            {
                public azx(ConstructInfoT info, Function funcPrototype) : base(info, funcPrototype, null, 0U)
                {
                    // The forward link is marked Fixed; the back link on funcPrototype is
                    // DontEnum, the same pairing used by the other constructors below that wire
                    // their own prototype.
                    ResetProperty(ad.bjx(1461119180), funcPrototype, PropertyAttributes.Fixed);
                    funcPrototype.AddProperty(ad.bjx(1461119164), this, PropertyAttributes.DontEnum);
                }
                /// <summary>
                /// Reported length is 0, independent of the 0U passed to the base constructor.
                /// </summary>
                public override int Length
                {
                    get
                    {
                        return 0;
                    }
                }
                /// <summary>
                /// No argument is read and no object is produced, so calling this function as a
                /// plain function yields undefined.
                /// </summary>
                public override SwfData Call(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    return context.PushUndefined();
                }
                /// <summary>
                /// Construction also yields undefined rather than a new object, matching Call.
                /// </summary>
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    return context.PushUndefined();
                }
            }
            /// <summary>
            /// ayq-derived constructor for SwfXML. It passes 1U to the base, creates a fresh SwfXML
            /// in one blo overload and parses the arguments into an existing SwfXML in the other.
            /// </summary>
            internal sealed class azy : ayq
            {
                public azy(ConstructInfoT info, Function funcPrototype, SwfXML prototype) : base(info, funcPrototype, prototype, 1U)
                {
                }
                protected override SwfData blo(Execution.SwfContext context, ref Invocation invocation)
                {
                    // The new SwfXML is created from the global object alone; any content comes
                    // from the CallArgs overload of blo.
                    return context.Push(new SwfXML(context.GlobalObject));
                }
                protected override SwfData blo(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    // GetNativeObject yields null when callArgs.Object is not backed by a SwfXML;
                    // that case is reported as a type error instead of being parsed.
                    SwfXML obj = SwfXML.GetNativeObject(callArgs.Object);
                    if (obj == null)
                    {
                        return context.NewTypeErrorInNew(false, ad.bjx(1460794586));
                    }
                    // Argument handling is left entirely to ParseXML, passing true as its last
                    // flag, and its result (null for success or an error) is returned unchanged.
                    return obj.ParseXML(context, ref callArgs, true);
                }
            }
            /// <summary>
            /// ayq-derived constructor for BlurFilter. A fresh filter comes from the Invocation
            /// overload, and up to three optional arguments are copied onto it by the CallArgs
            /// overload.
            /// </summary>
            internal sealed class azz : ayq
            {
                public azz(ConstructInfoT info, Function funcPrototype, Flash_Filters_BlurFilter prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                protected override SwfData blo(Execution.SwfContext context, ref Invocation invocation)
                {
                    return context.Push(new Flash_Filters_BlurFilter(context.GlobalObject));
                }
                /// <summary>
                /// Arguments are applied in order: 0 to BlurX, 1 to BlurY, 2 to Quality. An
                /// undefined argument leaves that property unchanged and processing continues,
                /// while the first failing read or conversion stops all later assignments and is
                /// returned. Example: with arguments (4, undefined, 2), BlurX becomes 4, BlurY
                /// keeps its existing value and Quality becomes 2.
                /// </summary>
                protected override SwfData blo(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    SwfData swfData;
                    Flash_Filters_BlurFilter obj = Flash_Filters_BlurFilter.GetNativeObject(callArgs.Object);
                    // A receiver that is not a native BlurFilter is reported as a type error, and
                    // no property is touched.
                    if (obj == null)
                    {
                        return context.NewTypeErrorInNew(false, ad.bjx(1461117788), ad.bjx(1461118685));
                    }
                    uint length = callArgs.Length;
                    // With no arguments nothing is assigned, and null reports success, so the
                    // object keeps the values it already holds.
                    if (length <= 0U)
                    {
                        return null;
                    }
                    // rhs holds the outcome of reading the argument; when the argument is defined,
                    // it is replaced by the outcome of converting it.
                    SwfData rhs = callArgs.Get(context, 0U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double blurX;
                        rhs = swfData.ToDouble(context, out blurX);
                        // The property is written only after a successful conversion, so a failed
                        // conversion leaves BlurX as it was.
                        if (rhs == null)
                        {
                            obj.BlurX = blurX;
                        }
                    }
                    // Stops on an error or when no second argument was passed; in the latter case
                    // rhs is null, which reports success.
                    if (rhs != null || length <= 1U)
                    {
                        return rhs;
                    }
                    rhs = callArgs.Get(context, 1U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double blurY;
                        rhs = swfData.ToDouble(context, out blurY);
                        if (rhs == null)
                        {
                            obj.BlurY = blurY;
                        }
                    }
                    if (rhs != null || length <= 2U)
                    {
                        return rhs;
                    }
                    rhs = callArgs.Get(context, 2U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        int num;
                        rhs = swfData.ToInt32(context, out num);
                        if (rhs == null)
                        {
                            obj.Quality = num;
                        }
                    }
                    // This is the last optional argument, so its outcome (null or the error) is
                    // the result of the whole initialisation.
                    return rhs;
                }
            }
            /// <summary>
            /// ayq-derived constructor for BitmapData that adds no members of its own. All of its
            /// behaviour comes from ayq, given this prototype and 0U.
            /// </summary>
            internal sealed class baa : ayq
            {
                public baa(ConstructInfoT info, Function funcPrototype, Flash_Display_BitmapData prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
            }
            /// <summary>
            /// String constructor function. A plain call converts its first argument to a primitive
            /// string, new wraps that string in a StringObject, and a static char-code helper is
            /// exposed as a property of the constructor.
            /// </summary>
            internal sealed class bab : Function
            {
                public bab(ConstructInfoT info, Function funcPrototype, StringObject prototype) : base(info, funcPrototype, null, 1U)
                {
                    ResetProperty(ad.bjx(1461119180), prototype, PropertyAttributes.Fixed);
                    prototype.AddProperty(ad.bjx(1461119164), this, PropertyAttributes.DontEnum);
                    // FromCharCode is attached to the constructor itself, not to the prototype, as
                    // a non-enumerable DelegateFunction.
                    AddProperty(ad.bjx(1461118232), new DelegateFunction(info, funcPrototype, new CallMethod(FromCharCode), 0U), PropertyAttributes.DontEnum);
                }
                /// <summary>
                /// Reported length is 1, matching the 1U passed to the base constructor.
                /// </summary>
                public override int Length
                {
                    get
                    {
                        return 1;
                    }
                }
                /// <summary>
                /// With no arguments the result is the empty string. Otherwise the ?? chain runs
                /// _ToString only when Get returned null, so a conversion never follows a failed
                /// read.
                /// </summary>
                public override SwfData Call(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    if (callArgs.Length <= 0U)
                    {
                        return context.PushEmptyString();
                    }
                    // text starts as null and is pushed only after both steps succeeded, at which
                    // point _ToString has set it.
                    string text = null;
                    SwfData swfData;
                    SwfData rhs = callArgs.Get(context, 0U, out swfData) ?? swfData._ToString(context, out text);
                    if (rhs != null)
                    {
                        // Any failure is given to PushEmptyStringIfSilent instead of being
                        // returned directly, which lets a silent error turn into a pushed empty
                        // string.
                        return context.PushEmptyStringIfSilent(rhs);
                    }
                    return context.Push(text);
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    // The empty default is what gets wrapped when there are no arguments, or when
                    // Get fails with an error that ErrorIsNullOrSilent accepts, since the
                    // conversion is skipped in that case.
                    string text = string.Empty;
                    if (callArgs.Length > 0U)
                    {
                        SwfData swfData;
                        SwfData rhs = callArgs.Get(context, 0U, out swfData) ?? swfData._ToString(context, out text);
                        // Only errors rejected by ErrorIsNullOrSilent abort the construction;
                        // accepted ones fall through and a StringObject is still created.
                        if (!context.ErrorIsNullOrSilent(rhs))
                        {
                            return rhs;
                        }
                    }
                    return context.Push(new StringObject(context.GlobalObject, text));
                }
                /// <summary>
                /// Converts each argument with ToInt32 and casts the result to char, which keeps
                /// only the low 16 bits. For example, 65 gives 'A', and so does 65601 (65536 + 65).
                /// </summary>
                private SwfData FromCharCode(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    uint num = callArgs.Length;
                    if (num <= 0U)
                    {
                        // No arguments gives the empty string, not undefined.
                        return context.PushEmptyString();
                    }
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    for (uint num2 = 0U; num2 < num; num2 += 1U)
                    {
                        SwfData swfData;
                        // num3 is pre-set because the ?? may skip ToInt32; without it the compiler
                        // would not consider num3 assigned.
                        int num3 = 0;
                        SwfData rhs = callArgs.Get(context, num2, out swfData) ?? swfData.ToInt32(context, out num3);
                        if (rhs != null)
                        {
                            // The first failure abandons the partial string and is passed to
                            // PushUndefinedIfSilent; characters gathered before it are discarded.
                            return context.PushUndefinedIfSilent(rhs);
                        }
                        stringBuilder.Append((char)num3);
                    }
                    return context.Push(stringBuilder.ToString());
                }
            }
            /// <summary>
            /// ayo-derived constructor for TextFormat. Its New creates a TextFormat and lets
            /// TextFormat.Initialize consume the whole argument list before the object is pushed.
            /// </summary>
            internal sealed class bac : ayo
            {
                public bac(ConstructInfoT info, Function funcPrototype, TextFormat prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    TextFormat textFormat = new TextFormat(context.GlobalObject);
                    textFormat.Initialize(context, ref callArgs);
                    return context.Push(textFormat);
                }
            }
            /// <summary>
            /// ayo-derived constructor for Matrix. New reads up to six optional numbers in order
            /// and passes them to Flash_Geom_Matrix as a, b, d, a2, c, b2, with defaults 1, 0, 0,
            /// 1, 0, 0 for positions 0 to 5.
            /// </summary>
            internal sealed class bad : ayo
            {
                public bad(ConstructInfoT info, Function funcPrototype, Flash_Geom_Matrix prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    SwfData swfData;
                    SwfData rhs;
                    uint length = callArgs.Length;
                    // These defaults survive for every argument that is omitted or undefined.
                    // Example: (2, undefined, 0, 3) produces 2, 0, 0, 3, 0, 0.
                    double a = 1.0;
                    double b = 0.0;
                    double d = 0.0;
                    double a2 = 1.0;
                    double c = 0.0;
                    double b2 = 0.0;
                    // Each deeper read runs only if the previous step left rhs null and another
                    // argument exists, so the nesting depth follows the argument count.
                    if (length > 0U)
                    {
                        rhs = callArgs.Get(context, 0U, out swfData);
                        if (swfData != Undefined.Instance)
                        {
                            rhs = swfData.ToDouble(context, out a);
                        }
                        if (rhs == null && length > 1U)
                        {
                            rhs = callArgs.Get(context, 1U, out swfData);
                            if (swfData != Undefined.Instance)
                            {
                                rhs = swfData.ToDouble(context, out b);
                            }
                            if (rhs == null && length > 2U)
                            {
                                rhs = callArgs.Get(context, 2U, out swfData);
                                if (swfData != Undefined.Instance)
                                {
                                    rhs = swfData.ToDouble(context, out d);
                                }
                                if (rhs == null && length > 3U)
                                {
                                    rhs = callArgs.Get(context, 3U, out swfData);
                                    if (swfData != Undefined.Instance)
                                    {
                                        rhs = swfData.ToDouble(context, out a2);
                                    }
                                    if (rhs == null && length > 4U)
                                    {
                                        rhs = callArgs.Get(context, 4U, out swfData);
                                        if (swfData != Undefined.Instance)
                                        {
                                            rhs = swfData.ToDouble(context, out c);
                                        }
                                        if (rhs == null && length > 5U)
                                        {
                                            rhs = callArgs.Get(context, 5U, out swfData);
                                            if (swfData != Undefined.Instance)
                                            {
                                                rhs = swfData.ToDouble(context, out b2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Only errors rejected by ErrorIsNullOrSilent end construction. Otherwise
                        // the matrix is built from the values gathered so far, with defaults for
                        // positions that were not reached.
                        if (!context.ErrorIsNullOrSilent(rhs))
                        {
                            return rhs;
                        }
                    }
                    return context.Push(new Flash_Geom_Matrix(context.GlobalObject, a, b, d, a2, c, b2));
                }
            }
            /// <summary>
            /// ayq-derived constructor for Button that adds no members; all of its behaviour comes
            /// from ayq with this prototype and 0U.
            /// </summary>
            internal sealed class bae : ayq
            {
                public bae(ConstructInfoT info, Function funcPrototype, Button prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
            }
            /// <summary>
            /// Number constructor function. A plain call converts to a primitive double, new wraps
            /// the value in a NumberObject, and five numeric constants are published on the
            /// constructor itself.
            /// </summary>
            internal sealed class baf : Function
            {
                public baf(ConstructInfoT info, Function funcPrototype, NumberObject prototype) : base(info, funcPrototype, null, 1U)
                {
                    ResetProperty(ad.bjx(1461119180), prototype, PropertyAttributes.Fixed);
                    prototype.AddProperty(ad.bjx(1461119164), this, PropertyAttributes.DontEnum);
                    // The five constants are writable and enumerable properties of the
                    // constructor. double.Epsilon in .NET is the smallest positive subnormal
                    // double, about 4.94e-324, not a rounding tolerance.
                    AddProperty(ad.bjx(1461118598), new Double(double.MaxValue), PropertyAttributes.WritableEnumerated);
                    AddProperty(ad.bjx(1461118326), new Double(double.Epsilon), PropertyAttributes.WritableEnumerated);
                    AddProperty(ad.bjx(1461118310), Double.NaN, PropertyAttributes.WritableEnumerated);
                    AddProperty(ad.bjx(1461118300), Double.NegativeInfinity, PropertyAttributes.WritableEnumerated);
                    AddProperty(ad.bjx(1461118276), Double.PositiveInfinity, PropertyAttributes.WritableEnumerated);
                }
                public override int Length
                {
                    get
                    {
                        return 1;
                    }
                }
                public override SwfData Call(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    if (callArgs.Length <= 0U)
                    {
                        return context.PushZero();
                    }
                    double d = 0.0;
                    SwfData swfData;
                    SwfData rhs = callArgs.Get(context, 0U, out swfData) ?? swfData.ToDouble(context, out d);
                    if (rhs != null)
                    {
                        // A failure goes to PushZeroIfSilent, which lets a silent error turn into
                        // a pushed 0 instead of propagating.
                        return context.PushZeroIfSilent(rhs);
                    }
                    return context.Push(d);
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    // d stays 0 when there are no arguments, and when a read failure accepted by
                    // ErrorIsNullOrSilent skips the conversion.
                    double d = 0.0;
                    if (callArgs.Length > 0U)
                    {
                        SwfData swfData;
                        SwfData rhs = callArgs.Get(context, 0U, out swfData) ?? swfData.ToDouble(context, out d);
                        if (!context.ErrorIsNullOrSilent(rhs))
                        {
                            return rhs;
                        }
                    }
                    return context.Push(new NumberObject(context.GlobalObject, d));
                }
            }
            /// <summary>
            /// ayq-derived constructor for TextField. It exposes the given text_get function as a
            /// writable, enumerable property of the constructor and creates fresh TextField objects
            /// through blo.
            /// </summary>
            internal sealed class bag : ayq
            {
                public bag(ConstructInfoT info, Function funcPrototype, TextField prototype, Function text_get) : base(info, funcPrototype, prototype, 0U)
                {
                    AddProperty(ad.bjx(1461118421), text_get, PropertyAttributes.WritableEnumerated);
                }
                protected override SwfData blo(Execution.SwfContext context, ref Invocation invocation)
                {
                    // Only the Invocation overload of blo is overridden here, so a TextField
                    // starts from the global object with no argument processing.
                    return context.Push(new TextField(context.GlobalObject));
                }
            }
            /// <summary>
            /// ayq-derived constructor for GlowFilter. Up to eight optional arguments are applied
            /// in order: Color, Alpha, BlurX, BlurY, Strength, Quality, Inner, Knockout.
            /// </summary>
            internal sealed class bah : ayq
            {
                public bah(ConstructInfoT info, Function funcPrototype, Flash_Filters_GlowFilter prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                protected override SwfData blo(Execution.SwfContext context, ref Invocation invocation)
                {
                    return context.Push(new Flash_Filters_GlowFilter(context.GlobalObject));
                }
                /// <summary>
                /// Same scheme as the blur filter: an undefined argument keeps the existing value,
                /// and the first failed read or conversion stops and is returned. Example:
                /// (0xFF0000, 0.5) sets Color to 16711680 and Alpha to 0.5, then returns null
                /// because length is 2.
                /// </summary>
                protected override SwfData blo(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    SwfData swfData;
                    Flash_Filters_GlowFilter obj = Flash_Filters_GlowFilter.GetNativeObject(callArgs.Object);
                    if (obj == null)
                    {
                        return context.NewTypeErrorInNew(false, ad.bjx(1461117788), ad.bjx(1461118645));
                    }
                    uint length = callArgs.Length;
                    if (length <= 0U)
                    {
                        return null;
                    }
                    SwfData swfData2 = callArgs.Get(context, 0U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        uint color;
                        // Color is converted with ToUInt32, so it is kept as an unsigned 32-bit
                        // value.
                        swfData2 = swfData.ToUInt32(context, out color);
                        if (swfData2 == null)
                        {
                            obj.Color = color;
                        }
                    }
                    if (swfData2 != null || length <= 1U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 1U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double alpha;
                        swfData2 = swfData.ToDouble(context, out alpha);
                        if (swfData2 == null)
                        {
                            obj.Alpha = alpha;
                        }
                    }
                    if (swfData2 != null || length <= 2U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 2U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double blurX;
                        swfData2 = swfData.ToDouble(context, out blurX);
                        if (swfData2 == null)
                        {
                            obj.BlurX = blurX;
                        }
                    }
                    if (swfData2 != null || length <= 3U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 3U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double blurY;
                        swfData2 = swfData.ToDouble(context, out blurY);
                        if (swfData2 == null)
                        {
                            obj.BlurY = blurY;
                        }
                    }
                    if (swfData2 != null || length <= 4U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 4U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double strength;
                        swfData2 = swfData.ToDouble(context, out strength);
                        if (swfData2 == null)
                        {
                            obj.Strength = strength;
                        }
                    }
                    if (swfData2 != null || length <= 5U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 5U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        int num;
                        // Quality is the only integer field here and goes through ToInt32.
                        swfData2 = swfData.ToInt32(context, out num);
                        if (swfData2 == null)
                        {
                            obj.Quality = num;
                        }
                    }
                    if (swfData2 != null || length <= 6U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 6U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        // ToBoolean takes no context and has no failure path, so swfData2 keeps
                        // the outcome of Get for this position.
                        obj.Inner = swfData.ToBoolean();
                    }
                    if (swfData2 != null || length <= 7U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 7U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        obj.Knockout = swfData.ToBoolean();
                    }
                    // Knockout is the last optional argument, so the outcome of reading it is the
                    // overall result.
                    return swfData2;
                }
            }
            /// <summary>
            /// Boolean constructor function. A plain call pushes the primitive boolean of the first
            /// argument, and new wraps it through BooleanObject.From; neither path has a conversion
            /// that can fail.
            /// </summary>
            internal sealed class bai : Function
            {
                public bai(ConstructInfoT info, Function funcPrototype, BooleanObject prototype) : base(info, funcPrototype, null, 1U)
                {
                    ResetProperty(ad.bjx(1461119180), prototype, PropertyAttributes.Fixed);
                    prototype.AddProperty(ad.bjx(1461119164), this, PropertyAttributes.DontEnum);
                }
                public override int Length
                {
                    get
                    {
                        return 1;
                    }
                }
                public override SwfData Call(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    // left starts as Undefined.Instance, so a call with no arguments converts
                    // undefined.
                    SwfData left = Undefined.Instance;
                    if (callArgs.Length > 0U)
                    {
                        SwfData rhs = callArgs.Get(context, 0U, out left);
                        // Errors accepted by ErrorIsNullOrSilent fall through, and the boolean is
                        // then taken from whatever Get left in left.
                        if (!context.ErrorIsNullOrSilent(rhs))
                        {
                            return rhs;
                        }
                    }
                    return context.Push(left.ToBoolean());
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    SwfData left = Undefined.Instance;
                    if (callArgs.Length > 0U)
                    {
                        SwfData rhs = callArgs.Get(context, 0U, out left);
                        if (!context.ErrorIsNullOrSilent(rhs))
                        {
                            return rhs;
                        }
                    }
                    // The object comes from BooleanObject.From rather than a constructor call, and
                    // the global object is passed along.
                    return context.Push(BooleanObject.From(context.GlobalObject, left.ToBoolean()));
                }
            }
            /// <summary>
            /// ayq-derived constructor for MovieClip; its blo creates a MovieClip bound to the
            /// global object's MovieClip prototype and constructor.
            /// </summary>
            internal sealed class baj : ayq
            {
                public baj(ConstructInfoT info, Function funcPrototype, MovieClip prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                protected override SwfData blo(Execution.SwfContext context, ref Invocation invocation)
                {
                    return context.Push(new MovieClip(context.GlobalObject));
                }
            }
            /// <summary>
            /// ayo-derived constructor for XMLNode whose New always ends in a type error, whatever
            /// the arguments.
            /// </summary>
            internal sealed class bak : ayo
            {
                public bak(ConstructInfoT info, Function funcPrototype, SwfXMLNode prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    // NewTypeErrorInMember is called with true and two ad.bjx strings; no
                    // SwfXMLNode is created on this path.
                    return context.NewTypeErrorInMember(true, ad.bjx(1461118455), ad.bjx(1461118441));
                }
            }
            /// <summary>
            /// ayq-derived constructor for DropShadowFilter. Up to eleven optional arguments are
            /// applied in order: Distance, Angle, Color, Alpha, BlurX, BlurY, Strength, Quality,
            /// Inner, Knockout, HideObject.
            /// </summary>
            internal sealed class bal : ayq
            {
                public bal(ConstructInfoT info, Function funcPrototype, Flash_Filters_DropShadowFilter prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                protected override SwfData blo(Execution.SwfContext context, ref Invocation invocation)
                {
                    return context.Push(new Flash_Filters_DropShadowFilter(context.GlobalObject));
                }
                /// <summary>
                /// Same stop-on-first-failure scheme as the other filters. Example: (4, 45,
                /// 0xFF0000) sets Distance 4, Angle 45 and Color 16711680, then returns null
                /// because length is 3.
                /// </summary>
                protected override SwfData blo(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    SwfData swfData;
                    Flash_Filters_DropShadowFilter obj = Flash_Filters_DropShadowFilter.GetNativeObject(callArgs.Object);
                    if (obj == null)
                    {
                        return context.NewTypeErrorInNew(false, ad.bjx(1461117788), ad.bjx(1461118668));
                    }
                    uint length = callArgs.Length;
                    if (length <= 0U)
                    {
                        return null;
                    }
                    SwfData swfData2 = callArgs.Get(context, 0U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double distance;
                        swfData2 = swfData.ToDouble(context, out distance);
                        if (swfData2 == null)
                        {
                            obj.Distance = distance;
                        }
                    }
                    if (swfData2 != null || length <= 1U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 1U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double angle;
                        swfData2 = swfData.ToDouble(context, out angle);
                        if (swfData2 == null)
                        {
                            obj.Angle = angle;
                        }
                    }
                    if (swfData2 != null || length <= 2U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 2U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        uint color;
                        // Color is read as an unsigned 32-bit value, like the glow filter's
                        // colour.
                        swfData2 = swfData.ToUInt32(context, out color);
                        if (swfData2 == null)
                        {
                            obj.Color = color;
                        }
                    }
                    if (swfData2 != null || length <= 3U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 3U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double alpha;
                        swfData2 = swfData.ToDouble(context, out alpha);
                        if (swfData2 == null)
                        {
                            obj.Alpha = alpha;
                        }
                    }
                    if (swfData2 != null || length <= 4U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 4U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double blurX;
                        swfData2 = swfData.ToDouble(context, out blurX);
                        if (swfData2 == null)
                        {
                            obj.BlurX = blurX;
                        }
                    }
                    if (swfData2 != null || length <= 5U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 5U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double blurY;
                        swfData2 = swfData.ToDouble(context, out blurY);
                        if (swfData2 == null)
                        {
                            obj.BlurY = blurY;
                        }
                    }
                    if (swfData2 != null || length <= 6U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 6U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        double strength;
                        swfData2 = swfData.ToDouble(context, out strength);
                        if (swfData2 == null)
                        {
                            obj.Strength = strength;
                        }
                    }
                    if (swfData2 != null || length <= 7U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 7U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        int num;
                        swfData2 = swfData.ToInt32(context, out num);
                        if (swfData2 == null)
                        {
                            obj.Quality = num;
                        }
                    }
                    if (swfData2 != null || length <= 8U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 8U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        // The three trailing flags use ToBoolean, which cannot fail, so from here
                        // on swfData2 reflects only the outcome of Get.
                        obj.Inner = swfData.ToBoolean();
                    }
                    if (swfData2 != null || length <= 9U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 9U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        obj.Knockout = swfData.ToBoolean();
                    }
                    if (swfData2 != null || length <= 10U)
                    {
                        return swfData2;
                    }
                    swfData2 = callArgs.Get(context, 10U, out swfData);
                    if (swfData != Undefined.Instance)
                    {
                        obj.HideObject = swfData.ToBoolean();
                    }
                    // HideObject is the last position, so the read outcome for index 10 is the
                    // overall result.
                    return swfData2;
                }
            }
            /// <summary>
            /// ayo-derived constructor for BitmapFilter whose New ignores all arguments and pushes
            /// a fresh Flash_Filters_BitmapFilter.
            /// </summary>
            internal sealed class bam : ayo
            {
                public bam(ConstructInfoT info, Function funcPrototype, Flash_Filters_BitmapFilter prototype) : base(info, funcPrototype, prototype, 0U)
                {
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    return context.Push(new Flash_Filters_BitmapFilter(context.GlobalObject));
                }
            }
            /// <summary>
            /// Error constructor function. A plain call is routed to construction, and a first
            /// argument other than undefined is turned into a string and stored on the new SwfError
            /// under ad.bjx(1461118213).
            /// </summary>
            internal sealed class ban : Function
            {
                public ban(ConstructInfoT info, Function funcPrototype, SwfError prototype) : base(info, funcPrototype, null, 1U)
                {
                    ResetProperty(ad.bjx(1461119180), prototype, PropertyAttributes.Fixed);
                    prototype.AddProperty(ad.bjx(1461119164), this, PropertyAttributes.DontEnum);
                }
                public override int Length
                {
                    get
                    {
                        return 1;
                    }
                }
                public override SwfData Call(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    // Calling without new reuses the same argument list but a default Invocation,
                    // so whatever receiver the call had is dropped and the result equals new with
                    // the same arguments.
                    CallArgs callArgs2 = new CallArgs(default(Invocation), callArgs.Args);
                    return New(context, ref callArgs2);
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    // No arguments gives a SwfError with nothing extra stored on it.
                    if (callArgs.Length <= 0U)
                    {
                        return context.Push(new SwfError(context.GlobalObject));
                    }
                    SwfData right;
                    SwfData rhs = callArgs.Get(context, 0U, out right);
                    if (rhs != null)
                    {
                        // A SwfSilentError from the read is absorbed by returning a plain
                        // SwfError; any other failure is returned as is.
                        if (!(rhs is SwfSilentError))
                        {
                            return rhs;
                        }
                        return context.Push(new SwfError(context.GlobalObject));
                    }
                    else
                    {
                        // An explicit undefined is treated like a missing argument.
                        if (right == Undefined.Instance)
                        {
                            return context.Push(new SwfError(context.GlobalObject));
                        }
                        SwfError swfError;
                        // A value that is already a String is stored as is. Others are converted
                        // with _ToString and wrapped, so an Int32 holding 42 is stored as the
                        // String "42".
                        if (!(right is String))
                        {
                            string text;
                            rhs = right._ToString(context, out text);
                            if (rhs != null)
                            {
                                if (!(rhs is SwfSilentError))
                                {
                                    return rhs;
                                }
                                return context.Push(new SwfError(context.GlobalObject));
                            }
                            else
                            {
                                right = new String(text);
                            }
                        }
                        swfError = new SwfError(context.GlobalObject);
                        // Put stores the string on the new error object. A failure accepted by
                        // ErrorIsNullOrSilent still lets the object be pushed.
                        rhs = swfError.Put(context, ad.bjx(1461118213), right);
                        if (!context.ErrorIsNullOrSilent(rhs))
                        {
                            return rhs;
                        }
                        return context.Push(swfError);
                    }
                }
            }
            /// <summary>
            /// ayo-derived constructor for Rectangle, passing 4U to the base. New reads up to four
            /// optional numbers in order, each defaulting to 0, and passes them to
            /// Flash_Geom_Rectangle as a, b, c, d.
            /// </summary>
            internal sealed class bao : ayo
            {
                public bao(ConstructInfoT info, Function funcPrototype, Flash_Geom_Rectangle prototype) : base(info, funcPrototype, prototype, 4U)
                {
                }
                public override SwfData New(Execution.SwfContext context, ref CallArgs callArgs)
                {
                    SwfData swfData;
                    SwfData rhs;
                    uint length = callArgs.Length;
                    double a = 0.0;
                    double b = 0.0;
                    double c = 0.0;
                    double d = 0.0;
                    if (length > 0U)
                    {
                        rhs = callArgs.Get(context, 0U, out swfData);
                        if (swfData != Undefined.Instance)
                        {
                            rhs = swfData.ToDouble(context, out a);
                        }
                        // Later reads are skipped once an error occurs. Example: (10, 20) yields
                        // 10, 20, 0, 0.
                        if (rhs == null && length > 1U)
                        {
                            rhs = callArgs.Get(context, 1U, out swfData);
                            if (swfData != Undefined.Instance)
                            {
                                rhs = swfData.ToDouble(context, out b);
                            }
                            if (rhs == null && length > 2U)
                            {
                                rhs = callArgs.Get(context, 2U, out swfData);
                                if (swfData != Undefined.Instance)
                                {
                                    rhs = swfData.ToDouble(context, out c);
                                }
                                if (rhs == null && length > 3U)
                                {
                                    rhs = callArgs.Get(context, 3U, out swfData);
                                    if (swfData != Undefined.Instance)
                                    {
                                        rhs = swfData.ToDouble(context, out d);
                                    }
                                }
                            }
                        }
                        // Errors accepted by ErrorIsNullOrSilent still produce a rectangle from
                        // the values read so far plus the defaults.
                        if (!context.ErrorIsNullOrSilent(rhs))
                        {
                            return rhs;
                        }
                    }
                    return context.Push(new Flash_Geom_Rectangle(context.GlobalObject, a, b, c, d));
                }
            }
        }
        /// <summary>
        /// Number value holding a 32-bit int. Every conversion is exact or a plain cast, and the
        /// context overloads never fail, always returning null.
        /// </summary>
        public sealed class Int32 : Number
        {
            /// <summary>
            /// Value is a public mutable field; it is what every conversion below reads.
            /// </summary>
            public int Value;
            public Int32()
            {
            }
            public Int32(int v)
            {
                Value = v;
            }
            /// <summary>
            /// Zero is one shared instance, but only the reference is readonly, so its Value must
            /// stay 0 for every user.
            /// </summary>
            public static readonly Int32 Zero = new Int32(0);
            /// <summary>
            /// Uses the current culture, unlike both _ToString overloads, which format with the
            /// invariant culture.
            /// </summary>
            public override string ToString()
            {
                return Value.ToString();
            }
            public override SwfDataType DataType
            {
                get
                {
                    return SwfDataType.Int32;
                }
            }
            public override bool ToBoolean()
            {
                return Value != 0;
            }
            public override string _ToString(GlobalObject global)
            {
                return Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            public override double ToDouble(GlobalObject global)
            {
                return Value;
            }
            /// <summary>
            /// The cast reuses the bits: -1 gives 4294967295.
            /// </summary>
            public override uint ToUInt32()
            {
                return (uint)Value;
            }
            /// <summary>
            /// Truncates to the low 16 bits: -1 gives 65535, and 70000 gives 4464 (70000 - 65536).
            /// </summary>
            public override ushort ToUInt16()
            {
                return (ushort)Value;
            }
            public override int ToInt32()
            {
                return Value;
            }
            /// <summary>
            /// An int is already an integer, so both try methods report success with Value
            /// unchanged.
            /// </summary>
            public override bool TryToInteger(out int outV)
            {
                outV = Value;
                return true;
            }
            public override bool TryTruncateToInt32(out int outV)
            {
                outV = Value;
                return true;
            }
            /// <summary>
            /// Null reports success, following the convention used by the constructors above; the
            /// invariant culture keeps the digits free of culture-specific signs or separators.
            /// </summary>
            public override SwfData _ToString(Execution.SwfContext context, out string outV)
            {
                outV = Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                return null;
            }
            public override SwfData ToDouble(Execution.SwfContext context, out double outV)
            {
                outV = Value;
                return null;
            }
            public override SwfData ToInt32(Execution.SwfContext context, out int outV)
            {
                outV = Value;
                return null;
            }
            /// <summary>
            /// Reports success through both the flag and a null return.
            /// </summary>
            public override SwfData TryToInteger(Execution.SwfContext context, out bool outSuccessful, out int outV)
            {
                outV = Value;
                outSuccessful = true;
                return null;
            }
            public override SwfData TryTruncateToInt32(Execution.SwfContext context, out bool outSuccessful, out int outV)
            {
                outV = Value;
                outSuccessful = true;
                return null;
            }
            /// <summary>
            /// Boxing produces a NumberObject holding Value as a double.
            /// </summary>
            public override SwfData ToObject(GlobalObject global, out Object outV)
            {
                outV = new NumberObject(global, (double)Value);
                return null;
            }
        }
        /// <summary>
        /// View over call arguments starting at startIndex, backed by a SwfData array, an Array
        /// object, or both. Length and Get are relative to startIndex.
        /// </summary>
        public sealed class InternalArguments
        {
            private SwfData[] argList;
            private Array argArray;
            private uint startIndex;
            public InternalArguments(SwfData[] list, uint index)
            {
                argList = list;
                startIndex = index;
            }
            public InternalArguments(Array arr, uint index)
            {
                argArray = arr;
                startIndex = index;
            }
            public InternalArguments(SwfData[] list, Array arr, uint index)
            {
                argList = list;
                argArray = arr;
                startIndex = index;
            }
            public uint Length
            {
                get
                {
                    // When argArray is set, its length wins over argList's. Example: 5 arguments
                    // with startIndex 2 give Length 3, and startIndex 7 gives 0 instead of
                    // wrapping around below zero.
                    uint num = (argArray == null) ? ((uint)argList.Length) : argArray.Length;
                    if (num <= startIndex)
                    {
                        return 0U;
                    }
                    return num - startIndex;
                }
            }
            public SwfData Get(Execution.SwfContext context, uint i, out SwfData outV)
            {
                // Converts the relative index to an absolute one before choosing a source.
                i += startIndex;
                // The comparison is widened to long so the uint index compares correctly with the
                // int array length.
                if (argList != null && (long)(ulong)i < (long)argList.Length)
                {
                    // A null slot in argList reads as Undefined.Instance, and null reports
                    // success.
                    outV = (argList[(int)i] ?? Undefined.Instance);
                    return null;
                }
                Object @object;
                // Indices beyond argList are read from argArray by property name, for example
                // absolute index 3 as the key "3". The owner object returned by Get is discarded.
                return argArray.Get(context, argArray, i.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), out outV, out @object);
            }
            internal SwfData[] List
            {
                get
                {
                    return argList;
                }
            }
            internal Array Array
            {
                get
                {
                    return argArray;
                }
            }
            internal uint Index
            {
                get
                {
                    return startIndex;
                }
                // Changing Index shifts the window, which changes both Length and the element each
                // relative index reaches.
                set
                {
                    startIndex = value;
                }
            }
        }
        /// <summary>
        /// Record of a call's receiver and super prototype. Auto layout lets the runtime order its
        /// fields, and default(Invocation) leaves both fields null.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        public struct Invocation
        {
            public readonly Object SuperPrototype;
            public readonly Object Object;
            public Invocation(Object superPrototype, Object obj)
            {
                SuperPrototype = superPrototype;
                Function.SuperObject superObject = obj as Function.SuperObject;
                // A Function.SuperObject receiver is replaced by the object it wraps, so Object is
                // not that wrapper itself.
                Object = ((superObject == null) ? obj : superObject.Object);
            }
        }
        public partial class MovieClip : Object
        {
            private SwfLineStyle lineStyle;
            private SwfFillStyle fillStyle;
            /// <summary>
            /// The protected constructor lets derived types supply their own prototype and
            /// constructor, while the public one always uses those held by the global object.
            /// </summary>
            protected MovieClip(ConstructInfoT info, Object prototype, Function constructor) : base(info, prototype, constructor)
            {
            }
            public MovieClip(GlobalObject global) : base(global.ConstructInfo, global.MovieClipPrototype, global.MovieClipConstructor)
            {
            }
            /// <summary>
            /// Returns a bap built from the three arguments, typed as MovieClip.
            /// </summary>
            public static MovieClip NewMovieClipPrototype(ConstructInfoT info, Function funcPrototype, Object objectPrototype)
            {
                return new bap(info, funcPrototype, objectPrototype);
            }
            /// <summary>
            /// Resolves obj to its MovieClip through the generic Object.GetNativeObject; the other
            /// types in this file test the same kind of lookup for null before using the result.
            /// </summary>
            public static MovieClip GetNativeObject(Object obj)
            {
                return Object.GetNativeObject<MovieClip>(obj);
            }
        }
    }
}
