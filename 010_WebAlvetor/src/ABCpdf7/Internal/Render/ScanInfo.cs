/*
 * Describes a block of pixel rows held in native memory. Deserialize reads the stride, alpha flag,
 * byte size and pointer, and the other members expose that memory on demand. buffStream wraps the
 * pointer and size as a stream, Buff copies the stream once into a managed array, and FlippedBuff
 * builds a second array with the rows in reverse order. Each one is built on first use and reused
 * afterwards, so the native memory has to remain valid until they have been read.
 */
using System;
using System.IO;

namespace WebAlvetor.ABCpdf7.Internal.Render
{
    internal class ScanInfo : Deserializable
    {
        //instance info
        private int _stride;
        private bool _hasAlpha;
        private int _buffSize;
        private IntPtr _buffPtr;
        private UnmanagedMemoryStream _buffStream;
        private byte[] _buff;
        private bool _flip;
        private byte[] _flippedBuff;

        public override void Deserialize(MessageReader reader)
        {
            this._stride = reader.ReadInt32();
            this._hasAlpha = reader.ReadBoolean();
            this._buffSize = reader.ReadInt32();
            this._buffPtr = reader.ReadIntPtr();
        }

        public int Stride
        {
            get { return _stride;}
        }

        public bool HasAlpha
        {
            get { return _hasAlpha;}
        }
        public int BuffSize
        {
            get { return _buffSize; }
        }
        //Gets the native pointer to the buffer - not safe to use in managed code
        public IntPtr BuffPtr
        {
            get { return _buffPtr; }
        }

        //Allows us to work with stream
        public UnmanagedMemoryStream buffStream
        {
            get 
            { 
                // Created on first use from the pointer and size read by Deserialize, then reused.
                if (_buffStream == null)
                {
                    _buffStream = MessageReader.CreateStream(_buffPtr, _buffSize);
                }
                return _buffStream; 
            }
        }
        public byte[] Buff
        {
            get
            {
                if (_buff == null)
                {
                    // Copied once from the start of the stream; later calls return this same
                    // array, so edits to it are seen by every caller, and by FlippedBuff if it
                    // hasn't been built yet.
                    _buff = new byte[buffStream.Length];
                    buffStream.Position = 0;
                    buffStream.Read(_buff, 0, _buff.Length);
                }
                return _buff;
            }
        }   

        public bool Flip
        {
            get { return _flip; }
            set { _flip = value; }
        }
        
        public byte[] FlippedBuff
        {
            get
            {
                if (_flippedBuff == null)
                {
                    if (Buff != null)
                    {
                        _flippedBuff = new byte[Buff.Length];
                        // Counts whole rows only; for example, 12 bytes at stride 4 give 3 rows.
                        int rows = Buff.Length / Stride;
                        while (rows-- > 0)
                        {
                            // Row rows of the source lands at the mirrored offset from the end.
                            // With length 12 and stride 4, rows = 2 copies source bytes 8–11 to
                            // 0–3, and rows = 0 copies bytes 0–3 to 8–11.
                            int inPos = (int)buffStream.Length - ((rows + 1) * Stride);
                            int outPos = rows * Stride;
                            for (int i = 0; i < Stride; i++)
                            {
                                _flippedBuff[i + inPos] = _buff[i + outPos];
                            }
                        }
                    }
                }
                return _flippedBuff;
            }
        }
    }
}
