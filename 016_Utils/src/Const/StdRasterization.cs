namespace Const
{
    /// <summary>
    /// dpiDefault and dpiRasterization both lie between dpiMin and dpiMax; cast members to int
    /// before doing arithmetic.
    /// </summary>
    public enum StdRasterization : int
    {
        /// <summary>
        /// Rozdzielczość minimalna przetwarzanego obrazu
        /// </summary>
        dpiMin = 54,
        /// <summary>
        /// Rozdzielczość maksymalna przetwarzanego obrazu
        /// </summary>
        dpiMax = 6000,
        /// <summary>
        /// Źródłowa rozdzielczość ekranu PC
        /// </summary>
        dpiDefault = 96,
        /// <summary>
        /// Standardowa rozdzielczość rastrowania obrazu
        /// </summary>
        dpiRasterization = 300
    };
}
