/*
 * Plain data holder for one weapon trial: an id, an end date and two flags that start false.
 */
using System;

using Ixtarex.Engine;
namespace Game
{
	public class WeaponTrial
	{
		//---------- PROPERTIES
		public string Id {get; set;} = null;
		
		public DateTime TrialEndDate {get; set;}
		 
		public bool Active {get; set;} = false;
		
		public bool PointcutTriggered {get; set;} = false;

		//---------- CONSTRUCTION
		public WeaponTrial() { }
		/// <summary>
		/// Sets only Id, so TrialEndDate stays DateTime.MinValue until it is assigned.
		/// </summary>
		public WeaponTrial(string id) { this.Id = id; }
	}
}
