/*
 * A button that opens NavigateUri through the Windows Runtime launcher when clicked and reports
 * itself to UI automation through HyperlinkButtonAutomationPeer. A null address does nothing, and
 * errors during the launch are ignored.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Quavilor.GaldaRio.WPF.Controls
{
    public class HyperlinkButton : ButtonBase
    {
        public static readonly DependencyProperty IsTextScaleFactorEnabledProperty =
            DependencyProperty.Register(nameof(IsTextScaleFactorEnabled), typeof(bool), typeof(HyperlinkButton), new PropertyMetadata(true));

        public static readonly DependencyProperty NavigateUriProperty =
            DependencyProperty.Register(nameof(NavigateUri), typeof(Uri), typeof(HyperlinkButton), new PropertyMetadata(null));

        private HyperlinkButtonAutomationPeer _hyperlinkButtonAutomationPeer;

        public HyperlinkButton()
        {
            Click += HyperlinkButton_Click;
        }

        public bool IsTextScaleFactorEnabled
        {
            get => (bool)GetValue(IsTextScaleFactorEnabledProperty);
            set => SetValue(IsTextScaleFactorEnabledProperty, value);
        }

        public Uri NavigateUri
        {
            get => (Uri)GetValue(NavigateUriProperty);
            set => SetValue(NavigateUriProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is created on the first request, and that same instance is returned
            // afterwards.
            if (_hyperlinkButtonAutomationPeer == null)
            {
                _hyperlinkButtonAutomationPeer = new HyperlinkButtonAutomationPeer(this);
            }

            return _hyperlinkButtonAutomationPeer;
        }

        #region EventHanlder

        /// <summary>
        /// As an async void event handler, the click returns at the first await; exceptions are
        /// caught inside because no caller exists to observe them.
        /// </summary>
        private async void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigateUri == null)
            {
                return;
            }

            try
            {
                // Only absolute, well-formed addresses are launched. Relative or malformed values
                // do nothing. The address is checked as written, since ToString unescapes it.
                if (Uri.IsWellFormedUriString(NavigateUri.OriginalString, UriKind.Absolute))
                {
                    await Windows.System.Launcher.LaunchUriAsync(NavigateUri);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
