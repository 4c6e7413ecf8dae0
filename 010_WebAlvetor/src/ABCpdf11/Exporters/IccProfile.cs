/*
 * Pairs a profile name with its data stream, and disposing releases the stream if one is set.
 */
using System;

namespace WebAlvetor.ABCpdf11.Exporters
{
	internal sealed class IccProfile : IDisposable
	{
		public System.IO.Stream Stream;
		public string Name;

		public void Dispose()
		{
			if (Stream != null) Stream.Dispose();
		}
	}
}
