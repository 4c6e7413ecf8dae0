using System.IO;
using System.Linq;

namespace WebAlvetor.Tests
{
	internal static class GrayTiff
	{
		/// <summary>
		/// An uncompressed 8-bit gray TIFF of white pages, each width x height at dpi.
		/// </summary>
		public static byte[] White(int width, int height, int dpi, int pages)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
			w.Write(8);
			for (int page = 0; page < pages; page++)
			{
				int ifd = (int)ms.Position, rational = ifd + 2 + 12 * 12 + 4, data = rational + 8;
				int[][] entries =
				{
					new[] { 256, 4, width }, new[] { 257, 4, height }, new[] { 258, 3, 8 }, new[] { 259, 3, 1 },
					new[] { 262, 3, 1 }, new[] { 273, 4, data }, new[] { 277, 3, 1 }, new[] { 278, 4, height },
					new[] { 279, 4, width * height }, new[] { 282, 5, rational }, new[] { 283, 5, rational }, new[] { 296, 3, 2 },
				};
				w.Write((short)entries.Length);
				foreach (int[] e in entries)
				{
					w.Write((short)e[0]);
					w.Write((short)e[1]);
					w.Write(1);
					w.Write(e[2]);
				}
				w.Write(page == pages - 1 ? 0 : data + width * height);
				w.Write(dpi);
				w.Write(1);
				w.Write(Enumerable.Repeat((byte)255, width * height).ToArray());
			}
			return ms.ToArray();
		}
	}
}
