/*
 * Declares a button type that adds nothing to ButtonBase.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public class DeleteButton : ButtonBase
    {
        public DeleteButton()
        {
        }
    }
}
