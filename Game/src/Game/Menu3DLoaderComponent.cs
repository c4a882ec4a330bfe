using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Loads and shows the main menu's 3D models: weapons in a camo, merc skins (and portraits),
    /// currencies, weapon attachments, and the crates of the crates stage. A model is loaded
    /// disabled under the object given, named "weaponId_camoId", "Skin_mercId_skinId" or by its
    /// currency id ("_LowPoly" added for a low-poly copy), and waits for a switch to show it. It
    /// also plays the menu's animations (effects from templates) on the models and clears them.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/UI/Menu 3D Loader", false)]
    public class Menu3DLoaderComponent : Component
    {
        private class LoadedModel
        {
            public string Type;
            public GameObject GameObject;
        }

        /// <summary>{0}: weapon id, {1}: camo id.</summary>
        [Field]
        public string WeaponTemplate { get; set; } = "Templates/Weapons/{0}/{0}_{1}.tx";
        /// <summary>{0}: merc id, {1}: skin id.</summary>
        [Field]
        public string MercSkinTemplate { get; set; } = "Templates/Mercs/{0}/Skin_{1}.tx";
        [Field]
        public string CurrencyTemplate { get; set; } = "Templates/Currencies/{0}.tx";
        [Field]
        public string AttachmentTemplate { get; set; } = "Templates/Attachments/{0}.tx";
        /// <summary>The effect of a menu animation; {0}: the animation.</summary>
        [Field]
        public string AnimationTemplate { get; set; } = "Templates/Vfx/Menu/{0}.tx";
        [Field]
        public string LowPolySuffix { get; set; } = "_LowPoly";

        /// <summary>The crates of the crates stage, by crate id (their object's name).</summary>
        public Dictionary<string, GameObject> CratesLoaded { get; private set; }

        /// <summary>The crate the last switch showed.</summary>
        public string CurrentCrateId { get; private set; }

        private readonly Dictionary<string, LoadedModel> preloaded = new Dictionary<string, LoadedModel>();
        private readonly Dictionary<string, string> switchInfos = new Dictionary<string, string>();
        private readonly List<GameObject> lotteryAnimations = new List<GameObject>();
        private readonly List<GameObject> crateOpeningAnimations = new List<GameObject>();

        public override void OnStart()
        {
            base.OnStart();
            var cratesStage = GameObject.GetComponent<MainMenuComponent>()?.CratesStageGameObject;
            CratesLoaded = cratesStage == null ? new Dictionary<string, GameObject>()
                : cratesStage.AllComponents.OfType<CrateAnimatorComponent>().Select(x => x.GameObject).ToDictionary(x => x.Name);
        }

        public Task<GameObject> LoadWeaponModelAsync(string callback, Merc merc, GameObject parent, ExtraLoadArgs extraArgs, string camoId)
        {
            if (merc == null)
                return Task.FromResult<GameObject>(null);
            return LoadModelAsync(callback, "Weapon", merc.WeaponId + "_" + camoId, string.Format(WeaponTemplate, merc.WeaponId, camoId), parent, extraArgs);
        }

        public Task<GameObject> LoadMercSkinModelAsync(string callback, Merc merc, string skinId, GameObject parent, ExtraLoadArgs extraArgs)
        {
            if (merc == null)
                return Task.FromResult<GameObject>(null);
            return LoadModelAsync(callback, extraArgs.MercPortrait ? "MercPortrait" : "MercSkin", "Skin_" + merc.Id + "_" + skinId, string.Format(MercSkinTemplate, merc.Id, skinId), parent, extraArgs);
        }

        /// <summary>
        /// A merc's portrait: its skin model, whose low-poly copy (the one the shuffle shows) is
        /// named "Portrait_mercId_LowPoly".
        /// </summary>
        public Task<GameObject> LoadMercSkinModelAsync(string callback, string mercId, string skinId, GameObject parent, ExtraLoadArgs extraArgs)
        {
            return LoadModelAsync(callback, "MercPortrait", extraArgs.LowPoly ? "Portrait_" + mercId : "Skin_" + mercId + "_" + skinId, string.Format(MercSkinTemplate, mercId, skinId), parent, extraArgs);
        }

        public Task<GameObject> LoadCurrencyModelAsync(string callback, string currencyId, GameObject parent, ExtraLoadArgs extraArgs)
        {
            return LoadModelAsync(callback, "Currency", currencyId, string.Format(CurrencyTemplate, currencyId), parent, extraArgs);
        }

        private async Task<GameObject> LoadModelAsync(string callback, string type, string name, string template, GameObject parent, ExtraLoadArgs extraArgs)
        {
            if (extraArgs.LowPoly)
            {
                name += LowPolySuffix;
                template = template.Replace(".tx", LowPolySuffix + ".tx");
            }
            LoadedModel model;
            if (!preloaded.TryGetValue(name, out model))
            {
                var go = await parent.AddGameObjectFromFileAsync(template, name, null, null, extraArgs.Visible ? CreateOptions.None : CreateOptions.Disabled, World.LevelCancellationToken);
                go.LocalPosition = extraArgs.Position;
                go.LocalRotation = Quaternion.FromEulerDeg(extraArgs.Rotation);
                go.LocalScale = extraArgs.Scale;
                preloaded[name] = model = new LoadedModel { Type = type, GameObject = go };
                if (!string.IsNullOrEmpty(extraArgs.AnimationType))
                    TriggerAnimation(extraArgs.AnimationType, go, null, true);
            }
            DispatchCallback(callback);
            return model.GameObject;
        }

        public bool IsWeaponLoaded(string name) { return IsLoaded("Weapon", name); }
        public bool IsMercSkinLoaded(string name) { return IsLoaded("MercSkin", name); }
        public bool IsMercPortraitLoaded(string name) { return IsLoaded("MercPortrait", name); }
        public bool IsCurrencyLoaded(string name) { return IsLoaded("Currency", name); }

        public void UnloadAllPreloadedWeapons() { Unload("Weapon"); }
        public void UnloadAllPreloadedMercSkins() { Unload("MercSkin"); }
        public void UnloadAllPreloadedMercPortraits() { Unload("MercPortrait"); }
        public void UnloadAllPreloadedCurrencies() { Unload("Currency"); }

        /// <summary>
        /// Shows the model targetObjectId: a preloaded model when fromAsync (the last one shown of
        /// its type is hidden), otherwise a crate of the crates stage. Then cuts to refCameraName,
        /// plays animationType in animationColor, and sends callback to the UI.
        /// </summary>
        public void SwitchModel(string objectType, string refCameraName, string animationType, string animationColor, bool fromAsync, string targetObjectId, string callback)
        {
            GameObject target = null;
            if (objectType == "Crate")
            {
                if (CratesLoaded.TryGetValue(targetObjectId ?? "", out target))
                    CurrentCrateId = targetObjectId;
            }
            else if (fromAsync)
            {
                target = GetModel(objectType, targetObjectId);
                string previous;
                if (target != null && switchInfos.TryGetValue(objectType, out previous) && previous != targetObjectId)
                    GetModel(objectType, previous)?.SetEnabled(false);
            }
            if (target == null)
            {
                Log.Warning("No " + objectType + " model " + targetObjectId + " to show");
                return;
            }
            switchInfos[objectType] = targetObjectId;
            target.SetEnabled(true);
            if (!string.IsNullOrEmpty(refCameraName))
                GameObject.GetComponent<MenuCamerasComponent>()?.MoveToCamera(null, refCameraName);
            TriggerAnimation(animationType, target, animationColor, fromAsync);
            DispatchCallback(callback);
        }

        /// <summary>Hides the model shown before (of its own type) and shows the next one, as a switch does.</summary>
        public void MultiTypedSwitchModel(string callback, string previousType, string objectType, string previousObjectId, string objectId, string previousRefCamera, string refCameraName, string animationType, string animationColor)
        {
            if (!string.IsNullOrEmpty(previousObjectId))
                GetModel(previousType, previousObjectId)?.SetEnabled(false);
            SwitchModel(objectType, previousRefCamera == refCameraName ? null : refCameraName, animationType, animationColor, true, objectId, callback);
        }

        /// <summary>Forgets which model of each type a switch showed last.</summary>
        public void ClearSwitchInfos()
        {
            switchInfos.Clear();
        }

        /// <summary>Adds (or finds) the attachment on the weapon shown, shows or hides it, and plays animationType on it.</summary>
        public void LoadAttachmentModel(string callback, string attachmentId, bool isEnabled, string animationType)
        {
            string weaponId;
            var weapon = switchInfos.TryGetValue("Weapon", out weaponId) ? GetModel("Weapon", weaponId) : null;
            if (weapon == null)
                return;
            var attachment = weapon.GetChildByName(attachmentId) ?? weapon.AddGameObjectFromFile(string.Format(AttachmentTemplate, attachmentId), attachmentId);
            attachment.SetEnabled(isEnabled);
            TriggerAnimation(animationType, attachment, null, false);
            DispatchCallback(callback);
        }

        /// <summary>
        /// Plays the menu animation animName (its effect tinted with color, "#RRGGBB") on target.
        /// Animations on a crate belong to the crate opening; the others to the lottery.
        /// </summary>
        public void TriggerAnimation(string animName, GameObject target, string color, bool fromAsync)
        {
            if (string.IsNullOrEmpty(animName) || target == null)
                return;
            var animation = target.AddGameObjectFromFile(string.Format(AnimationTemplate, animName));
            if (!string.IsNullOrEmpty(color))
            {
                foreach (var material in animation.AllComponents.OfType<IMaterialProvider>().SelectMany(x => x.Materials))
                    material.GetParameter("MainTint").SetValue(Color32.ParseHex(color));
            }
            (CratesLoaded.ContainsValue(target) ? crateOpeningAnimations : lotteryAnimations).Add(animation);
        }

        public void ClearLotteryAnimations()
        {
            Clear(lotteryAnimations);
        }

        public void ClearCrateOpeningAnimations()
        {
            Clear(crateOpeningAnimations);
        }

        /// <summary>The colour ("#RRGGBB") of a rarity, from the meta-game's rarity table.</summary>
        public string GetColorFromRarity(string rarity)
        {
            var profile = World.GetProfileComponent();
            return World.GetMetaGame()?.GetComponent<MetagameComponent>()?.GetRaritySpecs(profile)[rarity]?.Color;
        }

        /// <summary>The colour ("#RRGGBB") of a crate's rarity.</summary>
        public string GetCrateColor(string crateId)
        {
            var profile = World.GetProfileComponent();
            return World.GetMetaGame()?.GetComponent<CratesInventoryComponent>()?.GetCrateRarityColor(crateId, profile);
        }

        private GameObject GetModel(string type, string name)
        {
            LoadedModel model;
            // A portrait is the merc's skin model, loaded for a portrait reward: it shows as a skin.
            // A currency is asked for by its own type too (the shuffle's "SoftCurrency").
            return preloaded.TryGetValue(name ?? "", out model) && (model.Type == type || type == "MercSkin" && model.Type == "MercPortrait" || model.Type == "Currency" && type.Contains("Currency")) ? model.GameObject : null;
        }

        private bool IsLoaded(string type, string name)
        {
            return GetModel(type, name) != null;
        }

        private void Unload(string type)
        {
            foreach (var entry in preloaded.Where(x => x.Value.Type == type).ToList())
            {
                entry.Value.GameObject.Destroy();
                preloaded.Remove(entry.Key);
            }
        }

        private static void Clear(List<GameObject> animations)
        {
            foreach (var animation in animations)
                animation.Destroy();
            animations.Clear();
        }

        private void DispatchCallback(string callback)
        {
            if (!string.IsNullOrEmpty(callback))
                World.GetUI()?.DispatchEvent(callback);
        }
    }
}
