namespace Trace.Common.OrderRequests
{
    /// <summary>
    /// The data an order request was evaluated on, stored with the request as JSON; derived types
    /// add the fields of their kind of request.
    /// </summary>
    public class EvaluatedData
    {
    }
}
