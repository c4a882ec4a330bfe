/*
 * Holds the center and radius of a navigation circle; the private parameterless constructor stops
 * outside code from creating one without them.
 */
using Ixtarex.Engine;
using Ixtarex.Aspects;

namespace Game
{
	public class AirSupportHelicopterNavigationParameters
	{
		public Vector3                           circleCenter;
		public float                             circleRadius;

		private AirSupportHelicopterNavigationParameters() {}

		public AirSupportHelicopterNavigationParameters(Vector3 circleCenter, float circleRadius)
		{
			this.circleCenter = circleCenter;
			this.circleRadius = circleRadius;
		}
	}
}
