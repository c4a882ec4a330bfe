using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The level's map image and the ground it shows: a square of WidthMeter metres centred on this
	/// object and turned with it, drawn on a square texture of TextureWidth pixels. Map coordinates
	/// are texture pixels from the top left corner, X along the object's right and Y along its back.
	/// </summary>
	[Component("Game Specific/Minimap/Minimap Source", false)]
	public class MinimapSourceComponent : Component
	{
		private float zoom = 1f;

		public event EventHandler<float> ZoomChangedEvent;

		[FileName("All", "*.*")]
		public string MiniMapImageFile { get; set; }

		public float TextureWidth { get; set; } = 512f;
		public float WidthMeter { get; set; } = 100f;

		/// <summary>
		/// How many times larger the map image is shown than its texture.
		/// </summary>
		public float Zoom
		{
			get { return zoom; }
			set
			{
				if (NotifySet(ref zoom, value))
					ZoomChangedEvent?.Invoke(this, value);
			}
		}

		public float TransformWorldDistanceToMapDistance(float distance)
		{
			return distance * TextureWidth / WidthMeter;
		}

		/// <summary>
		/// For example, with 100 m on 512 px, the point 25 m right of and 25 m in front of the
		/// centre is (384, 128).
		/// </summary>
		public Vector2 TransformWorldCoordinateToMapCoordinate(Vector3 worldPosition)
		{
			var local = GameObject.WorldToObject(worldPosition);
			return new Vector2((local.X / WidthMeter + 0.5f) * TextureWidth, (0.5f - local.Z / WidthMeter) * TextureWidth);
		}

		/// <summary>
		/// The ground point (at this object's height) under a map coordinate.
		/// </summary>
		public Vector3 TransformMapCoordinateToWorldCoordinate(Vector2 mapPosition)
		{
			return GameObject.ObjectToWorld(new Vector3((mapPosition.X / TextureWidth - 0.5f) * WidthMeter, 0f, (0.5f - mapPosition.Y / TextureWidth) * WidthMeter));
		}

		/// <summary>
		/// A world direction as seen on the map: turned into this object's axes.
		/// </summary>
		public Vector3 RotateVectorToMapOrientation(Vector3 direction)
		{
			return GameObject.WorldRotation.Inverse() * direction;
		}
	}
}
