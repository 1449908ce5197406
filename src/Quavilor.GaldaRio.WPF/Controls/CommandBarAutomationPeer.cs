/*
 * Supplies the CommandBar's accessibility name, help text and localized control type. When no name
 * is given, the localized control-type string from the language resources is used as the name.
 */
using System.Windows.Automation.Peers;

namespace Quavilor.GaldaRio.WPF.Controls
{
    internal class CommandBarAutomationPeer : FrameworkElementAutomationPeer
    {
        private string _name = string.Empty;
        private string _helpText = string.Empty;

        public CommandBarAutomationPeer(CommandBar owner, string name, string helpText) : base(owner)
        {
            _name = !string.IsNullOrEmpty(name) ? name : GetLocalizedControlTypeCore();
            _helpText = helpText;
        }

        protected override string GetNameCore()
        {
            return _name;
        }

        protected override string GetHelpTextCore()
        {
            return _helpText;
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return LangResources.Resource.PC_ACCS_TBOPT_APP_BAR;
        }
    }
}
