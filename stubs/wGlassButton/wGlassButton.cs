// Stand-in for the wGlassButton control (a glass-styled WPF button). No package registry serves it; this
// stand-in is a plain WPF Button.
using System.Windows.Controls;

namespace wGlassButton
{
    public class wGlassButton : Button
    {
    }
}
