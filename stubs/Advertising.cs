// Stand-in for the phone's ad control (Microsoft.Advertising.Mobile.UI): it holds the properties that
// GamePage.xaml sets and shows no ads.
using System.Windows;

namespace Microsoft.Advertising.Mobile.UI
{
    public class AdControl : FrameworkElement
    {
        public string ApplicationId { get; set; }
        public string AdUnitId { get; set; }
    }
}
