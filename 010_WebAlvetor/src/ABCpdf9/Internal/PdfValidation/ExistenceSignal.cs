/*
 * Defines an existence-typed signal, made per index by the public constructor or as a global one
 * through NewGlobal.
 */
namespace WebAlvetor.ABCpdf9.Internal.PdfValidation
{
	internal sealed class ExistenceSignal : Signal
	{
		public ExistenceSignal(int index) : base(false, index)
		{
		}

		private ExistenceSignal(bool global, int index) : base(global, index)
		{
		}

		/// <summary>
		/// The only way to get a global instance, since the two-argument constructor is private.
		/// </summary>
		public static ExistenceSignal NewGlobal(int index)
		{
			return new ExistenceSignal(true, index);
		}

		public override SignalType Type
		{
			get
			{
				return SignalType.Existence;
			}
		}
	}
}
