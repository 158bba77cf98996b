// Stand-in for the Unity engine's Transform, written from this game's calls; not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale in a hierarchy. Local values are kept; world values are worked out
	/// through the parents.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> mChildren = new List<Transform>();
		Transform mParent;
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// Multiplies scales axis by axis and ignores rotation, unlike Unity, which derives
		/// lossyScale from the world matrix: under a parent scaled (2, 1, 1), a child turned 90°
		/// about Z gets (2, 1, 1) here but about (1, 2, 1) in Unity.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		/// <summary>Setting the parent keeps the world position, as Unity does.</summary>
		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		/// <summary>The parent setter, and the engine's own moves (which keep the local values).</summary>
		internal void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (mParent != null)
			{
				mParent.mChildren.Remove(this);
			}
			mParent = newParent;
			if (mParent != null)
			{
				mParent.mChildren.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (wasActive != gameObject.activeInHierarchy)
			{
				Engine.ActivationChanged(gameObject, !wasActive);
			}
		}

		public Transform root
		{
			get { return mParent == null ? this : mParent.root; }
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public Transform GetChild(int index)
		{
			return mChildren[index];
		}

		/// <summary>The child with this name, or path of names ("a/b").</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.mChildren.Find(c => c.name == part);
				if (t == null)
				{
					return null;
				}
			}
			return t;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.mParent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 q = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : q.x / s.x, s.y == 0 ? 0 : q.y / s.y, s.z == 0 ? 0 : q.z / s.z);
		}

		public void Translate(Vector3 translation)
		{
			position += rotation * translation;
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}

		/// <summary>
		/// Iterates over a copy, so children moved during a foreach are all still visited, unlike
		/// Unity's enumerator, which reads GetChild by index as it goes and skips the next child
		/// when one is moved.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(mChildren).GetEnumerator();
		}
	}
}
