/*
 * Defines a sealed internal attribute with no stored data.
 */
namespace System.Runtime.CompilerServices
{
    internal sealed class IsReadOnlyAttribute : Attribute
    {
        /// <summary>
        /// It takes no arguments, so applying it marks only its presence.
        /// </summary>
        public IsReadOnlyAttribute() { }
    }
}
