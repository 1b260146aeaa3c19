/*
 * Copies one file with progress, for the types in FileOperation.cs: after each block the callback
 * gets (source, destination, null, total size, bytes copied) and its CopyFileCallbackAction says
 * how to go on.
 */
using System;
using System.IO;

namespace PrilaNor._0
{
    public static class FileLibrary
    {
        private const int BUFFER_SIZE = 1024 * 1024;

        /// <summary>
        /// Overwrites destination and gives it the source's times and attributes. Continue goes
        /// on; Cancel stops and deletes the partial copy; Stop stops and leaves it; Quiet finishes
        /// the copy without further calls. A stopped or failed copy throws IOException. An empty
        /// file is copied without any call, so callers never see a total of 0.
        /// </summary>
        public static void CopyFile(FileInfo source, FileInfo destination, CopyFileCallback callback)
        {
            StringComparison comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            if (String.Equals(source.FullName, destination.FullName, comparison))
            {
                throw new IOException("Source and destination are the same file: " + source.FullName);
            }

            bool created = false;
            bool keepPartial = false;
            bool copied = false;
            try
            {
                using (FileStream input = new FileStream(source.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    long total = input.Length;
                    long done = 0;
                    using (FileStream output = new FileStream(destination.FullName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        created = true;
                        byte[] buffer = new byte[BUFFER_SIZE];
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            if (callback == null)
                            {
                                continue;
                            }
                            switch (callback(source, destination, null, total, done))
                            {
                                case CopyFileCallbackAction.Cancel:
                                    throw new IOException("The copy was cancelled: " + source.FullName);
                                case CopyFileCallbackAction.Stop:
                                    keepPartial = true;
                                    throw new IOException("The copy was stopped: " + source.FullName);
                                case CopyFileCallbackAction.Quiet:
                                    callback = null;
                                    break;
                            }
                        }
                    }
                }
                copied = true;

                destination.Refresh();
                File.SetCreationTimeUtc(destination.FullName, source.CreationTimeUtc);
                File.SetLastWriteTimeUtc(destination.FullName, source.LastWriteTimeUtc);
                File.SetLastAccessTimeUtc(destination.FullName, source.LastAccessTimeUtc);
                File.SetAttributes(destination.FullName, source.Attributes);
                destination.Refresh();
            }
            catch
            {
                // Only an unfinished copy this call created or truncated is removed, never a file
                // it could not open.
                if (created && !copied && !keepPartial)
                {
                    try
                    {
                        File.SetAttributes(destination.FullName, FileAttributes.Normal);
                        File.Delete(destination.FullName);
                    }
                    catch (Exception)
                    {
                    }
                }
                throw;
            }
        }
    }
}
