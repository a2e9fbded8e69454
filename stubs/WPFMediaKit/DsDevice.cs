// Stand-in for WPFMediaKit's DirectShow device (WPFMediaKit.DirectShow.Interop.DsDevice): a camera named by its
// name and its device path. No package registry serves WPFMediaKit; this keeps only what Kipicam uses.
namespace WPFMediaKit.DirectShow.Interop
{
    public class DsDevice
    {
        public DsDevice(string name, string devicePath)
        {
            this.Name = name;
            this.DevicePath = devicePath;
        }

        public string Name { get; private set; }

        public string DevicePath { get; private set; }
    }
}
