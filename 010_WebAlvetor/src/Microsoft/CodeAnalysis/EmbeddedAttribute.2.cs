/*
 * Declares an empty sealed attribute, visible only inside this assembly.
 */
namespace Microsoft.CodeAnalysis {
  internal sealed class EmbeddedAttribute : global::System.Attribute { }
}
