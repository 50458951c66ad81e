// Stands in for Xamarin.Essentials.DeviceInfo: the model of the device the program runs on.
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model { get; } = RuntimeInformation.OSDescription;
    }
}
