// Stand-in for the Ixtarex engine's 2D sprites (not the engine's source): nothing is drawn. A
// sprite keeps its texture, size and position; a resize or a move runs over the given duration,
// and each request writes one log line ("sprite: <object> ...").
using System.Collections.Generic;

namespace Ixtarex.Engine
{
    public class SpriteComponent : Component, IMaterialProvider
    {
        private Material material;
        private Vector2 sizeFrom, sizeTo;
        private Vector3 positionFrom, positionTo;
        private float sizeProgress = 1f, sizeDuration, positionProgress = 1f, positionDuration;

        public string Texture { get; private set; }
        public Vector2 Size { get; set; } = Vector2.One;

        public IEnumerable<Material> Materials
        {
            get { yield return material ?? (material = new Material(GameObject?.Name)); }
        }

        public void SetTexture(string texture)
        {
            Texture = texture;
            Log.Info("sprite: " + GameObject?.Name + " texture " + texture);
        }

        /// <summary>Resizes the sprite to size over duration seconds (at once for 0).</summary>
        public void ResizeTo(Vector2 size, float duration)
        {
            sizeFrom = Size;
            sizeTo = size;
            sizeDuration = duration;
            sizeProgress = 0f;
            Log.Info("sprite: " + GameObject?.Name + " size " + size + " in " + duration + "s");
            Advance(0f);
        }

        /// <summary>Moves the sprite's object to localPosition over duration seconds (at once for 0).</summary>
        public void MoveTo(Vector3 localPosition, float duration)
        {
            positionFrom = GameObject.LocalPosition;
            positionTo = localPosition;
            positionDuration = duration;
            positionProgress = 0f;
            Log.Info("sprite: " + GameObject?.Name + " position " + localPosition + " in " + duration + "s");
            Advance(0f);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            Advance(World.DeltaTime.Seconds);
        }

        private void Advance(float dt)
        {
            if (sizeProgress < 1f)
            {
                sizeProgress = sizeDuration > 0f ? GameMath.Clamp01(sizeProgress + dt / sizeDuration) : 1f;
                Size = sizeFrom + (sizeTo - sizeFrom) * sizeProgress;
            }
            if (positionProgress < 1f)
            {
                positionProgress = positionDuration > 0f ? GameMath.Clamp01(positionProgress + dt / positionDuration) : 1f;
                GameObject.LocalPosition = Vector3.Lerp(positionFrom, positionTo, positionProgress);
            }
        }
    }
}
