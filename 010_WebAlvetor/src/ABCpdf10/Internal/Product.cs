/*
 * Collects fixed names and settings used across the library: native DLL names, the configuration
 * section key, helper executable names and folders, user agent strings and the choices of
 * inter-process channel.
 */
using System.Runtime.InteropServices;

namespace WebAlvetor.ABCpdf10.Internal
{
  using WebAlvetor.TaskGarden;
  
  static class Product
  {
    public const CallingConvention DllApi = CallingConvention.Cdecl;

    public const string Name = "ABCpdf";
    public const string DllName32 = "ABCpdf10-32.dll";
    public const string DllName64 = "ABCpdf10-64.dll";
    /// <summary>
    /// ConfigSettings passes this name to ConfigurationManager.GetSection, so it must match the
    /// section name in the application's configuration file.
    /// </summary>
    public const string ConfigSection = "ABCpdf10.Section";
    public const string ComProgId = "ABCpdf10";

    public const string LicenseProMessageSuffix = " You can purchase a Professional license from the WebAlvetor web site.";
    public const string WebRequestUserAgent = "ABCpdf";

    public const string SignatureAttribute = "CN=Pelrarix Ltd,";

    public const InterProcessCommunication TaskGardenIPC = InterProcessCommunication.StandardStreams;
    public const InterProcessCommunication TaskGardenIPCForWinXP = InterProcessCommunication.NamedPipe;

    public const string MSHtmlTempFolder = "MSHtml";
    public const string MSHtmlWPExe = "MSHtmlWP.exe";

    public const string ABCGeckoExeName = "ABCGeckoWP.exe";
    public const CallingConvention ABCGeckoExeApi = CallingConvention.Winapi;
    public const int ABCGeckoVersion = 4106;
    
    public const string ABCGeckoInstallDir = "ABCGecko";
    public const string ABCGeckoTempFolder = "ABCGecko";

    public const string XULModuleName = "xul";
    public const string GeckoUserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:38.0) Gecko/20100101 Firefox/38.0";
    /// <summary>
    /// True when pointers are four bytes, that is when the process runs as 32-bit; it is worked out
    /// on each call rather than stored.
    /// </summary>
    public static bool Uses32Bit { get { return System.IntPtr.Size == 4; } }

    public const string WordGlueAsmName = "WordGlue, PublicKeyToken=64185f48e9c192e4";
    public const string WordGlueProgramPath = @"WebAlvetor\WordGlue .NET\WordGlue.dll";
  }

}
