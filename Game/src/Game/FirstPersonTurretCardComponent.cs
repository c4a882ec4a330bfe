/*
 * First-person handler for turret cards; it receives card registrations and takes no action on
 * them.
 */
using Ixtarex.Engine;

namespace Game
{
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/Cards/First Person/First Person Turret Card")]
    public class FirstPersonTurretCardComponent : FirstPersonCardComponent
    {
        protected override void OnCardRegistered(object sender, CardRegisteredEventArgs args)
        {
            
        }
    }
}
