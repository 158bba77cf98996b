// Stand-in for the Unity engine's script attributes and SendMessageOptions, written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>AddComponent adds the named components first when they are missing.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type[] mTypes;

		public RequireComponent(Type requiredComponent)
		{
			mTypes = new[] { requiredComponent };
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			mTypes = new[] { requiredComponent, requiredComponent2 };
		}
	}

	/// <summary>Editor-only: hides a field in the inspector.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	/// <summary>Editor-only: the menu entry for a component.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	/// <summary>Keeps a private field through Instantiate, as a public one is.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
