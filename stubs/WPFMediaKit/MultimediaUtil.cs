// Stand-in for WPFMediaKit's MultimediaUtil (WPFMediaKit.DirectShow.Controls): lists the video input devices.
// No package registry serves WPFMediaKit; this stand-in has one camera.
using WPFMediaKit.DirectShow.Interop;

namespace WPFMediaKit.DirectShow.Controls
{
    public static class MultimediaUtil
    {
        public static DsDevice[] VideoInputDevices
        {
            get { return new[] { new DsDevice("Kipicam stand-in camera", @"@device:pnp:\\?\stand-in#camera") }; }
        }
    }
}
