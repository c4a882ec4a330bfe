/*
 * Runs VIP tier features for a player object. It loads a VIP level table and uses it to answer
 * black market and tier-from-points queries, returning default values until the table loads.
 * OnStart fetches the UI, the profile and the reward component, and registers GetOneTimeRewards
 * with the UI. That call goes through a remote request, so the server side builds and claims the
 * tier's one-time rewards and the client reports them through a UI event. VipPointReward items add
 * their quantity to the profile's VIP points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.Util;

#pragma warning disable 681

namespace Game
{
	
	[KeepInHeadlessMode]
	[Component("Game Specific/MetaGame/Vip")]
	
	public class VipComponent : TableComponent
	{

		#region Components & References

		private UIComponent UI;
		private PlayerProfileComponent profile;	
		private VipLevelCollection vipLevelsInfos;
		private RewardComponent rewardComp;
		#endregion

		#region Parameters
		
		private string vipLevelsTableName = null;

		[Choice("Table_Values")]
		public string VipLevelsTableName
		{
			get { return vipLevelsTableName; }
			set { NotifySet(ref vipLevelsTableName, value, "VipLevelsTableName"); }
		}
		
		private string unlockRewardsTableName = null;

		[Choice("Table_Values")]
		public string UnlockRewardsTableName
		{
			get { return unlockRewardsTableName; }
			set { NotifySet(ref unlockRewardsTableName, value, "UnlockRewardsTableName"); }
		}

		#endregion
		

		#region Events
		public override void OnStart()
		{
			base.OnStart();

			UI = this.World.GetUI();
			UI?.OverrideNativeFunction("GetOneTimeRewards", new Action<string>(GetOneTimeRewards));
			this.profile = this.GameObject.GetComponent<PlayerProfileComponent>();
			this.rewardComp = World.LevelComponents.GetChildByName("Rewards")?.GetComponent<RewardComponent>();
		}

		/// <summary>
		/// After creation, only a change to UnlockRewardsTableName re-runs OnTableRefreshed here,
		/// which reloads the VIP level table.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			if (Created)
			{
				switch (propertyName)
				{
				case "UnlockRewardsTableName": OnTableRefreshed(); break;
				}
			}
		}

		public override void OnActivate()
		{
			base.OnActivate();
			OnTableRefreshed();
		}

		/// <summary>
		/// Until this runs, vipLevelsInfos is null and every query returns its fallback value.
		/// </summary>
		protected override void OnTableRefreshed()
		{
			base.OnTableRefreshed();
			vipLevelsInfos = GetTable<VipLevelCollection>(VipLevelsTableName);
		}

		#endregion

		/// <summary>
		/// Starts the async work without awaiting it, so results reach the UI only through the
		/// callback event.
		/// </summary>
		public void GetOneTimeRewards(string callback)
		{
			getOneTimeRewardsAsync(callback, CancellationToken).FireAndForget();
		}

		private async Task<bool> getOneTimeRewardsAsync(string callback, CancellationToken ct)
		{
			RewardItem[] rewards;
			rewards = await generateOneTimeRewardsRequest(ct);

			// A null result means generation failed, and the UI gets status 0. A non-developer
			// instead gets an empty array, which reports status 1.
			if (rewards == null)
			{
				UI?.DispatchEvent(callback, new UIEventParam<int>(0));
				return false;
			}

			var log = "REWARDS WON : ";
			rewards.ForEach(item => log += $"\n{item.GetName(World)}");

			var list = new List<object>();
			foreach(var item in rewards)
				list.Add(item.GetObject(World));

			UI?.DispatchEvent(callback, new UIEventParams<int, List<object>>(1, list));
			return true;
		}

		[Remote(source: RemoteAttribute.Permission.Server, target: RemoteAttribute.Permission.Server, reliable: true)]
		private async Task<RewardItem[]> generateOneTimeRewardsRequest(CancellationToken ct, RemoteSource source = null)
		{
			// When ShouldInvoke is true, the call is forwarded and this side only casts the
			// returned result. Otherwise the body below runs as the handler.
			var request = this.RemoteRequest(nameof(generateOneTimeRewardsRequest));
			if (request.ShouldInvoke)
			{
				object result = await request.InvokeAsync(ct);
				return (RewardItem[]) result;
			}
			
			// The profile comes from the request source, and falls back to this object's own
			// profile.
			var serverProfile = PlayerProfileSceneExtension.GetProfileComponent(World, source);
			if (serverProfile == null)
				serverProfile = GameObject.GetComponent<PlayerProfileComponent>();

			// Only profiles flagged as valid developers get rewards. Others get an empty array,
			// not null.
			if (serverProfile?.IsValidDeveloper != true)
				return new RewardItem[] {};

			var rewardsList = generateOneTimeRewards(serverProfile);
			if (rewardsList == null)
				return null;
					
			// Rewards are claimed here before the list is sent back, so the caller only displays
			// them.
			foreach (var item in rewardsList)
				item.Claim(World, serverProfile);
			
			return (rewardsList).ToArray();
		}
	
		/// <summary>
		/// Editor verb that builds the reward list for the profile found in OnStart. The list is
		/// neither claimed nor returned.
		/// </summary>
		[Verb]
		public void generateOneTimeRewards()
		{
			var rewardsList = generateOneTimeRewards(profile);
		}	

		/// <summary>
		/// Returns null when there is no reward component, no tier table, or the tier has no reward
		/// table; callers treat null as failure.
		/// </summary>
		private List<RewardItem> generateOneTimeRewards(PlayerProfileComponent profile)
		{
			if (rewardComp == null || vipLevelsInfos == null)
				return null;
			
			var vipLevel = profile.VipLevel;
			var rewardsTableName = this.vipLevelsInfos[vipLevel].UnlockRewardsTableName;
			if (rewardsTableName == null || rewardsTableName == "")
				return null;
			return rewardComp.GetRewardsFromTableName(rewardsTableName, profile, GameTrackingComponent.IncomeSource.CRM_REWARD);
		}
		
		public bool GetAccessToBlackMarket(int vipLevel)
		{
			if (vipLevelsInfos == null)
				return false;
			return vipLevelsInfos[vipLevel].AccessToBlackMarket;
		}

		public int GetBlackMarketSlotNumber(int vipLevel)
		{
			if (vipLevelsInfos == null)
				return 0;
			return vipLevelsInfos[vipLevel].BlackMarketSlots;
		}

		/// <summary>
		/// Maps points to a tier id through FindVipLevelByPlayerPoints, and returns 0 before the
		/// table loads.
		/// </summary>
		public int GetVipLevelFromPoints(int vipPoints)
		{
			if (vipLevelsInfos == null)
				return 0;
			
			return vipLevelsInfos.FindVipLevelByPlayerPoints(vipPoints).Id;
		}

		public VipLevel GetVipLevelInfosFromPoints(int vipPoints)
		{
			if (vipLevelsInfos == null)
				return null;

			return vipLevelsInfos.FindVipLevelByPlayerPoints(vipPoints);
		}

		/// <summary>
		/// Points left to reach the next tier. Returns -1 before the table loads and 0 at the last
		/// tier.
		/// </summary>
		public int GetPointsRequiredForNextLevel(int currentPoints)
		{
			if (vipLevelsInfos == null)
				return -1;
			
			var currentVipLevel = this.GetVipLevelFromPoints(currentPoints);
			if (currentVipLevel < vipLevelsInfos.Last().Id)//if not max level
			{
				// ElementAt picks by position, so the row at currentVipLevel + 1 must be the next
				// tier. Example: tiers 0, 1 and 2 need 0, 100 and 500 points, and the player has
				// 250. The current level is 1, the next tier is 2, and the result is 500 - 250 =
				// 250.
				var nextVipLevel = vipLevelsInfos.ElementAt(currentVipLevel + 1);
				var pointsRequiredForNextLevel = nextVipLevel.VipPointsRequired;
				var pointsDifference = pointsRequiredForNextLevel - currentPoints;
				return pointsDifference;
			}

			return 0;
		}
	}
	
	public class VipLevel : Ixtarex.Engine.TableLoader.GenericElement<int>
	{
		[ColumnName("Level")]
		public int Id { get; set; }
		[ColumnName("VIPPointsRequired")]
		public int VipPointsRequired { get; set; }
		[ColumnName("RewardsObtained")]
		public string UnlockRewardsTableName { get; set; }
		public int DailyLotterySpins { get; set; }
		public int DailyRaidTickets { get; set; }
		public bool AccessToBlackMarket { get; set; }
		public int BlackMarketSlots { get; set; }
	}
	
	public class VipLevelCollection : Ixtarex.Engine.TableLoader.GenericTable<int, VipLevel>
	{
		/// <summary>
		/// Keeps the last row, in the table's value order, whose requirement is met. Rows needing
		/// 0, 100 and 500 with 250 points give the 100 row. Returns null when no requirement is
		/// met.
		/// </summary>
		public VipLevel FindVipLevelByPlayerPoints(int points)
		{
			VipLevel result = null;
		
			foreach (VipLevel level in Table.Values)
			{
				if (level.VipPointsRequired <= points)
				{
					result = level;
				}
			}
			return result;
		}
	}
	
	/// <summary>
	/// Reward item that runs the base claim, then adds its Quantity to the profile's VipPoints.
	/// </summary>
	class VipPointRewardItem : RewardItem
	{
		public VipPointRewardItem() {}

		public VipPointRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source)
		{
		}
		
		
		public override void Claim(World world, PlayerProfileComponent profile)
		{
			base.Claim(world, profile);
						
			var vip = profile.VipPoints;
			vip += Quantity;
			profile.VipPoints = vip;
		}
		
		public override string GetImage(World world, PlayerProfileComponent profile = null)
		{
			return "";
		}
		
		public override string GetName(World world, PlayerProfileComponent profile = null)
		{
			return "VipPoint";
		}
	}



	/// <summary>
	/// Database reward that produces a VipPointRewardItem with a quantity from GetRandomQuantity.
	/// </summary>
	class VipPointReward : DatabaseReward
	{
		public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
		{
			return new VipPointRewardItem(GetRandomQuantity(), this, source);
		}
	}
	
}
