/*
 * Adapts one Engage call record to the audio import job contract. Every timing, device, agent and
 * record value is read straight from EngageAudioData, so that property must be set before any
 * property or method is used. IsRecording is always false, and the path and error are always
 * empty. The job maps the record's user agent to a TRACE user, downloads the recording through
 * EngageApi using the ENGAGE_URL setting, and stamps the source record with the outcome using the
 * ENGAGE_CONNECTION_STRING setting.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Trace.Integration.Audio.Base;
using Trace.Integration.Audio.Interfaces.Engage.DataAccess;
using LandaRen.Core;
using LandaRen.Core.Audio;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

// ReSharper disable RedundantNameQualifier

namespace Trace.Integration.Audio.Interfaces.Engage
{
    /// <summary>
    /// Retains information about the Job.
    /// </summary>
    public class AudioInterfaceJob_Engage : AudioInterfaceJobBase
    {
        /// <summary>
        /// Basic Constructor.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="config"></param>
        public AudioInterfaceJob_Engage(Server server, IAudioImportConfiguration config)
            : base(server, config)
        {
        }

        /// <summary>
        /// Start times are returned as stored. End times are treated as UTC and converted to local
        /// time, so on a UTC+2 host an EndTime of 14:00 reads back as 16:00.
        /// </summary>
        internal EngageAudioRecord EngageAudioData { get; set; }

        #region Public Fields
        /// <summary>
        /// 任务是否录制中
        /// </summary>
        public override bool IsRecording => false;
        /// <summary>
        /// 录音文件的路径
        /// </summary>
        public override string RecordingPath => string.Empty;
        /// <summary>
        /// 录音抛出的错误
        /// </summary>
        public override string RecordingError => string.Empty;
        /// <summary>
        /// 录音开始时间
        /// </summary>
        public override DateTime RecordingStart => EngageAudioData.Time;
        /// <summary>
        /// 录制结束时间
        /// </summary>
        public override DateTime RecordingEnd => DateTime.SpecifyKind(EngageAudioData.EndTime, DateTimeKind.Utc).ToLocalTime();
        /// <summary>
        /// 录制持续的时长
        /// </summary>
        public override int RecordingDuration => EngageAudioData.Dur;
        /// <summary>
        /// 通话开始时间
        /// </summary>
        public override DateTime CallStart => EngageAudioData.Time;
        /// <summary>
        /// 通话结束时间
        /// </summary>
        public override DateTime CallEnd => DateTime.SpecifyKind(EngageAudioData.EndTime, DateTimeKind.Utc).ToLocalTime();
        /// <summary>
        /// 通话持续的时间
        /// </summary>
        public override int CallDuration => EngageAudioData.CallDuration;
        /// <summary>
        /// 拨出的设备Id
        /// </summary>
        public override string DeviceID => EngageAudioData.UserAgent;
        /// <summary>
        /// 拨出的设备的昵称
        /// </summary>
        public override string DeviceAlias => EngageAudioData.UserAgent;

        /// <summary>
        /// 录音记录Id
        /// </summary>
        public override string RecordID => EngageAudioData.uid;

        /// <summary>
        /// 拨出的agent的id，取自UserAgent
        /// </summary>
        public override string AgentID => EngageAudioData.UserAgent;

        #endregion


        /// <summary>
        /// 设置基类没使用的项
        /// </summary>
        public override void SetInterfaceOverrides()
        {
        }
        /// <summary>
        /// 解析对应的TRACE用户
        /// </summary>
        /// <returns></returns>
        public override bool ResolveTraceUser()
        {
            try
            {
                // Looks up the mapped TRACE user for the record's UserAgent in the server's
                // AldavoDb. A null, empty or whitespace result counts as unresolved and returns
                // false.
                UserId = EngageDataAccess.GetTraceUserFromMapping(EngageAudioData.UserAgent, CurrentServer.AldavoDb);
                return !string.IsNullOrWhiteSpace(UserId);
            }
            catch (Exception exception)
            {
                // A lookup failure is logged under the record's uid and reported as an unresolved
                // user, so the exception does not reach the caller.
                Log.LogException(ApplicationEnum.TRACEIntegration, "AudioInterfaceJob_Engage.ResolveTraceUser", "RecordID: " + EngageAudioData.uid, exception, TraceEventType.Error);
                return false;
            }
        }
        /// <summary>
        /// 下载语音文件
        /// </summary>
        /// <returns></returns>
        public override string DownloadAudioFile()
        {
            // The first interface setting named ENGAGE_URL supplies the address. That setting must
            // exist, because SettingValue is read directly from the lookup result.
            string url = InterfaceSettings.FirstOrDefault(e => e.SettingName == "ENGAGE_URL").SettingValue;
            EngageApi audiofile = new EngageApi();
            return audiofile.DownloadRecordingFile(EngageAudioData, url, Configuration);
        }
        /// <summary>
        /// 关闭数据库中的录音记录
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="statusDescription"></param>
        public override void CloseAudioRecordSource(bool isSuccess, string statusDescription)
        {
            // As with the download, a setting named ENGAGE_CONNECTION_STRING must be present, and
            // the first match is used.
            string connectionString = InterfaceSettings.FirstOrDefault(e => e.SettingName == "ENGAGE_CONNECTION_STRING").SettingValue;
            // The Engage row identified by uid is marked TRACE-SUCCESS or TRACE-FAILED together
            // with the caller's description, so the import outcome is recorded at the source.
            EngageDataAccess.CloseEngageRecord(isSuccess ? "TRACE-SUCCESS" : "TRACE-FAILED", statusDescription, EngageAudioData.uid, connectionString);
        }
    }
}
