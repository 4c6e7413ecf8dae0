/*
 * Defines the building blocks that validation definitions attach to items: a PDF version value
 * ordered by minor version and extension level, signals, and constraints. Every signal carries an
 * index and a Global flag and reports its kind through Type, with a payload such as text, a
 * number, a flag or another item definition. Constraints report their kind the same way and may be
 * marked as warnings. Signal and constraint fields are readonly, so these objects are fixed once
 * built.
 */
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf11.Internal.PdfValidation
{
	[StructLayout(LayoutKind.Auto)]
	internal struct PdfVer
	{
		public int MinorVersion;
		public int AdbeExtLevel;

		public PdfVer(int minorVer, int adbeExtLevel)
		{
			MinorVersion = minorVer;
			AdbeExtLevel = adbeExtLevel;
		}

		/// <summary>
		/// Compares the minor version first and the extension level only to break ties: (7, 3) &lt;
		/// (7, 8) and (6, 8) &lt; (7, 0) are both true. Equal versions give false for both &lt; and
		/// &gt;.
		/// </summary>
		public static bool operator <(PdfVer v0, PdfVer v1)
		{
			return v0.MinorVersion < v1.MinorVersion || v0.MinorVersion == v1.MinorVersion && v0.AdbeExtLevel < v1.AdbeExtLevel;
		}

		public static bool operator >(PdfVer v0, PdfVer v1)
		{
			return v0.MinorVersion > v1.MinorVersion || v0.MinorVersion == v1.MinorVersion && v0.AdbeExtLevel > v1.AdbeExtLevel;
		}
	}

	internal abstract class Signal
	{
		public const int IsTreeRootIndex = -1;
		public const int UserIndex = -2;

		public readonly bool Global;
		public readonly int Index;

		public abstract SignalType Type { get; }

		protected Signal(bool global, int index)
		{
			Global = global;
			Index = index;
		}

		/// <summary>
		/// Only DefSignal overrides this, returning its optional message; every other signal
		/// reports null.
		/// </summary>
		public virtual string SignalMessage
		{
			// overriden on demand by subclasses
			get { return null; }
		}
	}

	internal sealed class ExistenceSignal : Signal
	{
		public ExistenceSignal(int index)
			: base(false, index)
		{
		}

		/// <summary>
		/// Reached only through NewGlobal, which is the one way to set Global to true.
		/// </summary>
		private ExistenceSignal(bool global, int index)
			: base(global, index)
		{
		}

		public static ExistenceSignal NewGlobal(int index)
		{
			return new ExistenceSignal(true, index);
		}

		public override SignalType Type
		{
			get { return SignalType.Existence; }
		}
	}

	internal sealed class SkipValidationSignal : Signal
	{
		public SkipValidationSignal(int index)
			: base(false, index)
		{
		}

		public override SignalType Type
		{
			get { return SignalType.SkipValidation; }
		}
	}

	internal sealed class TextSignal : Signal
	{
		public readonly string Text;

		public TextSignal(int index, string text)
			: this(false, index, text)
		{
		}

		private TextSignal(bool global, int index, string text)
			: base(global, index)
		{
			Text = text;
		}

		public static TextSignal NewGlobal(int index, string text)
		{
			return new TextSignal(true, index, text);
		}

		public override SignalType Type
		{
			get { return SignalType.Text; }
		}
	}

	internal sealed class NumberSignal : Signal
	{
		public readonly double Number;

		public NumberSignal(int index, double num)
			: base(false, index)
		{
			Number = num;
		}

		public override SignalType Type
		{
			get { return SignalType.Number; }
		}
	}

	internal sealed class IntegerFlagSignal : Signal
	{
		public readonly int Flag;

		public IntegerFlagSignal(int index, int flag)
			: base(false, index)
		{
			Flag = flag;
		}

		public override SignalType Type
		{
			get { return SignalType.IntegerFlag; }
		}
	}

	internal sealed class DefSignal : Signal
	{
		public readonly ItemDef Def;

		private string _signalMessage;

		/// <summary>
		/// The message may be null, as AddDefSignal without a message passes null.
		/// </summary>
		public DefSignal(int index, ItemDef def, string message)
			: base(false, index)
		{
			Def = def;
			_signalMessage = message;
		}

		public override SignalType Type
		{
			get { return SignalType.Def; }
		}

		public override string SignalMessage
		{
			get { return _signalMessage; }
		}
	}

	internal abstract class Constraint
	{
		public readonly bool IsWarning;

		public abstract ConstraintType Type { get; }

		/// <summary>
		/// IsWarning stays false for constraints built with this constructor, such as
		/// SignalConstraint and ArrayMonotoneConstraint.
		/// </summary>
		public Constraint()
		{
		}

		public Constraint(bool warn)
		{
			IsWarning = warn;
		}
	}

	internal class SignalConstraint : Constraint
	{
		public readonly bool Global;
		public readonly int Index;
		public readonly ConstraintFlags Flags;

		/// <summary>
		/// The public path always sets Global to false; only subclasses can reach the protected
		/// constructor to set it.
		/// </summary>
		public SignalConstraint(int index, ConstraintFlags flags)
			: this(false, index, flags)
		{
		}

		protected SignalConstraint(bool global, int index, ConstraintFlags flags)
		{
			Global = global;
			Index = index;
			Flags = flags;
		}

		public override ConstraintType Type
		{
			get { return ConstraintType.Signal; }
		}
	}

	internal sealed class ArrayIntervalConstraint : Constraint
	{
		public readonly int BoundIndexDiff;

		public ArrayIntervalConstraint(bool warn, int indexDiff)
			: base(warn)
		{
			BoundIndexDiff = indexDiff;
		}

		public override ConstraintType Type
		{
			get { return ConstraintType.ArrayInterval; }
		}
	}

	internal sealed class ArrayMonotoneConstraint : Constraint
	{
		public readonly MonotoneConstraintFlags Flags;

		/// <summary>
		/// Private, so NewLooseIncreasing is the only way to build one, and it sets only the
		/// Increasing flag.
		/// </summary>
		private ArrayMonotoneConstraint(MonotoneConstraintFlags flags)
		{
			Flags = flags;
		}

		public override ConstraintType Type
		{
			get { return ConstraintType.ArrayMonotone; }
		}

		public static ArrayMonotoneConstraint NewLooseIncreasing()
		{
			return new ArrayMonotoneConstraint(MonotoneConstraintFlags.Increasing);
		}
	}
}
