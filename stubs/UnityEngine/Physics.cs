// Stand-in for the Unity engine's Physics, LayerMask and RaycastHit, written from this game's calls; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Ray casts and overlap tests against the world bounds of the enabled colliders on active
	/// objects (triggers included, as Unity 4 does), and the layer pairs that do not collide.
	/// </summary>
	public static class Physics
	{
		static int[] sIgnored = new int[32];
		static HashSet<(Collider, Collider)> sTouching = new HashSet<(Collider, Collider)>();

		static Physics()
		{
			Engine.Resetting += () =>
			{
				sIgnored = new int[32];
				sTouching.Clear();
			};
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return Cast(origin, direction, distance, layerMask).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			List<RaycastHit> hits = Cast(origin, direction, distance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			return Cast(origin, direction, distance, layerMask).ToArray();
		}

		/// <summary>Colliders whose bounds reach into the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live(layerMask))
			{
				Bounds b = c.bounds;
				Vector3 d = Vector3.Max(b.min, Vector3.Min(position, b.max)) - position;
				if (d.sqrMagnitude <= radius * radius)
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		/// <summary>Whether colliders on the two layers meet (triggers and character ground).</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
			{
				sIgnored[layer1] |= 1 << layer2;
				sIgnored[layer2] |= 1 << layer1;
			}
			else
			{
				sIgnored[layer1] &= ~(1 << layer2);
				sIgnored[layer2] &= ~(1 << layer1);
			}
		}

		internal static bool Ignored(int layer1, int layer2) => (sIgnored[layer1] & 1 << layer2) != 0;

		/// <summary>Enabled colliders on active objects whose layer is in the mask.</summary>
		internal static List<Collider> Live(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Engine.AllObjects<Collider>())
			{
				if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0)
				{
					list.Add(c);
				}
			}
			return list;
		}

		/// <summary>The hits along the ray, nearest first. A collider holding the origin is not hit.</summary>
		internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero)
			{
				return hits;
			}
			foreach (Collider c in Live(layerMask))
			{
				Bounds b = c.bounds;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(d[i]) < 1e-9f)
					{
						if (origin[i] < b.min[i] || origin[i] > b.max[i])
						{
							exit = -1f;
						}
						continue;
					}
					float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
					enter = Math.Max(enter, Math.Min(t1, t2));
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				if (enter >= 0f && enter <= exit && enter <= distance)
				{
					hits.Add(new RaycastHit { collider = c, point = origin + d * enter, distance = enter });
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		/// <summary>
		/// Finds the overlapping pairs with a trigger among them and sends OnTriggerEnter to both
		/// sides when a pair starts touching, OnTriggerExit when it stops.
		/// </summary>
		internal static void Step()
		{
			List<Collider> all = Live(-1);
			Bounds[] bounds = all.ConvertAll(c => c.bounds).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && !Ignored(a.gameObject.layer, b.gameObject.layer) && bounds[i].Intersects(bounds[j]))
					{
						now.Add((a, b));
					}
				}
			}
			HashSet<(Collider, Collider)> before = sTouching;
			sTouching = now;
			foreach ((Collider a, Collider b) in now)
			{
				if (!before.Contains((a, b)) && !before.Contains((b, a)))
				{
					Send(a, b, "OnTriggerEnter");
				}
			}
			foreach ((Collider a, Collider b) in before)
			{
				if (!now.Contains((a, b)) && !now.Contains((b, a)))
				{
					Send(a, b, "OnTriggerExit");
				}
			}
		}

		static void Send(Collider a, Collider b, string message)
		{
			if (a != null && b != null)
			{
				a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
				b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>The engine's physics step: the trigger messages, before Update.</summary>
	public static partial class Engine
	{
		static partial void PhysicsStep()
		{
			Physics.Step();
		}
	}

	/// <summary>What a ray cast hit.</summary>
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;

		public Transform transform => collider != null ? collider.transform : null;
	}

	/// <summary>A set of layers as bits; layer names are Unity's built-in ones and the game's.</summary>
	public struct LayerMask
	{
		static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Player", "Enemies", "Props", "Clipped", "EnemyWeaponCollider", "EnemyShotgunCollider" };
		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		/// <summary>The layer's number, or -1 for a name no layer has.</summary>
		public static int NameToLayer(string layerName) => Array.IndexOf(sNames, layerName);
	}
}
