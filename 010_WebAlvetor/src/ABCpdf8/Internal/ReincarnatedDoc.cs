using System.Security;


namespace WebAlvetor.ABCpdf8.Internal
{
    /// <summary>Doc that can be re-bound to another NDoc.</summary>
    internal sealed class ReincarnatedDoc : Doc
    {
        #region Initialization

        /// <summary>
        /// Starts with an empty NDoc; Reincarnate binds a real one.
        /// </summary>
        public ReincarnatedDoc() : base(default(NDoc))
        {
        }

        /// <summary>
        /// The previous NDoc is only overwritten, never freed, so its owner keeps it.
        /// </summary>
        public void Reincarnate(NDoc inDoc)
        {
            // Reincarnate via NDoc
            mDoc = inDoc;

            // Initialize for the new NDoc
            Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // Do not delete the document on disposal
            mDoc = default(NDoc);

            // Invoke base
            base.Dispose(disposing);
        }

        #endregion
    }
}
