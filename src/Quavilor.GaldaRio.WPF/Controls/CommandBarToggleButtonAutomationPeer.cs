using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using Acc = Quavilor.GaldaRio.WPF.LangResources;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Automation peer for <see cref="CommandBarToggleButton"/>
    /// </summary>
    internal class CommandBarToggleButtonAutomationPeer
        : ToggleButtonAutomationPeer
    {
        private string _name = string.Empty;
        private string _helpText = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBarToggleButtonAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="name">AccessibilityHelper.Name value</param>
        /// <param name="helpText">AccessibilityHelper.HelpText value</param>
		public CommandBarToggleButtonAutomationPeer(ToggleButton owner, string name, string helpText) : base(owner)
        {
            // An empty or null automation name falls back to the localized control type, so screen
            // readers always have some name to announce.
            _name = (!string.IsNullOrEmpty(name) ? name : GetLocalizedControlTypeCore());
            _helpText = helpText;
        }

        /// <inheritdoc/>
        protected override string GetNameCore()
        {
            return _name;
        }

        /// <inheritdoc/>
        protected override string GetHelpTextCore()
        {
            return _helpText;
        }

        /// <inheritdoc/>
        protected override string GetLocalizedControlTypeCore()
        {
            // Localized string describing this control type, also used as the fallback name.
            return Acc.Resource.PC_ACCS_TBOPT_APP_BAR_TOGGLE_BUTTON;
        }
    }
}
