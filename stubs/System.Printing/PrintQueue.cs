// Stands in for System.Printing (the Windows print spooler API, absent from Mono): the print
// servers and queues MCADHelper uses; a job added to a queue is copied to a job file (PrinterOutput).
using System.IO;

namespace System.Printing
{
    public class PrintServer : IDisposable
    {
        public PrintServer()
        {
            Name = "";
        }

        public PrintServer(string sPath)
        {
            Name = sPath;
        }

        public string Name { get; }

        public PrintQueue GetPrintQueue(string sPrintQueueName)
        {
            return new PrintQueue(this, sPrintQueueName);
        }

        public void Dispose()
        {
        }
    }

    public class LocalPrintServer : PrintServer
    {
        public static PrintQueue GetDefaultPrintQueue()
        {
            return new PrintQueue(new LocalPrintServer(), "Default");
        }
    }

    public class PrintQueue : IDisposable
    {
        public PrintQueue(PrintServer printServer, string sPrintQueueName)
        {
            HostingPrintServer = printServer;
            Name = sPrintQueueName;
        }

        public PrintServer HostingPrintServer { get; }

        public string Name { get; }

        /// <summary>
        /// Spools the document file as one job. Without fastCopy the file must be an XPS package
        /// (a zip archive).
        /// </summary>
        public PrintSystemJobInfo AddJob(string sJobName, string sDocumentPath, bool fastCopy)
        {
            byte[] content = File.ReadAllBytes(sDocumentPath);
            if (!fastCopy && (content.Length < 4 || content[0] != 'P' || content[1] != 'K'))
                throw new PrintJobException("'" + sDocumentPath + "' is not an XPS document.");

            string sFile = PrinterOutput.NewJobFile(Name, sJobName, Path.GetExtension(sDocumentPath));
            File.WriteAllBytes(sFile, content);
            return new PrintSystemJobInfo(this, sJobName);
        }

        public void Dispose()
        {
        }
    }

    public class PrintSystemJobInfo
    {
        internal PrintSystemJobInfo(PrintQueue printQueue, string sName)
        {
            HostingPrintQueue = printQueue;
            Name = sName;
        }

        public PrintQueue HostingPrintQueue { get; }

        public string Name { get; }
    }

    public class PrintJobException : Exception
    {
        public PrintJobException(string sMessage) : base(sMessage)
        {
        }
    }
}
