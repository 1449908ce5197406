/*
 * A button automation peer whose only change is the localized control type, read from a Resource
 * string instead of the button default.
 */
using Quavilor.GaldaRio.WPF.LangResources;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Quavilor.GaldaRio.WPF.Controls
{
    class HyperlinkButtonAutomationPeer : ButtonAutomationPeer
    {
        public HyperlinkButtonAutomationPeer(Button owner) : base(owner)
        {
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return Resource.DREAM_ACCS_TBOPT_LINK;
        }
    }
}
