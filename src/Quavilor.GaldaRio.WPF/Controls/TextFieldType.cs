/*
 * Text field variants: normal or single list.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum TextFieldType
    {
        Normal,
        SingleList,
    }
}
