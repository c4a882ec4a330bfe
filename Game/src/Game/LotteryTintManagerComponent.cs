using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Tints the lottery stage (every material of its object and children) with the colour of the
    /// crate being opened, and back to the default colour.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Lottery Tint Manager", false)]
    public class LotteryTintManagerComponent : Component
    {
        [Field]
        public string DefaultColor { get; set; } = "#FFFFFF";

        /// <summary>Tints with color ("#RRGGBB"); no colour gives the default.</summary>
        public void SetLotteryColor(string color)
        {
            var tint = Color32.ParseHex(string.IsNullOrEmpty(color) ? DefaultColor : color);
            foreach (var material in GameObject.AllComponents.OfType<IMaterialProvider>().SelectMany(x => x.Materials))
                material.GetParameter("MainTint").SetValue(tint);
        }

        public void ResetLotteryColor()
        {
            SetLotteryColor(DefaultColor);
        }
    }
}
