// Stand-in of the phone's device information: the memory figures of this machine and process.
namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public static long DeviceTotalMemory
        {
            get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        }

        public static long ApplicationCurrentMemoryUsage
        {
            get { return Environment.WorkingSet; }
        }

        public static long ApplicationMemoryUsageLimit
        {
            get { return DeviceTotalMemory; }
        }
    }
}
