/*
 * Holds the template file paths for the crate visual effects and turns them into effects through
 * the inherited helper methods. Each verb passes one template and a fixed color to the inherited
 * Initialize, and PlayOut calls the inherited FadeOutEffect. On creation the five TypeA templates
 * are copied into RecipeCrateOpening in a fixed order, B to F.
 */
namespace Game
{
    using Ixtarex.Aspects;
    using Ixtarex.Engine;
    using Ixtarex.OnlinePlatform.Shared;
    using Ixtarex.Util;
    using System.Collections.Generic;

    [ComponentAttribute("Game Specific/MetaGame/Assets Crates VFX", false)]
    [KeepInHeadlessMode(false)]
    public class AssetsCratesVfxComponent : AssetsVfxHelperComponent, IFastAccess
    {
        /// <summary>
        /// The paths are editable in the component editor, and each one falls back to the default
        /// assigned here.
        /// </summary>
        [FileName("All", "*.*")]
        public string TemplateCrateClosed { get; set; } = "Templates/Vfx/Lottery/CrateExplosionVFX.tx";

        [FileName("All", "*.*")]
        public string TemplateCrateTimerLaunched { get; set; } = "Templates/Vfx/Abilities/AugmentedRealityTag.tx";

        [FileName("All", "*.*")]
        public string TemplateCrateTimerFinished { get; set; } = "Templates/Vfx/Lottery/LotteryWheelExplosionVFX.tx";

        [FileName("All", "*.*")]
        public string TemplateCrateOpening { get; set; } = "Templates/Vfx/Crates/CrateExplosionVFX.tx";

        /// <summary>
        /// TemplateTypeA_B through TemplateTypeA_F are read only in OnCreate, where they are copied
        /// into RecipeCrateOpening.
        /// </summary>
        [FileName("All", "*.*")]
        public string TemplateTypeA_B { get; set; } = "Templates/Vfx/Crates/Crate_hexagon_blast.tx";

        [FileName("All", "*.*")]
        public string TemplateTypeA_C { get; set; } = "Templates/Vfx/Crates/Crate_glow_aftermath.tx";

        [FileName("All", "*.*")]
        public string TemplateTypeA_D { get; set; } = "Templates/Vfx/Crates/Crate_dustscreenglow.tx";

        [FileName("All", "*.*")]
        public string TemplateTypeA_E { get; set; } = "Templates/Vfx/Crates/Crate_sparks_blast.tx";

        [FileName("All", "*.*")]
        public string TemplateTypeA_F { get; set; } = "Templates/Vfx/Crates/Crate_plasma_blast.tx";

        /// <summary>
        /// The list is built in OnCreate and holds the template strings as they were at that
        /// moment, so later changes to the TypeA properties do not reach it.
        /// </summary>
        public List<string> RecipeCrateOpening;

        protected override void OnCreate()
        {
            // Base creation runs first, and only then is the list filled.
            base.OnCreate();

            // A new list replaces any earlier one, so the list holds five entries after each
            // creation and never grows past that.
            this.RecipeCrateOpening = new List<string>();
            this.RecipeCrateOpening.Add(TemplateTypeA_B);
            this.RecipeCrateOpening.Add(TemplateTypeA_C);
            this.RecipeCrateOpening.Add(TemplateTypeA_D);
            this.RecipeCrateOpening.Add(TemplateTypeA_E);
            this.RecipeCrateOpening.Add(TemplateTypeA_F);
        }

        /// <summary>
        /// Create  Closed VFX of crates
        /// </summary>
        [Verb]
        public void InitClosed()
        {
            // The closed state and the timer-launched state both use Color32.Blue.
            Initialize(this.TemplateCrateClosed, Color32.Blue);
        }

        /// <summary>
        /// Create Timer Launched VFX of crates
        /// </summary>
        [Verb]
        public void InitTimer()
        {
            Initialize(this.TemplateCrateTimerLaunched, Color32.Blue);
        }

        /// <summary>
        /// Create Timer Finished VFX of crates
        /// </summary>
        [Verb]
        public void InitEndTimer()
        {
            // The timer-finished and opening effects share this same hex color, which is parsed on
            // each call.
            Initialize(this.TemplateCrateTimerFinished, Color32.ParseHex("#137A90"));
        }

        /// <summary>
        /// Create Opening VFX of crates
        /// </summary>
        [Verb]
        public void InitOpening()
        {
            Initialize(this.TemplateCrateOpening, Color32.ParseHex("#137A90"));
        }

        /// <summary>
        /// Fade out VFX
        /// </summary>
        [Verb]
        public void PlayOut()
        {
            // The fade works on whatever effect the helper currently holds, so it only has
            // something to fade after one of the Init verbs has run.
            this.FadeOutEffect();
        }
    }
}
