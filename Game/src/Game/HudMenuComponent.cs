/*
 * Lets the HUD UI rotate a menu-stage object (weapon, merc or attachment) and slide a crates list
 * by drag input, then eases the motion out after release. OnStart registers the UI native
 * functions and adds a gamepad device, and OnStop removes them. The UI callbacks only queue deltas
 * and set flags. OnUpdate takes the newest queued delta each frame and forwards it to
 * MenuCamerasComponent. After a rotation release, a SmoothDamp-driven fade-out runs, then a
 * two-second wait, then a smooth rotation back; isObjectJustPickedUp gates the per-gesture setup
 * for both rotating and sliding.
 */
using Ixtarex.Engine;
using Ixtarex.Util;
using System;
using System.Linq;
using System.Collections.Generic;
namespace Game
{
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/UI/Hud Menu")]
    class HudMenuComponent : Component
    {
        /// <summary>
        /// Passed as the speed argument to every MenuCamerasComponent.RotateObject call made by
        /// dispatchRotationDelta.
        /// </summary>
        [Field]
        public float ObjectRotationSpeed { get; set; } = 170.0f;
        /// <summary>
        /// When a Bound flag is false, dispatchRotationDelta overwrites the matching range with
        /// Vector2.NaN before each dispatch; a bound Y axis is set to Vector2.Zero instead.
        /// </summary>
        [Field]
        public bool BoundWeaponRotationX { get; set; } = false;
        [Field]
        public bool BoundWeaponRotationY { get; set; } = false;
        /// <summary>
        /// Base X range. On pick-up, RotateObject subtracts the start orientation's Euler Y
        /// (degrees) from both components, e.g. a start yaw of 20 gives (-35, -58).
        /// </summary>
        [Field]
        public Vector2 WeaponInitialMaxRotation { get; set; } = new Vector2(-15, -38);
        [Field]
        public bool BoundMercRotationX { get; set; } = false;
        [Field]
        public bool BoundMercRotationY { get; set; } = false;
        [Field]
        public Vector2 MercInitialMaxRotation { get; set; } = new Vector2(-15, -38);
        [Field]
        public bool BoundAttachmentRotationX { get; set; } = false;
        [Field]
        public bool BoundAttachmentRotationY { get; set; } = false;
        [Field]
        public Vector2 AttachmentInitialMaxRotation { get; set; } = new Vector2(-15, -38);

        /// <summary>
        /// Set by RotateObject from the main camera's name and null until the first rotation; the
        /// delayed reset in OnUpdate cannot complete while it is null.
        /// </summary>
        public string ObjectRotatingType;
        /// <summary>
        /// When it is not the all-zero quaternion, the weapon's delayed reset goes to it instead of
        /// weaponInitialOrientation; ResetObjectOrientation sets it back to all-zero.
        /// </summary>
        public Quaternion ObjectOrientationAfterSmoothRotate;

        /// <summary>
        /// Added to the input manager in OnStart and removed in OnStop; the IsRotating and
        /// IsSliding setters toggle its Aiming source.
        /// </summary>
        private HudGamepad hudGamepad = new HudGamepad();

        // weapon orientation stuff
        private Quaternion weaponInitialOrientation;
        private Quaternion mercInitialOrientation;
        private Quaternion attachmentInitialOrientation;
        /// <summary>
        /// Captured once per gesture and passed to every RotateObject dispatch as the reference
        /// orientation.
        /// </summary>
        private Quaternion objectStartRotationOrientation;
        /// <summary>
        /// Where the smooth reset starts from; refreshed on release and on every fade-out frame.
        /// </summary>
        private Quaternion objectEndOrientation;

        //  rotation max stuff
        private Vector2 weaponMaxRotationX;
        /// <summary>
        /// The Y ranges are assigned only in dispatchRotationDelta, as NaN or Zero.
        /// </summary>
        private Vector2 weaponMaxRotationY;

        private Vector2 mercMaxRotationX;
        private Vector2 mercMaxRotationY;

        private Vector2 attachmentMaxRotationX;
        private Vector2 attachmentMaxRotationY;

        //  camera component stuff
        private GameObject mainMenuGO;
        private MainMenuComponent mainMenu;
        private MenuCamerasComponent menuCameraComp;

        //  rotation smoothing in controller mode
        private bool rotationFadingOut = false;
        /// <summary>
        /// The phases after a release: rotationFadingOut runs first, then isResettingOrientation
        /// waits before rotating back.
        /// </summary>
        private bool isResettingOrientation = false;

        /// <summary>
        /// rotationFadeOut is the value dispatched each fade frame; rotationFadeOutMovement is
        /// added to it and decays toward zero through SmoothDamp using rotationFadeOutVelocity.
        /// </summary>
        private Vector2 rotationFadeOut;
        private Vector2 rotationFadeOutVelocity;
        private Vector2 rotationFadeOutMovement;

        /// <summary>
        /// Fraction from 0 to 1 of resetWaitDuration elapsed in the reset phase.
        /// </summary>
        private float resetWaitProgress = 0.0f;
        private Time resetWaitDuration = Time.FromSeconds(2.0f);
        private float resetMovementDuration = 2.0f;

        /// <summary>
        /// History of the last NumLastInputs dispatched deltas, used by ReleaseObject to derive the
        /// fade-out.
        /// </summary>
        private Queue<Vector2> lastRotationValues = new Queue<Vector2>();
        /// <summary>
        /// Shared by rotation and sliding: ReleaseObject, ResetObjectOrientation and StopSlide set
        /// it, and the first RotateObject call or sliding frame clears it.
        /// </summary>
        private bool isObjectJustPickedUp = true;
        /// <summary>
        /// While true, zero deltas are counted and dropped, and the first non-zero delta is scaled
        /// down by that count.
        /// </summary>
        private bool skipFirstNonZeroInputRot = true;
        private int numSkippedInputsRot = 0;

        /// <summary>
        /// Largest change allowed per axis between consecutive dispatched deltas.
        /// </summary>
        [Field]
        public Vector2 MaxRotationIncrement { get; set; } = new Vector2(0.03f, 1.0f);

        /// <summary>
        /// Scales the last step difference into the initial fade-out movement.
        /// </summary>
        [Field]
        public float RotationFadeOutSpeed { get; set; } = 0.8f;
        [Field]
        public float RotationDecelerationDuration { get; set; } = 1.5f;

        [Field]
        public Curve RotationFadeOutSmoothing { get; set; } = GameUtil.CreateLinearCurve(
        new float[] { 0, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1 },
        new float[] { 0, 0.14f, 0.26f, 0.4f, 0.6f, 0.75f, 0.84f, 0.9f, 0.95f, 0.98f, 1 });

        //  RotateObject buffer
        private Queue<Vector2> rotateObjectBuffer = new Queue<Vector2>();

        //  Slide object vars
        private Vector3 objectInitialPosition = Vector3.Zero;
        /// <summary>
        /// Main camera local position captured at the start of a slide.
        /// </summary>
        private Vector3 objectStartSlidePosition;

        /// <summary>
        /// Base slide range; at slide start the camera's X is subtracted from both ends, e.g.
        /// camera X 5 gives (-20, 10).
        /// </summary>
        [Field]
        public Vector2 objectInitialMaxPosition { get; set; } = new Vector2(-15, 15);

        private Vector3 objectBGStartSlidePosition = Vector3.Zero;
        private Vector2 objectMaxSlideX;

        private bool slidingFadingOut = false;
        private Vector2 slideFadeOut;
        private Vector2 slideFadeOutVelocity;

        /// <summary>
        /// Smooth time for the slide fade-out, so the slide settles within a few frames.
        /// </summary>
        [Field]
        public float SlideDecelerationDuration { get; set; } = 0.02f;

        private bool skipFirstNonZeroInputSlide = true;
        private int numSkippedInputsSlide = 0;

        private Queue<Vector2> slideBuffer = new Queue<Vector2>();

        /// <summary>
        /// Hooks the UI callbacks, registers the gamepad, looks up the menu components and sets the
        /// rest orientations and starting ranges.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            var ui = UISceneExtentions.GetUI(World);
            if (ui != null)
            {
                ui.OverrideNativeFunction("RotateObject", (Action<object>)RotateObject, true, false);
                ui.OverrideNativeFunction("ReleaseObject", (Action)ReleaseObject, true, false);

                ui.OverrideNativeFunction("StartSlide", (Action<object>)StartSlide, true, false);
                ui.OverrideNativeFunction("StopSlide", (Action)StopSlide, true, false);

                ui.OverrideNativeFunction("ResetObjectOrientation", (Action)ResetObjectOrientation, true, false);
            }
            // Paired with RemoveDevice in OnStop.
            GameplaySceneExtentions.GetGameInputManager(World).AddDevice(hudGamepad);

            mainMenuGO = UISceneExtentions.GetMainMenu(World);
            // If there is no main menu, both components stay null; RotateObject retries the camera
            // component lookup later.
            menuCameraComp = mainMenuGO?.GetComponent<MenuCamerasComponent>();
            mainMenu = mainMenuGO?.GetComponent<MainMenuComponent>();

            // Weapon rest orientation, in degrees per axis.
            weaponInitialOrientation = Quaternion.FromEulerDeg(new Vector3(-2.0f, -15.0f, 8.0f));
            mercInitialOrientation = Quaternion.FromEulerDeg(Vector3.Zero);
            attachmentInitialOrientation = Quaternion.FromEulerDeg(Vector3.Zero);

            // Only the X ranges start from the configured fields; the Y ranges are set at dispatch
            // time.
            weaponMaxRotationX = WeaponInitialMaxRotation;
            mercMaxRotationX = MercInitialMaxRotation;
            attachmentMaxRotationX = AttachmentInitialMaxRotation;
            objectInitialPosition = Vector3.Zero;
            objectMaxSlideX = objectInitialMaxPosition;
        }

        /// <summary>
        /// Order per frame: live rotation, rotation fade-out, delayed reset, live slide, slide
        /// fade-out.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (IsRotating)
            {
                Vector2 temp = Vector2.Zero;
                // Only the newest delta queued since the last frame is used; clearing drops the
                // older ones so they are not applied later.
                if (rotateObjectBuffer.Count > 0)
                {
                    temp = rotateObjectBuffer.LastOrDefault();
                    rotateObjectBuffer.Clear();
                    processAndDispatchRotationDelta(temp);
                }
            }

            if (rotationFadingOut)
            {

                // Decays the per-frame step toward zero with RotationDecelerationDuration as the
                // smoothing time.
                rotationFadeOutMovement = GameMath.SmoothDamp(rotationFadeOutMovement, Vector2.Zero,
                    ref rotationFadeOutVelocity, Time.FromSeconds(RotationDecelerationDuration), World.DeltaTime, 1000);

                // The dispatched value keeps changing by a shrinking step, so the rotation coasts
                // to a stop.
                rotationFadeOut += rotationFadeOutMovement;

                // When the step is negligible, the fade-out ends and the reset wait begins; this
                // frame still dispatches.
                if (rotationFadeOutMovement.Length <= 0.00001f)
                {
                    rotationFadingOut = false;
                    resetWaitProgress = 0;
                    isResettingOrientation = true;
                }

                dispatchRotationDelta(rotationFadeOut);
                // Re-arms zero-input skipping for the next gesture.
                skipFirstNonZeroInputRot = true;
                // Keeps the reset's start orientation in step with where the fade-out has moved
                // the object.
                objectEndOrientation = getRotationTargetLocalRotation();
            }

            if (isResettingOrientation)
            {
                // At 60 fps, each frame adds (1/60)/2 ≈ 0.0083, so the wait completes after about
                // 120 frames.
                resetWaitProgress = GameMath.Clamp01(resetWaitProgress + World.DeltaTime / resetWaitDuration);

                // With no rotating type, the flag stays set and progress remains clamped at 1
                // until a type exists.
                if (resetWaitProgress >= 1 && ObjectRotatingType != null)
                {
                    Quaternion targetOrientation;
                    GameObject objectToMove = null;


                    if (ObjectRotatingType == "Weapon")
                    {
                        // The weapon returns to a stored post-rotation orientation if one is set,
                        // otherwise to its rest pose.
                        if (ObjectOrientationAfterSmoothRotate != Quaternion.FromBaseValues(0, 0, 0, 0))
                        {
                            targetOrientation = ObjectOrientationAfterSmoothRotate;
                        }
                        else
                        {
                            targetOrientation = weaponInitialOrientation;
                        }
                        objectToMove = mainMenu.WeaponStageGameObject.GetChildrenByName("WeaponRotationTarget", true).Where(x => x.Active).FirstOrDefault();
                    }
                    else if (ObjectRotatingType == "Merc")
                    {
                        targetOrientation = mercInitialOrientation;
                        objectToMove = mainMenu.MercsStageGameObject.GetChildrenByName("MercRotationTarget", true).Where(x => x.Active).FirstOrDefault();
                    }
                    else
                    {
                        // Attachments pass no object to RotateObjectSmooth.
                        targetOrientation = attachmentInitialOrientation;
                        objectToMove = null;
                    }

                    // Relies on mainMenu and menuCameraComp having been found; it rotates from the
                    // last read orientation to the target over resetMovementDuration seconds.
                    menuCameraComp.RotateObjectSmooth(objectToMove, objectEndOrientation,
                        targetOrientation, resetMovementDuration, MenuCamerasComponent.RotationMode.Free);
                    resetWaitProgress = 0;

                    isResettingOrientation = false;
                }
            }

            if (IsSliding)
            {
                // Per-gesture slide setup: the slide range is shifted by the camera's current X.
                if (isObjectJustPickedUp)
                {
                    var cam = World.MainCamera;
                    if (cam != null)
                    {
                        objectStartSlidePosition = cam.GameObject.LocalPosition;
                        objectMaxSlideX.X = objectInitialMaxPosition.X - objectStartSlidePosition.X;
                        objectMaxSlideX.Y = objectInitialMaxPosition.Y - objectStartSlidePosition.X;
                    }
                    isObjectJustPickedUp = false;
                }

                // As with rotation, only the newest slide delta of the frame is dispatched.
                Vector2 temp = Vector2.Zero;
                if (slideBuffer.Count > 0)
                {
                    temp = slideBuffer.LastOrDefault();
                    slideBuffer.Clear();
                    DispatchSlideDelta(temp);
                }
            }

            if (slidingFadingOut)
            {
                // Unlike the rotation fade, the slide value itself decays to zero and is passed
                // directly as the delta.
                slideFadeOut = GameMath.SmoothDamp(slideFadeOut, Vector2.Zero,
                     ref slideFadeOutVelocity, Time.FromSeconds(SlideDecelerationDuration), World.DeltaTime, 1000);

                // Snaps to zero so the fade ends cleanly.
                if (slideFadeOut.Length <= 0.00001f)
                {
                    slideFadeOut = Vector2.Zero;
                    slidingFadingOut = false;
                }

                menuCameraComp?.SlideCratesList(objectStartSlidePosition, objectBGStartSlidePosition,
                    slideFadeOut, objectMaxSlideX, Vector2.Zero, 1.0f);

                // Re-arms zero-input skipping for the next slide.
                skipFirstNonZeroInputSlide = true;
            }
        }

        /// <summary>
        /// Undoes OnStart: removes the gamepad and unregisters the same five native functions.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();

            var ui = UISceneExtentions.GetUI(World);
            GameplaySceneExtentions.GetGameInputManager(World).RemoveDevice(hudGamepad);
            if (ui != null)
            {
                ui.RemoveNativeFunctionOverride("RotateObject");
                ui.RemoveNativeFunctionOverride("ReleaseObject");
                ui.RemoveNativeFunctionOverride("StartSlide");
                ui.RemoveNativeFunctionOverride("StopSlide");
                ui.RemoveNativeFunctionOverride("ResetObjectOrientation");
            }
        }
        /// <summary>
        /// Expects a dictionary with numeric "x" and "y" entries. Other shapes throw.
        /// </summary>
        private Vector2 HudValueToVector2(object val)
        {
            var obj = val as Dictionary<string, object>;
            return new Vector2(Convert.ToSingle(obj["x"]), Convert.ToSingle(obj["y"]));
        }

        /// <summary>
        /// UI callback for each drag update. It cancels any fade or reset, picks the rotating type
        /// from the camera name, queues the delta and, once per gesture, captures the start
        /// orientation and shifts the X ranges.
        /// </summary>
        public void RotateObject(object val)
        {
            //  setup on first execute if necessary
            if (menuCameraComp == null)
            {
                menuCameraComp = UISceneExtentions
                    .GetMainMenu(World)
                    ?.GetComponent<MenuCamerasComponent>();
            }

            // New input takes priority over a running fade-out, delayed reset or smooth rotation.
            isResettingOrientation = false;
            menuCameraComp?.StopSmoothRotation();
            rotationFadingOut = false;

            // Checked in order, so a camera name containing both "Weapon" and "Merc" counts as
            // Weapon. Other names return before queueing and keep the previous type.
            if (World.MainCamera.GameObject.Name.Contains("Weapon"))
            {
                ObjectRotatingType = "Weapon";
            }
            else if (World.MainCamera.GameObject.Name.Contains("Merc"))
            {
                ObjectRotatingType = "Merc";
            }
            else if (World.MainCamera.GameObject.Name.Contains("Attachment"))
            {
                ObjectRotatingType = "Attachment";
            }
            else
            {
                return;
            }

            Vector2 rotationDelta = HudValueToVector2(val);
            // NaN deltas are not queued, but the pick-up setup below still runs.
            if (!rotationDelta.IsNaN)
            {
                IsRotating = true;
                rotateObjectBuffer.Enqueue(rotationDelta);
            }

            if (isObjectJustPickedUp)
            {
                lastRotationValues.Clear();
                var cam = World.MainCamera;
                if (cam != null)
                {
                    // Must run after the type is set, because the lookup branches on
                    // ObjectRotatingType.
                    objectStartRotationOrientation = getRotationTargetLocalRotation();
                    weaponMaxRotationX.X = WeaponInitialMaxRotation.X - objectStartRotationOrientation.ToEulerDeg().Y;
                    weaponMaxRotationX.Y = WeaponInitialMaxRotation.Y - objectStartRotationOrientation.ToEulerDeg().Y;

                    mercMaxRotationX.X = MercInitialMaxRotation.X - objectStartRotationOrientation.ToEulerDeg().Y;
                    mercMaxRotationX.Y = MercInitialMaxRotation.Y - objectStartRotationOrientation.ToEulerDeg().Y;

                    attachmentMaxRotationX.X = AttachmentInitialMaxRotation.X - objectStartRotationOrientation.ToEulerDeg().Y;
                    attachmentMaxRotationX.Y = AttachmentInitialMaxRotation.Y - objectStartRotationOrientation.ToEulerDeg().Y;
                }
                isObjectJustPickedUp = false;
            }
        }

        /// <summary>
        /// Reads the current local rotation of the first active rotation target for a weapon or
        /// merc, or of the camera's parent otherwise. A missing object or an all-zero quaternion
        /// yields Identity.
        /// </summary>
        private Quaternion getRotationTargetLocalRotation()
        {
            GameObject go = null;

            if (ObjectRotatingType == "Weapon")
            {
                go = mainMenu.WeaponStageGameObject
                    .GetChildrenByName("WeaponRotationTarget", true)
                    .Where(x => x.Active)
                    .FirstOrDefault();
                if (go == null) return Quaternion.Identity;
                return go.LocalRotation == Quaternion.FromBaseValues(0, 0, 0, 0) ? Quaternion.Identity : go.LocalRotation;
            }
            else if (ObjectRotatingType == "Merc")
            {
                go = mainMenu.MercsStageGameObject
                    .GetChildrenByName("MercRotationTarget", true)
                    .Where(x => x.Active)
                    .FirstOrDefault();
                if (go == null) return Quaternion.Identity;
                return go.LocalRotation == Quaternion.FromBaseValues(0, 0, 0, 0) ? Quaternion.Identity : go.LocalRotation;
            }
            else
            {
                var camera = World.MainCamera;
                if (camera != null) return camera.GameObject.Parent.LocalRotation == Quaternion.FromBaseValues(0, 0, 0, 0) ? Quaternion.Identity : camera.GameObject.Parent.LocalRotation;
                else return Quaternion.Identity;
            }
        }

        /// <summary>
        /// Normalises one raw delta (aspect, zero-skip, rounding, step clamp) before dispatching
        /// it.
        /// </summary>
        private void processAndDispatchRotationDelta(Vector2 rotationDelta)
        {
            // Scales Y by the aspect ratio, e.g. 0.9 at 16:9 becomes about 0.506.
            rotationDelta.Y /= World.MainCamera.AspectRatio;

            //workaround to keep having 0 rotation from unity for smooth stop.
            if (skipFirstNonZeroInputRot)
            {
                // A zero input only increments the skip count.
                if (rotationDelta.IsZero)
                {
                    ++numSkippedInputsRot;
                    return;
                }

                // Divisor is max(1, n-1)*2: with 0, 1 or 2 skipped inputs it halves the delta;
                // with 4 skipped it divides by 6.
                rotationDelta /= GameMath.Max(1, numSkippedInputsRot - 1) * 2;
                skipFirstNonZeroInputRot = false;
                numSkippedInputsRot = 0;
            }

            // Rounds X to two decimals, e.g. 0.034 becomes 0.03.
            rotationDelta.X = (float)Math.Round(rotationDelta.X, 2);

            // At gesture start the history is empty, so the comparison uses the default value.
            var lastRotationValue = lastRotationValues.LastOrDefault();

            bool clampX = true;
            bool clampY = true;

            // Limits the change from the last dispatched delta per axis. E.g. last X 0.10, new X
            // 0.20, limit 0.03: the difference -0.10 is below -0.03, so X becomes 0.13.
            var clampedDelta = lastRotationValue - rotationDelta;

            if (clampX&& clampedDelta.X < -MaxRotationIncrement.X)
            {
                rotationDelta.X = MaxRotationIncrement.X + lastRotationValue.X;
            }
            else
            if (clampX&& clampedDelta.X > MaxRotationIncrement.X)
            {
                rotationDelta.X = lastRotationValue.X - MaxRotationIncrement.X;
            }
            if (clampY&& clampedDelta.Y < -MaxRotationIncrement.Y)
            {
                rotationDelta.Y = MaxRotationIncrement.Y + lastRotationValue.Y;
            }
            else
            if (clampY&& clampedDelta.Y > MaxRotationIncrement.Y)
            {
                rotationDelta.Y = lastRotationValue.Y - MaxRotationIncrement.Y;
            }


            dispatchRotationDelta(rotationDelta);
        }
        /// <summary>
        /// Records the delta in the trimmed history and forwards it with per-type ranges to
        /// MenuCamerasComponent.RotateObject. Without the camera component, nothing is recorded or
        /// dispatched.
        /// </summary>
        private void dispatchRotationDelta(Vector2 rotationDelta)
        {
            if (menuCameraComp != null)
            {
                while (!(lastRotationValues.Count < NumLastInputs)) lastRotationValues.Dequeue();
                // The loop above keeps at most NumLastInputs values, so adding this one leaves at
                // most six.
                lastRotationValues.Enqueue(rotationDelta);

                if (ObjectRotatingType == "Weapon")
                {
                    if (!BoundWeaponRotationX)
                    {
                        // An unbounded axis gets NaN; a bounded X keeps the range computed at
                        // pick-up.
                        weaponMaxRotationX = Vector2.NaN;
                    }

                    if (!BoundWeaponRotationY)
                    {
                        weaponMaxRotationY = Vector2.NaN;
                    }
                    else
                    {
                        weaponMaxRotationY = Vector2.Zero;
                    }
                    // Uses the first active child named WeaponRotationTarget.
                    var targetChildObject = mainMenu.WeaponStageGameObject.GetChildrenByName("WeaponRotationTarget", true).Where(x => x.Active).FirstOrDefault();

                    menuCameraComp.RotateObject(targetChildObject, objectStartRotationOrientation,
                    rotationDelta,
                    weaponMaxRotationX, weaponMaxRotationY, ObjectRotationSpeed);
                }
                else if (ObjectRotatingType == "Merc")
                {
                    if (!BoundMercRotationX)
                    {
                        mercMaxRotationX = Vector2.NaN;
                    }

                    if (!BoundMercRotationY)
                    {
                        mercMaxRotationY = Vector2.NaN;
                    }
                    else
                    {
                        mercMaxRotationY = Vector2.Zero;
                    }
                    var targetChildObject = mainMenu.MercsStageGameObject.GetChildrenByName("MercRotationTarget", true).Where(x => x.Active).FirstOrDefault();

                    menuCameraComp.RotateObject(targetChildObject, objectStartRotationOrientation,
                                          rotationDelta,
                                          mercMaxRotationX, mercMaxRotationY, ObjectRotationSpeed);
                }
                else
                {
                    if (!BoundAttachmentRotationX)
                    {
                        attachmentMaxRotationX = Vector2.NaN;
                    }

                    if (!BoundAttachmentRotationY)
                    {
                        attachmentMaxRotationY = Vector2.NaN;
                    }
                    else
                    {
                        attachmentMaxRotationY = Vector2.Zero;
                    }

                    menuCameraComp.RotateObject(null, objectStartRotationOrientation,
                                               rotationDelta,
                                               attachmentMaxRotationX, attachmentMaxRotationY,
                                               ObjectRotationSpeed);
                }
            }
        }

        /// <summary>
        /// UI callback at the end of a rotation drag. It ends live rotation, re-arms the
        /// per-gesture setup and, from the recorded deltas, either starts a fade-out or goes
        /// straight to the delayed reset.
        /// </summary>
        public void ReleaseObject()
        {

            IsRotating = false;
            resetWaitProgress = 0.0f;

            isObjectJustPickedUp = true;

            objectEndOrientation = getRotationTargetLocalRotation();
            // Counted before leading zeros are removed; a count of 6 means the history was full.
            int numValuesParsed = lastRotationValues.Count();
            //remove 0s.
            while (lastRotationValues.Count > 0 && lastRotationValues.Peek().IsZero) lastRotationValues.Dequeue();

            // With more than two values, the half with the largest squared length is dropped and
            // the rest are averaged; e.g. 5 values drops 2 and keeps the 3 smallest.
            if (lastRotationValues.Count > 2)
            {
                var numPruneValues = lastRotationValues.Count / 2;
                var lastRotationValuesOrdered = lastRotationValues.OrderBy(x => x.LengthSq).Take(lastRotationValues.Count - numPruneValues).ToArray();

                rotationFadeOut = lastRotationValuesOrdered.Average();

                // With a full history, rescales the average to the length of the smallest kept
                // value, keeping its direction.
                if (!rotationFadeOut.IsZero && numValuesParsed == 6) //means buffer contains enough values not to be within the fix for an early transition to 0 input.
                    rotationFadeOut *= lastRotationValuesOrdered.Min(x => x.Length) / rotationFadeOut.Length;

                //workaround to cancel-out rounding errors.
                if (rotationFadeOut.Length <= 0.001f) rotationFadeOut = Vector2.Zero;
            }
            else if (lastRotationValues.Count > 0 && numValuesParsed < 6)
            {
                // With one or two values and a partial history, plain average.
                rotationFadeOut = lastRotationValues.Average();
                //workaround to cancel-out rounding errors.
                if (rotationFadeOut.Length < 0.001f) rotationFadeOut = Vector2.Zero;
            }

            // With at least two values, the fade starts from the last value and moves by the last
            // step scaled by RotationFadeOutSpeed, e.g. X 0.10 then 0.13 gives 0.03 × 0.8 = 0.024
            // per frame at first.
            if (lastRotationValues.Count > 1)
            {
                rotationFadingOut = true;
                int lastIndex = (lastRotationValues.Count - 1);
                rotationFadeOutMovement = lastRotationValues.ElementAt(lastIndex) - lastRotationValues.ElementAt(lastIndex - 1);
                rotationFadeOutMovement *= RotationFadeOutSpeed;
                rotationFadeOut = lastRotationValues.LastOrDefault();
            }
            else
            {
                // With one value or none, there is nothing to coast, so the reset wait starts
                // immediately.
                isResettingOrientation = true;
            }

            // Empties the history for the next gesture.
            lastRotationValues.Clear();
        }

        /// <summary>
        /// Cancels all rotation phases and snaps the current type's object to its rest orientation
        /// immediately, with no smoothing.
        /// </summary>
        public void ResetObjectOrientation()
        {
            IsRotating = false;
            rotationFadingOut = false;
            isResettingOrientation = false;
            isObjectJustPickedUp = true;
            ObjectOrientationAfterSmoothRotate = Quaternion.FromBaseValues(0, 0, 0, 0);
            resetWaitProgress = 0;

            Quaternion targetOrientation = Quaternion.Identity;
            GameObject objectToMove = null;


            if (ObjectRotatingType == "Weapon")
            {
                targetOrientation = weaponInitialOrientation;
                objectToMove = mainMenu.WeaponStageGameObject.GetChildrenByName("WeaponRotationTarget", true).Where(x => x.Active).FirstOrDefault();
            }
            else if (ObjectRotatingType == "Merc")
            {
                targetOrientation = mercInitialOrientation;
                // The merc target is looked up by name without the Active filter used elsewhere.
                objectToMove = mainMenu.MercsStageGameObject.GetChildByName("MercRotationTarget", true);
            }
            else if (ObjectRotatingType == "Attachment")
            {
                targetOrientation = attachmentInitialOrientation;
            }
            else
            {
                // An unknown or unset type returns after the flags are already cleared.
                return;
            }

            // Attachments have no target object, so the camera's parent is rotated instead.
            if (objectToMove != null)
            {
                objectToMove.LocalRotation = targetOrientation;
            }
            else
            {
                var cam = World.MainCamera;
                if (cam != null) cam.GameObject.Parent.LocalRotation = targetOrientation;
            }
        }

        /// <summary>
        /// History length; ReleaseObject's literal 6 checks equal this value.
        /// </summary>
        private const int NumLastInputs = 6;
        private bool _IsRotating;
        /// <summary>
        /// The setter toggles the gamepad's Aiming source only on a change; IsSliding drives the
        /// same source.
        /// </summary>
        private bool IsRotating
        {
            get
            {
                return _IsRotating;
            }

            set
            {
                if (_IsRotating != value)
                {
                    hudGamepad.SetInputSource(HudGamepad.InputSource.Aiming, value);
                    _IsRotating = value;
                }
            }
        }

        /// <summary>
        /// UI callback for each slide drag update: queues the delta and cancels any running slide
        /// fade-out.
        /// </summary>
        private void StartSlide(object val)
        {
            Vector2 slideDelta = HudValueToVector2(val);
            if (!slideDelta.IsNaN)
            {
                IsSliding = true;
                slidingFadingOut = false;
                slideBuffer.Enqueue(slideDelta);
            }
        }

        /// <summary>
        /// Applies the same aspect scaling and zero-skip scaling as rotation, then negates and
        /// rounds X before sliding the crates list.
        /// </summary>
        private void DispatchSlideDelta(Vector2 slideDelta)
        {
            slideDelta.Y /= World.MainCamera.AspectRatio;

            if (skipFirstNonZeroInputSlide)
            {
                if (slideDelta.IsZero)
                {
                    ++numSkippedInputsSlide;
                    return;
                }

                slideDelta /= GameMath.Max(1, numSkippedInputsSlide - 1) * 2;
                skipFirstNonZeroInputSlide = false;
                numSkippedInputsSlide = 0;
            }

            if (menuCameraComp != null)
            {
                slideDelta.X = (float)Math.Round(-slideDelta.X, 2);

                menuCameraComp.SlideCratesList(objectStartSlidePosition, objectBGStartSlidePosition,
                    slideDelta, objectMaxSlideX, Vector2.Zero, 1.0f);
                // The last step is where the slide's ease-out starts on release.
                slideFadeOut = slideDelta;
            }
        }
        /// <summary>
        /// Ends the live slide, starts the fade-out in OnUpdate and re-arms the per-gesture setup.
        /// </summary>
        private void StopSlide()
        {
            IsSliding = false;
            slidingFadingOut = true;
            isObjectJustPickedUp = true;
        }

        private bool _IsSliding;
        private bool IsSliding
        {
            get
            {
                return _IsSliding;
            }

            set
            {
                if (_IsSliding != value)
                {
                    hudGamepad.SetInputSource(HudGamepad.InputSource.Aiming, value);
                    _IsSliding = value;
                }
            }
        }
    }
}
