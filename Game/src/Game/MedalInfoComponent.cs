using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
	/// <summary>
	/// The medals of the game, read from the table MedalsTableName.
	/// </summary>
	[Component("Game Specific/Gameplay/Medal Info")]
	public class MedalInfoComponent : TableComponent
	{
		private CaseInsensitiveTable<Medal> medals;

		public string MedalsTableName { get; set; } = "Medals";

		protected override void OnTableRefreshed()
		{
			base.OnTableRefreshed();
			medals = GetTable<CaseInsensitiveTable<Medal>>(MedalsTableName);
		}

		/// <summary>
		/// The medal of that id, or null when the table has none.
		/// </summary>
		public Medal GetMedal(string id)
		{
			return medals?[id];
		}
	}

	public static class MedalInfoSceneExtentions
	{
		public static MedalInfoComponent GetMedalInfo(this World world)
		{
			return world.GetGlobalComponent<MedalInfoComponent>();
		}
	}
}
