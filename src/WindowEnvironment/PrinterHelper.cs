using System;
using System.IO;
using System.Text;
using log4net;
using PrintService;

namespace WindowEnvironment
{
    public static class PrinterHelper
    {
        private static ILog logger = LogManager.GetLogger(typeof(PrinterHelper));

        /// <summary>
        /// Guards the spool stream: reading it, uploading it and closing it each hold this lock.
        /// </summary>
        public static readonly object SpoolFileLock = new object();

        /// <summary>
        /// Set when the window closes, so GetSpoolFile stops copying.
        /// </summary>
        public static volatile bool IsAbort;

        /// <summary>
        /// Copies the print job that RedMon writes to standard input into the stream, until the
        /// input ends or IsAbort is set.
        /// </summary>
        public static void GetSpoolFile(Stream stream)
        {
            using (Stream input = Console.OpenStandardInput())
            {
                byte[] buffer = new byte[81920];
                int bytesRead;
                while (!IsAbort && (bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, bytesRead);
                }
            }
            stream.Flush();
            logger.Debug("Spool bytes copied: " + stream.Length);
        }

        /// <summary>
        /// Reads the document name from the job's PJL header: the text after the @ACNA prefix up
        /// to the next double quote. A job without the prefix gives empty text.
        /// </summary>
        public static string GetDocumentNameFromSpool(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            byte[] header = new byte[Math.Min(stream.Length, PrintClientWorkFlow.readBufferLength)];
            int length = stream.Read(header, 0, header.Length);
            byte[] prefix = Encoding.ASCII.GetBytes(PrintClientWorkFlow.searchDocumentNameLine);
            int[] found = header.Locate(prefix);
            if (found.Length == 0) return "";

            int nameStart = found[0] + prefix.Length;
            int nameEnd = Array.IndexOf(header, (byte)'"', nameStart, length - nameStart);
            return Encoding.UTF8.GetString(header, nameStart, nameEnd - nameStart);
        }
    }
}
