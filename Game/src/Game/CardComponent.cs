using System;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Threading;
using Game.CharacterState;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using Ixtarex.Templates;
using Newtonsoft.Json.Linq;
using Ixtarex.Aspects;
using Game.TeamGame;
using System.Threading.Tasks;

namespace Game
{
	/// <summary>
	/// Base for ability cards. The state machine is NotReady/Available, then optionally
	/// PreExecuting, then Executing, then CoolingDown, and back to Available or NotReady. Only the
	/// server moves it forward; clients follow the synced State.
	/// </summary>
	public abstract class CardComponent : Ixtarex.Engine.Component, IFastAccess
	{
		public enum ExecutionState
		{
			NotReady,
			Available,
			PreExecuting,
			Executing,
			CoolingDown
		}

		//======REFERENCES=========================
		private AnnouncerComponent announcer;
		protected MultiplayerComponent multiplayerComponent;
		protected CardManagerComponent cardManager;
		private SceneTimer executionTimer;

		[TemplateIgnore(true), Browsable(false)]
		public string DisplayIcon { get; set; }

		//The time instant from which cards must be countered down (state CoolingDown)
		[TemplateIgnore(true), Browsable(false)]
		public SceneTimer CooldownTimer { get; set; }

		//The idle state component while card is executing
		private IdleGunDown idleGunDownState;

		public event EventHandler<CardComponent> StateChangedEvent;

		public bool CanExecuteInParkour { get; set; } = false;
		
		//The Max number of instances that can be executed at the same time [all players]
		[TemplateIgnore(true), Browsable(false)]
		public int MaxExecutingInstanceGlobalCount { get; set; }
		
		//The Max number of instances that can be executed at the same time [same TEAM]
		[TemplateIgnore(true), Browsable(false)]
		public int MaxExecutingInstancePerTeamCount { get; set; }

		[TemplateIgnore(true), Browsable(false)]
		public PlayerComponent PlayerOwner { get; private set; }

		[TemplateIgnore(true), Browsable(false)]
		public CharacterComponent LocalCharacter => multiplayerComponent.MyCharacter?.GetComponent<CharacterComponent>();

		//Amount of money required to execute the card. Usually this will be checked before execution of the card and once;
		[TemplateIgnore(true), Browsable(false)]
		public int Cost { get; set; } = 0;

		//Represents the cooldown time after executing the card before it can be executed again. This cannot be a SceneTimer because it could not be send to/from the clients
		[TemplateIgnore(true), Browsable(false)]
		public Time Cooldown { get; set; } = Time.FromMilliseconds(0);

		//Represents the duration time of the card during execution.
		[TemplateIgnore(true), Browsable(false)]
		public Time Duration { get; set; } = Time.FromMilliseconds(0);

		//Describes if a card has a duration or depletes instantly
		private bool hasDuration = true;

		/** ExecutionState:
		 * Available: cards ready to be launched
		 * Executing: card is being executed after clicking
		 * CoolingDown: card cooldown is in place
		 */
		private ExecutionState state = ExecutionState.NotReady;

		// Accessor para cards que se equiparon después de comenzar el match (ej. la carta que se equipa en la run en vivo del irasable plan) 
		public bool DestroyCardOnExecutionEnd { get; set; } = false;

		//Dynamically determines using the available setting from the database, or
		//statically in the code, if this card should be exclusive to all other
		//cards
		[TemplateIgnore(true), Browsable(false)]
		public bool UsingExclusiveCard = false;

		public CardComponent()
		{}

		protected override void OnCreate()
		{
			base.OnCreate();

			CooldownTimer = new SceneTimer(World);
			executionTimer = new SceneTimer(World);
			multiplayerComponent = World.LevelComponents.GetComponent<MultiplayerComponent>();
			cardManager = World.LevelComponents.GetComponent<CardManagerComponent>();
			// The owning player is the grandparent object, not the direct parent.
			PlayerOwner = GameObject.Parent.Parent.GetComponent<PlayerComponent>();
		}

		// Prevent the OnStart to be launched twice
		private bool initialized = false;
		public override void OnStart()
		{
			// In deathmatch the card initialization happens earlier than the assignment of the categories
			// to the player. Do the initialization once we know for sure the category of the player
			if (string.IsNullOrEmpty(PlayerOwner.SquadMember?.SquadName))
			{
				PlayerOwner.PlayerConnectionSetEvent += OnPlayerConnectionSetEvent;
			}
			else
			{
				Initialize();
			}
		}

		void OnPlayerConnectionSetEvent(object sender, PlayerComponent player)
		{
            if(!initialized){
			    Initialize();
            }
		}

		public void Initialize()
		{
			// This is set before the early return, so a card with no profile entry still counts as
			// initialized. The connection event will not retry it, and OnUpdate runs for it.
			initialized = true;

			var availableStartingCardsOfPlayer = PlayerOwner.GetEquipedCardsFromProfile();

			//Initialize all card values not handled by FIELD-10 here
			card = availableStartingCardsOfPlayer.Where(x => x.Id == GameObject.Name).FirstOrDefault();

			// Cards that have been equiped later on during the runtime session will not be set for the player. They will be equiped separatedly using the CardDetails Key
			if (card == null) return;

			UsingExclusiveCard = false;

			Cost = card.Specs.CostToCast;
			Cooldown = Time.FromSeconds(card.Specs.Cooldown);
			var d = GetCardParameterValue(card, "Duration");
			// An empty Duration stat makes the card instant, so the execution timer never ends it.
			if (d.Length > 0) {
				hasDuration = true;
				// The invariant culture makes "1.5" parse the same on every locale. A non-empty
				// value that is not a number throws here.
				Duration = Time.FromSeconds(float.Parse(d, CultureInfo.InvariantCulture));
			}
			else {
				hasDuration = false;
			}
			DisplayIcon = card.Specs.InGameImage;
			MaxExecutingInstanceGlobalCount = card.Specs.CardGlobalMax;
			MaxExecutingInstancePerTeamCount = card.Specs.CardTeamMax;

			CardInfo = card;
			PlayerOwner.GetComponent<CashComponent>().CashSetEvent += OnCashSetEvent;
				
			InitializeCard(card);

			//register in card manager to access from other cards
			World.LevelComponents.GetComponent<CardManagerComponent>().RegisterCard(this);

			//Initialize FIELD-10
			RefreshState();
		}

		protected Card card;

		// Since the state cannot be changed client-side, we can only enter here server-side
		private void RefreshState()
		{
			// Only Available and NotReady are swapped here, based on funds. Pre-execution,
			// execution and cooldown are never touched by a cash change.
			if (IsServer)
			{
				if (State == ExecutionState.Available)
				{
					// If you do not have enough funds to keep the card active, deactivate it
					if (!IsMoneyAvailableForCard())
					{
						State = ExecutionState.NotReady;
					}
				}
				else if (State == ExecutionState.NotReady)
				{
					if (IsMoneyAvailableForCard())
					{
						State = ExecutionState.Available;
					}
				}
			}
		}

		private void OnCashSetEvent(object sender, int e)
		{
			RefreshState();
		}

		public override void OnStop()
		{
			//If the player leaves match while this card is still executing, stop card and unregister from manager
			if (State == ExecutionState.Executing)
			{
				if (IsServer)
				{
					StopExecutionServer();
				}

				StopExecutionClient();
			}

			World.LevelComponents.GetComponent<CardManagerComponent>().UnregisterCard(this);
			PlayerOwner.GetComponent<CashComponent>().CashSetEvent -= OnCashSetEvent;
		}

		protected virtual void InitializeCard(Card card) {}

		protected virtual bool HasPreExecutionPhase() { return false; }

		//If the card has a positioning phase, it will be skipped unless you call
		//this function in the card's InitializeCard() routine. This will be
		//checked in HasPreExecutionPhase
		public virtual bool RequiresPositionningPhase() { return false; }

		//If a card is an effect that persists across Commando-Unit connections.
		//This will require it to be a child of the player component so it doesnt
		//die when changing units
		public virtual bool IsEffectPersistentAcrossCharacters() { return false; }

		//Is called when the the execution time exceeds the duration timer.
		//Specific per card alternatives can stop this by returning dont stop
		//now. If they decide that they wish to stop later (ie. when all bullets
		//have dissapeared), they can change the card state to CoolingDown in their OnUpdate function.
		protected virtual void OnExecutionTimerExceeded () {}

		[Remote(RemoteAttribute.Permission.Authority, RemoteAttribute.Permission.Master, true)]
		private void NotifyExecutionStartedRemote()
		{
			NotifyExecutionStarted();
		}
		bool notifyExecutionStartedOnNextFrame = false;
		private void TagExecutionStarted()
		{
			notifyExecutionStartedOnNextFrame = true;
		}

		protected virtual void StartPreExecutionClient() {}
		protected virtual bool StartPreExecutionServer() { return true; }
		protected virtual void UpdatePreExecutionClient() {}
		protected virtual void UpdatePreExecutionServer() {}

		protected virtual void StopPreExecutionClient() {}
		protected virtual void StopPreExecutionServer() {}

		protected virtual void StartExecutionClient() {}
		protected virtual void StartExecutionServer() {}
		protected virtual void UpdateExecutionClient() { }
		protected virtual void UpdateExecutionServer() { }

		protected virtual bool CanStopNow() { return true; }
		protected virtual void StopExecutionClient() {}
		protected virtual void StopExecutionServer() {}

		//Called if Pre-Execution with positioning is cancelled (e.g. by right-clicking during pre-execute)
		protected virtual void ExecutionCanceledClient() { }
		protected virtual void ExecutionCanceledServer() { }

		protected virtual void NotifyExecutionStarted() {
			
		}

		public async Task<CardActivationResult> ExecuteCardAsync(CancellationToken ct)
		{
			var result = CardActivationResult.Unavailable;
			// Only an Available card reaches the remote call. Any other state returns Unavailable
			// at once.
			if (State == ExecutionState.Available)
			{
				try
				{
					// Any exception, including a cancelled or timed-out task, is swallowed here,
					// and the result stays Unavailable.
					result = await StartCardMechanicAsync(ct);
				}
				// MSGFix
				// This seems to be a bug from VS static analysis, which is unable to see that an TaskCanceled exception can happen and it does when the task times out.
				#pragma warning disable 0168
				catch (Exception exc) {}
				#pragma warning restore 0168
			}

			return result;
		}

		[Remote(RemoteAttribute.Permission.Authority, RemoteAttribute.Permission.Authority, true)]
		protected async Task<bool> CancelPreExecutionRemote(CancellationToken ct)
		{
			// A cancel outside pre-execution does nothing and reports false.
			if (State != ExecutionState.PreExecuting)
			{
				return false;
			}
			
			CancelExecution();

			return true;
		}

		public void CancelExecution()
		{
			// Setting State to Available or NotReady from PreExecuting or Executing fires the
			// cancel hooks in the setter.
			State = IsMoneyAvailableForCard() ? ExecutionState.Available : ExecutionState.NotReady;
		}
		protected CardActivationResult CanBeExecuted()
		{
			// The order of checks decides which reason is reported. Instance limits come first,
			// then exclusivity, then card-specific rules, and funds are checked last.
			if(MaxExecutingInstanceGlobalReached) {
				return CardActivationResult.MaxInstanceGlobalReached;
			}
			
			if(MaxExecutingInstancePerTeamReached) {
				return CardActivationResult.MaxInstanceTeamReached;
			}
			if(UsingExclusiveCard) {
				return CardActivationResult.UsingExclusiveCard;
			}
			
			var cardSpecificSuccess = CanBeExecutedCardSpecific();
			
			if (cardSpecificSuccess != CardActivationResult.Success)
			{
				return cardSpecificSuccess;
			}
			
			var success = IsMoneyAvailableForCard();

			if (!success)
			{
				return CardActivationResult.NotEnoughMoney;
			}

			
			return CardActivationResult.Success;
		}

		[Remote(RemoteAttribute.Permission.Authority, RemoteAttribute.Permission.Authority, true)]
		private async Task<CardActivationResult> StartCardMechanicAsync(CancellationToken ct)
		{
			if (State == ExecutionState.Available)
			{
				CardActivationResult activationResult = CanBeExecuted();
				
				if (activationResult != CardActivationResult.Success)
				{
					return activationResult;
				}
				// A card with a pre-execution phase is not debited yet. The debit happens when a
				// subclass later calls DebitAndSetStateExecuting.
				if (HasPreExecutionPhase())
				{
					//If card has pre-execution phase, go into it first.
					State = ExecutionState.PreExecuting;
				}
				else
				{
					//If no pre-execution phase, start executing instantly
					DebitAndSetStateExecuting();
				}
				
				return CardActivationResult.Success;

			}

			return CardActivationResult.Unavailable;
		}

		protected void DebitAndSetStateExecuting()
		{
			DebitMoneyForCard();

			// The timer restarts before the state change, so the start hooks and the next OnUpdate
			// measure the duration from this moment.
			executionTimer.StartTimer();
			State = ExecutionState.Executing;
		}

		//Money will be always validated for cards before executing the card, and debit happens
		//Redundant check to double confirm a money debit
		protected bool DebitMoneyForCard()
		{
			bool success = World.LevelComponents.GetComponent<CashManagerComponent>().ProcessTransaction(this, new CashManagerEvent(PlayerOwner, -Cost, CashManagerEvent.CashChangeReason.CardUsed, GameObject.Name));
			return success;
		}

		private bool IsMoneyAvailableForCard()
		{
			bool success = CashManagerComponent.IsMoneyAmountAvailable(PlayerOwner.GetComponent<CashComponent>(), Cost);
			return success;
		}

		protected virtual CardActivationResult CanBeExecutedCardSpecific()
		{
			return CardActivationResult.Success;
		}

		public enum CardActivationResult
		{
			Success,
			NotEnoughMoney,
			Unavailable,
			RadarJammed,
			MaxInstanceTeamReached,
			MaxInstanceGlobalReached,
			InvalidPosition,
			UsingExclusiveCard,
		}

		//Card State Property - State machine implementation:
		[SyncReliable(false, 0, SyncAttribute.DirtyAttributeMode.OnValueSet)]
		[TemplateIgnore(true), Browsable(false)]
		public ExecutionState State
		{
			get
			{
				return state;
			}
			set
			{
				// Cancel hooks run before the new value is stored, so they still see the old
				// PreExecuting or Executing state.
				if (value == ExecutionState.Available || value == ExecutionState.NotReady)
				{
					if (state == ExecutionState.PreExecuting
					|| state == ExecutionState.Executing)
					{
						if (IsServer) ExecutionCanceledServer();
						ExecutionCanceledClient();
					}
				}
				NotifySet(ref state, value);
			}
		}
		
		protected bool IsExecuting { get {return State == ExecutionState.Executing; } }

		public Card CardInfo { get; private set; }

		public static string GetCardParameterValue(Card card, string statName)
		{
			return card.Upgrade.GetStat(statName) as string;
		}

		protected AnnouncerComponent Announcer { get { return announcer ?? (announcer = World.GetAnnouncer()); } }
		
		/// <summary>
		/// This counts executing cards of the same runtime type, this one included once it runs.
		/// With a limit of 2, two running copies block a third. A limit of 0 always blocks.
		/// </summary>
		protected bool MaxExecutingInstanceGlobalReached { get {return cardManager.AllCards.Count( x=> x.GetType() == this.GetType() && x.IsExecuting) >= MaxExecutingInstanceGlobalCount;} }
		/// <summary>
		/// This is the same count, limited to owners on this card's team.
		/// </summary>
		protected bool MaxExecutingInstancePerTeamReached { get {return cardManager.AllCards.Count( x=> x.GetType() == this.GetType() && x.IsExecuting && TeamHelper.GetPlayerTeam(PlayerOwner) == TeamHelper.GetPlayerTeam(x.PlayerOwner)) >= MaxExecutingInstancePerTeamCount;} }

		protected void ResetExecutionTimer()
		{
			executionTimer.StartTimer();
		}

		protected bool IsLocalCharacterEnemyOfOwner { get
			{
			    var characterTeam = TeamHelper.GetCharacterTeam(LocalCharacter);
			    var playerTeam = TeamHelper.GetPlayerTeam(PlayerOwner);

			    return playerTeam != characterTeam;
			}
		}
		protected bool IsOwner
		{
			get{
				return multiplayerComponent.MyPlayer == PlayerOwner;
			}
		}
		protected bool IsServer { get { return Authority.IsMaster(World); } }
		
		//Whether card execution should be stopped may be overwritten in subclass if additional action is required
		protected bool checkExecutionTimer = true;
		
		//FIELD-10: Card State Machine
		public override void OnUpdate()
		{
			base.OnUpdate();

			if (!initialized)
			{
				return;
			}
			
			if (notifyExecutionStartedOnNextFrame)
			{
				// The flag is consumed at most once per frame, and then cleared.
				NotifyExecutionStartedRemote();
				notifyExecutionStartedOnNextFrame = false;
			}
			
			//Executing a card is a two-step process:
			if (State == ExecutionState.Executing)
			{
				if (IsServer)
				{
					//Server updates game logic
					UpdateExecutionServer();
					// The comparison is strict, so a 5 s duration ends on the first frame after 5
					// s has passed. If the card ends at all, it ends on the server only.
					if (hasDuration && executionTimer.CurrentTime > Duration)
					{
						//Execution duration timer exceeded maximum allowed time
						OnExecutionTimerExceeded();
						// A subclass can hold the card in Executing past its duration by returning
						// false. It then has to leave the state itself.
						if (CanStopNow())
						{
							// Entering CoolingDown starts the cooldown timer and runs the stop
							// hooks through OnPropertyChanged.
							State = ExecutionState.CoolingDown;
							if (DestroyCardOnExecutionEnd)
							{
								GameObject.Destroy();
								// Return at once after destroying, so client updates never run on
								// the destroyed card.
								return;
							}
						}
					}
				}
				// This runs on every machine, server included, each frame while executing.
				UpdateExecutionClient();		// Do clientside effect-updates (changes the state machine)
			}
			else if (State == ExecutionState.PreExecuting)
			{
				if (IsServer)
				{
					UpdatePreExecutionServer();
				}
				UpdatePreExecutionClient();
			}
			//Otherwise, server checks timer for cooldown phase
			else if (IsServer && State == ExecutionState.CoolingDown && checkExecutionTimer &&
				CooldownTimer.CurrentTime >= Cooldown)
			{
				// The test is inclusive, so a zero cooldown releases the card on the next server
				// frame.
				State = IsMoneyAvailableForCard() ? ExecutionState.Available : ExecutionState.NotReady;

			}

		}

	    //OnStateChanged Handler
		protected override void OnPropertyChanged(string propertyName)
		{
			if (propertyName == "State")
			{
				switch (State)
				{
					case ExecutionState.Executing:
						// The pre-execution phase is closed before execution starts, so its stop
						// hooks run before the start hooks.
						if (HasPreExecutionPhase())
						{
							//If card had pre-execution phase, end it when transitioning to execution phase
							if (IsServer) StopPreExecutionServer();
							StopPreExecutionClient();
						}
						if (IsServer)
						{
							//Set execution starts on the server
							NotifyExecutionStartedRemote();
	
							StartExecutionServer();
							
						}
						//Set execution starts locally on the client (hence can be different from server, allows for faster locally-dependent rendering updates)

						StartExecutionClient();
						break;
					case ExecutionState.PreExecuting:
						StartPreExecution();
						break;
					case ExecutionState.CoolingDown:	
						//The cost of the card has already been deducted during beginning of execution, this state is just execution cooldown
						CooldownTimer.StartTimer();
						if (IsServer) StopExecutionServer();
						StopExecutionClient();
						break;

				}
				// This fires after the state-specific hooks, and for every state change, including
				// Available and NotReady.
				StateChangedEvent?.Invoke(this, this);
			}
		}

		//State-specific actions for character: 
		protected void IdleCharacter()
		{
			// Only the owning client adds the idle state. Each call must be paired with
			// UnIdleCharacter, which removes the stored instance.
			if (IsOwner)
			{
				idleGunDownState = new IdleGunDown(LocalCharacter);
				LocalCharacter.StateMachine.AddState(idleGunDownState);
			}			
		}

		private void StartPreExecution ()
		{
			if (IsServer) StartPreExecutionServer();
			StartPreExecutionClient();
		}

		protected void UnIdleCharacter()
		{
			if (IsOwner)
			{
				LocalCharacter.StateMachine.RemoveState(idleGunDownState);
				idleGunDownState = null;
			}
		}
	}
}
