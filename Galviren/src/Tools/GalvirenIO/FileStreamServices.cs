using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Tools.GalvirenIO
{
    [ComVisible(false)]
    public class FileStreamServices
    {
        /// <summary>
        /// Opens a file for writing with a delay if fails
        /// </summary>
        public StreamWriter GetStreamWriterWithWaiting(string fullPath, bool append) => GetStreamWriter(fullPath, append, null, 1000);

        /// <summary>
        /// Opens a file for writing with a delay if fails
        /// </summary>
        public StreamWriter GetStreamWriterWithWaiting(string fullPath, bool append, Encoding encoding) => GetStreamWriter(fullPath, append, encoding, 1000);


        /// <summary>
        /// Opens a file for writing with a delay if fails
        /// </summary>
        public StreamWriter GetStreamWriter(string fullPath, bool append, Encoding encoding, int? waitForFileMs)
        {
            // Wall-clock start; with the 1000 ms default the loop makes about ten attempts before
            // the final one.
            var startTime = DateTime.Now;

            var fi = new FileInfo(fullPath);

            // Checked before the loop because a missing directory would only fail again on every
            // retry.
            if (!fi.Directory.Exists)
            {
                throw new DirectoryNotFoundException(string.Format("Directory of the file '{0}' does not exist.", fullPath));
            }

            // A null or non-positive waitForFileMs skips the loop, so the open below runs once and
            // any IOException reaches the caller.
            while ((DateTime.Now - startTime).TotalMilliseconds < waitForFileMs.GetValueOrDefault())
            {
                try
                {
                    if (encoding != null)
                        return new StreamWriter(fullPath, append, encoding);
                    return new StreamWriter(fullPath, append);
                }
                catch (IOException)
                {
                    // Retries every 100 ms; an IOException such as a lock by another process is
                    // swallowed until the time runs out, other exceptions leave at once.
                    Thread.Sleep(100);
                }
            }

            // If here, then the timeout has passed
            if (encoding != null)
                return new StreamWriter(fullPath, append, encoding);
            return new StreamWriter(fullPath, append);
        }


        /// <summary>
        /// Opens a file for reading with a delay if fails
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="encoding"></param>
        /// <param name="waitForFileMs"> If the file is not readable, it waits for the file to become readable for given amount of ms, if the timeout is over, it throws an IOException. If the waitMilliseconds are less than 1, the exceptions is thrown immediately.</param>
        /// <returns></returns>
        public StreamReader GetStreamReader(string fullPath, Encoding encoding = null, int? waitForFileMs = 1000)
        {

            var startTime = DateTime.Now;

            var fi = new FileInfo(fullPath);

            // Only the file's existence is checked here; a file that exists but stays locked gets
            // the timed retries.
            if (!fi.Exists)
            {
                throw new DirectoryNotFoundException(string.Format("File '{0}' does not exist.", fullPath));
            }

            while ((DateTime.Now - startTime).TotalMilliseconds < waitForFileMs.GetValueOrDefault())
            {
                try
                {
                    if (encoding != null)
                        return new StreamReader(fullPath, encoding);
                    return new StreamReader(fullPath);
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }

            // If here, then the timeout has passed
            if (encoding != null)
                return new StreamReader(fullPath, encoding);
            return new StreamReader(fullPath);
        }
    }
}
