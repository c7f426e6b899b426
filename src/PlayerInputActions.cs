/*
 * Defines an InControl action set with four movement actions, each created by name in the
 * constructor; no bindings are assigned here.
 */
using UnityEngine;
using InControl;

public class PlayerInputActions : PlayerActionSet
{
	public PlayerAction Forward;
	public PlayerAction Back;
	public PlayerAction Left;
	public PlayerAction Right;

	public PlayerInputActions()
	{
		Forward = CreatePlayerAction("Move Forward");
		Back = CreatePlayerAction("Move Back");
		Left = CreatePlayerAction("Move Left");
		Right = CreatePlayerAction("Move Right");
	}
}
