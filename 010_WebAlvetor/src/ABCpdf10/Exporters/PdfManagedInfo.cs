using System;
using WebAlvetor.ABCpdf10.Internal;

namespace WebAlvetor.ABCpdf10.Exporters
{
	sealed internal class PdfManagedInfo : DeserializableCallback
	{
		private enum RequestId
		{
			SetInfo = 1
		}

		private string mInfo;

		public override void Deserialize(MessageReader reader)
		{
			base.Deserialize(reader);
			mInfo = reader.ReadString();
		}

		public void Set()
		{
			Set(mInfo);
		}

		public void Set(string hash)
		{
			IntPtr newInfo = IntPtr.Zero;
			// The BSTR is freed in finally whether or not the native call throws.
			try
			{
				newInfo = SafeUtils.Marshal_StringToBSTR(hash);
				// The lock keeps the shared memory pool slot and the native call paired against
				// other threads.
				lock (SyncRoot)
				{
					SafeUtils.Marshal_WriteIntPtr(base.memoryPoolPtr, newInfo);
					ExecuteNativeFcn((int)RequestId.SetInfo);
				}
			}
			finally
			{
				SafeUtils.Marshal_FreeBSTR(newInfo);
			}

			// apply the change locally as well
			// as we might not load the area where it was set
			// sometimes (e.g. with fonts on the native side)
			if (hash != mInfo)
				mInfo = hash;
		}

		public string Info
		{
			get
			{
				return mInfo;
			}
		}
	}
}
