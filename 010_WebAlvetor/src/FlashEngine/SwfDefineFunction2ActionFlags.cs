/*
 * Packs nine boolean function options into one 16-bit value, which RawUInt16 reads or writes whole
 * and the named properties read or change one option at a time. Each getter masks one bit of the
 * flags field, and each setter goes through SetFlag, which changes only that bit.
 */
using System;
using System.Diagnostics;

namespace WebAlvetor.FlashEngine
{
	internal struct SwfDefineFunction2ActionFlags
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private FunctionFlags flags;

		/// <summary>
		/// The cast does not validate, so bits above 256 with no named flag are kept and round-trip
		/// unchanged.
		/// </summary>
		public ushort RawUInt16
		{
			get
			{
				return (ushort)flags;
			}
			set
			{
				flags = (FunctionFlags)value;
			}
		}

		public bool PreloadThis
		{
			get
			{
				return (flags & FunctionFlags.PreloadThis) != (FunctionFlags)0;
			}
			set
			{
				SetFlag(FunctionFlags.PreloadThis, value);
			}
		}

		public bool SuppressThis
		{
			get
			{
				return (flags & FunctionFlags.SuppressThis) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.SuppressThis, value);
			}
		}

		public bool PreloadArguments
		{
			get
			{
				return (flags & FunctionFlags.PreloadArguments) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.PreloadArguments, value);
			}
		}

		public bool SuppressArguments
		{
			get
			{
				return (flags & FunctionFlags.SuppressArguments) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.SuppressArguments, value);
			}
		}

		public bool PreloadSuper
		{
			get
			{
				return (flags & FunctionFlags.PreloadSuper) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.PreloadSuper, value);
			}
		}

		public bool SuppressSuper
		{
			get
			{
				return (flags & FunctionFlags.SuppressSuper) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.SuppressSuper, value);
			}
		}

		public bool PreloadRoot
		{
			get
			{
				return (flags & FunctionFlags.PreloadRoot) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.PreloadRoot, value);
			}
		}

		public bool PreloadParent
		{
			get
			{
				return (flags & FunctionFlags.PreloadParent) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.PreloadParent, value);
			}
		}

		public bool PreloadGlobal
		{
			get
			{
				return (flags & FunctionFlags.PreloadGlobal) != 0;
			}
			set
			{
				SetFlag(FunctionFlags.PreloadGlobal, value);
			}
		}

		private void SetFlag(FunctionFlags flag, bool value)
		{
			if (value)
			{
				flags |= flag;
			}
			else
			{
				// The ushort casts are needed because ~ on a ushort produces an int, and the outer
				// cast truncates it back. For example, 5 with flag 4 cleared gives 5 & ~4 = 1.
				flags = (FunctionFlags)((ushort)flags & ~(ushort)flag);
			}
		}

		public override string ToString()
		{
			// Because the enum is a [Flags] enum, 5 prints as "PreloadThis, PreloadArguments", but
			// a value that has unnamed bits prints as a number.
			return flags.ToString();
		}

		[Flags]
		private enum FunctionFlags : ushort
		{
			/// <summary>
			/// Each value is a distinct power of two, so each property owns exactly one bit.
			/// </summary>
			PreloadThis = 1,
			SuppressThis = 2,
			PreloadArguments = 4,
			SuppressArguments = 8,
			PreloadSuper = 16,
			SuppressSuper = 32,
			PreloadRoot = 64,
			PreloadParent = 128,
			PreloadGlobal = 256
		}
	}
}
