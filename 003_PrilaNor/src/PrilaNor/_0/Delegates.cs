/*
 * Delegate types for device status messages and backup requests; SettingForm stores a
 * backupProcessFunction in TaskQueue.backupEvent.
 */
namespace PrilaNor._0
{
    public delegate void DeviceStatusCallback(object msg);

    public delegate void backupProcessFunction(string taskName);
}
