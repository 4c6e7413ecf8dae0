/*
 * Downloads one Engage recording through a WCF download service and saves it as a uniquely named
 * file in the configured temporary download directory. DownloadRecordingFile asks
 * GetDownloadClient for a channel, builds a request from the record's uid, PORT and EndTime, then
 * copies the returned byte stream to disk. It returns the saved file's path, or an empty string
 * when the client cannot be built, the service reports failure or any exception occurs, so callers
 * only need to test that one value.
 */
using System;
using System.IO;

namespace Trace.Integration.Audio.Interfaces.Engage {
    using System.ServiceModel;

    using Trace.Integration.EngageDownloadService;
    using LandaRen.Core.Configuration.Interfaces;
    using LandaRen.Core.Utilities;

    public class EngageApi {
        public string DownloadRecordingFile(EngageAudioRecord engageRecord, string engageUrl, IAudioImportConfiguration config) {
            try {
                var downloadClient = this.GetDownloadClient(engageUrl);

                // A null client means GetDownloadClient already logged the exception, so this
                // simply returns the shared empty-string failure value.
                if (downloadClient == null) { return string.Empty; }

                var downloadRequest = new DownloadRequest {
                    Location = SearchLocation.Cache,
                    FileFormat = VoiceFileFormat.Mp3Format,
                    GSMEncoding = false,
                    AGC = true,
                    BeepToneFilter = false,
                    BypassDecoding = false,
                    UID = engageRecord.uid,
                    Port = engageRecord.PORT,
                    UtcEndTime = engageRecord.EndTime // Engage automatically converts to UTC - converting in our code leads to a double conversion crash
                };

                var result = downloadClient.DownloadVoiceFile(downloadRequest);

                // When the service reports failure, its error code and message are logged and no
                // file is created.
                if (!result.Sucess) {
                    Log.LogDetail(LandaRen.Core.ApplicationEnum.Integration, "EngageApi.DownloadRecordingFile", $"Engage Error: {result.ErrorCode}; {result.ErrorMessage}", null, System.Diagnostics.TraceEventType.Error);
                    return string.Empty;
                }

                var stream = result.FileByteStream;
                // A new GUID plus the extension from the service's file name keeps repeated
                // downloads from colliding; CreateNew throws if the path exists, which falls to
                // the catch below.
                var saveLocation = Path.Combine(config.TempDownloadDirectory,string.Format("{0}{1}", Guid.NewGuid(), Path.GetExtension(result.FileName)));
                using(FileStream outputFileStream = new FileStream(saveLocation, FileMode.CreateNew, FileAccess.Write)) {
                    int readSize = 2048;
                    byte[] buffer = new Byte[readSize];
                    while (true) {
                        // Copies in 2048-byte chunks until Read returns 0; a 5000-byte stream is
                        // written as 2048, 2048 and 904 bytes.
                        int bytesRead = stream.Read(buffer, 0, readSize); if (bytesRead == 0) { break; }
                        outputFileStream.Write(buffer, 0, bytesRead);
                    }
                    outputFileStream.Close();
                }
                stream.Close(); stream.Dispose();
                return saveLocation;
            }
            catch (Exception e) {
                // Any failure, including file creation or transport errors, is logged with the URL
                // and recording uid, and the empty string is returned.
                Log.LogException(LandaRen.Core.ApplicationEnum.Integration, "EngageApi.DownloadRecordingFile", $"Engage Uri: {engageUrl}; Recording UID: {engageRecord.uid};", e, System.Diagnostics.TraceEventType.Error);
                return string.Empty;
            }
        }

        private IDownloadService GetDownloadClient(string serviceUrl) {
            try {
                // There is no transport security; the unlimited message size lets a whole audio
                // file arrive in one reply, and ten-minute timeouts allow for slow transfers.
                var serverBinding = new WSHttpBinding(SecurityMode.None) {
                    MaxReceivedMessageSize = int.MaxValue,
                    SendTimeout = new TimeSpan(0, 10, 0),
                    ReceiveTimeout = new TimeSpan(0, 10, 0)
                };

                var factory = new ChannelFactory<IDownloadService>(serverBinding);
                var serverEndpoint = new EndpointAddress(serviceUrl);
                return factory.CreateChannel(serverEndpoint);
            }
            catch (Exception e) {
                Log.LogException(LandaRen.Core.ApplicationEnum.Integration, "EngageApi.GetDownloadClient", $"Engage Uri: {serviceUrl};", e, System.Diagnostics.TraceEventType.Error);
                return null;
            }
        }
    }
}
