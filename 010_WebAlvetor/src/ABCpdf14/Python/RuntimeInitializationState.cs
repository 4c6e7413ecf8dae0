/*
 * Three runtime initialization states. UserInitialized is 256, apart from the consecutive values.
 */
namespace WebAlvetor.ABCpdf14.Python {
    
    public enum RuntimeInitializationState {
        /// <summary>
        /// Because this is zero, a default or unset value of this enum reads as Uninitialized.
        /// </summary>
        Uninitialized = 0,
        AutoInitialized = 1,
        UserInitialized = 256,
    }
}
