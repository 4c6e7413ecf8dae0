/*
 * Scans a single Type 2 charstring just far enough to learn whether it ends with the four-operand
 * endchar that builds a glyph from a base character and an accent character. Read pulls tokens
 * from ReadOp and tracks stem hint counts so that the mask bytes after hintmask and cntrmask are
 * skipped rather than misread as tokens. On such an endchar it records the two character codes,
 * which CFFSubsetter uses to keep the component glyphs of kept composites.
 */
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace WebAlvetor.ABCpdf10.Internal
{
    internal sealed class Type2Glyph
    {
        public enum OpType
        {
            None,
            Integer,
            Operator
        }

        public enum OpCommand
        {
            /// <summary>
            /// Only the operators Read needs to act on; other operator values cast to OpCommand
            /// match none of these.
            /// </summary>
            hstem = 1, vstem = 3, hstemhm = 0x12, endchar = 0x0E, vstemhm = 0x17, hintmask = 0x13, cntrmask = 0x14
        }

        [DebuggerDisplay("\\{ OpType = {OpType} Integer = {Integer} Command = {Command} \\}")]
        public sealed class Op
        {
            public int Integer;
            public OpType OpType;

            public Op()
            {
            }

            public Op SetInt(int value)
            {
                this.Integer = value;
                this.OpType = OpType.Integer;
                return this;
            }

            public Op SetOperator(int value)
            {
                this.Integer = value;
                this.OpType = OpType.Operator;
                return this;
            }

            public OpCommand Command
            {
                get
                {
                    return (OpCommand)Integer;
                }
            }
        }

        public bool IsCompositeCharacter;
        public int CompositeCharacterPartA;
        public int CompositeCharacterPartB;

        /// <summary>
        /// Stops at endchar or at the end of the stream. On an endchar with at least four stack
        /// items, the top item is taken as the accent code (PartA) and the next as the base code
        /// (PartB).
        /// </summary>
        public void Read(Stream stream)
        {
            int nhstops = 0;
            int nvstops = 0;
            Stack<Op> OperandStack = new Stack<Op>();
            
            while (true)
            {
                Op op = ReadOp(stream);
                if (op == null)
                {
                    break;
                }

                if (op.OpType == OpType.Operator)
                {
                    if (op.Command == OpCommand.hstem || op.Command == OpCommand.hstemhm)
                    {
                        nhstops = OperandStack.Count / 2;
                    }
                    if (op.Command == OpCommand.vstem || op.Command == OpCommand.vstemhm)
                    {
                        nvstops = OperandStack.Count / 2;
                    }
                    if (op.Command == OpCommand.hintmask || op.Command == OpCommand.cntrmask) //hintmask or cntrmask
                    {
                        // Implied vertical stems left on the stack are counted before the mask
                        // length is worked out, one bit per stem rounded up to whole bytes: 3
                        // horizontal and 5 vertical stems take (8 + 7) / 8 = 1 byte, while 9 stems
                        // take 2.
                        nvstops += OperandStack.Count / 2;
                        int count = (nhstops + nvstops + 7) / 8;
                        for (int i = 0; i < count; i++)
                        {
                            stream.ReadByte();
                        }
                    }
                    if (op.Command == OpCommand.endchar)
                    {
                        if (OperandStack.Count >= 4)
                        {
                            this.CompositeCharacterPartA = OperandStack.Pop().Integer;
                            this.CompositeCharacterPartB = OperandStack.Pop().Integer;
                            this.IsCompositeCharacter = true;
                        }
                        break;
                    }

                    // Any other operator clears the stack and is then pushed itself.
                    OperandStack.Clear();
                }

                OperandStack.Push(op);
            }
        }

        /// <summary>
        /// Bytes 32 to 254 and 28 use the same number encoding as DICT operands; the other bytes
        /// from 0 to 31 are operators, with 12 as the escape, and 255 packs the next four bytes
        /// into one integer.
        /// </summary>
        private static Op ReadOp(Stream stream)
        {
            int value = stream.ReadByte();
            if (value < 0)
            {
                return null;
            }
            Op cmd = new Op();

            if (value >= 0 && value <= 11)
            {
                return cmd.SetOperator(value);
            }
            else if (value == 12)
            {
                int command = value == 12 ? stream.ReadByte() : 0;
                return cmd.SetOperator((command << 8) | value);
            }
            else if (value >= 13 && value <= 27)
            {
                return cmd.SetOperator(value);
            }
            else if (value >= 29 && value <= 31)
            {
                return cmd.SetOperator(value);
            }
            else if (32 <= value && value <= 246)
            {
                return cmd.SetInt(value - 139);
            }

            int x64 = value;
            int x128 = stream.ReadByte();
            if (247 <= value && value <= 250)
            {
                cmd.SetInt((((x64 - 247) * 256) + x128 + 108));
                return cmd;
            }
            else if (251 <= value && value <= 254)
            {
                cmd.SetInt((-((x64 - 251) * 256) + -(x128) - 108));
                return cmd;
            }

            int x192 = stream.ReadByte();
            if (value == 28)
            {
                cmd.SetInt((sbyte)x128 << 8 | x192);
                return cmd;
            }

            int x256 = stream.ReadByte();
            int x320 = stream.ReadByte();
            if (value == 255)
            {
                cmd.SetInt((sbyte)x128 << 24 | x192 << 16 | x256 << 8 | x320);
                return cmd;
            }
            return cmd;
        }
    }
}
