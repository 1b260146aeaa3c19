/*
 * Checks two disk helpers. SetU16 and SetU32 must write little-endian, and must return false
 * without touching the buffer when the value would run past its end or the buffer is null.
 * GenerateMBRImage must fill the first partition entry of a 512-byte master boot record.
 */
using DiskUtil;
using Xunit;

namespace Tests
{
    public class DiskUtilTests
    {
        [Fact]
        public void SetU16AndSetU32WriteLittleEndianAndRefuseWritesPastTheEnd()
        {
            byte[] buf = new byte[6];
            Assert.True(FileSystem.SetU16(0x1234, ref buf, 0));
            Assert.True(FileSystem.SetU32(0xA1B2C3D4, ref buf, 2));
            Assert.Equal(new byte[] { 0x34, 0x12, 0xD4, 0xC3, 0xB2, 0xA1 }, buf);

            // Offset 5 leaves one byte for two, and offset 3 leaves three bytes for four, so both
            // writes are refused.
            Assert.False(FileSystem.SetU16(0xFFFF, ref buf, 5));
            Assert.False(FileSystem.SetU32(0xFFFFFFFF, ref buf, 3));
            Assert.Equal(new byte[] { 0x34, 0x12, 0xD4, 0xC3, 0xB2, 0xA1 }, buf);
            byte[] none = null;
            Assert.False(FileSystem.SetU32(1, ref none, 0));
        }

        [Fact]
        public void PartitionTableEntryRecordsTypeStartAndLength()
        {
            byte[] mbr = DiskPartition.GenerateMBRImage(0, 1000, FileSystem.FileSystemType.FAT32, true);
            // The first entry starts at 0x1BE: status 0x80 marks it bootable, and 0x1C2 holds the
            // type, 0x0C for FAT32.
            Assert.Equal(0x80, mbr[0x1BE]);
            Assert.Equal(0x0C, mbr[0x1C2]);
            // Start 0 and end 1000 give start sector 1 and a count of 999. An equal start and end
            // yield null instead.
            Assert.Equal(1u, System.BitConverter.ToUInt32(mbr, 0x1C6));
            Assert.Equal(999u, System.BitConverter.ToUInt32(mbr, 0x1CA));
            Assert.Null(DiskPartition.GenerateMBRImage(1000, 1000, FileSystem.FileSystemType.FAT32, false));
        }
    }
}
