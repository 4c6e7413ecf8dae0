/*
 * Uploads local files one by one to an FTP directory, optionally deletes each one after its
 * upload, and logs failed deletions instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using LandaRen.Core.Utilities;

namespace Trace.Integration.Export.Transactions
{
    public static class FtpHelper
    {
        public static void SendFilesToServer(string[] filesToSend, bool deleteSourceFiles, string ftpAddress, string ftpDirectory, string ftpUserId, string ftpPassword)
        {
            // Send the file to the specified destination via FTP
            foreach (var fileToSend in filesToSend)
            {
                // Paths that do not exist are skipped silently; an upload that throws ends the
                // loop, so later files are neither sent nor deleted.
                if (File.Exists(fileToSend))
                {
                    var filename = "ftp://" + ftpAddress + "/" + ftpDirectory + "/" + Path.GetFileName(fileToSend);
                    LandaRen.Core.Communication.Ftp.Upload(fileToSend, filename, ftpUserId, ftpPassword);

                    if (deleteSourceFiles)
                    {
                        try
                        {
                            File.Delete(fileToSend);
                        }
                        catch (Exception innerEx)
                        {
                            LandaRen.Core.Utilities.Log.LogException(LandaRen.Core.ApplicationEnum.Aldavo_WebService, "FtpHelper.SendFilesToServer", "Error processing, see exception", innerEx, TraceEventType.Error);
                        }
                    }
                }
            }
        }
    }
}
