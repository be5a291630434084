// Stand-in for PanelControl's VideoPanelControl: a plain Windows Forms panel whose Handle the video SDK draws into.
using System.Windows.Forms;

namespace PanelControl
{
    public class VideoPanelControl : Panel
    {
    }
}
