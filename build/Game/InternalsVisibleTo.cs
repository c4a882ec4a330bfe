// The start builds levels and templates from the game's components as the engine would from its
// files, some of which are internal to the game (e.g. the weapon collisions protection cache).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Host")]
[assembly: InternalsVisibleTo("Game.Tests")]
