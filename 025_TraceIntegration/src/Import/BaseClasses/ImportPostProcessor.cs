using System;
using Trace.Integration.Import.ImportProfiles;
using LandaRen.Core.Servers;

namespace Trace.Integration.Import.BaseClasses
{
    /// <summary>
    /// 导入过程处理基类
    /// </summary>
    public abstract class ImportPostProcessor
    {
        //处理错误
        #region Private Fields
        private Exception lastException;
        #endregion

        #region Public Fields
        /// <summary>
        /// Stores information about what caused the failure of the Process
        /// </summary>
        public Exception LastException
        {
            get { return lastException; }
        }
        /// <summary>
        /// 文件导入辅助类
        /// </summary>
        public ImportFileInfo FileInfo { get; set; }
        /// <summary>
        /// 导入预设类 ImportProfile
        /// </summary>
        public ImportProfile ImportProfile { get; set; }
        /// <summary>
        /// Tracking Number.
        /// </summary>
        public int TrackingNumber { get; set; }
        /// <summary>
        /// Current Server
        /// </summary>
        public Server CurrentServer { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// 处理传入参数
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="importProfile"></param>
        /// <param name="trackingNumber"></param>
        /// <param name="currentServer"></param>
        /// <returns></returns>
        public bool Process(ImportFileInfo fileInfo, ImportProfile importProfile, int trackingNumber,Server currentServer)
        {
            try
            {
                // State is assigned before post-processing runs, so it stays set even when
                // processing fails.
                CurrentServer = currentServer;
                FileInfo = fileInfo;
                ImportProfile = importProfile;
                TrackingNumber = trackingNumber;
                DoPostProcessing();

                return true;
            }
            catch (Exception exception)
            {
                // Every failure is caught and kept in LastException; the result is only a true or
                // false flag.
                lastException = exception;
                return false;
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Performs the specific import postprocessing.
        /// </summary>
        internal abstract void DoPostProcessing();
        #endregion
    }
}
