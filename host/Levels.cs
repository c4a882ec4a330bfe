using System;
using Ixtarex.Engine;

namespace Game.Host
{
    /// <summary>
    /// What each level path stands for. No level file is read: each level is built in code from
    /// the game's real components, as the engine would build it from the level's file.
    /// </summary>
    public static class Levels
    {
        public const string Menu = "Levels/Menu/Menu.level";

        public static void Register()
        {
            World.LevelBuilders[Menu] = BuildMenu;
            Match.Register();
            AI.Register();
            Enhancements.Register();
            Cards.Register();
            MatchModes.Register();
        }

        /// <summary>The first level: the menu.</summary>
        private static void BuildMenu(World world)
        {
            world.LevelComponents.AddComponent<GameInputManagerComponent>();
            MetaGame.Build(world);
            LiveEvents.Build(world);
            MainMenu.Build(world);
            Online.BuildScene(world);
        }
    }
}
