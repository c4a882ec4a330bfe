/*
 * Runs menu presentation effects as one timed queue that advances once per frame. The effects
 * include camera moves, fades, background changes, 3D model switches, lottery wheel and crate
 * animations, and voice lines. Public entry points such as EnterLottery or CrateOpeningTransition
 * first call ClearAllQueue, then queue MenuCameraAnimation entries, each paired with a delay in
 * seconds, and finally call StartCallQueue. OnUpdate waits out the head entry's delay, removes the
 * entry and runs its delegate; the delegate starts the effect through a component cached in
 * OnStart and calls computeEndAnimationTimer to extend the estimated remaining run time. Once no
 * delays are left, OnUpdate waits out that remaining time and then clears InAnimation.
 * animationQueue and animationDelay are kept index-aligned and shared by every sequence, so
 * starting a new sequence discards whatever the previous one still had pending.
 */
using System;
using System.Collections.Generic;
using Ixtarex.Engine;
using Ixtarex.Util;
using System.Linq;


namespace Game
{
    /// <summary>
    /// All collaborators are looked up once in OnStart, and each public sequence method checks the
    /// cached fields it needs and returns early when one of them is null.
    /// </summary>
    [Component("Game Specific/UI/Menu Camera Animations DemoMode", false)]
    [KeepInHeadlessMode(false)]
    public class MenuCameraAnimationComponentDemoMode : Component
    {
        /// <summary>
        /// Set in OnStart. It registers the native function override and dispatches the print
        /// callbacks; it is always used through ?., so a missing UI skips those steps.
        /// </summary>
        protected UIComponent UI { get; private set; }

        /// <summary>
        /// Public, and written by StartCallQueue, ClearAllQueue and OnUpdate. It stays true from
        /// StartCallQueue until the estimated run time of the last launched effect has elapsed, so
        /// it can be read to tell whether a sequence is still playing.
        /// </summary>
        public bool InAnimation = false;
        /// <summary>
        /// Pending entries in launch order. Index i here pairs with index i of animationDelay, and
        /// every add or removal touches both lists together.
        /// </summary>
        private List<MenuCameraAnimation> animationQueue = new List<MenuCameraAnimation>();
        /// <summary>
        /// Each entry's wait before it runs, counted from the launch of the entry before it.
        /// </summary>
        private List<Time> animationDelay = new List<Time>();
        /// <summary>
        /// Fraction from 0 to 1 of the head entry's delay that has already elapsed; it returns to 0
        /// after each launch.
        /// </summary>
        private float delayProgress = 0f;
        /// <summary>
        /// Estimated time still needed, counted from the latest launch, until every launched effect
        /// has finished. StartCallQueue resets it to zero and computeEndAnimationTimer updates it
        /// as each entry runs.
        /// </summary>
        private Time endAnimationTimer;
        /// <summary>
        /// Set once every entry has launched; it switches OnUpdate from launching entries to
        /// waiting out endAnimationTimer.
        /// </summary>
        private bool waitForLastAnimation = false;
        /// <summary>
        /// Fraction from 0 to 1 of endAnimationTimer that has elapsed during the final wait.
        /// </summary>
        private float endAnimationProgress = 0f;


        /// <summary>
        /// Supplies the lottery, crates and background stage objects. EnterLottery and both crate
        /// methods return early without it.
        /// </summary>
        MainMenuComponent mainMenu;


        // Menu Camera Component for fetching existing camera and transition
        MenuCamerasComponent menuCameraComp;
        /// <summary>
        /// Seconds for the sideways camera slide and picture move into the lottery. Half of this
        /// value also sets the background and smoke fade lengths and the delays before the fade and
        /// the camera cut.
        /// </summary>
        public float LotteryDurationSwipe { get; set; } = 0.5f;
        /// <summary>
        /// Camera id in use when EnterLottery ran, so LeaveLottery can slide back to it;
        /// LeaveLottery uses MercCamera when it is empty.
        /// </summary>
        private string outOfLotteryRefCamera;
        
        // Menu Background Manager Component
        MenuBackgroundManagerComponent backgroundManager;
        /// <summary>
        /// Fallback that EnterLottery uses when LotteryDurationZoomToWheel is zero or negative.
        /// </summary>
        public float LotteryDurationZoomToWheelDefault { get; set; } = 6f;
        /// <summary>
        /// Public override for the wheel intro length, where the initial -1 means unset.
        /// EnterLottery writes the default into it, so after the first call it keeps that value
        /// until someone changes it.
        /// </summary>
        public float LotteryDurationZoomToWheel = -1f;
        /// <summary>
        /// Offset applied to the Picture asset on lottery entry with isEndPosition false.
        /// LeaveLottery undoes it with a reset move rather than the negated vector.
        /// </summary>
        public Vector3 BackgroundPictureTranslation { get; set; } = new Vector3(26f, 0f, 0f);
        public float LotteryDurationZoomOutOfWheel { get; set; } = 4.6f;
        public float LotteryDurationSwipeBack { get; set; } = 0.5f;
        /// <summary>
        /// Background set name captured by EnterLottery and restored by LeaveLottery, which uses
        /// plain when it is empty.
        /// </summary>
        private string outOfLotteryRefBackground;


        // Menu 3D loader: for Crates and Weapons
        Menu3DLoaderComponent menu3DLoader;
        LotteryComponentDemoMode lotteryCompDemoMode;
        LotteryVFXAnimatorComponent lotteryVFXAnimator;
        WeaponsInventoryComponent weaponInventory;
        MenuVOComponent menuVO;
        /// <summary>
        /// Fade length for the background and smoke when a crate opening starts; four fifths of it
        /// is also the delay before the reveal clip.
        /// </summary>
        public float CrateOpeningFadeDuration { get; set; } = 0.5f;
        /// <summary>
        /// Target playback length for the Chest_reveal embedded clip and for the crate fade-in.
        /// </summary>
        public float CrateOpeningCameraDescentDuration { get; set; } = 1.5f;
        /// <summary>
        /// Fraction of the reveal clip's playback time after which the crate open animation fires;
        /// 0.9 means at ninety percent.
        /// </summary>
        public float CrateOpenAtTimer { get; set; } = 0.9f;
        /// <summary>
        /// Length of the background change, crate fade and smoke reset when returning from a crate,
        /// and also the delay before the camera switches back.
        /// </summary>
        public float BackFromCrateOpeningDuration { get; set; } = 0.5f;


        /// <summary>
        /// Resolves every collaborator once. A missing scene or object leaves its field null, and
        /// later methods test those fields instead of looking them up again.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            UI = World.GetUI();
            // Routes UI calls named BackFromCrateOpening to NativeBackFromCrateOpening; OnStop
            // removes the override under the same name.
            UI?.OverrideNativeFunction("BackFromCrateOpening", (Action<string>)NativeBackFromCrateOpening, true, false);
            var scene = World.GetMainMenu();
            mainMenu = scene?.GetComponent<MainMenuComponent>();
            menuCameraComp = scene?.GetComponent<MenuCamerasComponent>();
            backgroundManager = scene?.GetComponent<MenuBackgroundManagerComponent>();
            menu3DLoader = scene?.GetComponent<Menu3DLoaderComponent>();
            // Reached through the lottery stage object, so this is null when the main menu or that
            // stage is missing.
            lotteryCompDemoMode = mainMenu?.LotteryStageGameObject?.GetComponent<LotteryComponentDemoMode>();
            // Takes the first component of that type among the reward container's components;
            // FirstOrDefault gives null when there is none.
            lotteryVFXAnimator = lotteryCompDemoMode?.RewardContainerGameObject.AllComponents.OfType<LotteryVFXAnimatorComponent>().FirstOrDefault();
            weaponInventory = World.GetMetaGame().GetComponent<WeaponsInventoryComponent>();
            menuVO = World.GetMetaGame().GetComponent<MenuVOComponent>();
        }

        public override void OnStop()
        {
            base.OnStop();
            UI?.RemoveNativeFunctionOverride("BackFromCrateOpening");
        }

        /// <summary>
        /// Each frame while InAnimation is set, OnUpdate does one of three things: advances the
        /// head entry's delay and launches it, notices that the delay list has emptied, or waits
        /// out endAnimationTimer. At most one entry launches per frame because delayProgress
        /// returns to zero after a launch, so entries queued with zero delay start on consecutive
        /// frames rather than together.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            if (InAnimation)
            {
                if (waitForLastAnimation) // Do the last frame animation for menu callers
                {
                    // Progress is a fraction of the remaining time. Example: with
                    // endAnimationTimer at 2 s, a frame of 1/60 s adds 1/120, so the wait ends
                    // after about 120 frames.
                    endAnimationProgress = GameMath.Clamp01(endAnimationProgress + World.DeltaTime / endAnimationTimer);

                    if (endAnimationProgress >= 1f)
                    {
                        InAnimation = false;
                        waitForLastAnimation = false;
                    }
                }
                else if (animationDelay == null || animationDelay.Count == 0) // All animations have been launched, remove queue and wait for end of last animation
                {
                    // The final wait starts from zero on the frame after the last launch. The
                    // remaining-time estimate is final by then because no further delegates will
                    // adjust it.
                    endAnimationProgress = 0.0f;
                    waitForLastAnimation = true;
                }
                else // Animations are still queued up
                {
                    var delay = animationDelay[0];
                    // Example: a 0.25 s delay gains about 0.067 per 1/60 s frame and launches
                    // around the fifteenth frame. Clamp01 stops the value from going past 1 after
                    // a long frame.
                    delayProgress = GameMath.Clamp01(delayProgress + World.DeltaTime / delay);

                    if (delayProgress >= 1f)
                    {
                        // The launch comes before the reset so that the next frame measures the
                        // new head entry's delay from zero.
                        callNextQueuedAnimation();
                        delayProgress = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Pops the head entry and runs its delegate with the entry's parameters, its delay and its
        /// end handler. The delay is passed so the delegate can fold it into endAnimationTimer.
        /// </summary>
        private void callNextQueuedAnimation()
        {
            // Returns on an empty queue. OnUpdate only calls this when the delay list is
            // non-empty, which the paired lists make the same as a non-empty queue.
            if (this.animationQueue == null || this.animationQueue.Count() == 0) return;

            // Both values are read before removal because UnqueueAnimation drops index 0 from both
            // lists.
            var anim = animationQueue[0];
            var delay = animationDelay[0];
            // The entry is removed before its delegate runs, so a delegate that clears the queue
            // and queues a new sequence keeps that sequence whole.
            UnqueueAnimation(0);
            anim.AnimationDelegate(anim.ParameterDelegate, delay, anim.EndOfAnimationHandler);
        }

        /// <summary>
        /// Create a new queued UI animation to the current animation queue
        /// Created by MenuCameraComponents, send back animation delegate, handler and parameters, and calculated duration
        /// </summary>
        /// <param name="animation"></param>
        /// <param name="delayDuration"></param>
        public void QueueAnimation(MenuCameraAnimation animation, float delayDuration = 0f)
        {
            // Appending to both lists in the same call keeps them index-aligned. The delay is
            // stored as a Time built from seconds, and entries added while others are still
            // pending launch in turn because OnUpdate reads the lists again every frame.
            animationQueue.Add(animation);
            animationDelay.Add(Time.FromSeconds(delayDuration));
        }

        /// <summary>
        /// Remove queued animation at first index (the next callback in the queue)
        /// </summary>
        /// <param name="index"></param>
        public void UnqueueAnimation(int index = 0)
        {
            // Each list is checked on its own, so a call on an empty queue does nothing instead of
            // throwing; an index past the end still throws from RemoveAt.
            if (this.animationQueue != null && this.animationQueue.Count() != 0) animationQueue.RemoveAt(index);
            if (this.animationDelay != null && this.animationDelay.Count() != 0) animationDelay.RemoveAt(index);
        }

        /// <summary>
        /// Queue animations, set end of callbacks queue time, and start managing if all has been launched
        /// </summary>
        public void StartCallQueue()
        {
            // Starts only when there is at least one entry and both lists have the same length.
            // Otherwise the call is ignored and InAnimation keeps its previous value.
            if (!(this.animationQueue != null && this.animationQueue.Count() != 0 && this.animationDelay != null) ||
                !(this.animationDelay.Count() == this.animationQueue.Count())) return;

            // Zero before any launch. The first delegate's computeEndAnimationTimer call therefore
            // replaces it with that entry's duration whenever the delay plus duration is positive.
            endAnimationTimer = Time.FromSeconds(0f);
            waitForLastAnimation = false;
            InAnimation = true;
        }

        /// <summary>
        /// Clean the queued animation list and stop last animation
        /// </summary>
        public void ClearAllQueue()
        {
            // Stops OnUpdate's tracking and drops pending entries. Effects whose delegates already
            // ran keep playing, and handlers already subscribed to fade events stay subscribed.
            InAnimation = false;
            waitForLastAnimation = false;
            animationQueue.Clear();
            // TrimExcess also releases the capacity the lists had grown to.
            animationQueue.TrimExcess();
            animationDelay.Clear();
            animationDelay.TrimExcess();
        }

        /// <summary>
        /// Keeps endAnimationTimer as the time left, counted from this launch, until the
        /// longest-running launched effect ends. If the new effect, which starts delay after the
        /// previous launch, outlasts the old remainder, the remainder becomes its duration;
        /// otherwise the elapsed delay is subtracted. Example: remainder 3 s, delay 1 s, duration 1
        /// s gives 3 &lt; 2 false, so 3 - 1 = 2 s; remainder 1 s, delay 0.5 s, duration 2 s gives 1
        /// &lt; 2.5, so 2 s.
        /// </summary>
        private void computeEndAnimationTimer(Time delay, float duration = 0f)
        {
            if (endAnimationTimer.Seconds < (delay.Seconds + duration))
            {
                endAnimationTimer = Time.FromSeconds(duration);
            }
            else
            {
                endAnimationTimer -= delay;
            }
        }


        // List of existing camera movement animation

        /// <summary>
        /// Create a new MenuCameraAnimation to translate a background camera to a position with a specific duration
        /// </summary>
        private void translateCamera(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // Without the camera component the entry returns before updating endAnimationTimer or
            // calling its handler.
            if (this.menuCameraComp == null) return;

            // Like the other delegates, this one needs a dictionary holding exactly the keys it
            // reads, with those exact boxed types. A missing key throws, and so does a boxed
            // double where a float cast is made.
            var dict = (parameters as Dictionary<string, object>);
            string callback = (String)dict["callback"];
            string positionId = (String)dict["positionId"];
            float duration = (float)dict["duration"];

            menuCameraComp.MoveBgSceneCamera(callback, positionId, duration);
                
            computeEndAnimationTimer(delay, duration);

            // The handler runs as soon as the move has been requested, not after its duration has
            // elapsed.
            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;

        }

        /// <summary>
        /// Uninterpolated, hard set the camera came to refered camera
        /// </summary>
        private void changeCamera(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.menuCameraComp == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string callback = (String)dict["callback"];
            string cameraId = (String)dict["cameraId"];

            menuCameraComp.MoveToCamera(callback, cameraId);

            // A hard camera switch has no duration, so only the delay is subtracted from the
            // remaining time.
            computeEndAnimationTimer(delay);

            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }


        // List of existing background animation

        /// <summary>
        /// Post process the camera travel by interpolating with the given duration.
        /// </summary>
        private void travellingCameraSequence(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            TravelingCameraComponent traveller = (TravelingCameraComponent)dict["camera"];
            float totalDuration = (float)dict["duration"];
            string callback = (String)dict["callback"];

            // The traveller's natural length is recomputed first because it is the numerator of
            // the speed factor below.
            traveller.ComputeTotalTravelDuration();
            if (totalDuration > 0)
            {
                // Scales speed so the whole travel fits totalDuration: a 10 s natural travel asked
                // to take 5 s gives a factor of 2. The factor multiplies the current
                // SpeedMultiplier, so it compounds with whatever multiplier the traveller already
                // had.
                double changeValue = traveller.totalTravelDuration / totalDuration;
                traveller.SpeedMultiplier *= (float)changeValue;

                computeEndAnimationTimer(delay, totalDuration);
            }
            else
            {
                // A zero or negative duration leaves the speed unchanged and passes that same
                // value to the timer.
                computeEndAnimationTimer(delay, totalDuration);
            }

            // The callback step is set before RestartTraveling so the restarted travel carries it.
            traveller.CallbackStep = callback;
            traveller.RestartTraveling();
            

            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Fade effect
        /// </summary>
        private void fade(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            FadeComponent fadeComp = (FadeComponent)dict["fadeComp"];
            float opacity = (float)dict["opacity"];
            float duration = (float)dict["duration"];

            fadeComp.FadeTo(opacity, duration);
            // The handler is not called here; it is subscribed to FadeEndedEvent and runs when the
            // fade component raises that event. Adding a null handler adds nothing, and the
            // subscription is not removed in this method.
            fadeComp.FadeEndedEvent += endOfAnimationHandler;

            computeEndAnimationTimer(delay, duration);
        }

        /// <summary>
        /// Unfade with possible custom reset values
        /// </summary>
        private void resetFade(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            FadeComponent fadeComp = (FadeComponent)dict["fadeComp"];
            float duration = (float)dict["duration"];

            // A positive duration is passed through, while zero or less calls ResetFade with no
            // argument. The timer still receives the given value.
            if (duration > 0f)
                fadeComp.ResetFade(duration);
            else
                fadeComp.ResetFade();
            // As in fade, the handler runs on FadeEndedEvent rather than immediately.
            fadeComp.FadeEndedEvent += endOfAnimationHandler;

            computeEndAnimationTimer(delay, duration);
        }
        
        /// <summary>
        /// Pulsing transparency
        /// </summary>
        private void pulse(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            FadeComponent fadeComp = (FadeComponent)dict["fadeComp"];
            string pulseMode = (string)dict["mode"];
            // Mode stop halts the pulse. Any other value, null included, starts a pulse and then
            // requires speed and duration keys.
            if (pulseMode != null && pulseMode == "stop")
            {
                fadeComp.StopPulse();
                // This only removes a delegate equal to the one attached to this stop entry.
                fadeComp.PulseBlinkEndedEvent -= endOfAnimationHandler;
                computeEndAnimationTimer(delay);
            }
            else
            {
                float speed = (float)dict["speed"];
                float duration = (float)dict["duration"];

                fadeComp.Pulse(speed, duration);
                fadeComp.PulseBlinkEndedEvent += endOfAnimationHandler;

                // A duration of exactly -1 is kept out of endAnimationTimer, so InAnimation can
                // clear regardless of how long the pulse runs.
                if (duration != -1f)
                {
                    computeEndAnimationTimer(delay, duration);
                }
            }
        }

        /// <summary>
        /// Blinking transparency
        /// </summary>
        private void blink(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            FadeComponent fadeComp = (FadeComponent)dict["fadeComp"];

            string blinkMode = (string)dict["mode"];
            // Uses the same stop and start split as pulse, with an extra offDuration key when
            // starting.
            if (blinkMode != null && blinkMode == "stop")
            {
                fadeComp.StopBlink();
                fadeComp.PulseBlinkEndedEvent -= endOfAnimationHandler;
                computeEndAnimationTimer(delay);
            }
            else
            {
                float speed = (float)dict["speed"];
                float duration = (float)dict["duration"];
                float offDuration = (float)dict["offDuration"];

                fadeComp.Blink(speed, duration, offDuration);
                fadeComp.PulseBlinkEndedEvent += endOfAnimationHandler;

                // Only duration feeds the timer, not offDuration, and -1 again skips it.
                if (duration != -1f) computeEndAnimationTimer(delay, duration);
            }
        }


        /// <summary>
        /// Blurring background
        /// </summary>
        private void blur(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.menuCameraComp == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string callback = (String)dict["callback"];
            float duration = (float)dict["duration"];
            float finalBlur = (float)dict["finalBlur"];
            float sigmaHorizontal = (float)dict["sigmaHorizontal"];
            float sigmaVertical = (float)dict["sigmaVertical"];

            // The handler is called right after ApplyBlur has been requested, and the timer takes
            // the blur duration.
            menuCameraComp.ApplyBlur(callback, duration, finalBlur, sigmaHorizontal, sigmaVertical);
            computeEndAnimationTimer(delay, duration);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        private void rotateObjectSmooth(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.menuCameraComp == null) return;

            var dict = (parameters as Dictionary<string, object>);
            
            // The target is read with as, so a value of another type becomes null instead of
            // throwing. The quaternions and the mode are unboxed and must match their types
            // exactly.
            GameObject target = (dict["target"] as GameObject);
            Quaternion startOrientation = (Quaternion)dict["startOrientation"];
            Quaternion endOrientation = (Quaternion)dict["endOrientation"];
            float duration = (float)dict["duration"];
            MenuCamerasComponent.RotationMode mode = (MenuCamerasComponent.RotationMode)dict["mode"];
            
            // The rotation is forwarded to the camera component, which is why that component is
            // required even though no camera is moved.
            menuCameraComp.RotateObjectSmooth(target, startOrientation, endOrientation, duration, mode);

            computeEndAnimationTimer(delay, duration);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Change the static background graphically
        /// </summary>
        private void changeBackground(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // changeBackground never calls endOfAnimationHandler, so a handler attached to such an
            // entry does not run.
            if (this.backgroundManager == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string callback = (String)dict["callback"];
            string screen = (String)dict["screen"];
            float duration = (float)dict["duration"];

            // The callback string, screen name and duration go to the background manager
            // unchanged.
            backgroundManager.NativeChangeBackgroundSmoothly(callback, screen, duration);

            computeEndAnimationTimer(delay, duration);
        }

        /// <summary>
        /// Change a static 2D asset's size
        /// </summary>
        private void change2DAssetSize(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.backgroundManager == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string mode = (string)dict["mode"];
            string asset = (string)dict["asset"];
            float duration = (float)dict["duration"];

            // Mode reset calls NativeResetChangeSpriteSize and needs no size key. Any other mode,
            // null included, requires a size key holding a boxed Vector2. The handler is not
            // called in either branch.
            if (mode != null && mode == "reset")
            {
                backgroundManager.NativeResetChangeSpriteSize(asset, duration);
            }
            else
            {
                Vector2 Size = (Vector2)dict["size"];
                backgroundManager.NativeChangeSpriteSize(asset, duration, Size);
            }

            computeEndAnimationTimer(delay, duration);
        }

        /// <summary>
        /// Move a static 2D asset's position
        /// </summary>
        private void move2DAsset(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.backgroundManager == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string mode = (string)dict["mode"];
            string asset = (string)dict["asset"];
            float duration = (float)dict["duration"];

            // Mode reset calls NativeResetPicturePosition and needs no movement key. Otherwise
            // movement must be a boxed Vector3 and isEndPosition a bool. The handler is not
            // called.
            if (mode != null && mode == "reset")
            {
                backgroundManager.NativeResetPicturePosition(asset, duration);
            }
            else
            {
                Vector3 Movement = (Vector3)dict["movement"];
                bool isEndPosition = (bool)dict["isEndPosition"];
                backgroundManager.NativeMovePicture(asset, duration, Movement, isEndPosition);
            }

            computeEndAnimationTimer(delay, duration);
        }

        /// <summary>
        /// Show the camera message over the lottery screen at the chosen camera's stage
        /// </summary>
        private void displayLotteryStage(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // The stage key is read before the null check, so a missing key throws even when there
            // is no lottery component. Stages are passed as ints, cast from
            // LotteryComponentDemoMode.LotteryStage values.
            var dict = (parameters as Dictionary<string, object>);
            int stageName = (int)dict["stageName"];

            if (this.lotteryCompDemoMode == null) return;

            lotteryCompDemoMode.DisplayLotteryStage(stageName);

            // Showing a stage has no duration, so only the delay is subtracted.
            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }


        // List of existing 3D loader animations

        /// <summary>
        /// Unload all preloaded Weapons model
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void unloadAllWeapons(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // Reads no parameters, so it can be queued with null.
            if (this.menu3DLoader == null) return;

            menu3DLoader.UnloadAllPreloadedWeapons();

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Load a given attchment model to a given weapon, but stay in loaded group
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void loadAttachment(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // Returns early when either the loader or the weapons inventory is missing.
            if (this.menu3DLoader == null || this.weaponInventory == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string callback = (String)dict["callback"];
            string attId = (String)dict["attId"];
            bool isEnabled = (bool)dict["isEnabled"];
            string animationType = (String)dict["animationType"];

            // The handler runs right after the load has been requested.
            menu3DLoader.LoadAttachmentModel(callback, attId, isEnabled, animationType);

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Activate / disable a model's attachment
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void switchToModel(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.menu3DLoader == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string objectType = (String)dict["objectType"];
            string refCameraName = (String)dict["refCameraName"];
            string animationType = (String)dict["animationType"];
            string animationColor = (String)dict["animationColor"];
            bool fromAsync = (bool)dict["fromAsync"];
            string targetObjectId = (String)dict["targetObjectId"];
            string callback = (String)dict["callback"];

            // Forwards all seven values in order. The string casts accept null, which
            // CrateOpeningTransition uses for animationType, animationColor and callback, but
            // fromAsync must be a boxed bool.
            menu3DLoader.SwitchModel(objectType, refCameraName, animationType, animationColor, fromAsync, targetObjectId, callback);
           
            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Play character's unlock animation retreived from the loaded 3D model
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void triggerAnimation(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // Returns before the timer and handler when there is no 3D loader.
            if (this.menu3DLoader == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string animName = (String)dict["animName"];
            GameObject animTarget = (GameObject)dict["animTarget"];
            string color = (String)dict["color"];
            bool fromAsync = (bool)dict["fromAsync"];

            menu3DLoader.TriggerAnimation(animName, animTarget, color, fromAsync);

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Run background animation
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void backgroundVfx(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // Finds the Vfx component by walking Background then Vfx under the world root on every
            // call, rather than using a cached field; a null component ends the entry before the
            // timer and handler.
            AssetsBackgroundVfxComponent targetVfxComp = World.Root.GetChildByName("Background").GetChildByName("Vfx").GetComponent<AssetsBackgroundVfxComponent>();
            if (targetVfxComp == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string screen = (string)dict["screen"];

            targetVfxComp.NativePlayBackgroundScreenVfx(screen);

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Toggle the background smoke plays / stops
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void toggleSmoke(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.backgroundManager == null) return;

            var dict = (parameters as Dictionary<string, object>);
            // toggle must be a boxed bool and is passed straight to NativeToggleSmoke.
            bool toggle = (bool)dict["toggle"];

            backgroundManager.NativeToggleSmoke(toggle);

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Play a clip from a embedded animator
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void playEmbeddedAnimatorClip(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            EmbeddedAnimatorComponent animator= (EmbeddedAnimatorComponent)dict["animator"];
            // The animator comes from the parameters, and a null one ends the entry before any
            // other key is read or the timer is touched.
            if (animator == null) return;

            string clipName = (string)dict["clipName"];
            bool loop = (bool)dict["loop"];
            bool backwards = (bool)dict["backwards"];
            float duration = (float)dict["duration"];

            // A null or empty clipName keeps the current clip; CrateOpeningTransition passes null
            // this way.
            if (!String.IsNullOrEmpty(clipName))
            {
                animator.CurrentClip = animator.GetClipIndex(clipName);
            }

            // Sets TimeScale so one play of the clip takes duration. A CurrentClipLength of 3000
            // with duration 1.5 gives 3000 / 1000 / 1.5 = 2. With a duration of zero or less the
            // previous TimeScale is kept.
            if (duration > 0)
                animator.TimeScale = (animator.CurrentClipLength / 1000f) / duration;

            animator.Loop = loop;
            // Playing backwards negates the scale and starts at Time 1; playing forwards starts at
            // 0.
            if(backwards)
            {
                animator.TimeScale *= -1;
                animator.Time = 1f;
            }
            else
            {
                animator.Time = 0f;
            }

            computeEndAnimationTimer(delay, Math.Abs(animator.TimeScale));
        }

        /// <summary>
        /// Animating Crate to ready
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void crateAnimateReady(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            CrateAnimatorComponent animator = (CrateAnimatorComponent)dict["animator"];

            // A null animator skips the call, but the timer and handler still run.
            animator?.AnimateReady();

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Animating Crate to opening
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void crateAnimateOpen(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            CrateAnimatorComponent animator = (CrateAnimatorComponent)dict["animator"];

            // A null animator skips the call, but the timer and handler still run.
            animator?.AnimateOpen();

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Animating lottery Wheel
        /// </summary>
        private void animateLotteryWheel(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            LotteryWheelAnimatorComponent animator = (LotteryWheelAnimatorComponent)dict["animator"];
            string animation = (string)dict["animation"];
            // duration, duration2, modelType and modelDictionary are optional: missing keys become
            // 0 or null. The cancelPrint entry is built with only animator and animation for this
            // reason.
            float duration = dict.ContainsKey("duration") ? (float)dict["duration"] : 0f;
            float duration2 = dict.ContainsKey("duration2") ? (float)dict["duration2"] : 0f;
            string modelType = dict.ContainsKey("modelType") ? (string)dict["modelType"] : null;
            string modelDictionary = dict.ContainsKey("modelDictionary") ? (string)dict["modelDictionary"] : null;

            // A missing animator or an empty animation name skips everything, including the timer
            // and handler.
            if (!String.IsNullOrEmpty(animation) && animator !=  null)
            {
                switch(animation)
                {
                    case "intro":
                        animator.AnimateIntro(duration);
                        break;

                    case "print":
                        animator.AnimatePrint(duration, duration2, modelType, modelDictionary);
                        break;

                    case "cancelPrint":
                        animator.AnimateCancelPrint();
                        break;

                    case "outro":
                        animator.AnimateOutro(duration);
                        break;

                    // An unknown name returns before the timer and handler, so the entry behaves
                    // as if it had been skipped.
                    default:
                        return;
                }
                // Only duration reaches the timer. cancelPrint has none, so its duration is 0 and
                // only the delay is subtracted.
                computeEndAnimationTimer(delay, duration);

                if (endOfAnimationHandler == null) return;
                endOfAnimationHandler();
                return;
            }
        }

        /// <summary>
        /// Animating vfx apparition
        /// </summary>
        private void animateLotteryPrint(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            float duration = (float)dict["duration"];
            float height = (float)dict["height"];

            // lotteryVFXAnimator is used here without a check; LotteryPrint checks it before
            // queuing this entry.
            lotteryVFXAnimator.DisplayVFXManually(duration, height);

            computeEndAnimationTimer(delay, duration);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// (re)start the lottery camera rotating around reward after delay
        /// </summary>
        private void lotteryRotateAroundReward(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            float duration = (float)dict["duration"];

            // lotteryCompDemoMode is not checked here; every method that queues this entry checks
            // it first.
            lotteryCompDemoMode.RotateAroundReward(duration);

            // A positive duration extends the timer. The -1 queued by lotteryPrintVOAndRotateAux
            // takes the else branch, so the open-ended rotation does not hold the sequence open.
            if(duration > 0f)
                computeEndAnimationTimer(delay, duration);
            else
                computeEndAnimationTimer(delay);

            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Dispose the Lottery character base model
        /// </summary>
        private void stopLotteryCharacterBase(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // Takes no parameters, so LeaveLottery queues it with null.
            lotteryVFXAnimator.StopCharacterBase();

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        private void stopBackgroundVfx(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            // The component comes from the parameters and may be null; the timer and handler run
            // either way.
            AssetsBackgroundVfxComponent assetsBackgroundVfxComp = (AssetsBackgroundVfxComponent)dict["assetsBackgroundVfxComp"];
            assetsBackgroundVfxComp?.NativeStopBackgroundScreenVfx();

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        private void startCheerAnimation(object parameters, Time delay, Action endOfAnimationHandler)
        {
            var dict = (parameters as Dictionary<string, object>);
            CharacterMenuAnimatorComponent characterMenuAnimator = (CharacterMenuAnimatorComponent)dict["characterMenuAnimator"];
            
            // A null animator skips the cheer, but the timer and handler still run.
            characterMenuAnimator?.AnimateCharacterCheer();

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        private void playVO(object parameters, Time delay, Action endOfAnimationHandler)
        {
            if (this.menuVO == null) return;

            var dict = (parameters as Dictionary<string, object>);
            string voType = (String)dict["voType"];
            string mercId = (String)dict["mercId"];

            // LevelUp, Selection and Unlock map to the three voice calls. Any other voType plays
            // nothing, yet the timer and handler still run; mercId is passed as given.
            if (!String.IsNullOrEmpty(voType))
            {
                switch (voType)
                {
                    case "LevelUp":
                        menuVO.PlayCharacterLevelUpVO(mercId);
                        break;

                    case "Selection":
                        menuVO.PlayCharacterSelectionVO(mercId);
                        break;

                    case "Unlock":
                        menuVO.PlayCharacterUnlockVO(mercId);
                        break;
                }
            }

            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }

        /// <summary>
        /// Play an event (empty animation)
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="delay"></param>
        /// <param name="endOfAnimationHandler"></param>
        private void invokeAction(object parameters, Time delay, Action endOfAnimationHandler)
        {
            // Fires its handler at a chosen point in a sequence. Parameters are ignored, the delay
            // is folded into the timer and the handler runs at once; the print methods use it to
            // dispatch UI events at set times.
            computeEndAnimationTimer(delay);


            if (endOfAnimationHandler == null) return;

            endOfAnimationHandler();
            return;
        }


        /// <summary>
        /// Start a lottery printing
        /// </summary>
        /// <param name="swipeCallback">swipe animation end callback for UI</param>
        /// <param name="endCallback">Menu end callback if UI redirect from somewhere</param>
        public void EnterLottery(string swipeCallback = null, string endCallback = null)
        {
            // Returns without touching the queue unless the background manager, camera component,
            // lottery component and main menu were all found.
            if (backgroundManager == null || menuCameraComp == null || lotteryCompDemoMode == null || mainMenu == null) return;

            if (LotteryDurationZoomToWheel <= 0f) LotteryDurationZoomToWheel = LotteryDurationZoomToWheelDefault; //If duration not specified

            // The current camera and background are saved before anything moves, so LeaveLottery
            // can return to them.
            var fromCamera = this.menuCameraComp.CurrentCameraId;
            this.outOfLotteryRefCamera = fromCamera;
            this.outOfLotteryRefBackground = this.backgroundManager.CurrentBackGroungSet;

            // The lottery camera is derived from the current camera. LeaveLottery makes the same
            // call on the saved id, which yields this same camera as the spot its exit cuts to.
            var LotteryCamera = menuCameraComp.GetZoomSwipeRightEndCamera(fromCamera);

            // Clearing happens after the current state is read, and it drops any pending steps of
            // an earlier sequence.
            this.ClearAllQueue();

            //Animation
            Dictionary<string, object> translateCameraParam = new Dictionary<string, object>();
            translateCameraParam.Add("callback", "");
            translateCameraParam.Add("positionId", LotteryCamera);
            translateCameraParam.Add("duration", LotteryDurationSwipe);
            // With the default 0.5 s swipe the entries launch roughly as follows: camera slide and
            // picture move at once, background fade at 0.25 s, smoke fade and the Spin stage on
            // the next frames, the cut to LotteryAnimatedCamera 0.25 s later, then the wheel
            // intro, and the Print stage 6 s after that, about 6.5 s in. Each delay counts from
            // the previous launch, and each zero-delay entry takes one frame.
            QueueAnimation(new MenuCameraAnimation("translateZoomCamera", translateCamera, translateCameraParam));

            Dictionary<string, object> move2DAssetParam = new Dictionary<string, object>();
            move2DAssetParam.Add("mode", "change");
            move2DAssetParam.Add("asset", "Picture");
            move2DAssetParam.Add("duration", LotteryDurationSwipe);
            // The picture moves by BackgroundPictureTranslation over the same swipe duration as
            // the camera slide, so the two travel together.
            move2DAssetParam.Add("movement", BackgroundPictureTranslation);
            move2DAssetParam.Add("isEndPosition", false);
            QueueAnimation(new MenuCameraAnimation("moveBackgroundV", move2DAsset, move2DAssetParam));

            FadeComponent fadeComp = backgroundManager?.GetBGFadeComponent();
            Dictionary<string, object> fadeOutParam = new Dictionary<string, object>();
            fadeOutParam.Add("fadeComp", fadeComp);
            fadeOutParam.Add("opacity", 0f);
            fadeOutParam.Add("duration", LotteryDurationSwipe / 2f);
            // The fade waits half the swipe and lasts the other half, so the background has faded
            // out as the slide ends.
            QueueAnimation(new MenuCameraAnimation("fadeBGOut", fade, fadeOutParam), LotteryDurationSwipe / 2f);

            FadeComponent smokeFade = backgroundManager?.GetSmokeFadeComponent();
            Dictionary<string, object> smokeFadeParam = new Dictionary<string, object>();
            smokeFadeParam.Add("fadeComp", smokeFade);
            smokeFadeParam.Add("opacity", 0f);
            smokeFadeParam.Add("duration", LotteryDurationSwipe / 2f);
            QueueAnimation(new MenuCameraAnimation("fadeSmokeOut", fade, smokeFadeParam));

            Dictionary<string, object> displayStageParam = new Dictionary<string, object>();
            displayStageParam.Add("stageName", (int)LotteryComponentDemoMode.LotteryStage.Spin);
            QueueAnimation(new MenuCameraAnimation("displayStage", displayLotteryStage, displayStageParam));

            // Lottery specific
            LotteryWheelAnimatorComponent animator = lotteryCompDemoMode.GetWheelAnimator();

            Dictionary<string, object> changeCameraParam = new Dictionary<string, object>();
            changeCameraParam.Add("callback", swipeCallback);
            changeCameraParam.Add("cameraId", "LotteryAnimatedCamera");
            // swipeCallback goes to this camera cut, so the UI is notified when the view switches
            // to the wheel camera, half a swipe after the background fade began.
            QueueAnimation(new MenuCameraAnimation("changeToLotteryIntroCamera", changeCamera, changeCameraParam), LotteryDurationSwipe / 2f);


            Dictionary<string, object> animWheelParam = new Dictionary<string, object>();
            animWheelParam.Add("animator", animator);
            animWheelParam.Add("animation", "intro");
            // LotteryDurationZoomToWheel is both the intro length and the delay before the Print
            // stage, so that stage appears as the intro ends.
            animWheelParam.Add("duration", LotteryDurationZoomToWheel);
            QueueAnimation(new MenuCameraAnimation("Lottery_WheelAnim:intro", animateLotteryWheel, animWheelParam));

            Dictionary<string, object> displayStageParam2 = new Dictionary<string, object>();
            displayStageParam2.Add("stageName", (int)LotteryComponentDemoMode.LotteryStage.Print);
            QueueAnimation(new MenuCameraAnimation("displayStage", displayLotteryStage, displayStageParam2), LotteryDurationZoomToWheel);

            StartCallQueue();
        }

        
        /// <summary>
        /// Leave the lottery and go back to the previous camera and background
        /// </summary>
        /// <param name="endOfTransitionHandler">End Animation callback from C#</param>
        public void LeaveLottery(Action endOfTransitionHandler = null)
        {
            // Unlike EnterLottery, this does not require mainMenu.
            if (backgroundManager == null || menuCameraComp == null || lotteryCompDemoMode == null) return;

            this.ClearAllQueue();

            QueueAnimation(new MenuCameraAnimation("stopLotteryCharacterBase", stopLotteryCharacterBase, null));

            // Lottery Specific
            LotteryWheelAnimatorComponent animator = lotteryCompDemoMode.GetWheelAnimator();

            Dictionary<string, object> animWheelParam = new Dictionary<string, object>();
            animWheelParam.Add("animator", animator);
            animWheelParam.Add("animation", "outro");
            animWheelParam.Add("duration", LotteryDurationZoomOutOfWheel);
            // The wheel outro lasts LotteryDurationZoomOutOfWheel, 4.6 s by default, and the
            // background change below waits that long before it starts.
            QueueAnimation(new MenuCameraAnimation("Lottery_WheelAnim:outro", animateLotteryWheel, animWheelParam));

            // Covers a call with no earlier EnterLottery, or one that captured an empty set name.
            if (String.IsNullOrEmpty(this.outOfLotteryRefBackground)) this.outOfLotteryRefBackground = "plain";
            Dictionary<string, object> changeBackgroundParam = new Dictionary<string, object>();
            changeBackgroundParam.Add("callback", "");
            changeBackgroundParam.Add("screen", this.outOfLotteryRefBackground);
            changeBackgroundParam.Add("duration", LotteryDurationSwipeBack);
            QueueAnimation(new MenuCameraAnimation("ChangeBackground", changeBackground, changeBackgroundParam), LotteryDurationZoomOutOfWheel);

            FadeComponent smokeFade = backgroundManager?.GetSmokeFadeComponent();
            Dictionary<string, object> smokeResetFadeParam2 = new Dictionary<string, object>();
            smokeResetFadeParam2.Add("fadeComp", smokeFade);
            smokeResetFadeParam2.Add("duration", LotteryDurationSwipeBack);
            QueueAnimation(new MenuCameraAnimation("fadeSmokeIn", resetFade, smokeResetFadeParam2));


            if (String.IsNullOrEmpty(this.outOfLotteryRefCamera)) this.outOfLotteryRefCamera = "MercCamera";
            // The view first cuts instantly to the swipe-end camera of the saved camera, the spot
            // EnterLottery slid to, and then slides back to the saved camera, reversing the entry
            // swipe.
            var LotteryCamera = menuCameraComp?.GetZoomSwipeRightEndCamera(outOfLotteryRefCamera);
            Dictionary<string, object> changeCameraParam = new Dictionary<string, object>();
            changeCameraParam.Add("callback", "");
            changeCameraParam.Add("cameraId", LotteryCamera);
            QueueAnimation(new MenuCameraAnimation("changeToSwipeCamera", changeCamera, changeCameraParam));

            Dictionary<string, object> move2DAssetParam = new Dictionary<string, object>();
            move2DAssetParam.Add("mode", "reset");
            move2DAssetParam.Add("asset", "Picture");
            move2DAssetParam.Add("duration", LotteryDurationSwipeBack);
            // Reset undoes the entry's picture offset over the swipe-back duration.
            QueueAnimation(new MenuCameraAnimation("moveBackgroundV", move2DAsset, move2DAssetParam));

            Dictionary<string, object> translateCameraParam = new Dictionary<string, object>();
            translateCameraParam.Add("callback", "");
            translateCameraParam.Add("positionId", this.outOfLotteryRefCamera);
            translateCameraParam.Add("duration", LotteryDurationSwipeBack);
            // endOfTransitionHandler rides on the slide entry, and translateCamera invokes it as
            // soon as the slide has been requested, so it fires at the start of the final slide
            // rather than after it.
            QueueAnimation(new MenuCameraAnimation("translateCamera", translateCamera, translateCameraParam, endOfTransitionHandler));

            Dictionary<string, object> displayStageParam = new Dictionary<string, object>();
            displayStageParam.Add("stageName", (int)LotteryComponentDemoMode.LotteryStage.Start);
            // The Start stage is shown once the swipe-back duration has elapsed after the slide
            // began.
            QueueAnimation(new MenuCameraAnimation("displayStage", displayLotteryStage, displayStageParam), LotteryDurationSwipeBack);

            StartCallQueue();
        }

        /// <summary>
        /// Normal lottery print animation
        /// </summary>
        /// <param name="transitionCallback">unlock callback to Menu</param>
        /// <param name="endCallback">Animation end callback to Menu</param>
        /// <param name="printType">5 types of animation</param>
        /// <param name="printDuration">duration of monitor animation</param>
        /// <param name="printHeight">flying height of the monitor</param>
        /// <param name="delayBeforeRotate">time before restart camera rotate around reward</param>
        public void LotteryPrint(string transitionCallback, string endCallback, string printType, Time printDuration, float printHeight, Time delayBeforeRotate, CharacterMenuAnimatorComponent characterMenuAnimComp = null, string mercId = null)
        {
            // Requires the VFX animator because animateLotteryPrint uses it without checking.
            if (lotteryCompDemoMode == null || lotteryVFXAnimator == null) return;

            this.ClearAllQueue();       

            // The transition callback is dispatched by the first entry's handler on the first
            // launch frame.
            QueueAnimation(new MenuCameraAnimation("TransitionPrintCallback", invokeAction, null, () =>
            {
                UI?.DispatchEvent(transitionCallback);
            }));

            // Lottery specific
            Dictionary<string, object> animParam = new Dictionary<string, object>();
            // Time values are converted to float seconds because the delegates cast these keys to
            // float.
            animParam.Add("duration", printDuration.Seconds);
            animParam.Add("height", printHeight);
            QueueAnimation(new MenuCameraAnimation("Lottery_WheelAnim:print", animateLotteryPrint, animParam));

            // The end callback is delayed by printDuration from the print's launch, so it fires
            // when the print effect's duration has elapsed.
            QueueAnimation(new MenuCameraAnimation("EndPrintCallback", invokeAction, null, () =>
            {
                UI?.DispatchEvent(endCallback);
            }), printDuration.Seconds);

            // The cheer, voice and rotation entries come after the end callback, so their delays
            // count from it. With a 3 s print and a delayBeforeRotate of 1 s, rotation resumes
            // about 4 s after the print starts.
            this.lotteryPrintVOAndRotateAux(printType, delayBeforeRotate, characterMenuAnimComp, mercId);

            StartCallQueue();
        }

        /// <summary>
        /// Beauty Shot lottery print animation
        /// </summary>
        /// <param name="transitionCallback">Beauty Shot unlock callback to Menu</param>
        /// <param name="endCallback">Beauty Shot animation end callback to Menu</param>
        /// <param name="beautyShotType">animation for left view</param>
        /// <param name="beautyShotDuration">Beauty shot duration, before exiting monitor</param>
        /// <param name="beautyShotOutroDuration">Exit monitor duration</param>
        /// <param name="delayBeforeRotate">time before restart camera rotate around reward</param>
        public void LotteryPrintAndBeautyShot(string transitionCallback, string endCallback, string beautyShotType, Time beautyShotDuration, Time beautyShotOutroDuration, Time delayBeforeRotate, CharacterMenuAnimatorComponent characterMenuAnimComp = null, string mercId = null)
        {
            // Only the lottery component is required, because this print goes through the wheel
            // animator rather than the VFX animator.
            if (lotteryCompDemoMode == null) return;

            this.ClearAllQueue();

            QueueAnimation(new MenuCameraAnimation("TransitionBeautyShotCallback", invokeAction, null, () =>
            {
                UI?.DispatchEvent(transitionCallback);
            }));

            // Lottery specific BeautyShot
            LotteryWheelAnimatorComponent animator = lotteryCompDemoMode.GetWheelAnimator();

            Dictionary<string, object> animParam = new Dictionary<string, object>();
            animParam.Add("animator", animator);
            animParam.Add("animation", "print");
            animParam.Add("duration", beautyShotDuration.Seconds);
            animParam.Add("duration2", beautyShotOutroDuration.Seconds);
            animParam.Add("modelType", beautyShotType);
            // modelDictionary is added only for types containing Merc when a mercId is given; a
            // mercId of 07 gives Merc_07. Otherwise the key is absent and animateLotteryWheel
            // passes null.
            if (beautyShotType?.Contains("Merc") == true && !String.IsNullOrEmpty(mercId))
                animParam.Add("modelDictionary", "Merc_" + mercId);
            QueueAnimation(new MenuCameraAnimation("Lottery_WheelAnim:print", animateLotteryWheel, animParam));

            // The end callback fires beautyShotDuration after the print begins; the outro duration
            // goes to the wheel and does not delay this callback.
            QueueAnimation(new MenuCameraAnimation("EndBeautyShotCallback", invokeAction, null, () =>
            {
                UI?.DispatchEvent(endCallback);
            }), beautyShotDuration.Seconds);

            this.lotteryPrintVOAndRotateAux(beautyShotType, delayBeforeRotate, characterMenuAnimComp, mercId);

            StartCallQueue();
        }

        /// <summary>
        /// Stops the beauty shot for testing purpose of modifier animation
        /// </summary>
        /// <param name="beautyShotType">animation for left view</param>
        /// <param name="delayBeforeRotate">time before restart camera rotate around reward</param>
        public void StopLotteryBeautyShot(string callback, string beautyShotType, Time delayBeforeRotate, CharacterMenuAnimatorComponent characterMenuAnimComp = null, string mercId = null)
        {
            if (lotteryCompDemoMode == null) return;

            this.ClearAllQueue();

            // Lottery specific BeautyShot
            LotteryWheelAnimatorComponent animator = lotteryCompDemoMode.GetWheelAnimator();

            // Clears everything pending, then queues a cancelPrint with no durations, followed by
            // the same cheer, voice and rotation tail as the print methods.
            Dictionary<string, object> animParam = new Dictionary<string, object>();
            animParam.Add("animator", animator);
            animParam.Add("animation", "cancelPrint");
            QueueAnimation(new MenuCameraAnimation("Lottery_WheelAnim:cancelPrint", animateLotteryWheel, animParam));

            this.lotteryPrintVOAndRotateAux(beautyShotType, delayBeforeRotate, characterMenuAnimComp, mercId);

            StartCallQueue();
        }

        /// <summary>
        /// Appends the tail shared by every print sequence: an optional cheer, an optional voice
        /// line, then an open-ended camera rotation around the reward. Call it after the print
        /// entries and before StartCallQueue, since its delays count from the entries queued before
        /// it.
        /// </summary>
        private void lotteryPrintVOAndRotateAux(string beautyShotType, Time delayBeforeRotate, CharacterMenuAnimatorComponent characterMenuAnimComp, string mercId)
        {
            // Without an animator no cheer entry is queued, so the rotation delay counts from
            // whichever entry comes before it.
            if (characterMenuAnimComp != null)
            {
                Dictionary<string, object> cheerAnimParam = new Dictionary<string, object>();
                cheerAnimParam.Add("characterMenuAnimator", characterMenuAnimComp);

                QueueAnimation(new MenuCameraAnimation("startCheerAnimation", startCheerAnimation, cheerAnimParam));
            }

            // MercUnlock and MercPortrait both play the Selection line and MercSkin plays the
            // LevelUp line. Other types, or a missing mercId, queue no voice.
            if (!String.IsNullOrEmpty(mercId) && (beautyShotType == "MercUnlock"))
            {
                Dictionary<string, object> playVOParam = new Dictionary<string, object>();
                playVOParam.Add("voType", "Selection");
                playVOParam.Add("mercId", mercId);

                QueueAnimation(new MenuCameraAnimation("playVO", playVO, playVOParam));
            }
            else if (!String.IsNullOrEmpty(mercId) && (beautyShotType == "MercPortrait"))
            {
                Dictionary<string, object> playVOParam = new Dictionary<string, object>();
                playVOParam.Add("voType", "Selection");
                playVOParam.Add("mercId", mercId);

                QueueAnimation(new MenuCameraAnimation("playVO", playVO, playVOParam));
            }
            else if (!String.IsNullOrEmpty(mercId) && (beautyShotType == "MercSkin"))
            {
                Dictionary<string, object> playVOParam = new Dictionary<string, object>();
                playVOParam.Add("voType", "LevelUp");
                playVOParam.Add("mercId", mercId);

                QueueAnimation(new MenuCameraAnimation("playVO", playVO, playVOParam));
            }

            // Rotate around prize with duration infinite pov
            Dictionary<string, object> rotateAroundPrizeParam = new Dictionary<string, object>();
            // -1 makes lotteryRotateAroundReward leave the duration out of the timer update; the
            // value is also passed on to RotateAroundReward.
            rotateAroundPrizeParam.Add("duration", -1f);
            QueueAnimation(new MenuCameraAnimation("lotteryRotateAroundReward", lotteryRotateAroundReward, rotateAroundPrizeParam), delayBeforeRotate.Seconds);
        }

        /// <summary>
        /// Play opening crate animation
        /// </summary>
        /// <param name="crateId"></param>
        /// <param name="endOfTransitionHandler"></param>
        public void CrateOpeningTransition(string crateId, Action endOfTransitionHandler = null)
        {
            // Every listed dependency must exist and crateId must be a key of CratesLoaded;
            // otherwise the method returns before clearing the current queue.
            if (backgroundManager == null || menu3DLoader == null || menu3DLoader.CratesLoaded == null || this.mainMenu == null) return;

            if (String.IsNullOrEmpty(crateId) || !menu3DLoader.CratesLoaded.Keys.Contains(crateId)) return;
            var crate = menu3DLoader.CratesLoaded[crateId];

            this.ClearAllQueue();

            FadeComponent bgFade = backgroundManager?.GetBGFadeComponent();
            Dictionary<string, object> fadeOutParam = new Dictionary<string, object>();
            fadeOutParam.Add("fadeComp", bgFade);
            fadeOutParam.Add("opacity", 0f);
            fadeOutParam.Add("duration", CrateOpeningFadeDuration);
            // The first three entries launch on consecutive frames: the background fade, an
            // instant crate hide with duration 0, and the smoke fade.
            QueueAnimation(new MenuCameraAnimation("fadeBGOut", fade, fadeOutParam));

            // The same crate fade component is reused later for the fade-in, so the crate is
            // hidden first and revealed after the camera cut.
            FadeComponent crateFade = mainMenu.CratesStageGameObject.GetChildByName("Crate", true)?.GetComponent<FadeComponent>();
            Dictionary<string, object> crateFadeOutParam = new Dictionary<string, object>();
            crateFadeOutParam.Add("fadeComp", crateFade);
            crateFadeOutParam.Add("opacity", 0f);
            crateFadeOutParam.Add("duration", 0f);
            QueueAnimation(new MenuCameraAnimation("fadeCrateOut", fade, crateFadeOutParam));

            FadeComponent smokeFade = backgroundManager.GetSmokeFadeComponent();
            Dictionary<string, object> smokeFadeParam = new Dictionary<string, object>();
            smokeFadeParam.Add("fadeComp", smokeFade);
            smokeFadeParam.Add("opacity", 0f);
            smokeFadeParam.Add("duration", CrateOpeningFadeDuration);
            QueueAnimation(new MenuCameraAnimation("fadeSmokeOut", fade, smokeFadeParam));

            Dictionary<string, object> load3DCrateParam = new Dictionary<string, object>();
            load3DCrateParam.Add("objectType", "Crate");
            load3DCrateParam.Add("refCameraName", "VoidCamera");
            load3DCrateParam.Add("animationType", null);
            load3DCrateParam.Add("animationColor", null);
            load3DCrateParam.Add("fromAsync", true);
            load3DCrateParam.Add("targetObjectId", crateId);
            load3DCrateParam.Add("callback", null);
            // Loads the chosen crate model asynchronously against VoidCamera.
            QueueAnimation(new MenuCameraAnimation("switchToModel", switchToModel, load3DCrateParam));

            //Embedded animator on chest_reveal
            GameObject parentTarget = mainMenu.CratesStageGameObject.GetChildByName("Chest_reveal", true);
            // The first embedded animator on Chest_reveal. If there is none, the clip entry
            // returns at once and timeBeforeOpen stays 0.
            EmbeddedAnimatorComponent animator = parentTarget?.AllComponents.OfType<EmbeddedAnimatorComponent>().FirstOrDefault();
            Dictionary<string, object> playEmbeddedAnimatorParam = new Dictionary<string, object>();
            playEmbeddedAnimatorParam.Add("animator", animator);
            playEmbeddedAnimatorParam.Add("clipName", null);
            playEmbeddedAnimatorParam.Add("loop", false);
            playEmbeddedAnimatorParam.Add("backwards", false);
            playEmbeddedAnimatorParam.Add("duration", CrateOpeningCameraDescentDuration);
            // Starts four fifths of the fade after the model switch, 0.4 s with the default 0.5 s,
            // while the view is still faded, and scales the clip to
            // CrateOpeningCameraDescentDuration.
            QueueAnimation(new MenuCameraAnimation("playEmbeddedAnimatorClip", playEmbeddedAnimatorClip, playEmbeddedAnimatorParam), CrateOpeningFadeDuration * 4f/5f);

            // Set initial camera - ! Instant camera set, must be when crate is not visible for easing
            Dictionary<string, object> changeCameraParam = new Dictionary<string, object>();
            changeCameraParam.Add("callback", "");
            changeCameraParam.Add("cameraId", "CrateOpeningCamera");
            QueueAnimation(new MenuCameraAnimation("changeCamera", changeCamera, changeCameraParam));

            // Fade In Crate
            Dictionary<string, object> fadeInParam = new Dictionary<string, object>();
            fadeInParam.Add("fadeComp", crateFade);
            fadeInParam.Add("duration", CrateOpeningCameraDescentDuration);
            // resetFade brings the crate back over the descent duration, the same length the clip
            // was scaled to.
            QueueAnimation(new MenuCameraAnimation("fadeCrateIn", resetFade, fadeInParam));

            //Set crate opening anim time
            CrateAnimatorComponent crateAnimator = crate.AllComponents.OfType<CrateAnimatorComponent>().FirstOrDefault();
            // Example: a clip length of 3000 with time scale 2 gives 3000 / 1000 / 2 = 1.5 s of
            // playback, and times CrateOpenAtTimer 0.9 that is 1.35 s.
            float timeBeforeOpen = 0f;
            // A missing animator leaves the open time at zero. This reads the time scale before
            // the queued clip entry runs, so it reflects whatever scale the animator held last,
            // not the scale the queued entry will set.
            if (animator != null && animator.TimeScale != 0f)
                timeBeforeOpen = (animator.CurrentClipLength / 1000f / animator.TimeScale) * CrateOpenAtTimer;

            Dictionary<string, object> animCrateOpenParam = new Dictionary<string, object>();
            animCrateOpenParam.Add("animator", crateAnimator);
            // The open entry waits timeBeforeOpen after the fade-in launches, and the background
            // change follows one frame later. The rewards entry then waits the absolute
            // difference, for example |1.5 - 1.35| = 0.15 s, which keeps the delay non-negative
            // when the open time exceeds the descent.
            QueueAnimation(new MenuCameraAnimation("crateAnimateOpen", crateAnimateOpen, animCrateOpenParam), timeBeforeOpen);

            // Background changed to Lottery printing monitor
            Dictionary<string, object> changeBackgroundParam = new Dictionary<string, object>();
            changeBackgroundParam.Add("callback", "");
            changeBackgroundParam.Add("screen", "blue_red");
            changeBackgroundParam.Add("duration", 0.2f);
            QueueAnimation(new MenuCameraAnimation("ChangeBackground", changeBackground, changeBackgroundParam));

            // Call a Callback once end translation happens
            QueueAnimation(new MenuCameraAnimation("rewards", invokeAction, null, endOfTransitionHandler), Math.Abs(CrateOpeningCameraDescentDuration - timeBeforeOpen));

            StartCallQueue();
        }

        /// <summary>
        /// Registered in OnStart as the UI's BackFromCrateOpening function and also public for
        /// direct calls. It reverses the crate opening for the crate the loader reports as current
        /// and hands callback to the final camera switch.
        /// </summary>
        public void NativeBackFromCrateOpening(string callback)
        {
            if (backgroundManager == null || menu3DLoader == null || menu3DLoader.CratesLoaded == null || this.mainMenu == null) return;

            // Works on menu3DLoader.CurrentCrateId rather than an argument. An empty id, an
            // unknown id or a null entry ends the call with the current queue untouched.
            var crateId = menu3DLoader.CurrentCrateId;
            //Stop animation if crate is not good
            if (String.IsNullOrEmpty(crateId) || !menu3DLoader.CratesLoaded.Keys.Contains(crateId)) return;
            var crate = menu3DLoader.CratesLoaded[crateId];
            if (crate == null) return;

            // The loader's crate opening animations are cleared, along with this queue's pending
            // entries, before the return sequence is queued.
            this.menu3DLoader.ClearCrateOpeningAnimations();
            this.ClearAllQueue();

            // Background back to Start
            Dictionary<string, object> changeBackgroundParam = new Dictionary<string, object>();
            changeBackgroundParam.Add("callback", "");
            changeBackgroundParam.Add("screen", "plain");
            changeBackgroundParam.Add("duration", BackFromCrateOpeningDuration);
            // The background change, crate fade-out, smoke reset and VFX stop launch on
            // consecutive frames, each lasting BackFromCrateOpeningDuration where it has a
            // duration.
            QueueAnimation(new MenuCameraAnimation("ChangeBackground", changeBackground, changeBackgroundParam));

            // Fade Out Crate and Smoke
            FadeComponent crateFade = mainMenu.CratesStageGameObject.GetChildByName("Crate", true)?.GetComponent<FadeComponent>();
            Dictionary<string, object> crateFadeOutParam = new Dictionary<string, object>();
            crateFadeOutParam.Add("fadeComp", crateFade);
            crateFadeOutParam.Add("opacity", 0f);
            crateFadeOutParam.Add("duration", BackFromCrateOpeningDuration);
            QueueAnimation(new MenuCameraAnimation("fadeCrateOut", fade, crateFadeOutParam));

            FadeComponent smokeFade = backgroundManager.GetSmokeFadeComponent();
            Dictionary<string, object> smokeFadeParam = new Dictionary<string, object>();
            smokeFadeParam.Add("fadeComp", smokeFade);
            smokeFadeParam.Add("duration", BackFromCrateOpeningDuration);
            QueueAnimation(new MenuCameraAnimation("fadeSmokeIn", resetFade, smokeFadeParam));

            // Stop Background and crate Vfx
            AssetsBackgroundVfxComponent  assetsBackgroundVfxComp = mainMenu?.BackgroundStageGameObject.GetChildByName("Vfx", true)?.GetComponent<AssetsBackgroundVfxComponent>();
            // The VFX component may be null, in which case stopBackgroundVfx skips the stop call.
            Dictionary<string, object> stopVfxParam = new Dictionary<string, object>();
            stopVfxParam.Add("assetsBackgroundVfxComp", assetsBackgroundVfxComp);
            QueueAnimation(new MenuCameraAnimation("stopBackgroundVfx", stopBackgroundVfx, stopVfxParam));

            // Set back to the exploring camera
            Dictionary<string, object> changeCameraParam = new Dictionary<string, object>();
            changeCameraParam.Add("callback", callback);
            changeCameraParam.Add("cameraId", "VoidCamera");
            // The cut to VoidCamera waits BackFromCrateOpeningDuration after the VFX stop, so the
            // crate and background transitions have had their time first.
            QueueAnimation(new MenuCameraAnimation("changeCamera", changeCamera, changeCameraParam), BackFromCrateOpeningDuration);

            StartCallQueue();
        }

        
        
        #region TEST_BLUEPRINTS

        [Verb]
        public void GeneralLotteryZoomInV12()
        {
            // Test verb that enters the lottery with fixed UI callback names.
            EnterLottery("crate_printer_zoom_in", "crate_printer_end_zoom");
        }

        [Verb]
        public void TestLeaveLotteryV12()
        {
            LeaveLottery();
        }
        
        /// <summary>
        /// Raw testing of the animations system with a single fade animation.
        /// </summary>
        [Verb]
        public void TestSingleAnim()
        {
            this.ClearAllQueue();

            // Finds the background manager through the world root instead of the cached field;
            // this local shadows the field.
            var backgroundManager = World.Root.AllComponents.OfType<MenuBackgroundManagerComponent>().FirstOrDefault();
            FadeComponent fadeComp = backgroundManager?.GetBGFadeComponent();
            Dictionary<string, object> fadeOutParam = new Dictionary<string, object>();

            fadeOutParam.Add("fadeComp", fadeComp);
            fadeOutParam.Add("opacity", 0f);
            fadeOutParam.Add("duration", 5f);

            var animFade = new MenuCameraAnimation("", fade, fadeOutParam);
            // A single 5 s fade with no delay sets endAnimationTimer to 5, so InAnimation clears
            // about 5 s after the launch.
            QueueAnimation(animFade, 0f);

            this.StartCallQueue();
        }

        /// <summary>
        /// Raw testing of several animations in a waiting queue
        /// </summary>
        [Verb]
        public void TestDoubleAnim()
        {
            this.ClearAllQueue();

            var backgroundManager = World.Root.AllComponents.OfType<MenuBackgroundManagerComponent>().FirstOrDefault();
            FadeComponent fadeComp = backgroundManager?.GetBGFadeComponent();
            Dictionary<string, object> fadeInitialParam = new Dictionary<string, object>();

            fadeInitialParam.Add("fadeComp", fadeComp);
            fadeInitialParam.Add("opacity", 0.2f);
            fadeInitialParam.Add("duration", 2f);

            var animFadeInitial = new MenuCameraAnimation("fade1", fade, fadeInitialParam);
            QueueAnimation(animFadeInitial, 0f);

            Dictionary<string, object> fadeOutParam = new Dictionary<string, object>();

            fadeOutParam.Add("fadeComp", fadeComp);
            fadeOutParam.Add("opacity", 0.7f);
            fadeOutParam.Add("duration", 2f);

            var animFadeOut = new MenuCameraAnimation("fade2", fade, fadeOutParam);
            // Waits 3 s after the first fade launches, by which point the first 2 s fade has
            // finished.
            QueueAnimation(animFadeOut, 3f);

            Dictionary<string, object> blurParam = new Dictionary<string, object>();

            blurParam.Add("callback", "");
            blurParam.Add("duration", 2f);
            blurParam.Add("finalBlur", 1f);
            blurParam.Add("sigmaHorizontal", 1f);
            blurParam.Add("sigmaVertical", 1f);

            var animBlur = new MenuCameraAnimation("blur", blur, blurParam);
            // Timer trace, given a camera component: fade1 (delay 0, 2 s) gives 0 < 2, so 2; fade2
            // after 3 s (2 s) gives 2 < 5, so 2; blur on the next frame (delay 0, 2 s) gives 2 < 2
            // false, so 2 - 0 = 2, and the final wait lasts 2 s.
            QueueAnimation(animBlur, 0f);

            this.StartCallQueue();
        }
    #endregion
    }



}
