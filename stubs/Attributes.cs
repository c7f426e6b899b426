// Stand-in for the attributes src/ puts on its scripts and fields (UnityEngine, UnityEngine.Serialization): written from how src/ uses them.
// Only RequireComponent and SerializeField act (AddComponent, serialization); the rest are editor hints.
using System;

namespace UnityEngine
{
	public abstract class PropertyAttribute : Attribute
	{
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute( float min, float max ) { }
	}

	public sealed class MultilineAttribute : PropertyAttribute
	{
		public MultilineAttribute( int lines ) { }
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class SerializeField : Attribute
	{
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] types;

		public RequireComponent( params Type[] types ) { this.types = types; }
	}
}

namespace UnityEngine.Serialization
{
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute( string oldName ) { }
	}
}
