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
    }
}
