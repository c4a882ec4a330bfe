using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ixtarex.Engine;
using Ixtarex.Engine.Input;

namespace Game.Host
{
    /// <summary>
    /// The program's start: creates the application and its World as the engine would, loads the
    /// first level, runs frames, and reads typed lines that stand in for the player's UI and input
    /// devices.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var world = Start();
            Console.WriteLine("ready: tick [n] | key <key> down|up | call <native> [args...] | popup close | quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Execute(world, line, Console.Out))
                    break;
            }
            world.Dispose();
            return 0;
        }

        /// <summary>Creates the World, loads the first level and runs its first frame.</summary>
        public static World Start()
        {
            Levels.Register();
            var world = new World();
            GameApplication.Instance.Worlds.Add(world);
            world.SceneComponents.AddComponent<UIComponent>();
            world.LoadLevelFromFile(Levels.Menu, CancellationToken.None);
            world.Update();
            return world;
        }

        /// <summary>Runs one typed line; false when the line ends the program.</summary>
        public static bool Execute(World world, string line, TextWriter output)
        {
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "tick":
                    var frames = 1;
                    if (words.Length > 1 && !int.TryParse(words[1], out frames))
                    {
                        output.WriteLine("usage: tick [n]");
                        break;
                    }
                    for (var i = 0; i < frames; i++)
                        world.Update();
                    output.WriteLine("time: " + world.TotalTime);
                    break;
                case "key":
                    Key(words, output);
                    break;
                case "call":
                    Call(world, words, output);
                    break;
                case "popup":
                    Popup(world, words, output);
                    break;
                default:
                    output.WriteLine("unknown line: " + line);
                    break;
            }
            return true;
        }

        /// <summary>call &lt;native&gt; [args...]: a native function the game registered on the UI.</summary>
        private static void Call(World world, string[] words, TextWriter output)
        {
            try
            {
                var result = world.GetGlobalComponent<UIComponent>().CallNativeFunction(words[1], words.Skip(2).ToArray());
                if (result != null)
                    output.WriteLine("result: " + UIComponent.Format(result));
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
            {
                output.WriteLine(words.Length < 2 ? "usage: call <native> [args...]" : e.Message);
            }
        }

        /// <summary>popup close: the player taps the close button of the CRM popup on screen (none: nothing).</summary>
        private static void Popup(World world, string[] words, TextWriter output)
        {
            if (words.Length != 2 || words[1] != "close")
                output.WriteLine("usage: popup close");
            else
                world.CRM?.GetUserComponent<PopUpsComponent>()?.ClosePopUp();
        }

        /// <summary>key &lt;key&gt; down|up: a keyboard key, or a gamepad button.</summary>
        private static void Key(string[] words, TextWriter output)
        {
            Keyboard.Key key;
            Gamepad.InputSource button;
            var down = words.Length > 2 && words[2] == "down";
            if (words.Length < 3 || (words[2] != "down" && words[2] != "up"))
                output.WriteLine("usage: key <key> down|up");
            else if (Enum.TryParse(words[1], true, out key))
                InputManager.Keyboard.SetKey(key, down);
            else if (Enum.TryParse(words[1], true, out button))
                GamepadEvents.SetButton(button, down);
            else
                output.WriteLine("unknown key: " + words[1]);
        }
    }
}
