using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using LandaRen.Core.Servers;

namespace LandaRen.Core.Communication
{
    /// <summary>
    /// FTP access to a server's media share (address and sign-in from the Server), and a one-off
    /// upload to any FTP address. Paths are relative to the FTP root and use forward slashes.
    /// </summary>
    public class Ftp
    {
        public Ftp(Server server)
        {
            var address = (server.FtpAddress ?? string.Empty).Trim().TrimEnd('/');
            BaseAddress = address.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase) ? address : "ftp://" + address;
            Credentials = new NetworkCredential(server.FtpUserName, server.FtpPassword);
        }

        private string BaseAddress { get; }

        private NetworkCredential Credentials { get; }

        /// <summary>
        /// Uploads a local file to the full ftp:// address given.
        /// </summary>
        public static void Upload(string localFilePath, string remoteUrl, string userName, string password)
        {
            using (var source = File.OpenRead(localFilePath))
            {
                Upload(source, remoteUrl, new NetworkCredential(userName, password));
            }
        }

        public void Upload(Stream source, string remotePath)
        {
            Upload(source, GetUrl(remotePath), Credentials);
        }

        /// <summary>
        /// Copies the remote file into the stream, leaving the stream at its end.
        /// </summary>
        public void Download(string remotePath, Stream destination)
        {
            using (var response = Send(GetUrl(remotePath), WebRequestMethods.Ftp.DownloadFile, Credentials))
            using (var stream = response.GetResponseStream())
            {
                stream.CopyTo(destination);
            }
        }

        public void Delete(string remotePath)
        {
            Send(GetUrl(remotePath), WebRequestMethods.Ftp.DeleteFile, Credentials).Close();
        }

        /// <summary>
        /// The names of the entries of the remote folder, without the folder path.
        /// </summary>
        public List<string> GetFileList(string remoteDirectory)
        {
            var names = new List<string>();
            using (var response = Send(GetUrl(remoteDirectory.TrimEnd('/') + "/"), WebRequestMethods.Ftp.ListDirectory, Credentials))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0)
                    {
                        names.Add(line.Substring(line.LastIndexOf('/') + 1));
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// An answer other than "unavailable" (550) is passed on as the exception it is.
        /// </summary>
        public bool DirExists(string remoteDirectory)
        {
            try
            {
                Send(GetUrl(remoteDirectory.TrimEnd('/') + "/"), WebRequestMethods.Ftp.ListDirectory, Credentials).Close();
                return true;
            }
            catch (WebException e) when ((e.Response as FtpWebResponse)?.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
                return false;
            }
        }

        public void CreateDirectory(string remoteDirectory)
        {
            Send(GetUrl(remoteDirectory.TrimEnd('/')), WebRequestMethods.Ftp.MakeDirectory, Credentials).Close();
        }

        private string GetUrl(string remotePath)
        {
            return BaseAddress + "/" + remotePath.Replace('\\', '/').TrimStart('/');
        }

        private static void Upload(Stream source, string url, NetworkCredential credentials)
        {
            var request = CreateRequest(url, WebRequestMethods.Ftp.UploadFile, credentials);
            using (var target = request.GetRequestStream())
            {
                source.CopyTo(target);
            }

            request.GetResponse().Close();
        }

        private static FtpWebResponse Send(string url, string method, NetworkCredential credentials)
        {
            return (FtpWebResponse)CreateRequest(url, method, credentials).GetResponse();
        }

        private static FtpWebRequest CreateRequest(string url, string method, NetworkCredential credentials)
        {
            var request = (FtpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Credentials = credentials;
            request.UseBinary = true;
            request.KeepAlive = false;
            return request;
        }
    }
}
