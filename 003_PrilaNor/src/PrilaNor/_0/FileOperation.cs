/*
 * Types for file copying and encryption: a mode that picks encrypt or decrypt, a per-file progress
 * callback whose return value decides how copying goes on, and copy option flags.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.Security.Cryptography;

namespace PrilaNor._0
{
    /// <summary>
    /// The explicit 0 and 1 keep the numeric values fixed whenever the enum is cast or stored.
    /// </summary>
    public enum OperationMode
    {
        Encrypt = 0,
        Decrypt = 1
    };

    public delegate CopyFileCallbackAction CopyFileCallback(System.IO.FileInfo source, System.IO.FileInfo destination, object state,
      long totalFileSize, long totalBytesTransferred);

    public enum CopyFileCallbackAction
    {
        /// <summary>
        /// 正常，該檔案（夾）不使用備份復原
        /// </summary>
        Continue,
        /// <summary>
        /// 退出，該檔案（夾）會啟用備份復原
        /// </summary>
        Cancel,
        /// <summary>
        /// 停止，該檔案（夾）不使用備份復原
        /// </summary>
        Stop,
        /// <summary>
        /// 安靜，配合Stop使用，只停止該檔案（夾），不作其他動作
        /// </summary>
        Quiet
    };

    /// <summary>
    /// The values match the Win32 CopyFileEx copy flags, and All combines 0x1 | 0x2 | 0x8 into 0xB.
    /// </summary>
    [Flags]
    public enum CopyFileOptions : int
    {
        COPY_FILE_COPY_SYMLINK = 0x00000800,
        None = 0,
        FailIfDestinationExists = 0x00000001,
        Restartable = 0x00000002,
        AllowDecryptedDestination = 0x00000008,
        All = FailIfDestinationExists | Restartable | AllowDecryptedDestination
    }
}
