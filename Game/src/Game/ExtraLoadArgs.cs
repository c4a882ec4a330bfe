using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// How the menu's 3D loader places and names a model it loads: local scale, position and
    /// rotation (Euler degrees), the tags it is grouped under, and whether it is the low-poly copy
    /// (named with a "_LowPoly" suffix), a merc portrait, a merc skin, or the high-poly model.
    /// </summary>
    public class ExtraLoadArgs
    {
        public ExtraLoadArgs(Vector3 scale, Vector3 position, Vector3 rotation, List<string> tags, bool lowPoly, bool visible, bool mercPortrait, bool mercSkin, bool highPoly, string animationType)
        {
            Scale = scale;
            Position = position;
            Rotation = rotation;
            Tags = tags;
            LowPoly = lowPoly;
            Visible = visible;
            MercPortrait = mercPortrait;
            MercSkin = mercSkin;
            HighPoly = highPoly;
            AnimationType = animationType;
        }

        public Vector3 Scale { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public List<string> Tags { get; private set; }
        public bool LowPoly { get; private set; }
        /// <summary>Shown as soon as loaded; otherwise it waits, disabled, for a switch.</summary>
        public bool Visible { get; private set; }
        public bool MercPortrait { get; private set; }
        public bool MercSkin { get; private set; }
        public bool HighPoly { get; private set; }
        /// <summary>Animation played on the model once loaded, or null.</summary>
        public string AnimationType { get; private set; }
    }
}
