using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A state the character is in for a while (downed, reviving…): it starts when ShouldStart
	/// answers true and runs until it sets IsDone.
	/// </summary>
	public abstract class CharacterPrimaryState
	{
		public bool IsDone { get; protected set; }

		public abstract bool ShouldStart();

		public virtual void Start()
		{
			IsDone = false;
		}

		public virtual void Stop()
		{
		}

		public virtual void Update(Time dt)
		{
		}
	}

	/// <summary>
	/// Runs one state at a time: the running state until it is done, then the first added state
	/// that should start.
	/// </summary>
	public class CharacterStateMachine
	{
		private readonly List<CharacterPrimaryState> states = new List<CharacterPrimaryState>();

		public CharacterPrimaryState CurrentState { get; private set; }

		public void AddState(CharacterPrimaryState state)
		{
			states.Add(state);
		}

		public void RemoveState(CharacterPrimaryState state)
		{
			if (state != null && state == CurrentState)
			{
				CurrentState.Stop();
				CurrentState = null;
			}
			states.Remove(state);
		}

		public void Update(Time dt)
		{
			if (CurrentState != null)
			{
				CurrentState.Update(dt);
				if (!CurrentState.IsDone)
					return;
				CurrentState.Stop();
				CurrentState = null;
			}
			foreach (var state in states.ToArray())
			{
				if (state.ShouldStart())
				{
					CurrentState = state;
					state.Start();
					return;
				}
			}
		}
	}
}
