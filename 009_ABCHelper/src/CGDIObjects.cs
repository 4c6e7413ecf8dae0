using System;
using System.Drawing;
using System.IO;

namespace ABCHelper
{
    /// <summary>
    /// A rendered page held as an image for drawing. It keeps its own copy of the data, so the
    /// file or stream it was read from can go at once.
    /// </summary>
    public class CBitmapObject : IDisposable
    {
        private MemoryStream m_Data;
        private Image m_Image;

        public CBitmapObject(string sPath) : this(new MemoryStream(File.ReadAllBytes(sPath)))
        {
        }

        public CBitmapObject(Stream stream)
        {
            m_Data = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(m_Data);
            m_Data.Position = 0;
            m_Image = Image.FromStream(m_Data);
        }

        public Image GetImage()
        {
            return m_Image;
        }

        public void Dispose()
        {
            if (m_Image != null)
                m_Image.Dispose();
            if (m_Data != null)
                m_Data.Dispose();
            m_Image = null;
            m_Data = null;
        }
    }

    /// <summary>
    /// A page rendered as a metafile. The renderer may give a raster image for a metafile request;
    /// that is read the same way.
    /// </summary>
    public class CMetaFileObject : CBitmapObject
    {
        public CMetaFileObject(string sPath) : base(sPath)
        {
        }

        public CMetaFileObject(Stream stream) : base(stream)
        {
        }
    }

    /// <summary>
    /// File operations on paths of any length.
    /// </summary>
    public class LongFilePathIO
    {
        public static bool PathExists(ref string sPath)
        {
            return File.Exists(sPath) || Directory.Exists(sPath);
        }

        public static void CopyFile(ref string sSrc, ref string sDst)
        {
            File.Copy(sSrc, sDst, true);
        }

        public static bool Delete(ref string sPath)
        {
            try
            {
                File.Delete(sPath);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
