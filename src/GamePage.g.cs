// What the XAML build step generates from GamePage.xaml; no XAML compiler runs here, so it is kept
// by hand.
using System;
using System.Windows;
using Microsoft.Advertising.Mobile.UI;

namespace Chapayev
{
    public partial class GamePage
    {
        internal AdControl adControl1;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Chapayev;component/GamePage.xaml", UriKind.Relative));
            adControl1 = (AdControl)FindName("adControl1");
        }
    }
}
