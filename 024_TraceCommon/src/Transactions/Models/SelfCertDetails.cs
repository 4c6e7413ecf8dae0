/*
 * Serializable record of a self-certification's completion flag, status text and IsEmpty flag.
 */
using System;

namespace Trace.Common.Transactions.Models;

[Serializable()]
public class SelfCertDetails
{
    public bool IsComplete { get; set; }
    public string Status { get; set; }
    public bool IsEmpty { get; set; }
}
