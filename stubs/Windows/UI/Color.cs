// Stand-in for the Windows Runtime struct Windows.UI.Color: an ARGB colour of four bytes whose
// text form is "#AARRGGBB", as Windows gives it.
namespace Windows.UI
{
    public struct Color
    {
        public byte A { get; private set; }
        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }
}
