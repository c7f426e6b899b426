// Stand-in for InControl (PlayerActionSet, PlayerAction): written from how src/ calls them.
// Plain: no input is read; an action set keeps the actions it created in Actions.
using System.Collections.Generic;

namespace InControl
{
	public class PlayerAction
	{
		public string Name { get; private set; }

		internal PlayerAction( string name )
		{
			Name = name;
		}
	}

	public abstract class PlayerActionSet
	{
		public List<PlayerAction> Actions { get; } = new List<PlayerAction>();

		public PlayerAction CreatePlayerAction( string name )
		{
			PlayerAction action = new PlayerAction( name );
			Actions.Add( action );
			return action;
		}
	}
}
