/*
 * Two slider variants, Type1 and Type2. Type1 is the default.
 */
namespace Quavilor.GaldaRio.WPF.Controls
{
    public enum SliderType
    {
        Type1,
        Type2,
    }
}
