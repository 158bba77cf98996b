// Stand-in for Unity's Camera (Unity 4), written from this game's calls; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A camera: looks along its transform's forward (+Z); projects orthographically or in
	/// perspective onto its rect of the Screen.
	/// </summary>
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		/// <summary>The viewport rect, in fractions of the screen.</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The enabled cameras on active GameObjects.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> all = new List<Camera>();
				foreach (Camera c in Engine.AllObjects<Camera>())
				{
					if (c.enabled && c.gameObject.activeInHierarchy)
					{
						all.Add(c);
					}
				}
				return all.ToArray();
			}
		}

		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;

		/// <summary>Width over height of the pixel rect.</summary>
		public float aspect => pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f;

		/// <summary>Half the view's height at distance z.</summary>
		float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

		/// <summary>World point to viewport (x, y in 0..1 across the view, z = distance in front).</summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			return new Vector3(0.5f + l.x / (2f * h * aspect), 0.5f + l.y / (2f * h), l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
			return transform.position + transform.rotation * l;
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
	}
}
