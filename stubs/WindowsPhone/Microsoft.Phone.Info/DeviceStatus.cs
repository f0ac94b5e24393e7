// Stand-in of the phone's device information: the memory of this machine.
namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public static long DeviceTotalMemory
        {
            get { return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes; }
        }
    }
}
