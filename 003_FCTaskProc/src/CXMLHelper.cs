/*
 * Converts an XML source file either to UTF-16 XML or to plain text, choosing the conversion by
 * the exact runtime type of the save settings object, and reports which file types the conversion
 * accepts and produces. ConvertFile reads the overwrite flag, output folder and file name template
 * from the settings, builds the output path, runs the matching Utils.XmlHelpers call and on
 * success appends the new file to the exchange's output list. Failures are written to the log file
 * path given at construction.
 */
using System;
using ES_Tools;
using Utils;
using static FCTaskProc.ITaskProc;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Object = System.Object;

namespace FCTaskProc
{
	public class CXMLHelper : IDisposable
	{
        /// <summary>
        /// Replaced on every ConvertFile call with the settings passed in.
        /// </summary>
        private CLoadingSettings m_LoadingSettings = null;
	    private string m_sHelperFolder = null;
	    private string m_sLogFilePath = null;

	    public CXMLHelper(string sHelperFolder, string sLogFilePath)
		{
			m_sHelperFolder = sHelperFolder;
		    m_sLogFilePath = sLogFilePath;
		}
		
		public void Dispose()
		{
			
		}

        /// <summary>
        /// Writes the text as UTF-16 (Encoding.Unicode); on failure the helper's error message is
        /// logged and false is returned.
        /// </summary>
        public bool ConvertToPlainText(string sSrcFile, string sDstFile)
        {
            bool retVal = false;

            string sErrMsg = "";
            if (Utils.XmlHelpers.ConvertToPlainText(sSrcFile, sDstFile, out sErrMsg, System.Text.Encoding.Unicode))
            {
                retVal = true;
            }
            else
            {
                string sLogMsg = "ConvertToPlainText() failed: " + sErrMsg;
                CLogging.ErrorMsgToLog(ref m_sLogFilePath, ref sLogMsg);
            }

            return(retVal);
        }
        	
		/// <summary>
		/// Returns OK only after the output file is added to saOutFilesList; failures are logged
		/// and add nothing.
		/// </summary>
		public ERetcode ConvertFile(ref Convert_DataExchange dataExchange, CLoadingSettings ls)
		{
            string sLogMsg = "CXMLHelper::ConvertFile() entry point";
            CLogging.SpannedMsgToLog(ref m_sLogFilePath, ref sLogMsg);

            m_LoadingSettings = ls;
			
			string sErrMsg = "";
			
			// A null extension means the settings describe no known output format, so the method
			// returns before any output path is generated.
			string sOutFileExt = CCommon.GetFileExt(dataExchange.SaveSettings);
			if (Information.IsNothing(sOutFileExt))
			{
				return(ERetcode.FileFormatNotSupported);
			}
			
			// The settings members are read by name at runtime through late binding, so any
			// SaveSettings type reaching this point must expose bOverwriteExistingFile, sOutFolder
			// and sOutFileNameTemplate, or LateGet throws before the type check below.
			CPathGeneratorInfo _info = new CPathGeneratorInfo(Conversions.ToBoolean(NewLateBinding.LateGet(dataExchange.SaveSettings, null, "bOverwriteExistingFile", new Object[0], null, null, null)), dataExchange.sFile, sOutFileExt, 0, Conversions.ToString(NewLateBinding.LateGet(dataExchange.SaveSettings, null, "sOutFolder", new Object[0], null, null, null)), 0, "");
			string sOutFile = CCommon.GenerateFilePath(Conversions.ToString(NewLateBinding.LateGet(dataExchange.SaveSettings, null, "sOutFileNameTemplate", new Object[0], null, null, null)), _info, m_sLogFilePath);
			
			// Exact type comparison, not "is": a subclass of either settings type falls through to
			// FileFormatNotSupported.
			Type saveSettingsType = dataExchange.SaveSettings.GetType();
			
			if(saveSettingsType == typeof(ITaskProc.CXMLSaveSettings))
			{
				if (Utils.XmlHelpers.ConvertToUtf16(dataExchange.sFile, sOutFile, out sErrMsg))
				{
					// The checked cast makes a file longer than int.MaxValue throw
					// OverflowException instead of recording a wrapped, negative size.
					dataExchange.saOutFilesList.Add(new CFileData(sOutFile, checked((int) CFileTools.GetFileLength(sOutFile))));
					return(ERetcode.OK);
				}
				else
				{
					sLogMsg = "Utils.XmlHelpers.ConvertToUtf16() failed: " + sErrMsg;
					CLogging.ErrorMsgToLog(ref m_sLogFilePath, ref sLogMsg);
					return(ERetcode.ConvertError);
				}
			}
			else if(saveSettingsType == typeof(ITaskProc.CTEXTSaveSettings))
			{
                // Uses the same UTF-16 encoding as the standalone ConvertToPlainText method above.
                if (Utils.XmlHelpers.ConvertToPlainText(dataExchange.sFile, sOutFile, out sErrMsg, System.Text.Encoding.Unicode))
				{
					dataExchange.saOutFilesList.Add(new CFileData(sOutFile, checked((int) CFileTools.GetFileLength(sOutFile))));
					return(ERetcode.OK);
				}
				else
				{
					sLogMsg = "Utils.XmlHelpers.ConvertToPlainText() failed: " + sErrMsg;
					CLogging.ErrorMsgToLog(ref m_sLogFilePath, ref sLogMsg);
					return(ERetcode.ConvertError);
				}
			}
			else
			{
				return(ERetcode.FileFormatNotSupported);
			}
		}
        
        /// <summary>
        /// Only PROC_ConvertFile is described: XML input, with TXT or XML output; appInfo is not
        /// used.
        /// </summary>
        public ERetcode FillHelperInfo(Utils.AppsInfo appInfo, CHelperInfo dataExchange)
		{
			switch (dataExchange.procedureID)
			{
				case EProcID.PROC_ConvertFile:
					dataExchange.srcFilesList = new System.Collections.Generic.List<FileType>() {FileType.FC_XML};
					dataExchange.dstFilesList = new System.Collections.Generic.List<FileType>() {FileType.FC_TXT, FileType.FC_XML};
					return(ERetcode.OK);
				default:
					return(ERetcode.UnsupportedFeature);
			}
		}
	}
}
