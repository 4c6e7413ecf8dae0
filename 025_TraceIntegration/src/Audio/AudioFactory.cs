/*
 * Chooses the audio interface manager for an interface type. Engage gets an
 * AudioInterfaceManager_Engage built from the monitor, server and import configuration, and every
 * other type gets null.
 */
using Trace.Integration.Audio.Base;
using Trace.Integration.Audio.Interfaces.Engage;
using LandaRen.Core.Audio;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Services;
using LandaRen.Core.Servers;

// ReSharper disable RedundantStringFormatCall

namespace Trace.Integration.Audio
{
    /// <summary>
    /// 音频工厂类
    /// </summary>
    public static class AudioFactory
    {
        /// <summary>
        /// 获取音频接口管理类
        /// </summary>
        /// <param name="interfaceType">音频接口类型</param>
        /// <param name="monitor">服务监视器</param>
        /// <param name="server">服务器配置</param>
        /// <param name="config">音频导入配置</param>
        /// <returns>音频接口管理类实例</returns>
        public static AudioInterfaceManagerBase GetAudioInterfaceManager(AudioInterfaceTypes interfaceType,
            ServiceMonitor monitor,
            Server server, 
            IAudioImportConfiguration config)
        {
            if (interfaceType == AudioInterfaceTypes.Engage)
            {
                return new AudioInterfaceManager_Engage(monitor, server, config);
            }

            // Any type other than Engage falls through to here, so callers must check the result
            // for null before using it.
            return null;
        }
    }
}
