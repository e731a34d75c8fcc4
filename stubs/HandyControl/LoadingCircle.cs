// Stand-in for HandyControl's LoadingCircle (the HandyControl library is not served here): an
// indeterminate progress bar that shows the control is busy.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class LoadingCircle : ProgressBar
    {
        public LoadingCircle()
        {
            IsIndeterminate = true;
        }
    }
}
