/*
 * Draws the followed character's map. Each frame it turns the world positions of the player,
 * allies, allied turrets, bombers and selected enemies into map coordinates through the minimap
 * source and pushes them to an ActionScript UI, either by dispatching an event that creates a node
 * or by moving an existing node directly. Cache events for spawn, death, stop, turret destruction
 * and bomber departure keep the enemy list current and send kill updates, while shots from other
 * squads queue the shooter for one frame. OnCreate gets the UI and hooks camera-follow changes,
 * and OnStart resolves the level components and subscribes. A follow change or the UI's
 * ActivateMap call rebuilds the display-object handles that OnUpdate needs, and OnStop
 * unsubscribes and releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	[ComponentAttribute("Game Specific/Minimap/Minimap", false)]
	[KeepInHeadlessMode(false)]
	public class MinimapComponent : Component
	{
		/// <summary>
		/// Picks which UI event creates a node in UpdateNode and how an existing node's frame is
		/// chosen.
		/// </summary>
		enum NodeType
		{
			ally,
			enemy,
			turret,
			bomber,
		}

		/// <summary>
		/// Characters that were active and outside the followed character's squad when added, kept
		/// without duplicates; all of them are drawn each frame while the advanced radar runs.
		/// </summary>
		List<CharacterComponent> enemies = new List<CharacterComponent>();

		/// <summary>
		/// DisplayEnemyCharacter skips these unless displayIfInvisible is true, and every display
		/// call in this class passes false.
		/// </summary>
		HashSet<CharacterComponent> invisibleEnemies = new HashSet<CharacterComponent>();

		public bool isMinimapJammed { get; private set; } = false;
		
		/// <summary>
		/// Both times reach the UI in the INIT_MINIMAP payload, and UpdateNode also sends them to
		/// every existing enemy node through setDuration.
		/// </summary>
		Time theEnemyFadeTime = Time.FromSeconds(1.0f);
		Time theEnemyLifeTime = Time.FromSeconds(1.0f);

		public Time EnemyFadeTime
		{
		    get { return theEnemyFadeTime; }
		    // The property name given here is what OnPropertyChanged matches when it resends the
		    // map.
		    set { NotifySet(ref theEnemyFadeTime, value, nameof(EnemyFadeTime)); }
		}

		public Time EnemyLifeTime
		{
		    get { return theEnemyLifeTime; }
		    set { NotifySet(ref theEnemyLifeTime, value, nameof(EnemyLifeTime)); }
		}

		public override void OnStart()
		{
			base.OnStart();
			minimapSource = World.LevelComponents.GetChildByName("MinimapSource").GetComponent<MinimapSourceComponent>();
			minimapCallCanvas = World.LevelComponents.GetChildByName("MinimapCallCanvas").GetComponent<MinimapCallCanvasComponent>();
			characterCache = World.GetCharacterCache();
			turretCache = World.LevelComponents.GetComponent<TurretCacheComponent>();
			bomberCache = World.LevelComponents.GetComponent<BomberCacheComponent>();
			// Seeds the enemy list with characters already cached, since the spawn event only
			// reports later arrivals.
			foreach (var cacheInfo in characterCache.Characters)
			{
				AddEnemy(cacheInfo.Character);
			}

			minimapSource.ZoomChangedEvent += OnZoomChangedEvent;
			characterCache.CharacterSpawnedEvent += OnCharacterSpawned;
			// Death and stop each have two handlers: one drops the character from the enemy list,
			// the other sends a kill update to the UI.
			characterCache.CharacterDeathEvent += OnCharacterDeath;
			characterCache.CharacterDeathEvent += OnCharacterDeathEvent;
			characterCache.CharacterStoppedEvent += OnCharacterStopped;
			characterCache.CharacterStoppedEvent += OnCharacterUnspawnedEvent;
			turretCache.TurretDestroyedEvent += OnTurretDestroyed;
			bomberCache.BomberLeftEvent += OnBomberLeft;
			World.AddHandler(WeaponComponent.ShotFiredRoutedEvent, OnShotFired);
			// Lets the UI call ActivateMap with a map type string.
			ui?.OverrideNativeFunction("ActivateMap", new Action<string>(ActivateMap));
		}

		/// <summary>
		/// Once the map is shown for a followed character: the player, the allies, the allied
		/// turrets, the bombers, the enemies that fired this frame, every enemy while the advanced
		/// radar runs, and the radar sweep.
		/// </summary>
		public override void OnUpdate()
		{
			base.OnUpdate();
			// The shooter set is still cleared here so that shots from a frame with nothing to
			// draw do not appear later.
			if (character == null || asMinimap == null)
			{
				enemyFirerThisFrame.Clear();
				return;
			}

			UpdatePlayer();
			foreach (var cacheInfo in characterCache.Characters.Where(x => x.Character != character && x.Character.GameObject.Active && !x.Character.IsDead && SquadMemberComponent.SameSquad(character, x.Character)))
			{
				DisplayAllyCharacter(cacheInfo.Character);
			}
			foreach (var turretInfo in turretCache.Turrets.Where(x => x.Squad != null && x.Squad.SameSquad(character.SquadMember)))
			{
				DisplayAllyTurret(turretInfo.Turret);
			}
			foreach (var bomberInfo in bomberCache.Bombers)
			{
				DisplayBomber(bomberInfo.Bomber, bomberInfo.Squad != null && bomberInfo.Squad.SameSquad(character.SquadMember));
			}
			// Shooters are drawn without a heading, so UpdateNode puts their icon on frame 1.
			foreach (var enemy in enemyFirerThisFrame)
			{
				DisplayEnemyCharacter(enemy, false, false);
			}
			// Cleared after drawing, so a shooter is pushed only in the frame it fired.
			enemyFirerThisFrame.Clear();
			if (advancedRadarStarted)
			{
				// Squad membership is checked again because the list was filtered against the
				// followed character at the time each enemy was added.
				foreach (var enemy in enemies.Where(x => !SquadMemberComponent.SameSquad(character, x)))
				{
					DisplayEnemyCharacter(enemy, true, false);
				}
			}
			UpdateSwipe();
		}

		/// <summary>
		/// Handles to UI display objects. InitializeASMapContainers fills them and
		/// ReleaseASMapContainers disposes them; until then asMinimap is null and OnUpdate returns
		/// early.
		/// </summary>
		ASCharacter asMinimap = null;
		ASCharacter mc_container = null;
		ASCharacter mc_playerIcon = null;
		ASCharacter mc_fakePlayerIcon = null;
		ASCharacter mc_mapContainer = null;
		ASCharacter mc_mask = null;
		ASCharacter mc_mapImage = null;
		ASCharacter mc_uavLine = null;

		/// <summary>
		/// Scaled map image size: texture width times zoom, e.g. 1024 × 0.5 = 512. Map coordinates
		/// are offset by half of it to measure from the image centre.
		/// </summary>
		float mc_mapImageWidth = 0;
		float mc_mapImageHeight = 0;

		/// <summary>
		/// Read from the UI mask at initialisation; SnapNodeToFrame clamps node icons into this
		/// rectangle.
		/// </summary>
		float mc_maskWidth = 0;
		float mc_maskHeight = 0;

		/// <summary>
		/// Chooses the large or mini map manager in InitializeASMapContainers and the drawing mode
		/// in UpdatePlayer.
		/// </summary>
		bool isLargeMapActive = false;

		/// <summary>
		/// Disposes each handle and clears it, so later null checks see the map as not initialised.
		/// </summary>
		void ReleaseASMapContainers()
		{
			asMinimap?.Dispose();
			mc_container?.Dispose();
			mc_mapContainer?.Dispose();
			mc_playerIcon?.Dispose();
			mc_fakePlayerIcon?.Dispose();
			mc_mask?.Dispose();
			mc_mapImage?.Dispose();
			mc_uavLine?.Dispose();

			asMinimap = null;
			mc_container = null;
			mc_mapContainer = null;
			mc_playerIcon = null;
			mc_fakePlayerIcon = null;
			mc_mask = null;
			mc_mapImage = null;
			mc_uavLine = null;
		}

		void InitializeASMapContainers()
		{
			// Releasing first frees the handles of the previously active manager when switching
			// between large and mini map.
			ReleaseASMapContainers();
			var asMainHUD = ui.FindClass("HUD", "MainHUD");

			if (isLargeMapActive)
			{
				asMinimap = asMainHUD.InvokeMethod<ASCharacter>("getLargemapManager");
			}
			else
			{
				asMinimap = asMainHUD.InvokeMethod<ASCharacter>("getMinimapManager");
			}

			// The HUD object is only needed to fetch the manager.
			asMainHUD.Dispose();

			// Hierarchy as fetched: container holds map container, which holds player icon, map
			// image and radar line; the mask and fake player icon hang directly off the manager.
			mc_container = asMinimap.GetMember<ASCharacter>("mc_container");
			mc_mapContainer = mc_container.GetMember<ASCharacter>("mc_mapContainer");
			mc_playerIcon = mc_mapContainer.GetMember<ASCharacter>("mc_playerIcon");
			mc_fakePlayerIcon = asMinimap.GetMember<ASCharacter>("mc_fakePlayerIcon");
			mc_mask = asMinimap.GetMember<ASCharacter>("mc_mask");
			mc_mapImage = mc_mapContainer.GetMember<ASCharacter>("mc_mapImage");
			mc_uavLine = mc_mapContainer.GetMember<ASCharacter>("mc_uavLine");

			// Recomputed in OnZoomChangedEvent whenever the zoom changes.
			mc_mapImageWidth = minimapSource.TextureWidth * minimapSource.Zoom;
			mc_mapImageHeight = mc_mapImageWidth;

			mc_maskWidth = mc_mask.GetMember<float>("width");
			mc_maskHeight = mc_mask.GetMember<float>("height");
		}

		/// <summary>
		/// Any type other than "large" or "mini" leaves the current map and handles unchanged.
		/// </summary>
		void ActivateMap(string mapType)
		{
			if (mapType == "large")
			{
				isLargeMapActive = true;
				InitializeASMapContainers();
			}
			else if (mapType == "mini")
			{
				isLargeMapActive = false;
				InitializeASMapContainers();
			}
		}

		/// <summary>
		/// Resends the map configuration and rescales the image size, but only once the component
		/// is created and a character is followed.
		/// </summary>
		void OnZoomChangedEvent(object sender, float e)
		{
			if (Created && character != null)
			{
				InitMinimap();
				mc_mapImageWidth = minimapSource.TextureWidth * minimapSource.Zoom;
				mc_mapImageHeight = mc_mapImageWidth;
			}
		}

		/// <summary>
		/// Undoes every subscription made in OnStart, stops the sweep so UpdateSwipe does nothing,
		/// and releases the UI handles.
		/// </summary>
		public override void OnStop()
		{
			base.OnStop();
			minimapSource.ZoomChangedEvent -= OnZoomChangedEvent;
			characterCache.CharacterSpawnedEvent -= OnCharacterSpawned;
			characterCache.CharacterDeathEvent -= OnCharacterDeath;
			characterCache.CharacterDeathEvent -= OnCharacterDeathEvent;
			characterCache.CharacterStoppedEvent -= OnCharacterStopped;
			characterCache.CharacterStoppedEvent -= OnCharacterUnspawnedEvent;
			turretCache.TurretDestroyedEvent -= OnTurretDestroyed;
			bomberCache.BomberLeftEvent -= OnBomberLeft;
			World.RemoveHandler(WeaponComponent.ShotFiredRoutedEvent, OnShotFired);
			ui?.RemoveNativeFunctionOverride("ActivateMap");
			swipeRunning = false;
			ReleaseASMapContainers();
		}

		/// <summary>
		/// Runs the setup that OnStart and OnCameraFollowChanged rely on: the UI reference, the
		/// sweep timer and the camera-follow subscription on the FirstPersonManagerComponent of the
		/// same object.
		/// </summary>
		protected override void OnCreate()
		{
			base.OnCreate();
			ui = World.GetUI();
			swipeIntervalTimer = new SceneTimer(World);
			GetComponent<FirstPersonManagerComponent>().FirstPersonCharacterChangedEvent += OnCameraFollowChanged;
		}

		void InitMinimap()
		{
			//Setup the known scene dimension for the minimap

			//Use the middle module of the given scene to calculate scene transformation
			var orientationPoint = minimapCallCanvas.GameObject.ObjectToWorld(new Vector3((Vector3.Left * 0.5f).X, 0f,
				(Vector3.Front * 0.5f).Z));
			// Right and Back halves give the corner of the canvas's unit square opposite the one
			// built from Left and Front; both corners go to the UI in map coordinates.
			var backwardPoint = minimapCallCanvas.GameObject.ObjectToWorld(new Vector3((Vector3.Right * 0.5f).X, 0f,
				(Vector3.Back * 0.5f).Z));
			var orientationPoint2D = minimapSource.TransformWorldCoordinateToMapCoordinate(orientationPoint);
			var backwardPoint2D = minimapSource.TransformWorldCoordinateToMapCoordinate(backwardPoint);

			// The anonymous object's fields become the INIT_MINIMAP payload; times are sent as
			// seconds.
			var initMinimapArgs = new
			{
				mapWidth = minimapSource.TextureWidth,
				mapHeight = minimapSource.TextureWidth,
				miniMapImageFile = minimapSource.MiniMapImageFile,
				enemyFadeTime = this.EnemyFadeTime.Seconds,
				enemyLifeTime = this.EnemyLifeTime.Seconds,
				zoom = minimapSource.Zoom,
				mapOrientationX = orientationPoint2D.X,
				mapOrientationY = orientationPoint2D.Y,
				mapOrientationX2 = backwardPoint2D.X,
				mapOrientationY2 = backwardPoint2D.Y
			};

			ui?.DispatchEvent("INIT_MINIMAP", initMinimapArgs);
		}

		/// <summary>
		/// A null follow leaves the handles in place, but OnUpdate then returns early because
		/// character is null.
		/// </summary>
		void OnCameraFollowChanged(object sender, CameraFollowChangedEventArgs e)
		{
			character = e.CharacterFollowed;
			// The map is shown, and the UI initialised, for the character now followed.
			if (character != null && ui != null)
			{
				InitializeASMapContainers();
				InitMinimap();
			}
		}

		/// <summary>
		/// A set, so an enemy that fires several times in one frame is drawn once.
		/// </summary>
		HashSet<CharacterComponent> enemyFirerThisFrame = new HashSet<CharacterComponent>();

		MinimapSourceComponent minimapSource;
		MinimapCallCanvasComponent minimapCallCanvas;
		/// <summary>
		/// The followed character, set only by OnCameraFollowChanged; null until the first follow
		/// event.
		/// </summary>
		CharacterComponent character;
		bool advancedRadarStarted;
		List<ZoneControlCaptureZoneComponent> controlZones;
		UIComponent ui;
		CharacterCacheComponent characterCache;
		TurretCacheComponent turretCache;
		BomberCacheComponent bomberCache;

		/// <summary>
		/// Only records the shooter; drawing waits for OnUpdate, and shots fired while no character
		/// is followed are dropped.
		/// </summary>
		void OnShotFired(object sender, ShotFiredEventArgs evt)
		{
			//Only neutral and enemy team are displayed on mini map
			if (character != null && !SquadMemberComponent.SameSquad(evt.Character, character))
			{
				enemyFirerThisFrame.Add(evt.Character);
			}
		}
		HashSet<CharacterComponent> enemiesShownWithRotation = new HashSet<CharacterComponent>();

		/// <summary>
		/// An enemy hidden by AddInvisibleEnemy shows only with displayIfInvisible; its heading only
		/// with showRotation.
		/// </summary>
		public void DisplayEnemyCharacter(CharacterComponent enemy, bool showRotation, bool displayIfInvisible, bool forceKill = false)
		{
			if (!displayIfInvisible && invisibleEnemies.Contains(enemy))
			{
				return;
			}
			// Heading is the angle around Down from the map's front to the enemy's front after
			// rotating it into map orientation.
			var position = minimapSource.TransformWorldCoordinateToMapCoordinate(enemy.GameObject.WorldPosition);
			Angle? angle = null;
			if (showRotation)
			{
				angle = Vector3.AngleAroundAxis(Vector3.Front, minimapSource.RotateVectorToMapOrientation(enemy.GameObject.Front), Vector3.Down);
			}
			// Enemies are always sent as not allied; forceKill sends the removal through the UI
			// event.
			UpdateNode(enemy.CharacterID, NodeType.enemy, position.X, position.Y, angle, false, forceKill);
		}

		void DispatchEvent(string eventId, object data)
		{
			ui?.DispatchEvent(eventId, data);
		}

		/// <summary>
		/// Allies are always drawn with a heading and as allied.
		/// </summary>
		public void DisplayAllyCharacter(CharacterComponent ally)
		{
			var position = minimapSource.TransformWorldCoordinateToMapCoordinate(ally.GameObject.WorldPosition);
			var dir = ally.GameObject.Front;
			Angle angle = Vector3.AngleAroundAxis(Vector3.Front, minimapSource.RotateVectorToMapOrientation(dir), Vector3.Down);
			UpdateNode(ally.CharacterID, NodeType.ally, position.X, position.Y, angle, true);
		}

		public void DisplayAllyTurret(TurretComponent turret)
		{
			var position = minimapSource.TransformWorldCoordinateToMapCoordinate(turret.GameObject.WorldPosition);
			// The turret's heading comes from its weapon's firepoint, not its body.
			var dir = turret.Weapon.Firepoint.Front;
			Angle angle = Vector3.AngleAroundAxis(Vector3.Front, minimapSource.RotateVectorToMapOrientation(dir), Vector3.Down);
			UpdateNode(turret.TurretID, NodeType.turret, position.X, position.Y, angle, true);
		}

		/// <summary>
		/// Bombers of both sides are drawn; isAlly chooses frame 0 or 1 for an existing node in
		/// UpdateNode.
		/// </summary>
		public void DisplayBomber(BomberComponent bomber, bool isAlly)
		{
			var position = minimapSource.TransformWorldCoordinateToMapCoordinate(bomber.GameObject.WorldPosition);
			var dir = bomber.GameObject.Front;
			Angle angle = Vector3.AngleAroundAxis(Vector3.Front, minimapSource.RotateVectorToMapOrientation(dir), Vector3.Down);
			UpdateNode(bomber.BomberID, NodeType.bomber, position.X, position.Y, angle, isAlly);
		}

		/// <summary>
		/// posX is in texture pixels. Taking the image position as its centre, e.g. image x 0,
		/// width 512, posX 600, zoom 0.5 gives 0 − 256 + 300 = 44. mc_uavLine must exist, which is
		/// why StopSwipe checks it.
		/// </summary>
		public void DisplayRadarLine(float posX, bool visible)
		{
			mc_uavLine.SetMember("visible", visible);
			if(minimapSource != null)
			{
				float px = (mc_mapImage.Position.X - mc_mapImageWidth * 0.5f) + posX * minimapSource.Zoom;
				mc_uavLine.Position = new Vector2(px, mc_uavLine.Position.Y);
			}
		}

		/// <summary>
		/// Restarting the timer and forgetting who was shown lets every enemy be revealed again on
		/// the new pass.
		/// </summary>
		public void StartRadarSwipe(float scanSpeedMeterPerSec, Time scanInterval)
		{
			this.scanSpeedMeterPerSec = scanSpeedMeterPerSec;
			scanTimeInterval = scanInterval;
			characterIdsAlreadyDisplayedInSwipe.Clear();
			swipeIntervalTimer.StartTimer();
			swipeRunning = true;
		}
		

		/// <summary>
		/// The line is hidden only when the UI handles exist.
		/// </summary>
		public void StopSwipe()
		{
			swipeRunning = false;
			swipeIntervalTimer.StopTimer();
			if (mc_uavLine != null)
			{
				DisplayRadarLine(0, false);
			}
		}

		public void StartAdvancedRadar()
		{
			advancedRadarStarted = true;
		}

		public void StopAdvancedRadar()
		{
			advancedRadarStarted = false;
		}
		
		public void SetMinimapJammed(bool jam)
		{
			isMinimapJammed = jam;
		}

		SceneTimer swipeIntervalTimer;
		float scanSpeedMeterPerSec;
		Time scanTimeInterval;
		bool swipeRunning = false;
		/// <summary>
		/// HashSet.Add returns false for an id already present, so an enemy is drawn once per sweep
		/// interval when the line passes it.
		/// </summary>
		HashSet<uint> characterIdsAlreadyDisplayedInSwipe = new HashSet<uint>();

		/// <summary>
		/// The line starts at the right edge and moves left. With WidthMeter 200, speed 50 m/s and
		/// 1 s elapsed, the scan position is 150 m, which on a 1024 texture gives scanX 768.
		/// Enemies right of it are revealed, and after 4 s the line is hidden until the interval
		/// restarts.
		/// </summary>
		void UpdateSwipe()
		{
			if (swipeRunning)
			{
				// Once the interval elapses, the timer and the shown set are reset, so the next
				// pass starts from the right edge.
				if (swipeIntervalTimer.CurrentTime > scanTimeInterval)
				{
					swipeIntervalTimer.StartTimer();
					characterIdsAlreadyDisplayedInSwipe.Clear();
				}

				var scanPositionMeter = minimapSource.WidthMeter - swipeIntervalTimer.CurrentTime.Seconds * scanSpeedMeterPerSec;
				if (scanPositionMeter > 0)
				{
					var scanPositionX = minimapSource.TextureWidth * (scanPositionMeter / minimapSource.WidthMeter);

					foreach (var cacheInfo in characterCache.Characters)
					{
						var characterPosition2D = minimapSource.TransformWorldCoordinateToMapCoordinate(cacheInfo.Character.GameObject.WorldPosition);
						if (cacheInfo.Character.GameObject.Active && !cacheInfo.Character.IsDead 
							&& !SquadMemberComponent.SameSquad(character, cacheInfo.Character)
							&& scanPositionX < characterPosition2D.X 
							&& characterIdsAlreadyDisplayedInSwipe.Add(cacheInfo.Character.CharacterID))
						{
							//Always show the enemy in radar in a swipe
							DisplayEnemyCharacter(cacheInfo.Character, false, false);
						}
					}

					DisplayRadarLine(scanPositionX, true);
				}
				else
				{
					DisplayRadarLine(0, false);
				}
			}
		}

		/// <summary>
		/// Searches the UI's _mapNodes array for the id, disposing every non-matching wrapper. The
		/// match is returned undisposed and the caller must dispose it; returns null if no node has
		/// the id.
		/// </summary>
		ASCharacter GetNode(uint id)
		{
			var mapNodes = asMinimap.GetMember("_mapNodes");
			var mapNodesSize = mapNodes.GetArraySize();

			ASCharacter node = null;
			for (var i = 0; i < mapNodesSize; ++i)
			{
				var mapNode = mapNodes.GetArrayElement(i);
				var mapNodeCharacter = mapNode.GetCharacter();
				if (mapNodeCharacter.GetMember<uint>("id") == id)
				{
					mapNode.Dispose();
					node = mapNodeCharacter;
					break;
				}
				mapNodeCharacter.Dispose();
				mapNode.Dispose();
			}

			mapNodes.Dispose();

			return node;
		}

		/// <summary>
		/// Clamps the node's visual child into the mask rectangle and adds the container rotation.
		/// It clears isDirty and disposes the node, so the caller must not use it afterwards.
		/// </summary>
		void SnapNodeToFrame(ASCharacter node)
		{
			if (node == null)
			{
				return;
			}
				
			// Adjust visual mc position
			var mc_node = node.GetMember<ASCharacter>("mc");
			var maskPosition = mc_mask.Position;
			AxisBox2 box = AxisBox2.FromPoints(maskPosition, new Vector2(maskPosition.X + mc_maskWidth, maskPosition.Y + mc_maskHeight));
			Vector2 position = asMinimap.GlobalToLocal(node.WorldPosition);
			mc_node.Position = box.PointOnRect(position);
			mc_node.Rotation = node.GetMember<float>("rotation") + mc_container.GetMember<float>("rotation");

			mc_node.Dispose();
			node.SetMember("isDirty", false);
			node.Dispose();
		}

		/// <summary>
		/// With kill set, GetNode is skipped by short-circuit and removal always goes through the
		/// UI event. A missing node is created through the event; an existing one is moved
		/// directly.
		/// </summary>
		void UpdateNode(uint idIn, NodeType nodeType, float posXin, float posYin, Angle? rotationIn, bool isAlly, bool kill = false)
		{
			ASCharacter node = null;

			if (kill || (node = GetNode(idIn)) == null)
			{
				//Call into AS for node creation
				var idenifier = "";
				switch (nodeType)
				{
					case NodeType.ally:
						idenifier = "UPDATE_MINIMAP_ALLY";
						break;
					case NodeType.enemy:
						idenifier = "UPDATE_MINIMAP_ENEMY";
						break;
					case NodeType.turret:
						idenifier = "UPDATE_MINIMAP_TURRET";
						break;
					case NodeType.bomber:
						idenifier = "UPDATE_MINIMAP_BOMBER";
						break;
				}

				// Rotation is sent in degrees, or null when no heading is given.
				ui?.DispatchEvent(idenifier, new { id = idIn, posX = posXin, posY = posYin, rotation = rotationIn?.Degrees, kill = kill });

				if (!kill)
				{
					// The newly created node is fetched to clear isDirty; the final Dispose
					// releases it.
					node = GetNode(idIn);
					node?.SetMember("isDirty", false);
				}
			}
			else
			{
				var mc_node = node.GetMember<ASCharacter>("mc");

				//Update our node here
				switch (nodeType)
				{
					case NodeType.enemy:
                        // Durations are sent on every update, so changed enemy times reach
                        // existing nodes.
                        mc_node.InvokeMethod("setDuration", new object[] { EnemyLifeTime.Seconds, EnemyFadeTime.Seconds });
						// Frame 0 when a heading is given, frame 1 without.
						mc_node.GotoAndStop((rotationIn == null) ? 1 : 0);
						break;
					case NodeType.turret:
					case NodeType.bomber:
						mc_node.GotoAndStop(isAlly ? 0 : 1);
						break;
					default:
						break;
				}

				if (rotationIn != null)
				{
					node.Rotation = rotationIn.Value.Degrees;
				}

				// Scaled map coordinates relative to the image centre, e.g. posX 300, zoom 0.5,
				// width 512 gives 150 − 256 = −106.
				Vector2 position = new Vector2(
					posXin * minimapSource.Zoom - mc_mapImageWidth * 0.5f,
					posYin * minimapSource.Zoom - mc_mapImageHeight * 0.5f);
				node.Position = position;
				SnapNodeToFrame(node);

				// SnapNodeToFrame already disposed the node; clearing it keeps the final Dispose
				// from running on it again.
				node = null;
				mc_node.Dispose();
			}

			node?.Dispose();
		}

		/// <summary>
		/// The large map moves and turns the player icon over a fixed map. The mini map shifts the
		/// map container opposite to the player and turns the container by the negative heading,
		/// e.g. posX 300, zoom 0.5, width 512 gives px 256 − 150 = 106.
		/// </summary>
		void UpdatePlayer()
		{
			var position = minimapSource.TransformWorldCoordinateToMapCoordinate(character.GameObject.WorldPosition);
			var dir = character.GameObject.Front;
			Angle angle = Vector3.AngleAroundAxis(Vector3.Front, minimapSource.RotateVectorToMapOrientation(dir), Vector3.Down);

			if (isLargeMapActive)
			{
				float posX = position.X * minimapSource.Zoom - mc_mapImageWidth * 0.5f;
				float posY = position.Y * minimapSource.Zoom - mc_mapImageHeight * 0.5f;
				
				mc_playerIcon.Position = new Vector2(posX, posY);
				mc_playerIcon.Rotation = angle.Degrees;
			}
			else
			{
				float px = (mc_mapImageWidth * 0.5f) - position.X * minimapSource.Zoom;
				float py = (mc_mapImageHeight * 0.5f) - position.Y * minimapSource.Zoom;
				
                mc_mapContainer.Position = new Vector2(px, py);
				mc_container.Rotation = -angle.Degrees;
			}
		}

		/// <summary>
		/// The node type follows the dead character's squad relative to the followed one, and the
		/// removal goes through the UI event.
		/// </summary>
		void OnCharacterDeathEvent(object sender, CharacterDeathEventArgs e)
		{
			var isAlly = SquadMemberComponent.SameSquad(e.Character, character);
			var nodeType = isAlly ? NodeType.ally : NodeType.enemy;

			//Mark it as kill
			UpdateNode(e.Character.CharacterID, nodeType, 0, 0, Angle.FromRadians(0), isAlly, true);
		}

		void OnCharacterUnspawnedEvent(object sender, CharacterUnspawnedEventArgs e)
		{
			var isAlly = SquadMemberComponent.SameSquad(e.Character, character);
			var nodeType = isAlly ? NodeType.ally : NodeType.enemy;

			//Mark it as kill
			UpdateNode(e.Character.CharacterID, nodeType, 0, 0, Angle.FromRadians(0), isAlly, true);
		}

		/// <summary>
		/// The turret's side comes from its own SquadMemberComponent; the node is removed through
		/// the UI event.
		/// </summary>
		void OnTurretDestroyed(object sender, TurretComponent turret)
		{
			UpdateNode(turret.TurretID, NodeType.turret, 0, 0, Angle.FromRadians(0), turret.GetComponent<SquadMemberComponent>().SameSquad(character.SquadMember), true);
		}

		void OnBomberLeft(object sender, BomberComponent bomber)
		{
			UpdateNode(bomber.BomberID, NodeType.bomber, 0, 0, Angle.FromRadians(0), bomber.GetComponent<SquadMemberComponent>().SameSquad(character.SquadMember), true);
		}

		/// <summary>
		/// Adds only characters that are active, not yet listed and outside the followed
		/// character's squad at the time of the call.
		/// </summary>
		void AddEnemy(CharacterComponent newCharacter)
		{
			if (newCharacter.GameObject.Active && !enemies.Any(x => x == newCharacter) && !SquadMemberComponent.SameSquad(character, newCharacter))
			{
				enemies.Add(newCharacter);
			}
		}

		void OnCharacterSpawned(object sender, CharacterSpawnedEventArgs args)
		{
			AddEnemy(args.Character);
		}

		void OnCharacterActivated(object sender, CharacterActivatedEventArgs args)
		{
			AddEnemy(args.Character);
		}

		void OnCharacterDeactivated(object sender, CharacterDeactivatedEventArgs args)
		{
			// RemoveAll removes the character wherever it appears and does nothing if it is
			// absent.
			enemies.RemoveAll(x => x == args.Character);
		}

		void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
		{
			enemies.RemoveAll(x => x == args.Character);
		}

		void OnCharacterStopped(object sender, CharacterUnspawnedEventArgs args)
		{
			enemies.RemoveAll(x => x == args.Character);
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			// The UI gets the enemies' times with the map, so a new time sends the map again.
			if ((propertyName == nameof(EnemyFadeTime) || propertyName == nameof(EnemyLifeTime)) && Created && character != null)
			{
				InitMinimap();
			}
		}

		/// <summary>
		/// Set semantics make repeated adds harmless, and removing an absent enemy does nothing.
		/// </summary>
		public void AddInvisibleEnemy(CharacterComponent enemy)
		{
			invisibleEnemies.Add(enemy);
		}

		public void RemoveInvisibleEnemy(CharacterComponent enemy)
		{
			invisibleEnemies.Remove(enemy);
		}
	}
}
