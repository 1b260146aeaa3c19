/*
 * Static helpers for a Windows Forms program: file-name checks, size formatting, outlining invalid
 * input controls, registry settings, folder and log handling, recursive file listing and
 * decryption of task-info streams. Nothing is kept in fields. Shared state lives outside the
 * process instead. A per-user registry key holds the language setting; GetLanguageID creates it
 * and SetLanguageID only writes to it once it exists. Three folders sit under the startup path;
 * buildWidgetFolder must run before writeLog, because writeLog appends to a file inside "Logo
 * Info" and does not create that folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Security.AccessControl;
using Delimon.Win32.IO;
using AppLimit.CloudComputing.SharpBox;
using AppLimit.CloudComputing.SharpBox.StorageProvider.BoxNet;
using AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox;
using AppLimit.CloudComputing.SharpBox.StorageProvider.CloudMe;
using AppLimit.CloudComputing.SharpBox.StorageProvider.WebDav;
using System.Drawing;
using SevenZip;
using IWshRuntimeLibrary;
using System.Text.RegularExpressions;
using System.Management;
using System.Security.Cryptography;

namespace PrilaNor._0
{
    /// <summary>
    /// Holds only static members, so callers use it without creating an instance.
    /// </summary>
    class PublicLibrary
    {
        /// <summary>
        /// Win32 message identifiers, kept as an enum so window-procedure code can compare
        /// Message.Msg against names.
        /// </summary>
        public enum Wm { WM_COPYDATA = 0x4A, WM_NCHITTEST = 0x84 }
        /// <summary>
        /// Win32 hit-test results a window procedure can return for WM_NCHITTEST.
        /// </summary>
        public enum HitTest { HTCLIENT = 1, HTCAPTION = 2 }
        /// <summary>
        /// Returns true if any character of str is one that Delimon's Path rejects in file names.
        /// </summary>
        public static bool IsSpecialSymbolsInline(string str)
        {
            char[] invalidchars = Delimon.Win32.IO.Path.GetInvalidFileNameChars(); 
            string toCheck = new String(invalidchars);
            // The invalid characters are escaped and wrapped in brackets to form a single
            // character class, so one match anywhere in str is enough.
            string fileptn = "[" + Regex.Escape(toCheck) + "]";
            return Regex.IsMatch(str, fileptn);
        }

        /// <summary>
        /// Picks the largest unit the size reaches, checking GB, then MB, then KB. For example,
        /// 1536 gives 1536/1024 = 1.5, shown as "1.5 KB", while 500 or any negative value falls
        /// through to "500 bytes".
        /// </summary>
        public static String FormatFileSize(long size)
        {
            // 1024 KiB: http://physics.nist.gov/cuu/Units/binary.html
            int[] divs = new int[] { 1024 * 1024 * 1024, 1024 * 1024, 1024 };
            string[] sfx = new string[] { "GB", "MB", "KB" };
            for (int i = 0; i < divs.Length; i++)
                if (size >= divs[i])
                    return string.Format("{0:#,##0.##} " + sfx[i], (double)size / divs[i]);
            return string.Format("{0} bytes", size);
        }

        /// <summary>
        /// Reports the bitness of the running process, not of the OS, so a 32-bit process on 64-bit
        /// Windows gets false.
        /// </summary>
        public static bool Is64bit()
        {
            return IntPtr.Size == 8; //8 byte , 64 bit
        }

        /// <summary>
        /// Draws on the parent's surface because the control's Location is in parent coordinates.
        /// The frame is not kept, so the parent's next repaint erases it. A new balloon ToolTip is
        /// created on each call, shown just below the control for 4 seconds, and also attached as
        /// the control's hover text.
        /// </summary>
        public static void DrawRedFrame(Control control,string note)
        {
            Graphics g = control.Parent.CreateGraphics();
            
            Pen r_pen = new Pen(Color.Red,4);
            g.DrawRectangle(r_pen, new Rectangle(control.Location,control.Size));
            r_pen.Dispose();
            g.Dispose();

            ToolTip tip = new ToolTip();
            tip.IsBalloon = true;
            tip.SetToolTip(control, note);
            tip.Show(note, control, 10,control.Height,4000);
        }

        /// <summary>
        /// Paints the same 4-pixel rectangle as DrawRedFrame in white. The tooltip attached by
        /// DrawRedFrame stays on the control.
        /// </summary>
        public static void DrawWhiteFrame(Control control)
        {
            Graphics g = control.Parent.CreateGraphics();
            
            Pen w_pen = new Pen(Color.White,4);
            g.DrawRectangle(w_pen, new Rectangle(control.Location, control.Size));
            w_pen.Dispose();
        }

        /// <summary>
        /// Maps the ".spe" extension to the "spefile" type under HKEY_CLASSES_ROOT and writes the
        /// same open command under both keys. Failures, such as lacking rights to write that hive,
        /// are caught and ignored.
        /// </summary>
        public static void RegisterFile()
        {
            try
            {
                string startP = Application.StartupPath;
                Microsoft.Win32.RegistryKey classesRoot = Microsoft.Win32.Registry.ClassesRoot;
                //call cmd line ex: JALVAVEL-Aes-Decryption.exe
                Microsoft.Win32.RegistryKey extensionKey = classesRoot.CreateSubKey(".spe");
                extensionKey.SetValue("", "spefile");
                Microsoft.Win32.RegistryKey extensionCommandKey = classesRoot.CreateSubKey(".spe\\shell\\open\\command");
                // With a startup path of C:\App this yields "C:\App\JALVAVEL-Aes-Decryption.exe"
                // "%1", both parts quoted so paths with spaces stay whole.
                string openCommand = String.Format("\"{0}\\JALVAVEL-Aes-Decryption.exe\" \"%1\"",startP);
                extensionCommandKey.SetValue("", openCommand);
                Microsoft.Win32.RegistryKey typeKey = classesRoot.CreateSubKey("spefile");
                typeKey.SetValue("", "JALVAVEL Encryption Data File");
                classesRoot.CreateSubKey(@"spefile\DefaultIcon");
                Microsoft.Win32.RegistryKey typeCommandKey = classesRoot.CreateSubKey(@"spefile\shell\open\command");
                typeCommandKey.SetValue("", openCommand);
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Returns the stored language id, or -1 when the key or value is missing, the value is not
        /// an int, or any registry error occurs. A missing key or value is created with -1, which
        /// makes a later SetLanguageID succeed.
        /// </summary>
        public static int GetLanguageID()
        {
            int id = -1; //language id
            try
            {
                Microsoft.Win32.RegistryKey rootkey = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey subkey = rootkey.OpenSubKey(@"SOFTWARE\JALVAVEL Widget");
                if (subkey != null)
                {
                    object temp = subkey.GetValue("Language");
                    if (temp != null)
                    {
                        return (int)temp;
                    }
                    else
                    {
                        Microsoft.Win32.RegistryKey key = rootkey.CreateSubKey(@"SOFTWARE\JALVAVEL Widget");
                        key.SetValue("Language", -1);
                    }
                }
                else
                {
                    Microsoft.Win32.RegistryKey key = rootkey.CreateSubKey(@"SOFTWARE\JALVAVEL Widget");
                    key.SetValue("Language", -1);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            return id;
        }

        /// <summary>
        /// This opens the key but never creates it. It returns false until GetLanguageID has
        /// created the key.
        /// </summary>
        public static bool SetLanguageID(int id)
        {
            bool ret = false;
            try
            {
                Microsoft.Win32.RegistryKey rootkey = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey subkey = rootkey.OpenSubKey(@"SOFTWARE\JALVAVEL Widget",true);
                if (subkey != null)
                {
                    subkey.SetValue("Language", id);
                    ret = true;
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Returns true only when the value existed and was deleted. DeleteValue throws if the
        /// value is absent, and the empty catch turns that into false.
        /// </summary>
        public static bool deleteEdgeRegistry()
        {
            bool ret = false;
             string regpath = @"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppContainer\Storage\microsoft.microsoftedge_8wekyb3d8bbwe\MicrosoftEdge\FavOrder";

            try{

                    Microsoft.Win32.RegistryKey rootkey= Microsoft.Win32.Registry.CurrentUser;
                    Microsoft.Win32.RegistryKey subkey = rootkey.OpenSubKey(regpath,true);

                    if( subkey!=null){
                        subkey.DeleteValue("FixupFavOrderDone");
    		            ret = true;
                    } 

		     }catch{

         }
        return ret;
        }

        //build widget folder
        public static void buildWidgetFolder()
        {
            string procPath = Path.Combine(Application.StartupPath, "Backup Info");
            if (!Directory.Exists(procPath))
            {
                Directory.CreateDirectory(procPath);
            }
            procPath = Path.Combine(Application.StartupPath, "Task Info");
            if (!Directory.Exists(procPath))
            {
                Directory.CreateDirectory(procPath);
            }
            procPath = Path.Combine(Application.StartupPath, "Logo Info");

            if (!Directory.Exists(procPath))
            {
                Directory.CreateDirectory(procPath);
            }
        }

        /// <summary>
        /// Appends one line per call, opening and closing the file each time. The timestamp uses
        /// en-US formatting: year/month/day, then the hour without a leading zero, followed by -AM
        /// or -PM.
        /// </summary>
        public static void writeLog(string msg)
        {
            string procPath = Path.Combine(Application.StartupPath, "Logo Info");
            procPath = Path.Combine(procPath, System.Environment.MachineName + "_logo.txt");
            System.IO.StreamWriter logfw = new System.IO.StreamWriter(procPath, true, System.Text.Encoding.GetEncoding(950));
            string nowtime = DateTime.Now.ToString("yyyy/MM/dd h:mm:ss-tt", new CultureInfo("en-US"));
            logfw.WriteLine(nowtime + "        " + msg);
            logfw.Close();
        }

        /// <summary>
        /// Must build the same path as writeLog so callers find the file that writeLog writes.
        /// </summary>
        public static String getLogFileName()
        {
            string procPath = Path.Combine(Application.StartupPath, "Logo Info");
            return Path.Combine(procPath, System.Environment.MachineName + "_logo.txt");
        }

        /// <summary>
        /// Opens a file with the desktop's handler for its type. Mono's shell execute on Linux does
        /// not hand a data file to xdg-open, so there xdg-open is run by name.
        /// </summary>
        public static void openFile(string path)
        {
            // On Unix the path is wrapped in quotes so a path with spaces reaches xdg-open as one
            // argument.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + path + "\"");
            else
                System.Diagnostics.Process.Start(path);
        }

         /// <summary>
         /// Walks depth-first, adding a folder's files before descending into its subfolders. The
         /// first exception anywhere, such as access denied, returns false up the whole recursion.
         /// list keeps whatever was added before that point.
         /// </summary>
         public static bool getFiles(string path, ref List<string> list)
         {
             try
             {
                 string[] subfiles = Directory.GetFiles(path);
                 if (subfiles.Length > 0)
                 {
                     list.AddRange(subfiles.ToList());
                 }

                 //get sub-dir
                 string[] dirs = Directory.GetDirectories(path);

                 foreach (string dir in dirs)
                 {
                     if (!getFiles(dir, ref list))
                         return false;
                 }
             }
             catch (Exception e)
             {
                 e.ToString();
                 return false;
             }

             return true;
         }

        

        //decryption
        public static bool decryptionTaskInfo(System.IO.FileStream fs,ref byte[] target)
        {
            // The output buffer is as long as the encrypted stream, and length counts how many
            // bytes have been filled so far.
            byte[] decrypted = new byte[fs.Length];
            int length = 0;
            try
            {
                int num_read = 0;
                byte[] buffer = new byte[4096];

                // Decryption reads from fs at its current position, in 4 KB chunks, until Read
                // returns 0.
                SharpAESCrypt aesStream = new SharpAESCrypt("TASK_INFO_PASSWORD_PLACEHOLDER", fs, OperationMode.Decrypt, false);
                // read all of the data, decryption
                while ((num_read = aesStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    Array.Copy(buffer, 0, decrypted, length, num_read);
                    length += num_read;
                }

                // Trims the result to exactly the decrypted length before handing it back through
                // target.
                target = new byte[length];
                Array.Copy(decrypted, target, target.Length);
                return true;
            }
            catch (CryptographicException )
            {
                // ignored
            }
            // Reached only after a CryptographicException, such as from a wrong password or
            // damaged data. target is left unchanged, and any other exception type propagates to
            // the caller.
            return false;
        }
    }

}
