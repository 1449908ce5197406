using System.Text;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Quavilor.GaldaRio.WPF.Controls
{
    /// <summary>
    /// Represents UI Automation of the <seealso cref="TextField"/> control.
    /// </summary>
    internal class TextFieldAutomationPeer : TextBoxAutomationPeer, IValueProvider
    {
        /// <summary>
        /// Initializes a new instance of the <seealso cref="TextFieldAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The <seealso cref="TextField"/> associated with this peer.</param>
        public TextFieldAutomationPeer(TextField owner)
            : base(owner)
        {
        }

        /// <inheritdoc/>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer supplies the Value pattern itself; all other patterns
            // are resolved by the base peer.
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        private string CreateNarratorMessage()
        {
            TextField tf = this.Owner as TextField;

            if(tf == null)
            {
                // Gives an empty description when the owner is not a TextField.
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            string delimiter = ",";

            // Error message takes precedence
            if (!string.IsNullOrEmpty(tf.ErrorMessage))
            {
                // An error message replaces the header, text and hint entirely.
                return tf.ErrorMessage;
            }

            // Append header
            string part = tf.Header;
            if (!string.IsNullOrEmpty(part))
            {
                sb.Append(part);
                sb.Append(delimiter);
            }

            // Append text
            part = tf.Text;
            if (!string.IsNullOrEmpty(part))
            {
                sb.Append(part);
                // Each part ends with the comma delimiter, so a field with header "Name" and text
                // "Ann" gives "Name,Ann,".
                sb.Append(delimiter);

                string selected = tf.SelectedText;
                // The "selected" cue is added only when the selection covers the whole text; a
                // partial selection adds nothing.
                if (string.Equals(part, selected) && part.Length == selected.Length)
                {
                    sb.Append(LangResources.Resource.IDS_ACCS_OPT_SELECTED_TTS);
                }
            }
            else
            {
                // Append Hint/Placeholder
                part = tf.PlaceholderText;
                if (!string.IsNullOrEmpty(part))
                {
                    sb.Append(tf.PlaceholderText);
                    sb.Append(delimiter);
                }
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Screen readers read this spoken description, not the raw field text, as the control's
        /// value; it is rebuilt on every read, so it follows the field's current state.
        /// </summary>
        public string Value => this.CreateNarratorMessage();
    }
}
