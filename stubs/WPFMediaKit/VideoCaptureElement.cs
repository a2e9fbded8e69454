// Stand-in for WPFMediaKit's VideoCaptureElement (WPFMediaKit.DirectShow.Controls): the WPF element that shows
// the picture of a camera. No package registry serves WPFMediaKit; this stand-in shows a blank picture.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFMediaKit.DirectShow.Interop;

namespace WPFMediaKit.DirectShow.Controls
{
    public class VideoCaptureElement : Image
    {
        public static readonly DependencyProperty VideoCaptureDeviceProperty =
            DependencyProperty.Register("VideoCaptureDevice", typeof(DsDevice), typeof(VideoCaptureElement));

        public VideoCaptureElement()
        {
            this.Source = BitmapSource.Create(4, 3, 96, 96, PixelFormats.Gray8, null, new byte[12], 4);
        }

        public DsDevice VideoCaptureDevice
        {
            get { return (DsDevice)this.GetValue(VideoCaptureDeviceProperty); }
            set { this.SetValue(VideoCaptureDeviceProperty, value); }
        }

        public int DesiredPixelWidth { get; set; }
    }
}
