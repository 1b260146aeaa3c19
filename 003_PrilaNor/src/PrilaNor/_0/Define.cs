/*
 * Layouts of the explorer box (ExplorerFileBox): sources to back up, files to lock (encrypt), and
 * the destination device of a backup. EncryptionForm opens it with 1, the lock layout.
 */
namespace PrilaNor._0
{
    public static class Define
    {
        public const int Enum_PopupForm_Load_And_Decompress = 0;
        public const int Enum_PopupForm_Lock = 1;
        public const int Enum_PopupForm_Backup_Device = 2;
    }
}
