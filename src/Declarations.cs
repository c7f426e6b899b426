/*
 * Game-wide declarations used across the code: enums, empty marker interfaces, delegate types,
 * serializable UnityEvent subclasses and an attribute that carries a warning text.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Skeletomb.Common { }

namespace Skeletomb.Signals { }

namespace Skeletomb
{
	public enum DamageTypes { Default, Kill, Sharp, Blunt, Fire, Baddie }

	/// <summary>
	/// GameSettings saves the mode as its int value and cycles through modes in declaration order,
	/// so reordering or inserting members changes both saved modes and the cycle.
	/// </summary>
	public enum GameModes { Tutorial, Adventure, Endless, Labyrinth }

	public enum TapBehaviours { MoveForward, Attack, ScreenEdge, DPadBottomRight, DPadBottomLeft, Tap }

	public enum Axis { X, Y, Z }

	public interface INotBatchable { }

	public interface INotReplayable { }

	/// <summary>
	/// Spawn.InstantiatePrefab sends a prefab through the PoolManager when the prefab has a
	/// component implementing this interface, even if that prefab is not registered as pooled.
	/// </summary>
	public interface IAlwaysPool { }

	public delegate void CallbackHandler();
	public delegate void BoolHandler( bool value );
	public delegate void ScreenshotHandler( Texture2D texture );
	public delegate void ScreenshotSequenceWriteFrameHandler( Camera camera, int frame );
	public delegate void ScreenshotSequenceReadFrameHandler( Texture2D texture, int frame );
	public delegate bool PrefabEntryFilter( PrefabEntry entry );
	public delegate void DelayedCallback();

	/// <summary>
	/// These are concrete, [Serializable] subclasses of the generic UnityEvent so Unity can show
	/// and save them in the inspector. ObjectEvent is the type of Spawn.OnSpawned.
	/// </summary>
	[Serializable] public class CharacterEvent : UnityEvent<Character> { }
	[Serializable] public class ColliderEvent : UnityEvent<Collider> { }
	[Serializable] public class CollisionEvent : UnityEvent<Collision> { }
	[Serializable] public class ComponentEvent : UnityEvent<Component> { }
	[Serializable] public class ObjectEvent : UnityEvent<UnityEngine.Object> { }

	/// <summary>
	/// Can be placed on fields or classes. The text is kept in the readonly Warning field for
	/// whatever reads the attribute.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field | AttributeTargets.Class )]
	public class WarningAttribute : PropertyAttribute
	{
		public readonly string Warning;

		public WarningAttribute( string warning )
		{
			Warning = warning;
		}
	}
}
