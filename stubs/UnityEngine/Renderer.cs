// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, Mesh and Light (Unity 4), written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Draws its GameObject. Seen when its bounds (a unit box scaled by the transform) fall in the
	/// view of an enabled camera whose culling mask has its layer; sends OnBecameVisible and
	/// OnBecameInvisible to its GameObject when that changes.
	/// </summary>
	public class Renderer : Behaviour
	{
		Material mMaterial;
		/// <summary>Not copied by Instantiate: a copy makes its own material from the one it shares.</summary>
		[NonSerialized]
		bool mOwnMaterial;
		bool mVisible;

		public Material sharedMaterial
		{
			get { return mMaterial; }
			set { mMaterial = value; mOwnMaterial = false; }
		}

		/// <summary>This renderer's own copy of its shared material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!mOwnMaterial)
				{
					mMaterial = mMaterial != null ? new Material(mMaterial) { name = mMaterial.name + " (Instance)" } : new Material(Shader.Find("Diffuse"));
					mOwnMaterial = true;
				}
				return mMaterial;
			}
		}

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		/// <summary>Whether a camera saw it in the last frame.</summary>
		public bool isVisible => mVisible;

		bool Seen()
		{
			Bounds b = bounds;
			foreach (Camera c in Camera.allCameras)
			{
				if ((c.cullingMask & 1 << gameObject.layer) == 0)
				{
					continue;
				}
				Vector3 lo = b.min, hi = b.max;
				if (!c.orthographic)
				{
					// Only the part in front of the near plane is seen (a corner behind the camera
					// projects to the far side); the cameras here look along +Z.
					float near = c.transform.position.z + c.nearClipPlane;
					lo.z = Math.Max(lo.z, near);
					hi.z = Math.Max(hi.z, near);
				}
				Vector3 p = c.WorldToViewportPoint(lo), q = c.WorldToViewportPoint(hi);
				if (Math.Min(p.x, q.x) <= 1f && Math.Max(p.x, q.x) >= 0f && Math.Min(p.y, q.y) <= 1f && Math.Max(p.y, q.y) >= 0f
					&& Math.Max(p.z, q.z) >= c.nearClipPlane && Math.Min(p.z, q.z) <= c.farClipPlane)
				{
					return true;
				}
			}
			return false;
		}

		internal override void EngineFrame()
		{
			if (Seen() != mVisible)
			{
				mVisible = !mVisible;
				gameObject.SendMessage(mVisible ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
			}
		}

		void OnDisable()
		{
			bool was = mVisible;
			mVisible = false;
			if (was && gameObject.activeInHierarchy)
			{
				gameObject.SendMessage("OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>Draws a mesh.</summary>
	public class MeshRenderer : Renderer
	{
	}

	/// <summary>Draws a mesh bent by bones.</summary>
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	/// <summary>Draws a line through its points (two by default) at widths from start to end.</summary>
	public class LineRenderer : Renderer
	{
		internal Vector3[] mPositions = new Vector3[2];
		internal float mStartWidth = 1f, mEndWidth = 1f;

		public void SetWidth(float start, float end)
		{
			mStartWidth = start;
			mEndWidth = end;
		}

		public void SetPosition(int index, Vector3 position)
		{
			mPositions[index] = position;
		}
	}

	/// <summary>Mesh data; none is kept here.</summary>
	public class Mesh : Object
	{
	}

	/// <summary>A light; only its colour is used.</summary>
	public class Light : Behaviour
	{
		public Color color = Color.white;
	}
}
