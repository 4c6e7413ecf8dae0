/*
 * Holds raw image bytes with their MIME type and an active flag.
 */
using System.Diagnostics.CodeAnalysis;

namespace Trace.Clients.Tracker.Users.Models;

[ExcludeFromCodeCoverage]
public class SignatureImage {
    public byte[] SigImage { get; set; }
    public string MimeType { get; set; }
    public bool Active { get; set; }
}
