/*
 * Detects movement of a tracked game object: reading HasChanged saves its current world position,
 * so only the first read after a move returns true.
 */
namespace Ixtarex.Engine
{
	public class IrradianceSamplePosition : ISamplePosition
	{ 
		public Vector3 Position{ get; set; }=Vector3.NaN;
		
		public IrradianceSamplePosition(GameObject gameObject)
		{
			TrackedGameObject = gameObject; 
		}
		
		public GameObject TrackedGameObject { get; set; }
		
		
		public  bool HasChanged { get
		{
			Vector3 p = TrackedGameObject.WorldPosition;
			// NaN forces the first read to report a change; a squared threshold of 0.0001 ignores
			// moves under 0.01 units.
			if(Position.IsNaN|| p.DistanceSq(Position)>0.0001f)
			{
				Position=p; 
				return true;
			}
			return false;
		} }		
	}
}
