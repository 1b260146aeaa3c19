/*
 * Reads and writes string values in one INI file through the Win32 private-profile functions,
 * always using the path given to the constructor. Every getter reads through the same
 * 255-character buffer, so a missing key reads as an empty string. The typed getters then turn
 * that text into a bool, byte, uint, int or comma-separated array, and a trailing lowercase h
 * marks a value as hex.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;      //For DllImport
namespace PrilaNor._0
{
    public class IniFileReader
    {
        /// <summary>
        /// Both Win32 calls receive this unchanged; for a name without a full path they search the
        /// Windows directory, so callers normally give a full path.
        /// </summary>
        public string path;
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);      //พังช์ชั่นจาก Win32 API (Kernel32.dll) สำหรับบันทึกอ่านไฟล์ INI

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
        public IniFileReader(string INIPath)
        {
            path = INIPath;
        }
        public void SetString(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        public string GetString(string Section, string Key)
        {
            // The API copies at most 254 characters plus a terminating null, so longer values come
            // back cut short; the empty default makes a missing section or key read as "".
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", buffer, 255, path);
            return buffer.ToString();

        }

        public bool GetBool(string Section, string Key)
        {
            bool result = true;
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", buffer, 255, path);
            string val = buffer.ToString();
            // Only these four exact spellings give true; a missing key, "0", "yes" or "tRUE" all
            // give false.
            if (val == "1") result = true;
            else if (val == "true") result = true;
            else if (val == "TRUE") result = true;
            else if (val == "True") result = true;
            else
                result = false;
            return result;
        }
        public byte GetUInt8(string Section, string Key)
        {
            byte value = 0;
            string val = GetString(Section, Key);
            // A trailing lowercase h selects hex, so "1Fh" gives 31; "1FH" goes to the decimal
            // parse and throws FormatException, and values above 255 throw OverflowException.
            if (val.EndsWith("h"))
                value = Byte.Parse(val.Substring(0, val.Length - 1), System.Globalization.NumberStyles.AllowHexSpecifier);
            else if (val != "")
                value = Byte.Parse(val);
            else
                value = 0;
            return value;
        }
        public uint GetUInt32(string Section, string Key)
        {
            uint value = 0;
            string val = GetString(Section, Key);
            if (val.EndsWith("h"))
                value = UInt32.Parse(val.Substring(0, val.Length - 1), System.Globalization.NumberStyles.AllowHexSpecifier);
            else if (val != "")
                value = UInt32.Parse(val);
            else
                value = 0;
            return value;
        }
        public uint[] GetUInt32Array(string Section, string Key)
        {
            uint[] array = null;
            string val = GetString(Section, Key);
            // A missing or empty key yields null rather than an empty array.
            if (val != "")
            {
                // Each item is parsed on its own, so "1,,Ah" gives {1, 0, 10}, with the empty
                // middle item becoming 0.
                string[] items = val.Split(',');

                array = new uint[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].EndsWith("h"))
                        array[i] = UInt32.Parse(items[i].Substring(0, items[i].Length - 1), System.Globalization.NumberStyles.AllowHexSpecifier);
                    else if (items[i] != "")
                        array[i] = UInt32.Parse(items[i]);
                    else
                        array[i] = 0;
                }
            }
            return array;
        }
        public byte[] GetUInt8Array(string Section, string Key)
        {
            byte[] array = null;
            string val = GetString(Section, Key);
            if (val != "")
            {
                string[] items = val.Split(',');

                array = new byte[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i].EndsWith("h"))
                        array[i] = Byte.Parse(items[i].Substring(0, items[i].Length - 1), System.Globalization.NumberStyles.AllowHexSpecifier);
                    else if (items[i] != "")
                        array[i] = Byte.Parse(items[i]);
                    else
                        array[i] = 0;
                }
            }
            return array;
        }
        public int GetInt32(string Section, string Key)
        {
            int value = 0;
            string val = GetString(Section, Key);
            // AllowHexSpecifier reads the digits as a 32-bit two's-complement pattern, so
            // "FFFFFFFFh" gives -1 and "Ah" gives 10.
            if (val.EndsWith("h"))
                value = Int32.Parse(val.Substring(0, val.Length - 1), System.Globalization.NumberStyles.AllowHexSpecifier);
            else if (val != "")
                value = Int32.Parse(val);
            else
                value = -1;
            // Unlike the unsigned getters, an empty value returns -1 here, which is
            // indistinguishable from a stored -1.
            return value;
        }
    }
}
