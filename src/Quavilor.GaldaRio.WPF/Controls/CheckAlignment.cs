/*
 * Side on which a check is aligned: left or right.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum CheckAlignment
    {
        Left,
        Right
    }
}
