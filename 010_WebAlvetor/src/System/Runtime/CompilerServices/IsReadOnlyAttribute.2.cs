/*
 * Defines a member-free sealed attribute type, internal to this assembly.
 */
namespace System.Runtime.CompilerServices {
  internal sealed class IsReadOnlyAttribute : global::System.Attribute { }
}
