// Stand-in for the Unity engine's script attributes and SendMessageOptions, written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>AddComponent adds the named component first when it is missing.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type mType;

		public RequireComponent(Type requiredComponent)
		{
			mType = requiredComponent;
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

	/// <summary>Whether a message no script takes is logged as an error.</summary>
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
