/*
 * Implements a subtract action that pops two values from the context, converts each to a double
 * and pushes the first minus the second. When popping or either conversion fails, the error goes
 * to PushUndefinedIfSilent and whatever that returns becomes the result.
 */
using ad;
using WebAlvetor.FlashEngine;
using WebAlvetor.FlashEngine.Execution;
using WebAlvetor.FlashEngine.IO;
namespace WebAlvetor.FlashEngine
{
	internal sealed class SwfSubtractAction : SwfAction
	{
		public SwfSubtractAction()
		{
		}

		public override string ToString()
		{
			return am.bkj(2043174054);
		}

		public override SwfActionType ActionType
		{
			get
			{
				return SwfActionType.Subtract;
			}
		}

		public override SwfData Execute(SwfContext context)
		{
			SwfData first;
			SwfData second;
			// A non-null return signals failure, and the out values are then not used.
			SwfData error = context.PopTwo(out first, out second);
			bool popFailed = error != null;
			SwfData result;
			if (popFailed)
			{
				result = context.PushUndefinedIfSilent(error);
			}
			else
			{
				error = first.ToDouble(context, out double firstValue);
				bool firstFailed = error != null;
				if (firstFailed)
				{
					result = context.PushUndefinedIfSilent(error);
				}
				else
				{
					error = second.ToDouble(context, out double secondValue);
					bool secondFailed = error != null;
					if (secondFailed)
					{
						result = context.PushUndefinedIfSilent(error);
					}
					else
					{
						// For example, first 7 and second 3 pushes 4.
						result = context.Push(firstValue - secondValue);
					}
				}
			}
			return result;
		}
	}
}
