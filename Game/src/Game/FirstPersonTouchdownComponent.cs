/*
 * Equipment component that, on setup, runs the base setup and keeps the given enhancement when it
 * is a touchdown enhancement.
 */
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Ixtarex.Engine.Math;
using Ixtarex.Aspects;
using Ixtarex.Collections;
using Ixtarex.Util;

namespace Game
{
	[Component("Game Specific/Character/First Person/First Person Touchdown", KeepInHeadlessMode = false)]
	public class FirstPersonTouchdownComponent : FirstPersonEquipmentComponent
	{
        public TouchdownEnhancementComponent Touchdown { get; private set; }

        public override void Setup(CharacterEnhancement enhancement)
        {
            base.Setup(enhancement);
            // The as cast leaves Touchdown null for any other enhancement type.
            Touchdown = enhancement as TouchdownEnhancementComponent;
        }
	}
}
