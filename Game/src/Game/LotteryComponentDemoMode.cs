/*
 * Drives a crate-opening lottery sequence in the 3D menu. OpenSchematicLottery resets the stage,
 * orders the rewards to match the printer step template, preloads their models and starts the
 * camera zoom to the wheel. OnUpdate then runs a small state machine over paired flags: a phase
 * requested by ChangeCurrentPrinterState waits until the menu camera animation ends, then either a
 * timed shuffle of low-poly carousel models or a single reward reveal runs. When a reveal's time
 * runs out, its payload is dispatched to the UI callback. The UI's PrinterNextState call either
 * cuts a running beauty shot short or moves to the next step, and reaching the end of the expanded
 * step list fires the exit event and leaves the lottery.
 */
using System;
using System.Collections.Generic;
using Ixtarex.Engine;
using System.Linq;
using Ixtarex.Util;

namespace Game
{
    /// <summary>
    /// Component wich manages the lottery overall process.
    /// Must be added to an object to create a lottery view.
    /// </summary>
    [Component("Game Specific/MetaGame/LotteryDemoMode", false), KeepInHeadlessMode(false)]
    public class LotteryComponentDemoMode : TableComponent
    {
        // Overview references
        private UIComponent UI;
        /// <summary>
        /// Its LotteryStageGameObject holds the wheel target used by the wheel getters; it stays
        /// null when the world has no main menu object.
        /// </summary>
        private MainMenuComponent mainMenu;
        /// <summary>
        /// Supplies the rarity specs table that GetMercData indexes by a merc's currency rarity.
        /// </summary>
        private MetagameComponent metagame;

        // References
        private Menu3DLoaderComponent menu3DLoader;
        /// <summary>
        /// Performs the smooth reward rotations and rebuilds the camera list; the rotation methods
        /// do nothing while it is null.
        /// </summary>
        private MenuCamerasComponent menuCameraComp;
        /// <summary>
        /// Plays the zoom, print and beauty-shot animations. Its InAnimation flag gates when
        /// OnUpdate may start a requested shuffle or reveal, so while it is null those requests
        /// never begin.
        /// </summary>
        private MenuCameraAnimationComponentDemoMode menuAnimComp;
        /// <summary>
        /// Only tested for null: preloadShuffleItems loads nothing without it.
        /// </summary>
        private WeaponsInventoryComponent weaponInventory;
        /// <summary>
        /// Builds merc data (weapon id, currency rarity, id) for carousel entries and rewards.
        /// </summary>
        private MercsComponent mercs;
        /// <summary>
        /// Provides the crate specs that name the carousel table, and the crate rarity color.
        /// </summary>
        private CratesInventoryComponent cratesInventory;
        /// <summary>
        /// Found on this same object; tints the lottery with the crate color at stage 1 and resets
        /// the tint at stage 0.
        /// </summary>
        private LotteryTintManagerComponent tintManager;
        /// <summary>
        /// Also found on this object; applied at stage 1 and reset at stage 0.
        /// </summary>
        private LotteryExposureBloomManagerComponent exposureBloomManager;
        /// <summary>
        /// Set by OpenSchematicLottery and passed to every merc, crate and currency lookup, so it
        /// is null until a lottery has been opened.
        /// </summary>
        private PlayerProfileComponent profile;

        #region SHUFFLE
        /// <summary>
        /// Number of weapons camo displayed in the "first" turn of the shuffle.
        /// </summary>
        public int ShuffleNumberElements { get; set; } = 10;
        /// <summary>
        /// Number of weapons camo displayed before displaying the reward
        /// </summary>
        public int FinalShuffleNumberElements { get; set; } = 5;
        /// <summary>
        /// Carrousel to display during the shuffle stage, based on a crate.
        /// </summary>
        public List<object> InitialCarousel = null;
        /// <summary>
        /// The carousel to display during the shuffle stage.
        /// </summary>
        public List<object> CurrentCarousel = null;
        public float RareInShuffleChanceMultiplier { get; set; } = 0.3f;
        /// <summary>
        /// Number for the current stage of lottery display (0 : spinning wheel, 1 : crate selection, 2 : shuffle/print, 3 : rewards display)
        /// </summary>
        public int CurrentLotteryStage { get; private set; } = 0;

        /// <summary>
        /// The stages the menu camera animations ask <see cref="DisplayLotteryStage"/> for: Start
        /// resets the lottery, Spin shows the crate's wheel, Print the printer.
        /// </summary>
        public enum LotteryStage
        {
            /// <summary>
            /// Values match the case numbers that DisplayLotteryStage switches on; there is no
            /// member for stage 3.
            /// </summary>
            Start = 0,
            Spin = 1,
            Print = 2,
        }


        /// <summary>
        /// Working copy of the steps, rebuilt by OrderRewardsList from PrinterStatesList with each
        /// Print step repeated once per matching reward. ChangeCurrentPrinterState and
        /// NativePrinterNextState index this list, not the public one. Example: a template of
        /// PrintMercPortrait then PrintWeaponCamo, with two portraits and one camo, gives
        /// PrintMercPortrait, PrintMercPortrait, PrintWeaponCamo.
        /// </summary>
        private List<string> printerStatesList = new List<string>();

        /// <summary>
        /// Order of the printer steps.
        /// </summary>
        public List<string> PrinterStatesList { get; set; } = new List<string>() { "PrintMercPortrait", "PrintSoftCurrency", "PrintHardCurrency", "PrintWeaponCamo", "PrintMercSkin" };

        /// <summary>
        /// Index into printerStatesList of the current step; it equals the list's Count once the
        /// exit sequence has started.
        /// </summary>
        private int currentPrinterState = 0;


        /// <summary>
        /// Duration of zooming in on a camo before displaying it.
        /// </summary>
        public float SelectionZoomInDuration { get; set; } = 1.0f;
        /// <summary>
        /// At the end of <see cref="SelectionZoomInDuration"/>, the weapon rotates exactly one time about its vertical axis in the duration specified here.
        /// </summary>
        public float SelectionRotationDuration { get; set; } = 2.0f;
        /// <summary>
        /// When going back to previous camera, Duration of zooming out before displaying the next camo
        /// </summary>
        public float BackToCarouselDuration { get; set; } = 0.2f;

        /// <summary>
        /// Camera to use as a reference during the shuffle stage.
        /// </summary>
        public string ShuffleRefCamera { get; set; } = "LotteryAnimatedCamera";

        /// <summary>
        /// Camera to use as a reference during the Print stage.
        /// </summary>
        public string PrintRefCamera { get; set; } = "LotteryAnimatedCamera";

        /// <summary>
        /// Camera to use as a reference during the Print stage.
        /// </summary>
        public string MercSkinRefCamera { get; set; } = "LotteryAnimatedCamera";

        /// <summary>
        /// Animation curve on X axis affecting duration of each shuffle item display
        /// X : [0, 0.3, 0.6, 1], Y : [0.55s, 0.48s, 0.42s, 0.31s]
        /// </summary>
        public Curve TransitionShuffleDuration { get; set; } = GameUtil.CreateCurve(new[] { 0f, 0.3f, 0.6f, 1 }, new[] { 0.55f, 0.48f, 0.42f, 0.31f });
        /// <summary>
        /// Total duration of the shuffle stage of display. Must be greater than the sum of the duration of all display of shuffle elements
        /// </summary>
        public Time TotalShuffleDuration { get; set; } = Time.FromSeconds(3.0f);
        #endregion

        #region DISPLAY
        /// <summary>
        /// Time to display a reward before beautyshot
        /// </summary>
        public Time WaitBeautyShotDefaultDuration { get; set; } = Time.FromSeconds(0);
        public Time WaitBeautyShotWeaponDuration { get; set; } = Time.FromSeconds(0);
        public Time WaitBeautyShotMercDuration { get; set; } = Time.FromSeconds(0.8f);

        /// <summary>
        /// Time to play beauty shot before displaying the next reward
        /// </summary>
        public Time MercSkinBeautyShotDuration { get; set; } = Time.FromSeconds(5.5f);
        /// <summary>
        /// Each beauty-shot duration plus BeautyShotOutroDuration becomes displayRewardDuration,
        /// e.g. 5.5 s + 1 s = 6.5 s before the reward payload is dispatched.
        /// </summary>
        public Time MercUnlockBeautyShotDuration { get; set; } = Time.FromSeconds(5.5f);
        public Time WeaponBeautyShotDuration { get; set; } = Time.FromSeconds(5.5f);
        public Time DefaultBeautyShotDuration { get; set; } = Time.FromSeconds(5.5f);

        /// <summary>
        /// Time to start outro animation before displaying the next reward
        /// </summary>
        public Time BeautyShotOutroDuration { get; set; } = Time.FromSeconds(1f);

        //Time for the player to cheer after beauty shot before displaying the next reward
        public Time CheerDuration { get; set; } = Time.FromSeconds(2f);

        // The minimum rarity level for `Common`(lowest) to have a beauty shot
        public int MinimumRarityForBeautyShot { get; set; } = 0;

        #region SHUFFLE INTERNAL VARIABLES
        /// <summary>
        /// Fraction of TotalShuffleDuration elapsed, from 0 to 1. It is also the X value read on
        /// TransitionShuffleDuration, so items speed up from 0.55 s to 0.31 s as the shuffle
        /// advances.
        /// </summary>
        private float totalShuffleProgress = 0;
        /// <summary>
        /// Fraction of the current item's display time; at 1 the next item is switched in and it
        /// restarts at 0. A new shuffle sets it to 1 so the first item appears on the shuffle's
        /// first frame.
        /// </summary>
        private float displayShuffleProgress = 0;
        /// <summary>
        /// Carousel index of the shown item, passed by ref to displayItemStep, which advances and
        /// wraps it.
        /// </summary>
        private int currentIndexShuffle = 0;

        /// <summary>
        /// A wants flag marks a phase that is requested but waiting for the camera animation to
        /// end; an in flag marks it running. OnUpdate moves each one from wants to in.
        /// </summary>
        private bool inDisplayShuffle = false;
        private bool wantsToDisplayShuffle = false;

        /// <summary>
        /// True until the first shuffle item has been switched in; while true, getNextItemLowPoly
        /// does not advance the index, so the shuffle starts on entry 0.
        /// </summary>
        private bool isFirstItemDisplayed = true;

        /// <summary>
        /// Type and id of the shuffle model on screen, handed to the loader as the model to switch
        /// away from; null at the start of each shuffle.
        /// </summary>
        private string shuffleItemTypeTrace = null;
        private string shuffleItemIdTrace = null;
        #endregion

        #region DISPLAY INTERNAL VARIABLES
        /// <summary>
        /// inDisplayReward triggers a single DisplayLotteryRewards call and is cleared in the same
        /// frame; inWaitDisplayReward then times the reveal until its payload is dispatched.
        /// </summary>
        private bool inDisplayReward = false;
        private bool wantsToDisplayReward = false;
        private bool inWaitDisplayReward = false;

        /// <summary>
        /// Time to define if there's no beautyshot (no animation, etc..)
        /// </summary>
        public Time DefaultDisplayRewardDuration { get; set; } = Time.FromSeconds(1f);

        /// <summary>
        /// Time the current reveal waits before its payload is dispatched; set per reward type by
        /// DisplayLotteryRewards.
        /// </summary>
        private Time displayRewardDuration;

        /// <summary>
        /// Fraction of displayRewardDuration elapsed. NativePrinterNextState sets it to 1 so that
        /// the wait ends on the next frame.
        /// </summary>
        private float displayProgress = 0.0f;
        #endregion
        #endregion

        #region 3D Objects Stuff

        /// <summary>
        /// Parent of the LotteryBG child that SwitchLotteryAssets toggles.
        /// </summary>
        public GameObject BackgroundStageGameObject { get; set; }

        /// <summary>
        /// Parent of every loaded reward and shuffle model. Its children are found by model id and
        /// are shown or hidden as a group.
        /// </summary>
        public GameObject RewardContainerGameObject { get; set; }

        /// <summary>
        /// Container child that shows the current reward, found by its model id; null when that
        /// model is not in the container.
        /// </summary>
        public GameObject ActiveRewardGameObject { get; private set; }

        /// <summary>
        /// Angle for rewards to rotate 360 degrees in one second. Please use decimal division : "5.0/360.0" rather than "5/360" if you want accuracy
        /// </summary>
        public Quaternion RewardRotationAngleStep { get; set; } = Quaternion.FromEulerDeg(new Vector3(0, 0.5f, 0));
        // -------------------
        /// <summary>
        /// Angle for LOTTERY effects to rotate 360 degrees in one second. Please use decimal division : "5.0/360.0" rather than "5/360" if you want accuracy
        /// </summary>
        public Quaternion EffectsRotationAngleStep { get; set; } = Quaternion.FromEulerDeg(new Vector3(0, 0.5f, 0));
        /// <summary>
        /// NaN Euler angles mark the effects orientation as not captured; OpenSchematicLottery
        /// resets it to this value.
        /// </summary>
        private Quaternion effectsInitialOrientation = Quaternion.FromEulerDeg(Vector3.NaN);
        /// <summary>
        /// Local rotations of rotation targets keyed by object name, captured the first time
        /// RotateAroundReward(-1) meets each name. It is null until then and is reset to null by
        /// each new lottery.
        /// </summary>
        private Dictionary<string, Quaternion> rewardsInitialOrientation = null;

        /// <summary>
        /// The position (left, right, up and down) of the merc portrait
        /// </summary>
        public Vector3 MercModelLocalPosition { get; set; } = Vector3.Zero;
        /// <summary>
        /// The scale (width height and length) of the merc portrait
        /// </summary>
        public Vector3 MercModelLocalScale { get; set; } = new Vector3(0.3f, 0.3f, 0.3f);
        /// <summary>
        /// The orientation of the merc portrait
        /// </summary>
        public Vector3 MercModelLocalRotation { get; set; } = new Vector3(0, 180, 0);

        /// <summary>
        /// The position (left, right, up and down) of the currency
        /// </summary>
        public Vector3 CurrencyModelLocalPosition { get; set; } = new Vector3(0, 0.2f, 0);
        /// <summary>
        /// The scale (width height and length) of the currency
        /// </summary>
        public Vector3 CurrencyModelLocalScale { get; set; } = new Vector3(1.5f, 1.5f, 1.5f);
        /// <summary>
        /// The orientation of the currency
        /// </summary>
        public Vector3 CurrencyModelLocalRotation { get; set; } = new Vector3(0, 90, 0);

        /// <summary>
        /// The position (left, right, up and down) of the weapon camouflage
        /// </summary>
        public Vector3 WeaponModelLocalPosition { get; set; } = new Vector3(0, 0.07f, 0);
        /// <summary>
        /// The scale (width height and length) of the weapon camouflage
        /// </summary>
        public Vector3 WeaponModelLocalScale { get; set; } = new Vector3(0.8f, 0.8f, 0.8f);
        /// <summary>
        /// The orientation of the weapon camouflage
        /// </summary>
        public Vector3 WeaponModelLocalRotation { get; set; } = Vector3.Zero;

        /// <summary>
        /// The soft and hard heights are multiplied by CurrencyModelLocalScale.Y to give the
        /// vertical offset passed to the currency print animation, e.g. 1.1 × 1.5 = 1.65 for hard
        /// currency.
        /// </summary>
        public float SoftCurrencyHeight { get; set; } = 1.001f;
        public float HardCurrencyHeight { get; set; } = 1.1f;
        public float WeaponHeight { get; set; } = 1;
        public float MercHeight { get; set; } = 7;
        #endregion

        #region Büch
        /// <summary>
        /// Index into lotteryResultRewards of the next reward to reveal. Each DisplayLotteryRewards
        /// call advances it, so it stays aligned with the Print entries of printerStatesList.
        /// </summary>
        private int currentRewardIndex = 0;
        /// <summary>
        /// Merc id of the current character reveal, passed to the beauty-shot start and stop calls;
        /// reset to null at every reveal and left null for weapon and currency rewards.
        /// </summary>
        private string activeMercId = null;
        /// <summary>
        /// Rewards of the open lottery, replaced by OrderRewardsList with the same items sorted
        /// into step order.
        /// </summary>
        private List<RewardItem> lotteryResultRewards;
        /// <summary>
        /// UI event name given to OpenSchematicLottery. It is dispatched with each reward payload
        /// and, with an exit action, when the lottery leaves.
        /// </summary>
        private string rewardClickOnScreenCallback;
        /// <summary>
        /// Payload built for the last revealed reward, sent with rewardClickOnScreenCallback once
        /// that reward's display time ends.
        /// </summary>
        private object rewardData;
        /// <summary>
        /// Raised when the printer step index reaches the end of the step list, before the zoom-out
        /// event and the camera exit.
        /// </summary>
        public event EventHandler StartExitLotteryEvent;

        #region rareté
        /// <summary>
        /// Carousel tables keyed by schematic id; each id is read once and then kept for the
        /// component's lifetime.
        /// </summary>
        private Dictionary<string, CarouselInfos> carousels = new Dictionary<string, CarouselInfos>();
        /// <summary>
        /// Rarity color of the opened crate, applied as the lottery tint at stage 1.
        /// </summary>
        private string crateColor = null;
        #endregion

        private string skipToCamera;
        #endregion

        /// <summary>
        /// Character animator found on ActiveRewardGameObject for skin and portrait rewards.
        /// NativePrinterNextState passes it on when it stops a beauty shot.
        /// </summary>
        private CharacterMenuAnimatorComponent activeCharacterMenuAnimComp;
        /// <summary>
        /// Kind of the running reveal: Weapon, MercSkin, MercUnlock or Currency. A currency reveal
        /// that is cut short gets no cheer time.
        /// </summary>
        private string beautyShotType;

        /// <summary>
        /// Registers NativePrinterNextState as the UI's PrinterNextState function and caches the
        /// menu, metagame and sibling components. When the world has no UI, every lookup is skipped
        /// and those fields stay null.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            UI = this.World.GetUI();
            if (UI != null)
            {
                UI.OverrideNativeFunction("PrinterNextState", (Action)NativePrinterNextState, true, false);

                GameObject mainMenuGO = this.World.GetMainMenu();
                if (mainMenuGO != null)
                {
                    menuCameraComp = mainMenuGO.GetComponent<MenuCamerasComponent>();
                    menu3DLoader = mainMenuGO.GetComponent<Menu3DLoaderComponent>();
                    this.mainMenu = mainMenuGO.GetComponent<MainMenuComponent>();
                    menuAnimComp = mainMenuGO.GetComponent<MenuCameraAnimationComponentDemoMode>();
                }

                GameObject metaGameGO = this.World.GetMetaGame();
                if (metaGameGO != null)
                {
                    this.metagame = metaGameGO.GetComponent<MetagameComponent>();
                    this.weaponInventory = metaGameGO?.GetComponent<WeaponsInventoryComponent>();
                    this.mercs = metaGameGO?.GetComponent<MercsComponent>();
                    this.cratesInventory = metaGameGO?.GetComponent<CratesInventoryComponent>();
                }

                tintManager = this.GetComponent<LotteryTintManagerComponent>();
                exposureBloomManager = this.GetComponent<LotteryExposureBloomManagerComponent>();
            }

            // Starting reveal time, used until a reward type sets its own.
            displayRewardDuration = DefaultDisplayRewardDuration;
        }

        /// <summary>
        /// Removes the PrinterNextState override registered in OnStart.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            if (this.UI != null)
            {
                this.UI.RemoveNativeFunctionOverride("PrinterNextState");
            }
        }

        /// <summary>
        /// Advances the lottery once per frame. The order of the blocks matters: a pending phase is
        /// promoted before its running block, so a reveal whose animation has just ended is shown
        /// in the same frame, and the wait check runs last.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (wantsToDisplayShuffle)
            {
                // The shuffle waits for the current camera animation, such as the zoom to the
                // wheel, to finish.
                if (menuAnimComp != null && !menuAnimComp.InAnimation)
                {
                    inDisplayShuffle = true;
                    wantsToDisplayShuffle = false;
                }
            }

            if (inDisplayShuffle)
            {
                // Per-item time is read from the curve at the overall progress: 0.55 s at the
                // start, 0.42 s at 60 % and 0.31 s at the end.
                Time shuffleItemDuration = Time.FromSeconds(TransitionShuffleDuration.Evaluate(totalShuffleProgress));

                // E.g. at 60 frames per second with a 0.55 s item, each frame adds about 0.03, so
                // an item stays for about 33 frames.
                displayShuffleProgress = GameMath.Clamp01(displayShuffleProgress + World.DeltaTime / shuffleItemDuration);

                if (displayShuffleProgress >= 1.0f)
                {
                    // Switches to the next loaded carousel model, using the shuffle reference
                    // camera.
                    displayItemStep("crate_printer_shuffle", "LotteryShuffle", CurrentCarousel, ref currentIndexShuffle, ShuffleRefCamera);

                    displayShuffleProgress = 0.0f;
                }

                // Overall progress over TotalShuffleDuration: with 3 s, each 1/60 s frame adds
                // about 0.0056. At 1 the shuffle ends by moving to the next step, which clears
                // inDisplayShuffle.
                totalShuffleProgress = GameMath.Clamp01(totalShuffleProgress + World.DeltaTime / TotalShuffleDuration);
                if (totalShuffleProgress >= 1.0f)
                {
                    ChangeCurrentPrinterState(currentPrinterState + 1);
                }

            }

            if (wantsToDisplayReward)
            {
                // Before the reveal, any smooth rotation is stopped and the rotation targets snap
                // back to their stored orientations.
                if (menuAnimComp != null && !menuAnimComp.InAnimation)
                {
                    StopRotateAroundReward();
                    RotateAroundReward(0);
                    inDisplayReward = true;
                    wantsToDisplayReward = false;
                }
            }

            if (inDisplayReward)
            {
                // Reveals the next reward once; the flag is cleared so the call does not repeat on
                // the next frame.
                DisplayLotteryRewards(rewardClickOnScreenCallback);
                inDisplayReward = false;
            }

            if (inWaitDisplayReward)
            {
                // When the wait completes, the reward payload goes to the UI. The next step begins
                // only when PrinterNextState is called.
                displayProgress = GameMath.Clamp01(displayProgress + World.DeltaTime / this.displayRewardDuration);
                if (displayProgress >= 1.0f)
                {
                    UI?.DispatchEvent(rewardClickOnScreenCallback, rewardData);
                    inWaitDisplayReward = false;
                }
            }
        }

        /// <summary>
        /// Caches the carousel table named by the crate specs of schematicId. Nothing is read for
        /// an empty id, for missing specs or table name, or for an id that is already cached.
        /// </summary>
        protected void ReadSchematic(string schematicId, PlayerProfileComponent profile)
        {
            if (string.IsNullOrEmpty(schematicId))
                return;

            CrateSpecs crateSpecs = cratesInventory?.GetSpecsByCrateId(schematicId, profile);
            if (crateSpecs != null && crateSpecs.CarouselTableName != null && !carousels.ContainsKey(schematicId))
            {
                this.carousels[schematicId] = this.GetTable<CarouselInfos>(crateSpecs.CarouselTableName);
            }
        }

        /// <summary>
        /// Retrieve the wheel target game object related to this component
        /// </summary>
        public GameObject GetWheelTargetGameObject()
        {
            return this.mainMenu?.LotteryStageGameObject.GetChildByName("WheelTarget");
        }

        /// <summary>
        /// Retrieve the wheel game object related to this component
        /// </summary>
        public GameObject GetWheelGameObject()
        {
            return GetWheelTargetGameObject()?.GetChildByName("LotteryPrintingWheel");
        }

        /// <summary>
        /// Retrieve the wheel animator related to this component
        /// </summary>
        public LotteryWheelAnimatorComponent GetWheelAnimator()
        {
            return GetWheelGameObject()?.GetComponent<LotteryWheelAnimatorComponent>();
        }

        /// <summary>
        /// Retrieves the list of gameobjects with a rotation which might be displayed in the lottery container.
        /// </summary>
        ///
        /// <returns>
        /// The list of game objects to apply a rotation to during reward display.
        /// </returns>
        public List<GameObject> GetAllRewardsRotationTargets()
        {
            // Collects four kinds of target from the reward container's children: objects named
            // WeaponRotationTarget or b_hipRoot found under each child, and children whose own
            // name contains Portrait_ or Currency. A child with none of these adds nothing.
            var result = RewardContainerGameObject.Children.Select(c => c.GetChildByName("WeaponRotationTarget", true)).Where(go => go != null).ToList();
            result.AddRange(RewardContainerGameObject.Children.Select(c => c.GetChildByName("b_hipRoot", true)).Where(go => go != null).ToList());
            result.AddRange(RewardContainerGameObject.Children.Where(c => c.Name.Contains("Portrait_")));
            result.AddRange(RewardContainerGameObject.Children.Where(c => c.Name.Contains("Currency")));

            return result;
        }

        /// <summary>
        /// Gets the reward gameobject from its id.
        /// </summary>
        ///
        /// <returns>The reward gameobject, null if the id is invalid.</returns>
        public GameObject GetRewardGoById(string rewardId)
        {
            // Searches the container by name; DisplayLotteryRewards builds the ids it passes here.
            return this.RewardContainerGameObject.GetChildByName(rewardId, true);
        }

        /// <summary>
        /// Apply a rotation to all of the current reward objects using the <see cref="menuCameraComp"/>
        /// </summary>
        ///
        /// <param name="duration">
        /// The duration of the rotation.
        /// <para>-If > 0 :</para>
        /// The object rotates on the axis on the screen with camera as a reference with an angle of <see cref="RewardRotationAngleStep"/>, with current LocalRotation as a starting value, and target LocalRotation from : LocalRotation * RewardRotationAngleStep.Inverse
        /// <para>-If == 0 :</para>
        /// The object does not rotate and get its orientation back to what it was before calling RotateAroundReward(-1)
        /// <para>-If == -1 :</para>
        /// The object rotates on the axis on the screen with camera as a reference with an angle of <see cref="RewardRotationAngleStep"/> till it gets back to its original Orientation
        /// </param>
        public void RotateAroundReward(float duration)
        {
            // Without the camera component, nothing rotates and nothing is restored.
            if (menuCameraComp == null)
                return;

            List<GameObject> rotationTargets = GetAllRewardsRotationTargets();
            if (rotationTargets == null)
                return;

            foreach (GameObject gameObject in rotationTargets)
            {
                // With -1, each target's orientation is stored the first time its name is seen, so
                // later calls keep the original. A free rotation by RewardRotationAngleStep then
                // starts.
                if (duration == -1)
                {
                    //store initial orientation
                    if (rewardsInitialOrientation == null)
                        rewardsInitialOrientation = new Dictionary<string, Quaternion>();

                    if (!rewardsInitialOrientation.ContainsKey(gameObject.Name))
                        rewardsInitialOrientation.Add(gameObject.Name, gameObject.LocalRotation);

                    menuCameraComp.RotateObjectSmooth(gameObject, gameObject.LocalRotation, RewardRotationAngleStep, duration, MenuCamerasComponent.RotationMode.Free);
                }
                else if (duration == 0)
                {
                    // With 0, the target snaps back to its stored orientation; a target that was
                    // never captured is left as it is.
                    if (rewardsInitialOrientation != null && rewardsInitialOrientation.ContainsKey(gameObject.Name))
                    {
                        gameObject.LocalRotation = rewardsInitialOrientation[gameObject.Name];
                    }
                }
                else
                {
                    // With a positive duration, the target rotates from its current orientation to
                    // one step back (the inverse of RewardRotationAngleStep) over that time.
                    var targetRotation = gameObject.LocalRotation * RewardRotationAngleStep.Inverse();
                    menuCameraComp.RotateObjectSmooth(gameObject, gameObject.LocalRotation, targetRotation, duration, MenuCamerasComponent.RotationMode.IncreasingAngle);
                }
            }
        }

        /// <summary>
        /// Removes the VFX through the <see cref="RewardContainerGameObject"/>
        /// </summary>
        public void ClearLotteryVfx()
        {
            if (menu3DLoader == null || RewardContainerGameObject == null)
                return;

            // The loader's switch infos are cleared even when the container has no VFX children.
            menu3DLoader.ClearSwitchInfos();

            var vfxGos = RewardContainerGameObject.Children.Where(c => c.Name.Contains("VFX"));
            if (vfxGos == null || vfxGos.Count() == 0)
                return;

            foreach (GameObject vfxGo in vfxGos)
            {
                // Only the first shaped VFX manager on each VFX child is faded out.
                var vfx = vfxGo != null ? vfxGo.AllActiveComponents.OfType<ShapedVfxManagerComponent>().FirstOrDefault() : null;
                vfx?.FadeOutEffect(null);
            }
        }

        public void StopRotateAroundReward()
        {
            menuCameraComp?.StopSmoothRotation();
        }

        /// <summary>
        /// Enables or disables lottery assets in the Background Stage game object.
        /// This basically activates the lottery wheel and background.
        /// </summary>
        /// <param name="isEnabled">Enables or disables the assets</param>
        public void SwitchLotteryAssets(bool isEnabled)
        {
            var wheelTargetGO = GetWheelTargetGameObject();
            if (wheelTargetGO != null)
            {
                wheelTargetGO.Enabled = isEnabled;
                // The camera list is rebuilt only when the wheel is enabled, not when it is
                // disabled.
                if (isEnabled)
                    menuCameraComp?.CreateCamerasList();
            }

            // The background is optional; without it, only the wheel is toggled.
            var lotteryBackgroundGO = BackgroundStageGameObject?.GetChildByName("LotteryBG");
            if (lotteryBackgroundGO == null)
                return;

            lotteryBackgroundGO.SetEnabled(isEnabled);
        }

        /// <summary>
        /// Enables or disables rewards containers asset.
        /// This basically activates every items in the reward container.
        /// </summary>
        /// <param name="isEnabled">Enables or disables the assets</param>
        public void SwitchRewardsContainerAsset(bool isEnabled)
        {
            GameObject rewardsGameObject = this.RewardContainerGameObject;
            if (rewardsGameObject == null)
                return;

            rewardsGameObject.SetEnabled(isEnabled);
        }
        /// <summary>
        /// Enables or disables rewards objects in the Reward container game object.
        /// This basically deactivates every prefabs displayed in the reward container.
        /// </summary>
        /// <param name="isEnabled">Enables or disables the assets</param>
        public void SwitchAllRewardsAssets(bool isEnabled)
        {
            var rewards = RewardContainerGameObject?.Children;
            if (rewards != null)
            {
                foreach (GameObject rewardGO in rewards)
                {
                    rewardGO.Enabled = isEnabled;
                }
            }
        }

        /// <summary>
        /// Displays the given lottery stage.
        /// </summary>
        public void DisplayLotteryStage(int stageNumber)
        {
            // An unknown stage number returns before CurrentLotteryStage is updated.
            switch (stageNumber)
            {
                case 0: // Wheel lottery spinning
                    // Stage 0 stops every shuffle and reveal phase, resets tint and exposure,
                    // hides the wheel and background, and unloads every preloaded model kind. It
                    // must therefore run before new models are preloaded.
                    this.wantsToDisplayShuffle = false;
                    this.inDisplayShuffle = false;
                    this.inDisplayReward = false;
                    this.inWaitDisplayReward = false;

                    this.exposureBloomManager?.Reset();
                    this.tintManager?.ResetLotteryColor();

                    this.SwitchLotteryAssets(false);
                    this.menu3DLoader.UnloadAllPreloadedWeapons();
                    this.menu3DLoader.UnloadAllPreloadedMercPortraits();
                    this.menu3DLoader.UnloadAllPreloadedCurrencies();
                    this.menu3DLoader.UnloadAllPreloadedMercSkins();
                    this.menu3DLoader.ClearLotteryAnimations();
                    break;

                case 1: // Crates selection screen (rotating around)
                    this.StopRotateAroundReward();
                    this.SwitchLotteryAssets(true);

                    this.menu3DLoader.ClearLotteryAnimations();

                    this.tintManager?.SetLotteryColor(this.crateColor);
                    this.exposureBloomManager?.Apply();
                    break;

                case 2: // Printer duplication (shuffle -> prints)
                    // Stage 2 keeps the wheel visible but hides every reward model, so the prints
                    // start from an empty container.
                    this.StopRotateAroundReward();

                    this.SwitchLotteryAssets(true);
                    this.SwitchAllRewardsAssets(false);
                    this.menu3DLoader.ClearLotteryAnimations();
                    break;

                case 3: // Display the rewards
                    this.SwitchLotteryAssets(true);
                    this.menu3DLoader.ClearLotteryAnimations();
                    break;

                default:
                    return;
            }

            this.CurrentLotteryStage = stageNumber;
        }

        /// <summary>
        /// Builds carousel entries as anonymous objects. getNextItemLowPoly and preloadShuffleItems
        /// read their members by name through reflection, so renaming name, color, mercId, camoId,
        /// weaponId or skinId breaks them without a compile error. Returns an empty list when no
        /// table is cached for the id.
        /// </summary>
        private List<object> GetCarousel(string schematicId)
        {
            // Caches the table if needed, using the profile set by OpenSchematicLottery.
            this.ReadSchematic(schematicId, profile);

            List<object> carouselData = new List<object>();

            if (!this.carousels.Keys.Contains(schematicId))
                return carouselData;

            CarouselInfos carouselInfos = this.carousels[schematicId];
            carouselInfos.ForEach(item =>
            {
                if (item.RewardType == "WeaponCamo")
                {
                    var data = mercs?.GetBuiltMerc(item.Subtype, this.profile);
                    // The color comes from the merc's currency rarity, or from Common when the
                    // merc has no currency.
                    string weaponRarity = data.Currency != null ? data.Currency.Rarity : "Common";
                    var rarityColor = this.menu3DLoader?.GetColorFromRarity(weaponRarity);
                    var wc = new { index = item.Index, name = item.RewardType, mercId = item.Subtype, camoId = item.Subtype2, weaponId = data?.WeaponId, color = rarityColor };

                    carouselData.Add(wc);
                }
                else if (item.RewardType == "MercPortrait")
                {
                    var data = mercs?.GetBuiltMerc(item.Subtype, this.profile);
                    string mercRarity = data.Currency != null ? data.Currency.Rarity : "Common";
                    var rarityColor = this.menu3DLoader?.GetColorFromRarity(mercRarity);
                    var mp = new { index = item.Index, name = item.RewardType, mercId = item.Subtype, color = rarityColor };

                    carouselData.Add(mp);
                }
                else if (item.RewardType == "MercSkin")
                {
                    var data = mercs?.GetBuiltMerc(item.Subtype, this.profile);
                    string mercRarity = data.Currency != null ? data.Currency.Rarity : "Common";
                    var rarityColor = this.menu3DLoader?.GetColorFromRarity(mercRarity);
                    var ms = new { index = item.Index, name = item.RewardType, mercId = item.Subtype, skinId = item.Subtype2, color = rarityColor };

                    carouselData.Add(ms);
                }
                else
                {
                    // Other types keep only index and name; for currencies the name also serves as
                    // the model id.
                    string nullColor = null;
                    var cd = new { index = item.Index, name = item.RewardType, color = nullColor };
                    carouselData.Add(cd);
                }
            });

            return carouselData;
        }

        /// <summary>
        /// Returns the type, low-poly model id and color of the next entry, or null for an empty
        /// list or an unsupported type. Except before the first item is shown, the index is
        /// advanced first and wraps: with 3 entries, index 2 becomes 0.
        /// </summary>
        private List<string> getNextItemLowPoly(List<object> displayedObjects, ref int currentIndex)
        {
            if (!isFirstItemDisplayed)
            {
                if (++currentIndex >= displayedObjects.Count) currentIndex = 0;
            }
            // ElementAtOrDefault gives null for an empty list instead of throwing.
            var element = displayedObjects.ElementAtOrDefault(currentIndex);

            if (element == null)
                return null;

            // Reads the anonymous members built by GetCarousel through reflection.
            var typeEl = (string)element.GetType().GetProperty("name").GetValue(element, null);
            var colorEl = (string)element.GetType().GetProperty("color").GetValue(element, null);

            if (typeEl == "MercPortrait")
            {
                var mercId = (string)element.GetType().GetProperty("mercId").GetValue(element, null);
                // Id formats: Portrait_{merc}_LowPoly, {currency type}_LowPoly,
                // {weapon}_{camo}_LowPoly and Skin_{merc}_{skin}_LowPoly. Weapon camo entries
                // report the type Weapon.
                return new List<string>() { typeEl, string.Format("Portrait_{0}_LowPoly", mercId), colorEl };
            }

            if (!string.IsNullOrEmpty(typeEl) && typeEl.Contains("Currency"))
            {
                return new List<string>() { typeEl, string.Format("{0}{1}", typeEl, "_LowPoly"), colorEl };
            }

            if (typeEl == "WeaponCamo")
            {
                var weaponId = (string)element.GetType().GetProperty("weaponId").GetValue(element, null);
                var camoId = (string)element.GetType().GetProperty("camoId").GetValue(element, null);
                return new List<string>() { "Weapon", string.Format("{0}_{1}_LowPoly", weaponId, camoId), colorEl };
            }

            if (typeEl == "MercSkin")
            {
                var mercId = (string)element.GetType().GetProperty("mercId").GetValue(element, null);
                var skinId = (string)element.GetType().GetProperty("skinId").GetValue(element, null);
                return new List<string>() { "MercSkin", string.Format("Skin_{0}_{1}_LowPoly", mercId, skinId), colorEl };
            }

            return null;
        }

        /// <summary>
        /// Asks the loader by model type; a type it does not recognise counts as loaded.
        /// </summary>
        private bool isItemLoaded(List<string> carouselData)
        {
            if (carouselData[0] == "MercPortrait")
                return menu3DLoader.IsMercPortraitLoaded(carouselData[1]);
            else if (carouselData[0].Contains("Currency"))
                return menu3DLoader.IsCurrencyLoaded(carouselData[1]);
            else if (carouselData[0] == "Weapon" || carouselData[0] == "WeaponCamo")
                return menu3DLoader.IsWeaponLoaded(carouselData[1]);
            else if (carouselData[0] == "MercSkin")
                return menu3DLoader.IsMercSkinLoaded(carouselData[1]);
            return true;
        }

        /// <summary>
        /// Finds the next loaded low-poly item and switches the shown model to it, naming the
        /// previous model for the loader.
        /// </summary>
        private void displayItemStep(string callback, string currentState, List<object> displayedObjects, ref int currentIndex, string refCamera)
        {
            List<string> carouselData = null;
            // Unsupported items, and items whose low-poly model is not loaded yet, are skipped.
            // Each entry is tried at most once, so an empty carousel, or one with nothing to show,
            // shows nothing.
            for (int tries = 0; tries <= displayedObjects.Count && (carouselData == null || !isItemLoaded(carouselData)); tries++)
            {
                // Up to Count + 1 tries. Until the first item has been shown the index does not
                // advance, so every try reads the same entry; after that, each try moves one entry
                // on.
                carouselData = getNextItemLowPoly(displayedObjects, ref currentIndex);
            }
            if (carouselData == null || !isItemLoaded(carouselData))
                return;

            var objectType = carouselData[0];

            // Switch model to next shuffle item
            menu3DLoader.MultiTypedSwitchModel(callback, shuffleItemTypeTrace, objectType, shuffleItemIdTrace, carouselData[1], refCamera, refCamera, currentState, carouselData[2]);
            // Records what is now on screen, so the next switch knows which model to replace.
            shuffleItemTypeTrace = objectType;
            shuffleItemIdTrace = carouselData[1];

            if (isFirstItemDisplayed)
                isFirstItemDisplayed = false;
        }

        /// <summary>
        /// Switches and plays the shuffle for the selected schematicId
        /// </summary>
        /// <param name="callbackData">Event to dispatch when the sequence is done</param>
        /// <param name="schematicId">Schematic Id to play</param>
        public void OpenSchematicLottery(string callbackData, string schematicId, List<RewardItem> rewards)
        {
            // Order matters here: the profile is fetched before any lookup uses it, stage 0
            // unloads old models before the new preloads, and the rewards are ordered before step
            // 0 so that the step list matches them.
            menuAnimComp.Enabled = true;

            this.profile = PlayerProfileSceneExtension.GetProfileComponent(World);

            //The lottery shuffle begins (the background color is based on the color of the selected crate)
            this.crateColor = this.cratesInventory?.GetCrateRarityColor(schematicId, this.profile);

            // Clears the per-lottery orientation state so rotation captures start fresh.
            this.rewardsInitialOrientation = null;
            this.effectsInitialOrientation = Quaternion.FromEulerDeg(Vector3.NaN);
            this.rewardClickOnScreenCallback = callbackData;
            this.lotteryResultRewards = rewards;

            this.DisplayLotteryStage(0);

            //screnplay selection
            this.menuAnimComp.LotteryDurationZoomToWheel = GameMath.Max(this.menuAnimComp.LotteryDurationZoomToWheelDefault, rewards.Count * 0.6f);
            // The zoom duration set just above is at least its default and 0.6 s per reward, so 10
            // rewards give 6 s.
            this.menuAnimComp.EnterLottery("crate_printer_zoom_in");
            this.currentRewardIndex = 0;

            this.OrderRewardsList();
            this.ChangeCurrentPrinterState(0);

            //If shuffle then
            bool doShuffle = PrinterStatesList.Any(state => state.Contains("Shuffle"));
            // A shuffle runs only if some step name contains Shuffle. The default step list has
            // none, so by default no carousel is built and no low-poly copies are preloaded.
            if (doShuffle)
            {
                this.InitialCarousel = this.GetCarousel(schematicId);
                this.preloadShuffleItems(this.InitialCarousel);
                this.CurrentCarousel = this.InitialCarousel;
            }

            this.PreloadDisplayLotteryRewards(doShuffle);
        }

        /// <summary>
        /// Starts async low-poly loads tagged LotteryShuffle for each carousel entry, so that
        /// displayItemStep later finds them loaded. Returns without loading if the loader, the
        /// camera component or the weapon inventory is missing; entries of other types load
        /// nothing.
        /// </summary>
        private void preloadShuffleItems(List<object> displayedObjects)
        {
            if (menu3DLoader == null || menuCameraComp == null || weaponInventory == null)
                return;

            var tags = new List<string>() { "LotteryShuffle" };
            foreach (var el in displayedObjects)
            {
                // New args for each entry, because scale, position and rotation are overwritten
                // per type.
                var extraArg = new ExtraLoadArgs(default(Vector3), default(Vector3), default(Vector3), tags, true, false, false, false, false, null); //no high poly here

                string rewardType = (string)el.GetType().GetProperty("name").GetValue(el, null);
                if (rewardType == "MercPortrait")
                {
                    extraArg.Scale = MercModelLocalScale;
                    extraArg.Position = MercModelLocalPosition;
                    extraArg.Rotation = MercModelLocalRotation;

                    var mercId = (string)el.GetType().GetProperty("mercId").GetValue(el, null);
                    menu3DLoader.LoadMercSkinModelAsync("", mercId, "1", RewardContainerGameObject, extraArg);
                }
                else if (rewardType == "WeaponCamo")
                {
                    extraArg.Scale = WeaponModelLocalScale;
                    extraArg.Position = WeaponModelLocalPosition;
                    extraArg.Rotation = WeaponModelLocalRotation;

                    var mercId = (string)el.GetType().GetProperty("mercId").GetValue(el, null);
                    var camoId = (string)el.GetType().GetProperty("camoId").GetValue(el, null);
                    var merc = mercs?.GetBuiltMerc(mercId, this.profile);

                    menu3DLoader.LoadWeaponModelAsync("", merc, RewardContainerGameObject, extraArg, camoId);
                }
                else if (rewardType == "MercSkin")
                {
                    extraArg.Scale = MercModelLocalScale;
                    extraArg.Position = MercModelLocalPosition;
                    extraArg.Rotation = MercModelLocalRotation;

                    var mercId = (string)el.GetType().GetProperty("mercId").GetValue(el, null);
                    var skinId = (string)el.GetType().GetProperty("skinId").GetValue(el, null);
                    var merc = mercs?.GetBuiltMerc(mercId, this.profile);

                    menu3DLoader.LoadMercSkinModelAsync("", merc, skinId, RewardContainerGameObject, extraArg);
                }
                else if (!string.IsNullOrEmpty(rewardType) && rewardType.Contains("Currency"))
                {
                    extraArg.Scale = CurrencyModelLocalScale;
                    extraArg.Position = CurrencyModelLocalPosition;
                    extraArg.Rotation = CurrencyModelLocalRotation;

                    menu3DLoader.LoadCurrencyModelAsync("", rewardType, RewardContainerGameObject, extraArg);
                }
            }
        }

        /// <summary>
        /// Starts the high-poly load of every reward with its type's transform. When a shuffle will
        /// run, it also loads a tagged low-poly copy with the same transform. Unrecognised reward
        /// types load nothing.
        /// </summary>
        public void PreloadDisplayLotteryRewards(bool preloadLowPoly)
        {
            var tags = new List<string>() { "LotteryShuffle" };
            foreach (var reward in lotteryResultRewards)
            {
                var lowEndExtraArg = new ExtraLoadArgs(default(Vector3), default(Vector3), default(Vector3), tags, true, false, false, false, false, null);
                if (reward is WeaponCamoRewardItem)
                {
                    WeaponCamoRewardItem wc = (WeaponCamoRewardItem)reward;
                    Merc merc = mercs?.GetBuiltMerc(wc.Subtype, this.profile);
                    string camoId = wc.Subtype2;

                    var highEndExtraArg = new ExtraLoadArgs(this.WeaponModelLocalScale, this.WeaponModelLocalPosition, this.WeaponModelLocalRotation, null, false, false, false, false, true, null);
                    menu3DLoader.LoadWeaponModelAsync("", merc, this.RewardContainerGameObject, highEndExtraArg, camoId);

                    if (preloadLowPoly)
                    {
                        lowEndExtraArg.Scale = this.WeaponModelLocalScale;
                        lowEndExtraArg.Position = this.WeaponModelLocalPosition;
                        lowEndExtraArg.Rotation = this.WeaponModelLocalRotation;
                        menu3DLoader.LoadWeaponModelAsync("", merc, this.RewardContainerGameObject, lowEndExtraArg, camoId);
                    }
                }
                else if (reward is MercSkinRewardItem)
                {
                    MercSkinRewardItem ms = (MercSkinRewardItem)reward;
                    Merc merc = mercs?.GetBuiltMerc(ms.Subtype, this.profile);
                    string skinId = ms.Subtype2;

                    var highEndExtraArg = new ExtraLoadArgs(this.MercModelLocalScale, this.MercModelLocalPosition, this.MercModelLocalRotation, null, false, false, false, true, true, null);
                    menu3DLoader.LoadMercSkinModelAsync("", merc, skinId, this.RewardContainerGameObject, highEndExtraArg);

                    if (preloadLowPoly)
                    {
                        lowEndExtraArg.Scale = this.MercModelLocalScale;
                        lowEndExtraArg.Position = this.MercModelLocalPosition;
                        lowEndExtraArg.Rotation = this.MercModelLocalRotation;
                        menu3DLoader.LoadMercSkinModelAsync("", merc, skinId, this.RewardContainerGameObject, lowEndExtraArg);
                    }
                }
                else if (reward is SoftCurrencyRewardItem || reward is HardCurrencyRewardItem)
                {
                    var highEndExtraArg = new ExtraLoadArgs(this.CurrencyModelLocalScale, this.CurrencyModelLocalPosition, this.CurrencyModelLocalRotation, null, false, false, false, false, true, null);
                    menu3DLoader.LoadCurrencyModelAsync("", reward.Id, this.RewardContainerGameObject, highEndExtraArg);

                    if (preloadLowPoly)
                    {
                        lowEndExtraArg.Scale = this.CurrencyModelLocalScale;
                        lowEndExtraArg.Position = this.CurrencyModelLocalPosition;
                        lowEndExtraArg.Rotation = this.CurrencyModelLocalRotation;
                        menu3DLoader.LoadCurrencyModelAsync("", reward.Id, this.RewardContainerGameObject, lowEndExtraArg);
                    }
                }
                else if (reward is MercPortraitRewardItem)
                {
                    MercPortraitRewardItem mp = (MercPortraitRewardItem)reward;
                    string mercId = mp.GetMercId(this.profile);

                    var highEndExtraArg = new ExtraLoadArgs(this.MercModelLocalScale, this.MercModelLocalPosition, this.MercModelLocalRotation, null, false, false, true, false, true, null);
                    this.menu3DLoader.LoadMercSkinModelAsync("", mercId, "1", this.RewardContainerGameObject, highEndExtraArg);

                    if (preloadLowPoly)
                    {
                        lowEndExtraArg.Scale = this.MercModelLocalScale;
                        lowEndExtraArg.Position = this.MercModelLocalPosition;
                        lowEndExtraArg.Rotation = this.MercModelLocalRotation;
                        menu3DLoader.LoadMercSkinModelAsync("", mercId, "1", this.RewardContainerGameObject, lowEndExtraArg);
                    }
                }
            }
        }

        /// <summary>
        /// Moves to step newState of printerStatesList. A value equal to Count runs the exit
        /// sequence, a ShufflePortraits step arms the shuffle with its progress reset, and a step
        /// containing Print arms the next reveal. Any other step name leaves the state unchanged.
        /// </summary>
        public void ChangeCurrentPrinterState(int newState)
        {
            if (printerStatesList == null || printerStatesList.Count == 0)
                return;

            if (printerStatesList.Count == newState)//End of the lottery
            {
                StartExitLotteryEvent?.Invoke(this, EventArgs.Empty);
                UI?.DispatchEvent("crate_printer_zoom_out", null);
                // The exit callback carries action exit and is dispatched only once the camera has
                // left the lottery.
                menuAnimComp.LeaveLottery(() => UI?.DispatchEvent(rewardClickOnScreenCallback, new { action = "exit" }));
            }
            else if (printerStatesList.Count >= newState)
            {
                // ShufflePortraits must match exactly, while any name containing Print arms a
                // reveal.
                if (printerStatesList.ElementAt(newState) == "ShufflePortraits")
                {
                    wantsToDisplayShuffle = true;
                    inDisplayShuffle = false;
                    wantsToDisplayReward = false;
                    inDisplayReward = false;
                    inWaitDisplayReward = false;

                    shuffleItemTypeTrace = null;
                    shuffleItemIdTrace = null;
                    currentIndexShuffle = 0;
                    displayShuffleProgress = 1.0f;
                    totalShuffleProgress = 0.0f;
                    isFirstItemDisplayed = true;
                }
                else if (printerStatesList.ElementAt(newState).Contains("Print"))
                {
                    wantsToDisplayShuffle = false;
                    inDisplayShuffle = false;
                    wantsToDisplayReward = true;
                    inDisplayReward = false;
                    inWaitDisplayReward = false;

                    // The reveal timer restarts; the reveal itself waits in OnUpdate for the
                    // camera animation to end.
                    displayProgress = 0;
                }
                else
                    return;
            }
            else
                return;

            // Also set to Count on exit, which stops NativePrinterNextState from advancing any
            // further.
            currentPrinterState = newState;
        }

        /// <summary>
        /// UI entry point registered in OnStart. During a running reveal it cuts the beauty shot
        /// short and ends the wait, so OnUpdate dispatches the payload on the next frame. Otherwise
        /// it hides the rewards, clears queued animations and moves to the next step.
        /// </summary>
        public void NativePrinterNextState()
        {
            //If a beauty shot
            if (inWaitDisplayReward && displayProgress < 1.0f)
            {
                //except currency
                Time cheerDuration = beautyShotType != "Currency" ? CheerDuration : Time.Zero;

                // A currency reveal stops with zero cheer time; the other kinds get CheerDuration.
                menuAnimComp?.StopLotteryBeautyShot("", beautyShotType, cheerDuration, activeCharacterMenuAnimComp, activeMercId);

                displayProgress = 1.0f;
            }
            // Go to the next reward, but not while the wheel's intro still holds the first one back, nor once the lottery leaves
            else if (!wantsToDisplayShuffle && !wantsToDisplayReward && currentPrinterState < printerStatesList.Count)
            {
                this.SwitchAllRewardsAssets(false);
                menuAnimComp?.ClearAllQueue();

                ChangeCurrentPrinterState(currentPrinterState + 1);
            }
        }

        /// <summary>
        /// Reveals lotteryResultRewards[currentRewardIndex] and does nothing once every reward has
        /// been shown. Each branch picks the model id, switches the model, sets the wait time,
        /// starts the print animation and builds the payload that is later sent to the UI.
        /// </summary>
        public void DisplayLotteryRewards(string uiCallback)
        {
            if (lotteryResultRewards == null || !(lotteryResultRewards.Count > currentRewardIndex))
                return;

            menuAnimComp.ClearAllQueue();
            ClearLotteryVfx();
            this.SwitchAllRewardsAssets(false);

            object rewardToAdd = null;
            var reward = this.lotteryResultRewards[currentRewardIndex];

            this.activeCharacterMenuAnimComp = null;
            this.activeMercId = null;
            this.ActiveRewardGameObject = null;

            if (reward is WeaponCamoRewardItem)
            {
                WeaponCamoRewardItem wcRewardData = (WeaponCamoRewardItem)reward;
                var weaponMerc = mercs?.GetBuiltMerc(wcRewardData.Subtype, this.profile);
                string camoId = wcRewardData.Subtype2;
                // Weapon rewards are found in the container as {weapon id}_{camo id}.
                string objId = weaponMerc.WeaponId + "_" + camoId;

                this.ActiveRewardGameObject = this.GetRewardGoById(objId);

                menu3DLoader.SwitchModel("Weapon", this.PrintRefCamera, null, null, true, objId, "crate_reveal_gun");
                // E.g. a 5.5 s beauty shot plus a 1 s outro gives a 6.5 s wait.
                displayRewardDuration = WeaponBeautyShotDuration + BeautyShotOutroDuration;

                //prepare callback
                var weaponData = wcRewardData.GetObject(World);
                var mercData = mercs.GetMercDetailObject(weaponMerc.Id, profile);
                rewardToAdd = new { index = currentRewardIndex, type = wcRewardData.Type, reward = weaponData, merc = mercData };
                beautyShotType = "Weapon";

                menuCameraComp?.ReferenceNewWeaponCamera(ActiveRewardGameObject, objId, "WeaponBeautyShot", "WeaponBeautyShot");
                menuAnimComp?.LotteryPrintAndBeautyShot("crate_reveal_gun_zoom", "crate_reveal_gun_zoom_end", beautyShotType, WeaponBeautyShotDuration, BeautyShotOutroDuration, CheerDuration, null, null);
                inWaitDisplayReward = true;
                this.skipToCamera = PrintRefCamera;
            }
            else if (reward is MercSkinRewardItem)
            {
                MercSkinRewardItem ms = (MercSkinRewardItem)reward;

                Merc merc = mercs?.GetBuiltMerc(ms.Subtype, this.profile);
                string skinId = ms.Subtype2;
                // Skin rewards are found as Skin_{merc id}_{skin id}; the portrait branch below
                // uses skin 1.
                string mercSkinId = "Skin_" + merc.Id + "_" + skinId;

                this.ActiveRewardGameObject = this.GetRewardGoById(mercSkinId);

                menu3DLoader.SwitchModel("MercSkin", this.MercSkinRefCamera, null, null, true, mercSkinId, "crate_reveal_merc");
                displayRewardDuration = MercSkinBeautyShotDuration + BeautyShotOutroDuration;

                var skinData = ms.GetObject(World);
                var mercData = this.GetMercData(merc, ms.Quantity);

                rewardToAdd = new { index = currentRewardIndex, type = ms.Type, reward = skinData, merc = mercData };
                beautyShotType = "MercSkin";
                activeMercId = merc.Id;
                // Null when the skin model is not in the container or has no character animator.
                activeCharacterMenuAnimComp = ActiveRewardGameObject?.AllComponents.OfType<CharacterMenuAnimatorComponent>().FirstOrDefault();
                menuAnimComp?.LotteryPrintAndBeautyShot("crate_reveal_merc_zoom", "crate_reveal_merc_zoom_end", beautyShotType, MercSkinBeautyShotDuration, BeautyShotOutroDuration, CheerDuration, activeCharacterMenuAnimComp, activeMercId);
                inWaitDisplayReward = true;
                this.skipToCamera = MercSkinRefCamera;
            }
            else if (reward is SoftCurrencyRewardItem || reward is HardCurrencyRewardItem)
            {
                string rewardString = reward.Id;
                bool isSoft = reward is SoftCurrencyRewardItem;

                this.ActiveRewardGameObject = GetRewardGoById(rewardString);
                // Currencies get no beauty shot: the wait is DefaultDisplayRewardDuration, 1 s by
                // default.
                displayRewardDuration = DefaultDisplayRewardDuration;

                beautyShotType = "Currency";
                menu3DLoader.SwitchModel("Currency", this.PrintRefCamera, null, null, true, reward.Id, "crate_reveal_currency");

                //this scale must not be affected by the package currency scale
                float offset = isSoft ? this.SoftCurrencyHeight * CurrencyModelLocalScale.Y : this.HardCurrencyHeight * CurrencyModelLocalScale.Y;
                // With default values, the offset computed just above is 1.001 × 1.5 ≈ 1.50 for
                // soft currency and 1.1 × 1.5 = 1.65 for hard.
                menuAnimComp?.LotteryPrint("crate_reveal_merc_zoom", "crate_reveal_merc_zoom_end", beautyShotType, DefaultDisplayRewardDuration, offset, Time.Zero, null, null);

                var currencyData = reward.GetObject(World);
                // Treats the profile balance as already including this reward: a balance of 500
                // after a reward of 100 reports an old count of 400.
                currencyData["oldCount"] = isSoft ? profile.SoftCurrency - reward.Quantity : profile.HardCurrency - reward.Quantity;
                currencyData.Add("totalCount", profile.GetCurrency(reward.Id));

                rewardToAdd = new { index = currentRewardIndex, type = reward.Type, currency = currencyData };

                skipToCamera = this.PrintRefCamera;
                inWaitDisplayReward = true;
            }
            else if (reward is MercPortraitRewardItem)
            {
                MercPortraitRewardItem mp = (MercPortraitRewardItem)reward;
                string mercId = mp.GetMercId(this.profile);
                Merc merc = mercs.GetBuiltMerc(mercId, this.profile);

                string mercSkinId = "Skin_" + merc.Id + "_1";

                this.ActiveRewardGameObject = GetRewardGoById(mercSkinId);

                menu3DLoader.SwitchModel("MercSkin", this.MercSkinRefCamera, null, null, true, mercSkinId, "crate_reveal_portrait");
                this.activeCharacterMenuAnimComp = ActiveRewardGameObject?.AllComponents.OfType<CharacterMenuAnimatorComponent>().FirstOrDefault();
                this.activeMercId = mercId;

                beautyShotType = "MercUnlock";
                displayRewardDuration = MercUnlockBeautyShotDuration + BeautyShotOutroDuration;
                menuAnimComp?.LotteryPrintAndBeautyShot("crate_reveal_merc_zoom", "crate_reveal_merc_zoom_end", beautyShotType, MercUnlockBeautyShotDuration, BeautyShotOutroDuration, CheerDuration, activeCharacterMenuAnimComp, activeMercId);
                this.inWaitDisplayReward = true;

                var portraitData = mp.GetObject(World);
                var mercData = this.GetMercData(merc, mp.Quantity);
                rewardToAdd = new { index = currentRewardIndex, type = mp.Type, reward = portraitData, merc = mercData };
            }

            // Advanced after the payload is built, so the payload's index field is the shown
            // reward's position.
            currentRewardIndex++;
            rewardData = rewardToAdd;

            // Tells the UI that the running beauty shot may be skipped.
            if (!string.IsNullOrEmpty(uiCallback))
                UI?.DispatchEvent(uiCallback, new { id = "canSkipBeautyShot", value = "" });
        }

        /// <summary>
        /// Builds the merc part of a reveal payload, with XP values both before and after the
        /// reward. The XP target is the merc's range in its level or, for a locked merc, the next
        /// upgrade's requirement (0 if there is none).
        /// </summary>
        private Dictionary<string, object> GetMercData(Merc merc, int rewardQuantity)
        {
            int totalXp = merc.XpRangeInLevel;
            if (merc.Locked)
            {
                totalXp = merc.NextUpgrade != null ? merc.NextUpgrade.XPRequired : 0;
            }
            // The old XP assumes the merc's XP already includes rewardQuantity.
            int oldXp = merc.Xp - rewardQuantity;

            var mercData = new Dictionary<string, object>
            {
                {"locId", merc.Specs.LocId },
                {"img", merc.Specs.Menu2DModel },
                {"level", merc.Level },
                {"rarity", merc.Currency != null ? metagame.GetRaritySpecs(this.profile)[merc.Currency.Rarity] : null },
                {"portrait", new Dictionary<string, object>
                    {
                        {"img", merc.Currency?.ImageVect },
                        {"count", merc.Xp },
                        {"nextLevel", totalXp },
                        {"progress", merc.XpProgression },
                        {"hasFunds", merc.Currency != null ? merc.XpProgression >= 1f : false },
                    }},
                {"locked", merc.Locked && !merc.IsInTrial },
                {"xpProgression", merc.XpProgression },
                {"oldXp", oldXp },
            };

            MercUpgrade nextUpgrade = merc.NextUpgrade;
            if (nextUpgrade != null)
            {
                // E.g. XP 50, reward 20, next upgrade needs 60: 30 / 60 = 0.5. Values above 1 are
                // capped at 1.
                float oldXpProgression = (float)oldXp / nextUpgrade.XPRequired;
                if (oldXpProgression > 1)
                    oldXpProgression = 1;
                mercData["oldXpProgression"] = oldXpProgression;
            }

            return mercData;
        }

        /// <summary>
        /// Sorts the rewards into the order of PrinterStatesList and rebuilds printerStatesList to
        /// match. Each Print template entry adds one step per matching reward, while
        /// ShufflePortraits adds one step and no reward. Rewards whose type the template does not
        /// name are left out. Does nothing when the template or the reward list is empty, which
        /// keeps the previous step list.
        /// </summary>
        private void OrderRewardsList()
        {
            if (PrinterStatesList == null || PrinterStatesList.Count == 0 || lotteryResultRewards == null || lotteryResultRewards.Count == 0)
                return;

            var orderedList = new List<RewardItem>();

            printerStatesList = new List<string>();
            foreach (var orderedElement in PrinterStatesList)
            {
                switch (orderedElement)
                {
                    case "ShufflePortraits":
                        printerStatesList.Add("ShufflePortraits");
                        break;

                    case "PrintMercPortrait":
                        var portraits = lotteryResultRewards.Where(r => r is MercPortraitRewardItem);
                        printerStatesList.AddRange(Enumerable.Repeat("PrintMercPortrait", portraits.Count()));
                        orderedList.AddRange(portraits);
                        break;

                    case "PrintSoftCurrency":
                        var softCurrencies = lotteryResultRewards.Where(r => r is SoftCurrencyRewardItem);
                        printerStatesList.AddRange(Enumerable.Repeat("PrintSoftCurrency", softCurrencies.Count()));
                        orderedList.AddRange(softCurrencies);
                        break;

                    case "PrintHardCurrency":
                        var hardCurrencies = lotteryResultRewards.Where(r => r is HardCurrencyRewardItem);
                        printerStatesList.AddRange(Enumerable.Repeat("PrintSoftCurrency", hardCurrencies.Count()));
                        orderedList.AddRange(hardCurrencies);
                        break;

                    case "PrintWeaponCamo":
                        var weaponCamoList = lotteryResultRewards.Where(r => r is WeaponCamoRewardItem);
                        printerStatesList.AddRange(Enumerable.Repeat("PrintWeaponCamo", weaponCamoList.Count()));
                        orderedList.AddRange(weaponCamoList);
                        break;

                    case "PrintMercSkin":
                        var mercSkinList = lotteryResultRewards.Where(r => r is MercSkinRewardItem);
                        printerStatesList.AddRange(Enumerable.Repeat("PrintMercSkin", mercSkinList.Count()));
                        orderedList.AddRange(mercSkinList);
                        break;
                }
            }
            // From here on, currentRewardIndex walks this ordered list.
            this.lotteryResultRewards = orderedList;
        }
    }
}
