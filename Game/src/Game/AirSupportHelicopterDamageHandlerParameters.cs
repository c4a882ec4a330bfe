/*
 * Holds the starting health that the air support card parses from its "Health" parameter for the
 * helicopter's damage handler.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.Ballistics;
using Ixtarex.Aspects;

namespace Game
{
	public class AirSupportHelicopterDamageHandlerParameters
	{
		public float StartingHealth;
		private AirSupportHelicopterDamageHandlerParameters() { }

		public AirSupportHelicopterDamageHandlerParameters(float startingHealth)
		{
			StartingHealth = startingHealth;
		}
	}
}
