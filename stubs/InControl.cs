// Stand-in for InControl (PlayerActionSet, PlayerAction): written from how src/ calls them.
// Plain: no input is read; an action set only creates named actions.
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
		public PlayerAction CreatePlayerAction( string name )
		{
			return new PlayerAction( name );
		}
	}
}
