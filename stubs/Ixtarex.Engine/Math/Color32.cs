// Stand-in for the Ixtarex engine's Color32 (not the engine's source): a colour in 8-bit channels.
namespace Ixtarex.Engine
{
    public struct Color32
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color32(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly Color32 White = new Color32(255, 255, 255);
        public static readonly Color32 Red = new Color32(255, 0, 0);
        public static readonly Color32 Green = new Color32(0, 255, 0);
        public static readonly Color32 Blue = new Color32(0, 0, 255);
        public static readonly Color32 Silver = new Color32(192, 192, 192);

        /// <summary>A colour written "#RRGGBB" or "#RRGGBBAA".</summary>
        public static Color32 ParseHex(string hex)
        {
            var digits = hex.TrimStart('#');
            var value = System.Convert.ToUInt32(digits, 16);
            if (digits.Length == 6)
                value = (value << 8) | 0xFF;
            else if (digits.Length != 8)
                throw new System.FormatException("'" + hex + "' is no #RRGGBB colour");
            return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        public override string ToString()
        {
            return "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2") + (A != 255 ? A.ToString("X2") : "");
        }
    }
}
