/*
 * Keeps a queue of backup task names and hands them out one at a time, and watches supported USB
 * drives for a one-touch backup press that queues the flagged tasks. A one-second timer passes the
 * head of taskPool to backupEvent and sets the busy flag, and the caller must later call
 * removeFirstTask and clearTaskStatus so the next name can be dispatched. checkTaskContent fills
 * taskOTB from scheduled tasks and their encrypted info files, and OTBdeviceCheck finds a
 * supported device. A half-second timer then polls that device and appends taskOTB to taskPool
 * when its status returns from active to normal. All queue state is shared under one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TaskScheduler;

namespace PrilaNor._0
{
    public class TaskQueue
    {
        /// <summary>
        /// Native calls of asmtusb.dll; DLLAsmScanUSBPort loads the library and opens the device
        /// list that DLLAsmOTB later reads.
        /// </summary>
        [DllImport("asmtusb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AsmtUSBLib_OpenDev(ref USBDevList_ pDevList);
        [DllImport("asmtusb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AsmtUSBLib_CloseDev(ref USBDevList_ pDevList);
        [DllImport("asmtusb.dll", SetLastError = true)]
        public static extern int AsmtUSBLib_Load();
        [DllImport("asmtusb.dll")]
        public static extern int AsmtUSBLib_Unload();
        [DllImport("asmtusb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AsmtUSBLib_GetOTBStatus(IntPtr Devs);

        /// <summary>
        /// Names waiting to run, kept free of duplicates by addTask and the poll; index 0 is the
        /// task being dispatched or running, and it stays in the list until removeFirstTask.
        /// </summary>
        public List<string> taskPool = new List<string>();
        /// <summary>
        /// Names of the tasks whose info file marks them for one-touch backup; rebuilt on every
        /// checkTaskContent call.
        /// </summary>
        public List<string> taskOTB = new List<string>();
        /// <summary>
        /// Guards taskPool, taskOTB and isProcess, so calls from other threads don't interleave
        /// with the timer handlers.
        /// </summary>
        private object thisLock = new object();
        /// <summary>
        /// Windows Forms timers raise Tick on the thread that runs the message loop, so both
        /// handlers need a running form.
        /// </summary>
        private Timer timerTask = new Timer();
        /// <summary>
        /// Called with the head of taskPool when nothing is running; while it is null the queue is
        /// never dispatched.
        /// </summary>
        public backupProcessFunction backupEvent;
        private Timer OTBcheck = new Timer();
        private USBDevList_ m_DevList = new USBDevList_();
        /// <summary>
        /// True from dispatch or setTaskStatus until clearTaskStatus; while it is set, no further
        /// name is handed out.
        /// </summary>
        private bool isProcess = false;

        /// <summary>
        /// Set by OTBdeviceCheck when a device of that kind is found; a kind whose flag is false is
        /// never polled.
        /// </summary>
        private bool bAsmPHD = false;
        private bool bJmiPHD = false;
        private int nJmiRet = 0;
        /// <summary>
        /// Previous value of status byte 9 read by DLLJmiOTB; starting at 0 means the first reading
        /// can't trigger.
        /// </summary>
        private byte nJmiPreRet = 0;
        /// <summary>
        /// Current and previous Asm readings start at ASM_OTB_NORMAL, so the first poll never
        /// counts as a press.
        /// </summary>
        private int nAsmRet = 1;
        private int nAsmPreRet = 1;

        /// <summary>
        /// Result and status values the native libraries report; the two libraries use opposite
        /// values for active and normal.
        /// </summary>
        private int ASMTUSB_NOERR = 0;
        private int ASM_OTB_ACTIVE = 0;
        private int ASM_OTB_NORMAL = 1;
        private int JMI_OTB_ACTIVE = 1;
        private int JMI_OTB_NORMAL = 0;
        /// <summary>
        /// Capacity of m_UsbIdList and the count passed to GetUsbIdList.
        /// </summary>
        private const int MAX_USB_DEVICE_NUM = 256;
        [DllImport("JMUsbDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetUsbIdList([Out] USB_ID[] UsbIdList, Int32 nBufferCount);
        [DllImport("JMUsbDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JMGetSuptFunctionEx(ref USB_ID pUsbId, byte[] SuptFunc_Data, Int32 Supt_Length);
        [DllImport("JMUsbDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JMGetFuncStatus_SetupEx(ref USB_ID pUsbId, byte[] SuptFunc_Data, Int32 Supt_Length);
        [DllImport("JMUsbDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int JMGetFuncStatusEx(ref USB_ID pUsbId, byte[] SuptFunc_Data, Int32 Supt_Length);
        /// <summary>
        /// Entries filled by GetUsbIdList; only entry 0 is used afterwards.
        /// </summary>
        private USB_ID[] m_UsbIdList = new USB_ID[MAX_USB_DEVICE_NUM];

        /// <summary>
        /// Both timers start at construction, so dispatch and polling run from then on; polling
        /// does nothing until OTBdeviceCheck sets a device flag.
        /// </summary>
        public TaskQueue() 
        {
            timerTask.Interval = 1000;
            timerTask.Tick += new EventHandler(timerTask_Tick);
            timerTask.Start();

            OTBcheck.Interval = 500;
            OTBcheck.Tick += new EventHandler(OTBcheck_Tick);
            OTBcheck.Start();
        }

        /// <summary>
        /// Runs every second and hands out the head of taskPool when nothing is running.
        /// </summary>
        void timerTask_Tick(object sender, EventArgs e)
        {
            lock (thisLock)
            {
                if (isProcess == false && taskPool.Count != 0)
                {
                    if (backupEvent != null)
                    {
                        // The flag is set before the call, so later ticks don't dispatch again
                        // even if backupEvent returns before the backup ends; the name is not
                        // removed here.
                        isProcess = true;
                        backupEvent(taskPool[0]);
                    }
                }
            }                      
        }

        /// <summary>
        /// Runs every half second. &amp;&amp; binds tighter than ||, so each device is polled only
        /// if its flag is set. When the Jmi check reports a press, the Asm device is not read on
        /// that tick.
        /// </summary>
        void OTBcheck_Tick(object sender, EventArgs e)
        {
            lock (thisLock)
            {
                if (bJmiPHD == true && DLLJmiOTB() || bAsmPHD == true && DLLAsmOTB())
                {
                    if (taskOTB.Count != 0)
                    {
                        // Appends each one-touch task that is not already queued and keeps the
                        // order; e.g. taskPool {A} and taskOTB {A, B} give {A, B}.
                        for (int j = 0; j < taskOTB.Count; j++)
                        {
                            int i = 0;
                            for (; i < taskPool.Count; i++)
                            {
                                if (taskPool[i] == taskOTB[j])
                                    break;
                            }
                            if (i == taskPool.Count)
                                taskPool.Add(taskOTB[j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds taskOTB from the scheduler. Each task whose Creator is "VelleNor" and that has
        /// a matching .bin file under "Task Info" has that file decrypted and read as
        /// comma-separated Unicode text, and the task is kept when field 3 is "YES". Returns false
        /// if enumerating the scheduler throws, and taskOTB may then hold only part of the list.
        /// </summary>
        public bool checkTaskContent()
        {
            lock (thisLock)
            {
                // Directory.GetFiles is outside the try, so a missing "Task Info" folder throws
                // out of this method.
                string[] taskFiles = Directory.GetFiles(Path.Combine(Application.StartupPath, "Task Info"));
                List<string> tFiles = new List<string>(taskFiles);
                TaskScheduler.Scheduler ts = new TaskScheduler.Scheduler();
                // Cleared before the scan, so tasks that are no longer flagged or no longer
                // present drop out.
                taskOTB.Clear();

                try
                {
                    foreach (Task t in ts.Tasks)
                    {
                        if (t.Creator.Equals("VelleNor"))
                        {
                            string fileName = Path.Combine(Application.StartupPath, "Task Info", t.Name + ".bin");
                            bool hasRecord = false;
                            // The path comparison is exact and case-sensitive; a matched file is
                            // removed from tFiles so it can match only once.
                            for (int i = 0; i < tFiles.Count; i++)
                            {
                                if (tFiles[i] == fileName)
                                {
                                    tFiles.RemoveAt(i);
                                    hasRecord = true;
                                    break;
                                }
                            }
                                
                            if (hasRecord == true)
                            {
                                try
                                {
                                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                                    try
                                    {
                                        byte[] plainText = null;

                                        if (PublicLibrary.decryptionTaskInfo(fs, ref plainText))
                                        {
                                            string text = System.Text.Encoding.Unicode.GetString(plainText);
                                            string[] fields = text.Split(',');

                                            // Fewer than four fields throws
                                            // IndexOutOfRangeException, and the inner catch then
                                            // skips only this task.
                                            if (fields[3] == "YES")
                                            {
                                                taskOTB.Add(t.Name);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (fs != null)
                                        {
                                            fs.Dispose();
                                        }
                                    }
                                }
                                catch (Exception e) { e.ToString(); }
                            }    
                        }
                    }
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Lets a caller claim the busy flag directly; it returns true only if the flag was clear,
        /// so a caller that gets false must not start a backup.
        /// </summary>
        public bool setTaskStatus()
        {
            bool result = false;

            lock (thisLock)
            {
                if (isProcess == false)
                {
                    isProcess = true;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the name at the end unless it is already queued; duplicates are dropped.
        /// </summary>
        public void addTask(string taskName)
        {
            lock (thisLock)
            {
                int i = 0;
                for (; i < taskPool.Count; i++)
                {
                    if (taskPool[i] == taskName)
                        break;
                }
                if (i == taskPool.Count)
                    taskPool.Add(taskName);
            }
        }

        /// <summary>
        /// Call after the dispatched task finishes; calling it before clearTaskStatus keeps the
        /// timer from handing out the finished name again. On an empty queue RemoveAt throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void removeFirstTask()
        {
            lock (thisLock)
            {
                taskPool.RemoveAt(0);
            }
        }

        /// <summary>
        /// Frees the queue so the next name is dispatched on a following tick.
        /// </summary>
        public void clearTaskStatus()
        {
            lock (thisLock)
            {
                isProcess = false;
            }
        }

        /// <summary>
        /// Flags are only ever set here and never cleared, so a device found once stays polled.
        /// </summary>
        public void OTBdeviceCheck()
        {
            if (DLLAsmScanUSBPort())
                bAsmPHD = true;
            if (DLLJmiScanUSBPort())
                bJmiPHD = true;
        }

        /// <summary>
        /// Returns true when the library reports no error and at least one device, and then leaves
        /// the library loaded and the list open for DLLAsmOTB. Otherwise it closes and unloads
        /// again. Any exception, such as a missing DLL, yields false.
        /// </summary>
        private bool DLLAsmScanUSBPort()
        {
            try
            {
                AsmtUSBLib_Load();
                int ret = AsmtUSBLib_OpenDev(ref m_DevList);
                if (ret == ASMTUSB_NOERR && m_DevList.DevNums > 0)
                {
                    return true;
                }
                AsmtUSBLib_CloseDev(ref m_DevList);
                AsmtUSBLib_Unload();
                return false;
            }
            catch (Exception e) { e.ToString(); }
            return false;
        }

        /// <summary>
        /// Returns true only when the previous reading was ASM_OTB_ACTIVE and the current one is
        /// ASM_OTB_NORMAL. Readings 1, 0, 0, 1 give true only on the fourth poll, so holding the
        /// button triggers once.
        /// </summary>
        private bool DLLAsmOTB()
        {
            try
            {
                // Only the first device in m_DevList is read.
                nAsmRet = AsmtUSBLib_GetOTBStatus(m_DevList.Devs[0].m_hDevice);
                if (nAsmRet == ASM_OTB_NORMAL && nAsmPreRet == ASM_OTB_ACTIVE)
                {
                    nAsmPreRet = nAsmRet;
                    return true;
                }
                else
                {
                    nAsmPreRet = nAsmRet;
                    return false;
                }
            }
            catch (Exception e)
            {
                e.ToString();
                // After a failed read both values return to normal, so the next press must be seen
                // active again before it counts.
                nAsmPreRet = nAsmRet = ASM_OTB_NORMAL;
            }
            return false;
        }

        /// <summary>
        /// Checks only the first USB entry: true when the function query returns JMI_OTB_ACTIVE,
        /// bytes 4 and 5 match the expected values and byte 6 is 1.
        /// </summary>
        private bool DLLJmiScanUSBPort()
        {
            try
            {
                int ret = JMI_OTB_NORMAL;
                byte[] SuptFunc_Data = new byte[40];
                byte[] status = new byte[21];

                for (int i = 0; i < m_UsbIdList.Length; i++)
                {
                    // Each entry gets its 64-byte buffer before the call, so there is storage for
                    // the library to fill.
                    m_UsbIdList[i].instanceID = new byte[64];
                }
                int deviceCount = GetUsbIdList(m_UsbIdList, MAX_USB_DEVICE_NUM);
                // A count of zero or less means no device, and the method returns false.
                if (deviceCount > 0)
                {
                    ret = JMGetSuptFunctionEx(ref m_UsbIdList[0], SuptFunc_Data, SuptFunc_Data.Length);
                    if (ret == JMI_OTB_ACTIVE && SuptFunc_Data[4] == 0x4A && SuptFunc_Data[5] == 0x4D)
                    {
                        // Its result and the status buffer are not used afterwards.
                        JMGetFuncStatusEx(ref m_UsbIdList[0], status, status.Length);
                        if (SuptFunc_Data[6] == 1)
                        {
                            return true;
                        }
                        else                        
                        {
                            return false;
                        }                        
                    }
                }
            }
            catch(Exception e) { e.ToString(); }
            return false;
        }

        /// <summary>
        /// Polls the first device and returns true when byte 9 of the status goes from nonzero to
        /// 0; e.g. readings 1 then 0 give true, and 0 then 0 give false.
        /// </summary>
        private bool DLLJmiOTB()
        {
            try
            {
                byte[] status = new byte[19];

                nJmiRet = JMGetFuncStatus_SetupEx(ref m_UsbIdList[0], status, status.Length);

                // A result or status header that doesn't match leaves nJmiPreRet unchanged.
                if (nJmiRet == JMI_OTB_ACTIVE && status[2] == 0x4A && status[3] == 0x4D)
                {
                    if (nJmiPreRet != 0 && status[9] == 0)
                    {
                        nJmiPreRet = status[9];
                        return true;
                    }
                    else
                    {
                        nJmiPreRet = status[9];
                        return false;
                    }

                }
            }
            catch (Exception e)
            {
                e.ToString();
                // Resets the previous reading, so a press must be seen again before it counts.
                nJmiPreRet = 0;
            }
            return false;
        }
    }
}
