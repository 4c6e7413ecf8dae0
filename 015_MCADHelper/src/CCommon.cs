/*
 * Shared base for the helper that holds process-wide state: the start time, the page counter and
 * one COM server reference. GetCOMServerObject either creates a new server instance or, when new
 * instances are not forced, attaches to a running one, and it records how the instance was
 * obtained together with a quit callback. ReleaseCOMServerObject reads that record, so it has to
 * follow GetCOMServerObject, and only instances created here are quit and released. CloseHelperApp
 * logs the elapsed time and, on success, a data block, then ends the process with exit code 0 or
 * 1.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace MCADHelper
{
    public class CCommon: CFileTools
    {
        public const string m_sPRINT = "print";
        public const string m_sCONVERT = "convert";
        public const string m_sUNPACK = "unpack";
        public const string m_sDOWNLOAD = "download";
        public const string m_sGETINFO = "getinfo";

        /// <summary>
        /// Boxed flag read through Convert.ToBoolean. The constructor sets it to true, so by
        /// default every call creates a fresh instance.
        /// </summary>
        public object m_bOlwaysCreateNewCOMServerInstance;

        //Detection if COM server instance is open or close -------

        CCommon.COMServerQuit m_COMServerQuitFuncRef;
        private object m_SrvObject;
        private CCommon.iCOMServerCreationStatus m_iCOMServerCreationStatus;

        //-------------

        public string m_sHelperAction;

        public int m_ProcessedPagesCounter;

        public DateTime m_HelperStartTime;

        public const int msoFalse = 0;
        /// <summary>
        /// -1 follows the COM convention in which true has all bits set.
        /// </summary>
        public const int msoTrue = -1;
        
        public const int msoFeatureInstallNone = 0;
        public const int msoAutomationSecurityLow = 1;
        public const int msoAutomationSecurityForceDisable = 3;
        public const int msoFileValidationSkip = 1;

        public enum iRetcode
        {
            irc_Ok = 0,
            irc_Error = 1
        }

        /// <summary>
        /// Win32 call that returns the identifier of the system's active ANSI code page.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetACP", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetACP();

        /// <summary>
        /// The cast keeps only the low 32 bits of the code, and Environment.Exit does not return.
        /// </summary>
        public static void ExitProcess(long uExitCode) => Environment.Exit((int)uExitCode);

        public CCommon(string sHelperID)
            :base(sHelperID)
        {
            m_bOlwaysCreateNewCOMServerInstance = true;

            m_SrvObject = null;
            m_iCOMServerCreationStatus = CCommon.iCOMServerCreationStatus.nError;
            
            m_ProcessedPagesCounter = 0;

            m_HelperStartTime = DateTime.MinValue;
            // Start of the interval that CloseHelperApp reports as TimeSpent.
            m_HelperStartTime = DateTime.Now.ToLocalTime();
        }

        public void Clean()
        {
            base.Clean();
        }

        // Close application

        public void CloseHelperApp(bool rc = false)
        {
            double dApplicationTimeInSec;
            
            SpannedMsgToLog("CloseHelperApp() begins");

            dApplicationTimeInSec = -1;
            if (m_HelperStartTime != null)
            {
                dApplicationTimeInSec = (DateTime.Now.ToLocalTime() - m_HelperStartTime).TotalSeconds;
            }

            Clean();

            SpannedMsgToLog("TimeSpent= " + dApplicationTimeInSec.ToString() + " sec");

            // On success the page count is written between HTML comment markers, which keep it out
            // of the rendered log. Both branches end the process, so code after a call to this
            // method never runs.
            if (rc)   //exit with success code
            {
                TextMsgToLog("<!--data-->");
                TextMsgToLog("PageCount=" + m_ProcessedPagesCounter);
                TextMsgToLog("<!--/data-->");
                SpannedMsgToLog("CloseHelperApp( 'success' )");
                SpannedMsgToLog("------------------------------");
                ExitProcess(0);
            }
            else   // exit with fail
            {
                SpannedMsgToLog("CloseHelperApp( 'FAIL!' )");
                SpannedMsgToLog("------------------------------");        
                ExitProcess(1);
            }
        }

        public CCommon.iCOMServerCreationStatus GetCOMServerCreationStatus()
        {
            return m_iCOMServerCreationStatus;
        }

        public object GetCOMServerObject(ref string sCOMServerName, CCommon.COMServerQuit QFunc)
        {
            // The status is reset to nError first, so if CreateObject throws, that status is left
            // behind.
            m_iCOMServerCreationStatus = CCommon.iCOMServerCreationStatus.nError;
            m_COMServerQuitFuncRef = QFunc;

            if (Convert.ToBoolean(m_bOlwaysCreateNewCOMServerInstance))
            {
                m_SrvObject = Interaction.CreateObject(sCOMServerName, "");
                m_iCOMServerCreationStatus = CCommon.iCOMServerCreationStatus.nCreateObject;
                SpannedMsgToLog("GetComServerObject(): Instance is created: '" + sCOMServerName + "'."); 
            }
            else
            {
                // When no running instance is found, GetObject throws and a new instance is
                // created instead.
                try
                {
                    m_SrvObject = Interaction.GetObject(null, sCOMServerName);
                    m_iCOMServerCreationStatus = CCommon.iCOMServerCreationStatus.nGetObject;
                    SpannedMsgToLog("GetComServerObject(): Existing instance is opened: '" + sCOMServerName + "'."); 
                }
                catch (Exception e)
                {
                    m_SrvObject = Interaction.CreateObject(sCOMServerName, "");
                    m_iCOMServerCreationStatus = CCommon.iCOMServerCreationStatus.nCreateObject;
                    SpannedMsgToLog("GetComServerObject(): Instance is created: '" + sCOMServerName + "'.");
                }
            }

            return m_SrvObject;
        }

        public void ReleaseCOMServerObject()
        {
            try
            {
                // A non-COM object is only logged and the method continues. A null object makes
                // IsComObject throw, and the catch below logs that.
                if(!Marshal.IsComObject(m_SrvObject))
                {
                    SpannedMsgToLog("ReleaseCOMServerObject() failed: IsComObject(m_SrvObject) = False");
                }

                // Instances found with GetObject were already running, so they are not quit here.
                if (GetCOMServerCreationStatus() == CCommon.iCOMServerCreationStatus.nCreateObject)
                {
                    m_COMServerQuitFuncRef(m_SrvObject);
                    if (Marshal.IsComObject(m_SrvObject)) Marshal.FinalReleaseComObject(m_SrvObject);
                    // Collecting and then waiting for finalizers clears any remaining runtime
                    // wrappers that could still hold references to the server.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                else
                {
                    SpannedMsgToLog("ReleaseCOMServerObject(): COM server instance is not closed.");
                }
            }
            catch (Exception e)
            {
                SpannedMsgToLog("ReleaseCOMServerObject(): failed! Exception message: '" + e.Message + "'.");
            }
        }

        public delegate bool COMServerQuit(object x);

        public enum iCOMServerCreationStatus
        {
            nGetObject = 0,
            nCreateObject = 1,
            nError = -1
        }

    }
}
