/*
 * A MemoryStream subclass that adds no behavior of its own.
 */
namespace WebAlvetor.ABCpdf13.Internal
{
internal class DummyMemoryStream : System.IO.MemoryStream
{
/// <summary>
/// Starts as an empty, expandable stream, like MemoryStream's parameterless constructor.
/// </summary>
public DummyMemoryStream():base()
{}
}
}
