// Stand-in for the Unity engine's colliders, CharacterController, Rigidbody and Collision, written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>A physics shape; Physics works on its world bounds.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>The shape's box in local space.</summary>
		internal virtual Vector3 LocalCenter => Vector3.zero;
		internal virtual Vector3 LocalSize => Vector3.zero;

		/// <summary>The world axis-aligned box around the local box, through position, rotation and scale.</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Quaternion r = t.rotation;
				Vector3 s = t.lossyScale, w = t.TransformPoint(LocalCenter), h = LocalSize * 0.5f;
				Bounds b = new Bounds(w, Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					b.Encapsulate(w + r * Vector3.Scale(s, Vector3.Scale(h, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				}
				return b;
			}
		}

		/// <summary>The box around a capsule along axis dir (0 x, 1 y, 2 z).</summary>
		internal static Vector3 CapsuleBox(float radius, float height, int dir)
		{
			Vector3 s = Vector3.one * (2f * radius);
			s[dir] = Math.Max(height, 2f * radius);
			return s;
		}
	}

	/// <summary>A box of size around center.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>Half the size.</summary>
		public Vector3 extents
		{
			get { return size * 0.5f; }
		}

		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => size;
	}

	/// <summary>A sphere, taken as its bounding box.</summary>
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => Vector3.one * (2f * radius);
	}

	/// <summary>A capsule, taken as its bounding box.</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;

		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => CapsuleBox(radius, height, direction);
	}

	/// <summary>
	/// An upright capsule moved by Move. A move ends on the floor: the top of the first solid
	/// collider under the capsule's centre (not its own, not on a layer ignored with its own),
	/// or, with none, the plane y = 0 for the transform's position.
	/// </summary>
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;

		/// <summary>Whether the last Move ended on the floor.</summary>
		public bool isGrounded { get; private set; }

		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => CapsuleBox(radius, height, 1);

		public CollisionFlags Move(Vector3 motion)
		{
			Transform t = transform;
			Vector3 p = t.position + motion;
			float floor = 0f;
			foreach (RaycastHit hit in Physics.Cast(t.TransformPoint(center), Vector3.down, float.PositiveInfinity, -1))
			{
				Collider c = hit.collider;
				if (!c.isTrigger && !c.transform.IsChildOf(t) && !Physics.Ignored(gameObject.layer, c.gameObject.layer))
				{
					floor = hit.point.y - (center.y - Math.Max(height * 0.5f, radius)) * Math.Abs(t.lossyScale.y);
					break;
				}
			}
			isGrounded = p.y <= floor;
			if (isGrounded)
			{
				p.y = floor;
			}
			t.position = p;
			return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	/// <summary>Which sides of a CharacterController touched something during Move.</summary>
	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Below = 4
	}

	/// <summary>A body the game moves itself; no forces or contacts are simulated.</summary>
	public class Rigidbody : Component
	{
		public Vector3 position
		{
			get { return transform.position; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}
	}

	/// <summary>A contact between solid bodies; never sent, since solid contacts are not simulated.</summary>
	public class Collision
	{
	}
}
