// Stand-in for the Unity engine's legacy component shortcuts, written from this game's calls; not Unity's code.
namespace UnityEngine
{
	/// <summary>The Unity 4 shortcuts: each is GetComponent of its type.</summary>
	public partial class Component
	{
		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public ParticleSystem particleSystem
		{
			get { return GetComponent<ParticleSystem>(); }
		}
	}
}

namespace UnityEngine
{
	/// <summary>The same shortcuts on GameObject.</summary>
	public sealed partial class GameObject
	{
		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Light light
		{
			get { return GetComponent<Light>(); }
		}
	}
}
