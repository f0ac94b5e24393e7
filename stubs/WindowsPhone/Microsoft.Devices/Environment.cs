// Stand-in of the phone's device kind: a real device unless the host says it runs in the emulator.
namespace Microsoft.Devices
{
    public enum DeviceType
    {
        Device,
        Emulator
    }

    public static class Environment
    {
        public static DeviceType DeviceType { get; set; }
    }
}
