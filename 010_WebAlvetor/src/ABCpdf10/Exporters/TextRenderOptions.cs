/*
 * Keeps four text rendering switches as bits of one ETextRenderFlags value. Deserialize reads the
 * base pointers, then the flags. Update writes the flags as an Int32 into the native memory pool
 * and runs native request 1, which throws if the returned status is not "OK". Property changes
 * stay local until Update is called.
 */
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
	internal sealed class TextRenderOptions : DeserializableCallback
	{
		public TextRenderOptions()
		{
			// These defaults hold only until Deserialize, which overwrites all four from the
			// message.
			TransferPageFonts = false;
			RequiresTextLayout = true;
			AllowVerticalTextRuns = false;
			UseTextAscentDescent = true;
		}

		enum RequestId
		{
			Update = 1
		}

		ETextRenderFlags mFlags;

		public override void Deserialize(MessageReader reader)
		{
			base.Deserialize(reader);

			mFlags = ((ETextRenderFlags)reader.ReadInt32());
			// Each line rewrites only the bit it tests, so any other bits read into mFlags are
			// kept and sent back by Update.
			TransferPageFonts = (0 != (mFlags & ETextRenderFlags.TransferPageFonts));
			RequiresTextLayout = (0 != (mFlags & ETextRenderFlags.RequiresTextLayout));
			AllowVerticalTextRuns = (0 != (mFlags & ETextRenderFlags.AllowVerticalTextRuns));
			UseTextAscentDescent = (0 != (mFlags & ETextRenderFlags.UseTextAscentDescent));
		}

		public void Update()
		{
			// The lock keeps the pool write and its native call together, so two Update calls on
			// one object cannot interleave.
			lock (SyncRoot)
			{
				SafeUtils.Marshal_WriteInt32(memoryPoolPtr, (int)mFlags);
				ExecuteNativeFcn((int)RequestId.Update);
			}
		}

		public bool TransferPageFonts
		{
			get { return 0 != (mFlags & ETextRenderFlags.TransferPageFonts); }
			// Sets or clears this one bit and leaves the others unchanged.
			set { mFlags = value ? mFlags | ETextRenderFlags.TransferPageFonts : mFlags & ~ETextRenderFlags.TransferPageFonts; }
		}

		public bool RequiresTextLayout
		{
			get { return 0 != (mFlags & ETextRenderFlags.RequiresTextLayout); }
			set { mFlags = value ? mFlags | ETextRenderFlags.RequiresTextLayout : mFlags & ~ETextRenderFlags.RequiresTextLayout; }
		}

		public bool AllowVerticalTextRuns
		{
			get { return 0 != (mFlags & ETextRenderFlags.AllowVerticalTextRuns); }
			set { mFlags = value ? mFlags | ETextRenderFlags.AllowVerticalTextRuns : mFlags & ~ETextRenderFlags.AllowVerticalTextRuns; }
		}

		public bool UseTextAscentDescent
		{
			get { return 0 != (mFlags & ETextRenderFlags.UseTextAscentDescent); }
			set { mFlags = value ? mFlags | ETextRenderFlags.UseTextAscentDescent : mFlags & ~ETextRenderFlags.UseTextAscentDescent; }
		}
	}
}
