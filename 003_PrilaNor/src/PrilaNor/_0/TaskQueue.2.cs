/*
 * Runs a one-at-a-time queue of named backup tasks, driven by two Windows Forms timers that start
 * in the constructor. Every second the task timer hands the first name in taskPool to backupEvent
 * and marks the queue busy. The caller answers through removeFirstTask and clearTaskStatus, and
 * setTaskStatus lets it claim the busy flag directly. Every half second the second timer polls an
 * OTB status through one of two native libraries, on whichever device OTBdeviceCheck detected. On
 * a release edge it copies the names that checkTaskContent gathered in taskOTB into taskPool. All
 * shared lists and flags are guarded by thisLock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace PrilaNor._0
{
    public class TaskQueue
    {
        #region ASM Variable
        /// <summary>
        /// Sizes m_UsbIdList and is the buffer count passed to GetUsbIdList, so at most 256 JMI
        /// entries are read.
        /// </summary>
        private const int MAX_USB_DEVICE_NUM = 256;
        /// <summary>
        /// Current and previous ASM status readings; both start at 1 (ASM_OTB_NORMAL), so a first
        /// poll that reads normal does not count as a release.
        /// </summary>
        private int nAsmRet = 1, nAsmPreRet = 1;
        /// <summary>
        /// Filled by AsmtUSBLib_OpenDev in DLLAsmScanUSBPort and left open on success, so DLLAsmOTB
        /// can read the handle of Devs[0] on later ticks.
        /// </summary>
        private USBDevList_ m_DevList = new USBDevList_();
        
        /// <summary>
        /// Return code that AsmtUSBLib_OpenDev must give for the ASM scan to succeed.
        /// </summary>
        private int ASMTUSB_NOERR = 0;
        /// <summary>
        /// Status values from AsmtUSBLib_GetOTBStatus; DLLAsmOTB reports a press only on a change
        /// from ACTIVE (0) to NORMAL (1).
        /// </summary>
        private int ASM_OTB_NORMAL = 1;
        private int ASM_OTB_ACTIVE = 0;

        [DllImport("asmtusb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 AsmtUSBLib_OpenDev(ref USBDevList_ pDevList);
        [DllImport("asmtusb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 AsmtUSBLib_CloseDev(ref USBDevList_ pDevList);
        [DllImport("asmtusb.dll", SetLastError = true)]
        public static extern Int32 AsmtUSBLib_Load();
        [DllImport("asmtusb.dll")]
        public static extern Int32 AsmtUSBLib_Unload();
        [DllImport("asmtusb.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 AsmtUSBLib_GetOTBStatus(IntPtr Devs);
        #endregion

        #region JMI Variable
        /// <summary>
        /// Last return code of JMGetFuncStatus_SetupEx; nJmiPreRet instead keeps byte 9 of the
        /// previous status reply and starts at 0, so the first poll cannot trigger.
        /// </summary>
        private int nJmiRet = 0;
        private byte nJmiPreRet = 0;
        /// <summary>
        /// Struct array filled by GetUsbIdList; both JMI methods use only entry 0.
        /// </summary>
        private USB_ID[] m_UsbIdList = new USB_ID[MAX_USB_DEVICE_NUM];

        /// <summary>
        /// Used as expected return codes of the JMI calls: a return of 1 counts as success in both
        /// DLLJmiScanUSBPort and DLLJmiOTB.
        /// </summary>
        private int JMI_OTB_NORMAL = 0;
        private int JMI_OTB_ACTIVE = 1;

        [DllImport("JMUsbDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetUsbIdList([Out] USB_ID[] UsbIdList, int nBufferCount);

        [DllImport("JMUsbDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 JMGetSuptFunctionEx(ref USB_ID pUsbId, byte[] SuptFunc_Data, int Supt_Length);

        [DllImport("JMUsbDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 JMGetFuncStatus_SetupEx(ref USB_ID pUsbId, byte[] SuptFunc_Data, int Supt_Length);

        [DllImport("JMUsbDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 JMGetFuncStatusEx(ref USB_ID pUsbId, byte[] SuptFunc_Data, int Supt_Length);
        #endregion

        #region Device Variable
        /// <summary>
        /// Set only by OTBdeviceCheck and never cleared; each flag gates the status polling of its
        /// own library in OTBcheck_Tick.
        /// </summary>
        private bool bAsmPHD = false;
        private bool bJmiPHD = false;
        #endregion

        #region Bacukp Task Variable
        /// <summary>
        /// Called by timerTask_Tick with the name at taskPool[0] while thisLock is held, on the UI
        /// thread; because lock is re-entrant, the handler may call this class's public methods
        /// synchronously.
        /// </summary>
        public backupProcessFunction backupEvent;
        /// <summary>
        /// Busy flag, set when a task is dispatched or by setTaskStatus and cleared only by
        /// clearTaskStatus; until then no further task is dispatched.
        /// </summary>
        private bool isProcess = false;

        /// <summary>
        /// Pending task names with no duplicates; index 0 is the task being dispatched, and it
        /// stays there until removeFirstTask.
        /// </summary>
        public List<string> taskPool = new List<string>();
        /// <summary>
        /// Names rebuilt by checkTaskContent, which OTBcheck_Tick enqueues on each detected
        /// release.
        /// </summary>
        public List<string> taskOTB = new List<string>();

        /// <summary>
        /// Guards isProcess, taskPool and taskOTB; both timers tick on the UI thread, so the lock
        /// matters for callers on other threads.
        /// </summary>
        private object thisLock = new object();
        #endregion

        /// <summary>
        /// Windows Forms timers tick on the UI message loop, so the two handlers never run at the
        /// same time.
        /// </summary>
        private Timer timerTask = new Timer();
        private Timer OTBcheck = new Timer();

        /// <summary>
        /// Both timers start here; the OTB timer does nothing until OTBdeviceCheck has found a
        /// device.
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
        
        #region Private
        private void timerTask_Tick(object sender, EventArgs e)
        {
            lock (thisLock)
            {
                // The task is not removed here: if clearTaskStatus is called without
                // removeFirstTask, the same name is dispatched again on the next tick.
                if (!isProcess && taskPool.Count != 0 && backupEvent != null)
                {
                    isProcess = true;
                    backupEvent(taskPool[0]);
                }
            }
        }

        private void OTBcheck_Tick(object sender, EventArgs e)
        {
            int i, j;
            // Once the JMI check returns true, the || skips DLLAsmOTB for that tick, so nAsmPreRet
            // keeps its older value.
            lock (thisLock)
            {
                // The && short-circuits, so a vendor's status call is only made once
                // OTBdeviceCheck has found that vendor's device; both polling methods read device
                // index 0 only.
                if ((bJmiPHD && DLLJmiOTB()) || (bAsmPHD && DLLAsmOTB()))
                {
                    if (taskOTB.Count != 0)
                    {
                        for (i = 0; i < taskOTB.Count; i++)
                        {
                            // Linear search where j reaching taskPool.Count means the name is not
                            // yet queued. Example: pool {A} and taskOTB {A, B} give pool {A, B}.
                            for (j = 0; j < taskPool.Count; j++)
                            {
                                if (taskPool[j] == taskOTB[i])
                                    break;
                            }
                            if (j == taskPool.Count)
                                taskPool.Add(taskOTB[i]);
                        }
                    }
                }
            }
        }
        #endregion
        #region Public
        /// <summary>
        /// Rebuilds taskOTB from scheduler tasks created by "VelleNor" that have a matching "Task
        /// Info\&lt;name&gt;.bin" file whose fourth comma-separated field is "YES". Returns false
        /// if listing the scheduler tasks fails; taskOTB is cleared before that point, so it may be
        /// empty or partly filled.
        /// </summary>
        public bool checkTaskContent()
        {
            lock (thisLock)
            {
                // Runs before the try, so a missing Task Info folder throws out of this method and
                // leaves taskOTB unchanged.
                string[] tmpTaskFiles = Directory.GetFiles(Path.Combine(Application.StartupPath, "Task Info"));
                List<string> listTaskFiles = new List<string>(tmpTaskFiles);
                TaskScheduler.Scheduler scheduler = new TaskScheduler.Scheduler();

                string taskFile;
                bool hasRecord;
                int i;

                taskOTB.Clear();

                try
                {
                    foreach (TaskScheduler.Task t in scheduler.Tasks)
                    {
                        if (t.Creator.Equals("VelleNor"))
                        {
                            taskFile = Path.Combine(Application.StartupPath, "Task Info\\" + t.Name + ".bin");
                            hasRecord = false;

                            // Exact string comparison with the listed paths; a matched path is
                            // removed so it can match only one task.
                            for (i = 0; i < listTaskFiles.Count; i++)
                            {
                                if (listTaskFiles[i] == taskFile)
                                {
                                    listTaskFiles.RemoveAt(i);
                                    hasRecord = true;
                                    break;
                                }
                            }

                            if (hasRecord)
                            {
                                try
                                {
                                    using (FileStream inFs = new FileStream(taskFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                                    {
                                        byte[] sourceByte = null;

                                        if (PublicLibrary.decryptionTaskInfo(inFs, ref sourceByte))
                                        {
                                            string source = Encoding.Unicode.GetString(sourceByte);
                                            // The decrypted bytes are read as UTF-16 text; a
                                            // record with fewer than four fields throws on
                                            // taskInfors[3], and the inner catch skips that task.
                                            string[] taskInfors = source.Split(',');

                                            if (taskInfors[3] == "YES")
                                            {
                                                taskOTB.Add(t.Name);
                                            }
                                        }
                                    }
                                }
                                catch (Exception err)
                                {
                                    // A failure on one task file is dropped so the remaining tasks
                                    // are still checked.
                                    err.ToString();
                                }
                            }
                        }
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Lets a caller claim the busy flag itself; returns true only if the flag was free, and
        /// then blocks timerTask_Tick from dispatching until clearTaskStatus.
        /// </summary>
        public bool setTaskStatus()
        {
            bool result = false;

            lock (thisLock)
            {
                if (!isProcess)
                {
                    isProcess = true;
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the name only if it is not already queued; after the loop, i equals Count exactly
        /// when no match broke out.
        /// </summary>
        public void addTask(string taskName)
        {
            int i = 0;
            lock (thisLock)
            {
                for (i = 0; i < taskPool.Count; i++)
                {
                    if (taskPool[i] == taskName)
                        break;
                }

                if (i == taskPool.Count)
                    taskPool.Add(taskName);
            }
        }

        /// <summary>
        /// Must run while taskPool is non-empty, because RemoveAt(0) on an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void removeFirstTask()
        {
            lock (thisLock)
            {
                taskPool.RemoveAt(0);
            }
        }

        public void clearTaskStatus()
        {
            lock (thisLock)
            {
                isProcess = false;
            }
        }
        /// <summary>
        /// Scans ASM first and then JMI on every call; a failed scan leaves an earlier true flag in
        /// place.
        /// </summary>
        public void OTBdeviceCheck()
        {
            if (DLLAsmScanUSBPort()) bAsmPHD = true;
            if (DLLJmiScanUSBPort()) bJmiPHD = true;
        }
        #endregion

        #region Function for ASM
        private bool DLLAsmScanUSBPort()
        {
            try
            {
                // On success the library stays loaded and the device list open for DLLAsmOTB; only
                // the failure path closes and unloads.
                AsmtUSBLib_Load();
                int ret = AsmtUSBLib_OpenDev(ref m_DevList);
                if ((ret == ASMTUSB_NOERR) && (m_DevList.DevNums > 0))
                {
                    return true;
                }
                else
                {
                    AsmtUSBLib_CloseDev(ref m_DevList);
                    AsmtUSBLib_Unload();
                    return false;
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }

            return false;
        }

        /// <summary>
        /// Edge detector for the ASM status of device 0. Example: readings 1, 0, 1 return false,
        /// false, true, since only a change from 0 to 1 counts. An exception resets both readings
        /// to NORMAL, so a new 0 must be seen before the next trigger.
        /// </summary>
        private bool DLLAsmOTB()
        {
            try
            {
                nAsmRet = AsmtUSBLib_GetOTBStatus(m_DevList.Devs[0].m_hDevice);

                if (nAsmRet == ASM_OTB_NORMAL && nAsmPreRet == ASM_OTB_ACTIVE)
                {
                    nAsmPreRet = nAsmRet;
                    return true;
                }
                else
                {
                    nAsmPreRet = nAsmRet;
                }
                return false;
            }
            catch (Exception err)
            {
                err.ToString();
                nAsmPreRet = nAsmRet = ASM_OTB_NORMAL;
            }
            return false;
        }
        #endregion

        #region Fucntion for JMI
        private bool DLLJmiScanUSBPort()
        {
            try
            {
                int nRet = JMI_OTB_NORMAL;

                byte[] outbuffer = new byte[40];
                byte[] outbuffer2 = new byte[21];

                int nRequestLen = outbuffer.Length;
                int nRequestLen2 = outbuffer2.Length;

                // Each of the 256 entries gets a fresh 64-byte instanceID array before the list
                // call.
                for (int i = 0; i < m_UsbIdList.Length; i++)
                {
                    m_UsbIdList[i].instanceID = new byte[64];
                }

                int nDevCount = GetUsbIdList(m_UsbIdList, MAX_USB_DEVICE_NUM);

                if (nDevCount > 0)
                {
                    // Only the first listed device is queried. It counts only if the call returns
                    // 1 and bytes 4 and 5 of the 40-byte reply are 'J' and 'M'; the result is then
                    // whether byte 6 of that same reply equals 1.
                    nRet = JMGetSuptFunctionEx(ref m_UsbIdList[0], outbuffer, nRequestLen);

                    if (nRet == JMI_OTB_ACTIVE && outbuffer[4] == 'J' && outbuffer[5] == 'M')
                    {
                        JMGetFuncStatusEx(ref m_UsbIdList[0], outbuffer2, nRequestLen2);

                        if (outbuffer[6] == 1)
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
            catch (Exception err)
            {
                err.ToString();
            }

            return false;
        }

        /// <summary>
        /// Edge detector on byte 9 of a 19-byte status reply from entry 0, valid only when the call
        /// returns 1 and bytes 2 and 3 are 'J' and 'M'. Example: byte 9 readings 0, 1, 0 give
        /// false, false, true. A reply failing that check leaves nJmiPreRet unchanged, and an
        /// exception resets it to 0.
        /// </summary>
        private bool DLLJmiOTB()
        {
            try
            {
                byte[] outbuffer = new byte[19];
                int nRequestLen = outbuffer.Length;
                           
                nJmiRet = JMGetFuncStatus_SetupEx(ref m_UsbIdList[0], outbuffer, nRequestLen);

                if (nJmiRet == JMI_OTB_ACTIVE && outbuffer[2] == 'J' && outbuffer[3] == 'M')
                {
                    if (nJmiPreRet != 0 && outbuffer[9] == 0)
                    {
                        nJmiPreRet = outbuffer[9];
                        return true;
                    }
                    else
                    {
                        nJmiPreRet = outbuffer[9];
                    }
                }
            }
            catch(Exception err)
            {
                err.ToString();
                nJmiPreRet = 0;
            }
            return false;
        }
        #endregion
    }
}
