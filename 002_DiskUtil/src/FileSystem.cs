using System;

namespace DiskUtil
{
    /// <summary>
    /// Base type for the image builders. It supplies the file system kind and the little-endian
    /// field writers used to fill 512-byte sectors.
    /// </summary>
    public class FileSystem
    {
        /// <summary>
        /// Picks the partition type byte that GenerateMBRImage writes into the partition entry.
        /// </summary>
        public enum FileSystemType
        {
            FAT32,
            FAT16,
            exFAT,
            NTFS
        }

        /// <summary>
        /// Writes value little-endian, low byte first: 0x1234 at offset 10 puts 0x34 at 10 and 0x12
        /// at 11. It returns false and writes nothing when buf is null or the two bytes would run
        /// past its end, so callers fold the result into their own success flag with &amp;=.
        /// </summary>
        public static bool SetU16(ushort value, ref byte[] buf, int offset)
        {
            bool ret = false;
            if ((buf != null) && (offset + 2 <= buf.Length))
            {
                buf[offset] = (byte)(value & 0xFF);
                buf[offset+1] = (byte)((value >> 8) & 0xFF);
                ret = true;
            }            
            return ret;
        }

        /// <summary>
        /// Same rule as SetU16, but for four bytes: 0x12345678 is stored as 78 56 34 12. A false
        /// result means no byte was written.
        /// </summary>
        public static bool SetU32(uint value, ref byte[] buf, int offset)
        {
            bool ret = false;
            if ((buf != null) && (offset + 4 <= buf.Length))
            {
                buf[offset] = (byte)(value & 0xFF);
                buf[offset + 1] = (byte)((value >> 8) & 0xFF);
                buf[offset + 2] = (byte)((value >> 16) & 0xFF);
                buf[offset + 3] = (byte)((value >> 24) & 0xFF);
                ret = true;
            }            
            return ret;
        }
    }

    internal class DiskPartition : FileSystem
    {
        /// <summary>
        /// Builds a stand-alone 512-byte MBR with a single partition entry in the first slot. It
        /// returns null for an unsupported type or when the start is not below the total, although
        /// the sector is filled first either way. Example: start 2048 and total 1,000,000 give a
        /// partition length of 997,952.
        /// </summary>
        public static byte[] GenerateMBRImage(uint StartSectorOffset, uint TotalSectorCount, FileSystemType FSType, 
                                                bool SetActive)
        {
            bool ret = true;
            int offset = 0;
            byte PartitionType = 0;
            byte[] tempBuf = new byte[512];

            // MBR partition type IDs: 0x04 for FAT16, 0x07 shared by exFAT and NTFS, and 0x0C for
            // FAT32 with LBA addressing.
            switch (FSType)
            {
                case FileSystemType.FAT16:
                    PartitionType = 0x04;
                    break;

                case FileSystemType.exFAT:
                case FileSystemType.NTFS:
                    PartitionType = 0x07;
                    break;

                case FileSystemType.FAT32:
                    PartitionType = 0x0c;
                    break;

                default:
                    ret = false;
                    break;
            }

            // This check runs before a zero start is raised to 1. So start 0 with total 1 passes
            // here and then yields a partition length of 0.
            if (StartSectorOffset >= TotalSectorCount)
            {
                ret = false;
            }

            // Sector 0 holds this MBR itself, so the partition cannot begin there.
            if (StartSectorOffset == 0)
            {
                StartSectorOffset = 1;
            }

            // The first partition entry starts at 0x1BE. Its first byte 0x80 marks it bootable;
            // leaving it zero marks it inactive.
            if (SetActive){
                offset = 0x01BE;
                tempBuf[offset] = 0x80;
            }
            // The CHS start and end fields get the saturated values 0xFE and 0xFFFF, so the LBA
            // fields at 0x1C6 and 0x1CA carry the real location.
            offset = 0x01BF;
            tempBuf[offset] = 0xFE;
            offset = 0x01C0;
            SetU16(0xFFFF, ref tempBuf, offset);
            
            offset = 0x01C2;
            tempBuf[offset] = PartitionType;
            offset = 0x01C3;
            tempBuf[offset] = 0xFE;
            offset = 0x01C4;
            SetU16(0xFFFF, ref tempBuf, offset);
            offset = 0x01C6;
            SetU32(StartSectorOffset, ref tempBuf, offset);
            offset = 0x01CA;
            // The partition runs from its start to the end of the disk: TotalSectorCount minus the
            // start.
            SetU32((TotalSectorCount - StartSectorOffset), ref tempBuf, offset);

            // Boot signature 0x55 0xAA in the last two bytes; without it the sector is not
            // recognised as an MBR.
            tempBuf[0x01FE] = 0x55;
            tempBuf[0x01FF] = 0xAA;

            if (ret == false)
            {
                tempBuf = null;
            }

            return tempBuf;
        }
    }

    /// <summary>
    /// Builds the metadata sectors of a FAT32 volume in memory and assembles them into a disk
    /// image. Call a GenerateDriveImage overload first. It sizes clusters and FATs and fills the
    /// sector buffers that GetDriveImage and the *Data properties return.
    /// </summary>
    internal class FAT32 : FileSystem
    {
        #region -- Variables --

        /// <summary>
        /// Capacity in bytes. GenerateDriveImage only checks that it is nonzero, and reduces it by
        /// the alignment gap when an MBR is built.
        /// </summary>
        private ulong TotalCapacityInternal;
        /// <summary>
        /// MBR sector, or null when no MBR is wanted. When null, GetDriveImage writes no MBR ahead
        /// of the boot sector.
        /// </summary>
        private byte[] MBRSector;
        private byte[] BootSector;
        private byte[] FSInfoSector;
        /// <summary>
        /// Despite the name, this holds the first sector of the FAT: the first three 32-bit
        /// entries. It is copied to the start of both FAT copies.
        /// </summary>
        private byte[] RootDirSector;
        private ushort BytesPerSectorInternal;
        private byte SectorsPerClusterInternal;
        private ushort ReservedSectorsInternal;
        /// <summary>
        /// Result of the cluster-size search in GenerateDriveImage; zero until that runs.
        /// </summary>
        private uint SectorsPerFatInternal;
        /// <summary>
        /// Used in two ways: as the MBR partition start in sectors, and as the unit to which the
        /// data region is aligned.
        /// </summary>
        private byte AlignmentSectorCountInternal;
        /// <summary>
        /// Sector where the boot sector sits in the image, also written to the hidden-sectors
        /// field. Only the MBR path of GenerateDriveImage sets it, so otherwise it stays zero.
        /// </summary>
        private uint BootSectorOffsetInternal;

        #endregion

        #region -- Constructors & Destructors --

        public FAT32()
        {
            InitInternalVariables();
        }

        /// <summary>
        /// The capacity must be nonzero, or every GenerateDriveImage call returns false without
        /// building anything.
        /// </summary>
        public FAT32(ulong TotalCapacityInBytes)
        {
            InitInternalVariables();
            TotalCapacityInternal = TotalCapacityInBytes;
        }

        #endregion

        #region -- Properties --

        public byte[] MBRSectorData
        {
            get {return MBRSector;}
        }

        public byte[] BootSectorData
        {
            get { return BootSector; }
        }

        public byte[] FSInfoSectorData
        {
            get { return FSInfoSector; }
        }

        public byte[] RootDirSectorData
        {
            get { return RootDirSector; }
        }

        /// <summary>
        /// Starting reserved count. GenerateDriveImage raises it in place to align the data region,
        /// so read it after generation to get the final value.
        /// </summary>
        public ushort ReservedSectorCount
        {
            get {return ReservedSectorsInternal;}
            set {ReservedSectorsInternal = value;}
        }

        /// <summary>
        /// Starting point for the cluster-size search. GenerateDriveImage may double or halve it
        /// and leaves the chosen value here.
        /// </summary>
        public byte SectorsPerCluster
        {
            get { return SectorsPerClusterInternal; }
            set { SectorsPerClusterInternal = value; }
        }

        public byte AlignmentSectorCount
        {
            get { return AlignmentSectorCountInternal; }
            set { AlignmentSectorCountInternal = value; }
        }

        public uint SectorsPerFAT
        {
            get { return SectorsPerFatInternal; }
        }

        #endregion

        #region -- Private Methods --

        /// <summary>
        /// Defaults: 512-byte sectors, 32 sectors per cluster, 32 reserved sectors and 32-sector
        /// alignment.
        /// </summary>
        private void InitInternalVariables()
        {
            BytesPerSectorInternal = 512;          
            SectorsPerClusterInternal = 32;
            ReservedSectorsInternal = 32;
            TotalCapacityInternal = 0;
            AlignmentSectorCountInternal = 32;
        }

        #endregion

        #region -- Public Methods --

        /// <summary>
        /// Lays the generated sectors out in one zero-filled buffer at their sector positions. It
        /// returns null if GenerateDriveImage has not filled the sectors, or when an MBR exists but
        /// the boot sector offset is zero.
        /// </summary>
        public byte[] GetDriveImage()
        {
            bool success = false;
            int offset;
            int totalImageSize = 0;
            byte[] ret = null;
            if ((BootSector != null) && (FSInfoSector != null) && (RootDirSector != null))
            {
                success = true;
                // With an MBR the boot sector must sit after it; a zero offset would put both in
                // sector 0, so the image is rejected.
                if (MBRSector != null)
                {
                    if (BootSectorOffsetInternal > 0)
                    {
                        totalImageSize += (int)BootSectorOffsetInternal * BytesPerSectorInternal;
                    }
                    else
                    {
                        success = false;
                    }
                }

                // The image covers the reserved area, both FATs and the first 16 data clusters,
                // which leaves the root cluster as zeros. Example: offset 32, reserved 48, 975
                // sectors per FAT and 8 sectors per cluster give 16,384 + (48 + 1,950 + 128) × 512
                // = 1,104,896 bytes.
                totalImageSize += (int)(((ReservedSectorsInternal + (SectorsPerFatInternal * 2)) + (SectorsPerClusterInternal * 16)) * BytesPerSectorInternal);
                ret = new byte[totalImageSize];

                offset = 0;
                if (MBRSector != null)
                {
                    Array.Copy(MBRSector, 0, ret, 0, MBRSector.Length);
                }

                // Boot sector copies go at relative sectors 0 and 6, and FSInfo copies at 1 and 7.
                // This matches the FSInfo sector 1 and backup boot sector 6 written into the boot
                // sector.
                offset = (int)BootSectorOffsetInternal * BytesPerSectorInternal;
                Array.Copy(BootSector, 0, ret, offset, BootSector.Length);

                offset = ((int)BootSectorOffsetInternal+1) * BytesPerSectorInternal;
                Array.Copy(FSInfoSector, 0, ret, offset, FSInfoSector.Length);

                offset = ((int)BootSectorOffsetInternal+6) * BytesPerSectorInternal;
                Array.Copy(BootSector, 0, ret, offset, BootSector.Length);

                offset = ((int)BootSectorOffsetInternal + 7) * BytesPerSectorInternal;
                Array.Copy(FSInfoSector, 0, ret, offset, FSInfoSector.Length);

                // The FAT sector goes at the start of the first FAT, right after the reserved
                // area, and again at the start of the second FAT one FAT length later.
                offset = ((int)BootSectorOffsetInternal + ReservedSectorsInternal) * BytesPerSectorInternal;
                Array.Copy(RootDirSector, 0, ret, offset, RootDirSector.Length);

                offset = ((int)BootSectorOffsetInternal + ReservedSectorsInternal + (int)SectorsPerFAT) * BytesPerSectorInternal;
                Array.Copy(RootDirSector, 0, ret, offset, RootDirSector.Length);
            }
            
            if (success == false)
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Computes FAT32 geometry for a volume of TotalSectorCount sectors and fills the optional
        /// MBR, boot, FSInfo and first FAT sectors. VolLabelStr must not be null, because
        /// ToCharArray runs before any check. It returns false when capacity is zero, the cluster
        /// search fails or a field write fails. The reserved count and cluster size are changed in
        /// place, so a second call starts from the values the first one left.
        /// </summary>
        public bool GenerateDriveImage(uint TotalSectorCount, string VolLabelStr, bool CreateMBR, bool SetActive)
        {
            bool ret = false;
            int offset = 0;
            long temp;
            string VolType = "WELMENEX";
            char[] VolLabelChar = VolLabelStr.ToCharArray();

            if (TotalCapacityInternal > 0)
            {
                ret = true;
                // With an MBR the volume starts AlignmentSectorCount sectors into the disk. From
                // here on, TotalSectorCount counts only the volume's sectors.
                if (CreateMBR)
                {
                    MBRSector = new byte[512];

                    if (SetActive){
                        offset = 0x01BE;
                        MBRSector[offset] = 0x80;
                    }
                    offset = 0x01BF;
                    MBRSector[offset] = 0xFE;
                    offset = 0x01C0;
                    SetU16(0xFFFF, ref MBRSector, offset);
                    
                    offset = 0x01C2;
                    // The partition type is fixed at 0x0C here, independent of FileSystemType.
                    MBRSector[offset] = 0x0C;
                    offset = 0x01C3;
                    MBRSector[offset] = 0xFE;
                    offset = 0x01C4;
                    SetU16(0xFFFF, ref MBRSector, offset);
                    offset = 0x01C6;
                    BootSectorOffsetInternal = AlignmentSectorCountInternal;
                    SetU32(BootSectorOffsetInternal, ref MBRSector, offset);

                    // Both sizes shrink by the gap before the partition; with the defaults that is
                    // 32 sectors, or 16,384 bytes.
                    TotalCapacityInternal -= (ulong)(AlignmentSectorCountInternal * BytesPerSectorInternal);
                    TotalSectorCount -= BootSectorOffsetInternal;
                    offset = 0x01CA;
                    SetU32(TotalSectorCount, ref MBRSector, offset);

                    MBRSector[0x01FE] = 0x55;
                    MBRSector[0x01FF] = 0xAA;
                }
                else
				{
                    MBRSector = null;
				}

                // Searches for a cluster size that gives more than 0x10000 and at most 0x0FFFFFFF
                // FAT entries. It doubles up to 128 sectors per cluster when there are too many
                // entries and halves down to 1 when there are too few. The reserved count passed
                // in is the largest the alignment step below can produce. Example with 1,000,000
                // sectors and defaults: 32 gives 245 FAT sectors (31,360 entries), 16 gives 488
                // (62,464), and 8 gives 975 (124,800), which is accepted.
                do
                {
                    SectorsPerFatInternal = GetSectorsPerFAT(TotalSectorCount, (ushort)(ReservedSectorsInternal + AlignmentSectorCountInternal - 1),
                        SectorsPerClusterInternal, 2,BytesPerSectorInternal);
                    // Entries equal FAT bytes divided by 4, since each FAT32 entry is four bytes.
                    temp = (SectorsPerFatInternal * BytesPerSectorInternal) / 4;
                    if (temp > 0x0FFFFFFF)
                    {
                        if (SectorsPerClusterInternal < 0x80)
                        {
                            SectorsPerClusterInternal *= 2;
                        }
                        else
                        {
                            ret = false;
                            break;
                        }
                    }
                    else if (temp > 0x10000)
                    {
                        break;
                    }
                    else if (SectorsPerClusterInternal > 1)
                    {
                        SectorsPerClusterInternal /= 2;
                    }
                    else
                    {
                        ret = false;
                        break;
                    }
                } while (ret == true);

                // Shrinks the reserved area so that reserved sectors plus both FATs form a
                // multiple of AlignmentSectorCount, putting the data region on an aligned sector
                // of the volume. Example: 32 reserved, alignment 32, 975 sectors per FAT gives 32
                // + 31 + 1,950 = 2,013, and 2,013 mod 32 = 29. Reserved becomes 63 − 29 = 34, and
                // 34 + 1,950 = 1,984 = 62 × 32.
                temp = ReservedSectorsInternal + AlignmentSectorCountInternal - 1 + (SectorsPerFAT * 2);
                temp %= AlignmentSectorCountInternal;
                ReservedSectorsInternal += (ushort)(AlignmentSectorCountInternal - 1);
                if (temp > 0)
                {
                    ReservedSectorsInternal -= (ushort)( temp );
                }

                #region -- Boot sector & FSInfo Sector: primary & secondary --

                // Jump instruction bytes come first, then the 8-byte OEM name from VolType at
                // 0x03–0x0A.
                BootSector = new byte[512];
                BootSector[0x0000] = 0xEB;
                BootSector[0x0001] = 0x58;
                BootSector[0x0002] = 0x90;
                offset = 0x0003;
                foreach (char c in VolType.ToCharArray())
                {
                    BootSector[offset++] = (byte)c;
                }

                // BIOS parameter block fields follow at their FAT32 offsets. 0x10 holds the FAT
                // count 2, matching the two FATs GetDriveImage lays out and the FATCount passed to
                // GetSectorsPerFAT.
                offset = 0x000B;
                ret &= SetU16(BytesPerSectorInternal, ref BootSector, offset);

                offset = 0x000D;
                BootSector[offset] = SectorsPerClusterInternal;

                // reserved sectors count
                offset = 0x000E;
                ret &= SetU16(ReservedSectorsInternal, ref BootSector, offset);

                offset = 0x0010;
                BootSector[offset] = 2;

                offset = 0x0015;
                BootSector[offset] = 0xF8;

                // Fixed geometry of 63 sectors per track and 255 heads.
                offset = 0x0018;
                ret &= SetU16(63, ref BootSector, offset);

                offset = 0x001A;
                ret &= SetU16(255, ref BootSector, offset);

                // Hidden sectors are the sectors before the volume, taken from
                // BootSectorOffsetInternal: the alignment count with an MBR, otherwise its current
                // value.
                offset = 0x001C;
                ret &= SetU32(BootSectorOffsetInternal, ref BootSector, offset);

                offset = 0x0020;
                // 32-bit total sector count; with an MBR this is the already reduced volume size.
                ret &= SetU32(TotalSectorCount, ref BootSector, offset);

                offset = 0x0024;
                ret &= SetU32(SectorsPerFatInternal, ref BootSector, offset);

                // The root directory starts at cluster 2, FSInfo is at relative sector 1 and the
                // backup boot sector at 6, matching where GetDriveImage copies them.
                offset = 0x002C;
                ret &= SetU32(2, ref BootSector, offset);

                offset = 0x0030;
                ret &= SetU16(1, ref BootSector, offset);

                offset = 0x0032;
                ret &= SetU16(6, ref BootSector, offset);

                offset = 0x0042;
                BootSector[offset] = 0x29;

                // The volume serial is the low 32 bits of the current time's binary form, so it
                // varies between runs.
                offset = 0x0043;
                ret &= SetU32((uint)(DateTime.Now.ToBinary() & 0xFFFFFFFF), ref BootSector, offset);

                // At most 11 label characters are copied (0x47–0x51). Each char is cast to a byte,
                // keeping only its low 8 bits. Shorter labels leave the remaining bytes zero
                // rather than space-padded.
                offset = 0x0047;
                foreach (char c in VolLabelChar)
                {
                    BootSector[offset++] = (byte)c;
                    if (offset >= 0x0052)
                        break;
                }

                // File system type string, exactly 8 bytes.
                offset = 0x0052;
                foreach (char c in "FAT32   ".ToCharArray())
                {
                    BootSector[offset++] = (byte)c;
                    if (offset >= 0x005A)
                        break;
                }

                BootSector[0x01FE] = 0x55;
                BootSector[0x01FF] = 0xAA;

                // FSInfo sector: signatures at 0 and 0x1E4, a free cluster count of 0xFFFFFFFF
                // meaning unknown, and a next-free hint of 2.
                FSInfoSector = new byte[512];
                offset = 0x0000;
                ret &= SetU32(0x41615252, ref FSInfoSector, offset);

                offset = 0x01E4;
                ret &= SetU32(0x61417272, ref FSInfoSector, offset);

                offset = 0x01E8;
                ret &= SetU32(0xFFFFFFFF, ref FSInfoSector, offset);

                offset = 0x01EC;
                ret &= SetU32(0x00000002, ref FSInfoSector, offset);

                FSInfoSector[0x01FE] = 0x55;
                FSInfoSector[0x01FF] = 0xAA;
                
                #endregion

                #region -- First & second entry of the FAT 32 --
                // FAT entry 0 carries media byte 0xF8 from the boot sector in its low byte.
                // Entries 1 and 2 are end-of-chain, so the root directory occupies only cluster 2.
                RootDirSector = new byte[512];

                offset = 0x0000;
                ret &= SetU32(0x0FFFFFF8, ref RootDirSector, offset);

                offset = 0x0004;
                ret &= SetU32(0x0FFFFFFF, ref RootDirSector, offset);

                offset = 0x0008;
                ret &= SetU32(0x0FFFFFFF, ref RootDirSector, offset);

                #endregion
            }

            return ret;
        }

        /// <summary>
        /// Same build as the other overload, but without creating an MBR. MBRSector and
        /// BootSectorOffsetInternal are left as they are, so the hidden-sectors field gets the
        /// offset's current value. VolumeStartSectorOffset is used only to align the data region
        /// relative to the disk rather than the volume.
        /// </summary>
        public bool GenerateDriveImage(uint TotalSectorCount, string VolLabelStr, long VolumeStartSectorOffset)
        {
            bool ret = false;
            int offset = 0;
            long temp;
            string VolType = "WELMENEX";
            char[] VolLabelChar = VolLabelStr.ToCharArray();

            if (TotalCapacityInternal > 0)
            {
                ret = true;
                
                do
                {
                    SectorsPerFatInternal = GetSectorsPerFAT(TotalSectorCount, (ushort)(ReservedSectorsInternal + AlignmentSectorCountInternal - 1),
                        SectorsPerClusterInternal, 2, BytesPerSectorInternal);
                    temp = (SectorsPerFatInternal * BytesPerSectorInternal) / 4;
                    if (temp > 0x0FFFFFFF)
                    {
                        if (SectorsPerClusterInternal < 0x80)
                        {
                            SectorsPerClusterInternal *= 2;
                        }
                        else
                        {
                            ret = false;
                            break;
                        }
                    }
                    else if (temp > 0x10000)
                    {
                        break;
                    }
                    else if (SectorsPerClusterInternal > 1)
                    {
                        SectorsPerClusterInternal /= 2;
                    }
                    else
                    {
                        ret = false;
                        break;
                    }
                } while (ret == true);

                // Adding the volume start aligns on absolute disk sectors. Example: start 2048, 32
                // reserved, 975 sectors per FAT gives 2,048 + 63 + 1,950 = 4,061, and 4,061 mod 32
                // = 29. Reserved becomes 34, and data starts at disk sector 2,048 + 34 + 1,950 =
                // 4,032 = 126 × 32.
                temp = VolumeStartSectorOffset + ReservedSectorsInternal + AlignmentSectorCountInternal - 1 + (SectorsPerFAT * 2);
                temp %= AlignmentSectorCountInternal;
                ReservedSectorsInternal += (ushort)(AlignmentSectorCountInternal - 1);
                if (temp > 0)
                {
                    ReservedSectorsInternal -= (ushort)( temp );
                }

                #region -- Boot sector & FSInfo Sector: primary & secondary --

                BootSector = new byte[512];
                BootSector[0x0000] = 0xEB;
                BootSector[0x0001] = 0x58;
                BootSector[0x0002] = 0x90;
                offset = 0x0003;
                foreach (char c in VolType.ToCharArray())
                {
                    BootSector[offset++] = (byte)c;
                }

                offset = 0x000B;
                ret &= SetU16(BytesPerSectorInternal, ref BootSector, offset);

                offset = 0x000D;
                BootSector[offset] = SectorsPerClusterInternal;

                // reserved sectors count
                offset = 0x000E;
                ret &= SetU16(ReservedSectorsInternal, ref BootSector, offset);

                offset = 0x0010;
                BootSector[offset] = 2;

                offset = 0x0015;
                BootSector[offset] = 0xF8;

                offset = 0x0018;
                ret &= SetU16(63, ref BootSector, offset);

                offset = 0x001A;
                ret &= SetU16(255, ref BootSector, offset);

                offset = 0x001C;
                ret &= SetU32(BootSectorOffsetInternal, ref BootSector, offset);

                offset = 0x0020;
                ret &= SetU32(TotalSectorCount, ref BootSector, offset);

                offset = 0x0024;
                ret &= SetU32(SectorsPerFatInternal, ref BootSector, offset);

                offset = 0x002C;
                ret &= SetU32(2, ref BootSector, offset);

                offset = 0x0030;
                ret &= SetU16(1, ref BootSector, offset);

                offset = 0x0032;
                ret &= SetU16(6, ref BootSector, offset);

                offset = 0x0042;
                BootSector[offset] = 0x29;

                offset = 0x0043;
                ret &= SetU32((uint)(DateTime.Now.ToBinary() & 0xFFFFFFFF), ref BootSector, offset);

                offset = 0x0047;
                foreach (char c in VolLabelChar)
                {
                    BootSector[offset++] = (byte)c;
                    if (offset >= 0x0052)
                        break;
                }

                offset = 0x0052;
                foreach (char c in "FAT32   ".ToCharArray())
                {
                    BootSector[offset++] = (byte)c;
                    if (offset >= 0x005A)
                        break;
                }

                BootSector[0x01FE] = 0x55;
                BootSector[0x01FF] = 0xAA;

                FSInfoSector = new byte[512];
                offset = 0x0000;
                ret &= SetU32(0x41615252, ref FSInfoSector, offset);

                offset = 0x01E4;
                ret &= SetU32(0x61417272, ref FSInfoSector, offset);

                offset = 0x01E8;
                ret &= SetU32(0xFFFFFFFF, ref FSInfoSector, offset);

                offset = 0x01EC;
                ret &= SetU32(0x00000002, ref FSInfoSector, offset);

                FSInfoSector[0x01FE] = 0x55;
                FSInfoSector[0x01FF] = 0xAA;

                #endregion

                #region -- First & second entry of the FAT 32 --
                RootDirSector = new byte[512];

                offset = 0x0000;
                ret &= SetU32(0x0FFFFFF8, ref RootDirSector, offset);

                offset = 0x0004;
                ret &= SetU32(0x0FFFFFFF, ref RootDirSector, offset);

                offset = 0x0008;
                ret &= SetU32(0x0FFFFFFF, ref RootDirSector, offset);

                #endregion
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Solves for the FAT size F in sectors from F × BytesPerSector = 4 × clusters and clusters
        /// × SectorsPerCluster = Total − Reserved − FATCount × F. This gives F = 4(T − R) / (SPC ×
        /// BPS + 4 × FATCount). Integer division is followed by +1, so the result is raised by one
        /// even when the division is exact. Example: T 1,000,000, R 63, SPC 8 gives 3,999,748 /
        /// 4,104 = 974, returned as 975.
        /// </summary>
        private uint GetSectorsPerFAT(uint TotalSectorCount, uint ReservedSectorCount, uint SectorsPerCluster,
                                      byte FATCount, uint BytesPerSector)
        {
            ulong FATEntrySize = 4;
            ulong numerator, denominator;
            numerator = FATEntrySize * (TotalSectorCount - ReservedSectorCount);
            denominator = (SectorsPerCluster * BytesPerSector) + (FATEntrySize * FATCount);
            return (uint)((numerator / denominator) + 1);
        }
    }
}
