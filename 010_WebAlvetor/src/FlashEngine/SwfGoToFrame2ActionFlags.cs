/*
 * Packs the Play and HasSceneBias options into one byte that can be read or written whole through
 * RawByte, or bit by bit through the boolean properties, which share the Set helper.
 */
using System;
using System.Diagnostics;

namespace WebAlvetor.FlashEngine
{
    internal struct SwfGoToFrame2ActionFlags
    {
        [Flags]
        private enum _flags : byte
        {
            Play = 0x01,
            HasSceneBias = 0x02
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private _flags _value;

        public override string ToString()
        {
            return _value.ToString();
        }

        /// <summary>
        /// Setting RawByte keeps all eight bits, including any outside the two named flags.
        /// </summary>
        public byte RawByte { get => (byte)_value; set => _value = (_flags)value; }
        public bool Play { get => (_value & _flags.Play) != 0; set => Set(_flags.Play, value); }
        public bool HasSceneBias { get => (_value & _flags.HasSceneBias) != 0; set => Set(_flags.HasSceneBias, value); }

        private void Set(_flags flag, bool value)
        {
            if (value)
                _value |= flag;
            else
                _value = (_flags)((byte)_value & (byte)(~(byte)flag));
        }
    }
}
