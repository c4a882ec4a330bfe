using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The menu's 2D background: its set of screens (textures of the picture), the picture's and
    /// the smoke's fades, and timed moves and resizes of its sprites, which remember their first
    /// position and size for a reset.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/UI/Menu Background Manager", false)]
    public class MenuBackgroundManagerComponent : Component
    {
        [Field]
        public string PictureName { get; set; } = "Picture";
        [Field]
        public string SmokeName { get; set; } = "Smoke";
        /// <summary>The picture's texture for a screen; {0} is the screen.</summary>
        [Field]
        public string ScreenTexture { get; set; } = "Textures/Menu/Background_{0}.png";

        /// <summary>The screen the background shows ("plain" at first).</summary>
        public string CurrentBackGroungSet { get; private set; } = "plain";

        private readonly Dictionary<string, Vector2> initialSizes = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector3> initialPositions = new Dictionary<string, Vector3>();

        public FadeComponent GetBGFadeComponent()
        {
            return GetAsset(PictureName)?.GetComponent<FadeComponent>();
        }

        public FadeComponent GetSmokeFadeComponent()
        {
            return GetAsset(SmokeName)?.GetComponent<FadeComponent>();
        }

        /// <summary>Shows screen on the picture, fading it in over duration; then sends callback to the UI.</summary>
        public void NativeChangeBackgroundSmoothly(string callback, string screen, float duration)
        {
            CurrentBackGroungSet = screen;
            GetAsset(PictureName)?.GetComponent<SpriteComponent>()?.SetTexture(string.Format(ScreenTexture, screen));
            var fade = GetBGFadeComponent();
            fade?.FadeTo(0f, 0f);
            fade?.ResetFade(duration);
            if (!string.IsNullOrEmpty(callback))
                World.GetUI()?.DispatchEvent(callback);
        }

        public void NativeChangeSpriteSize(string asset, float duration, Vector2 size)
        {
            var sprite = GetAsset(asset)?.GetComponent<SpriteComponent>();
            if (sprite == null)
                return;
            if (!initialSizes.ContainsKey(asset))
                initialSizes[asset] = sprite.Size;
            sprite.ResizeTo(size, duration);
        }

        public void NativeResetChangeSpriteSize(string asset, float duration)
        {
            Vector2 size;
            if (initialSizes.TryGetValue(asset, out size))
                GetAsset(asset)?.GetComponent<SpriteComponent>()?.ResizeTo(size, duration);
        }

        /// <summary>Moves the sprite by movement, or to movement when isEndPosition, over duration.</summary>
        public void NativeMovePicture(string asset, float duration, Vector3 movement, bool isEndPosition)
        {
            var go = GetAsset(asset);
            var sprite = go?.GetComponent<SpriteComponent>();
            if (sprite == null)
                return;
            if (!initialPositions.ContainsKey(asset))
                initialPositions[asset] = go.LocalPosition;
            sprite.MoveTo(isEndPosition ? movement : go.LocalPosition + movement, duration);
        }

        public void NativeResetPicturePosition(string asset, float duration)
        {
            Vector3 position;
            if (initialPositions.TryGetValue(asset, out position))
                GetAsset(asset)?.GetComponent<SpriteComponent>()?.MoveTo(position, duration);
        }

        public void NativeToggleSmoke(bool toggle)
        {
            GetAsset(SmokeName)?.SetEnabled(toggle);
        }

        private GameObject GetAsset(string name)
        {
            return GameObject.GetComponent<MainMenuComponent>()?.BackgroundStageGameObject?.GetChildByName(name);
        }
    }
}
