// Stand-in for Unity (not the engine itself): objects, components and the built-in components that
// the game's scripts use. No rendering and no real audio; AudioSource.Play prints the clip's name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>The object goes at the end of the frame.</summary>
		public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

		/// <summary>Copies a GameObject with its components and children into the running scene.</summary>
		public static Object Instantiate(Object original) => ((GameObject)original).Copy(null);
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		internal string scene = SceneManagement.SceneManager.loadedScenes.LastOrDefault();
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

		Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				Engine.fresh.Add(behaviour);
			}
			return component;
		}

		internal GameObject Copy(Transform parent)
		{
			var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.rotation = transform.rotation;
			foreach (var component in components.Where(c => c != transform))
			{
				copy.Attach(component.Clone());
			}
			foreach (Transform child in transform)
			{
				child.gameObject.Copy(copy.transform);
			}
			return copy;
		}

		/// <summary>This object and all below it.</summary>
		internal IEnumerable<GameObject> Tree() =>
			transform.children.SelectMany(child => child.gameObject.Tree()).Prepend(this);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component Clone() => (Component)MemberwiseClone();
	}

	/// <summary>position is the parent's position plus localPosition; tilt and scale are not passed down.</summary>
	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.Euler(0, 0, 0);
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
				position = world;
			}
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs at once up to the first yield; the frames resume it.</summary>
		public void StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);

		public void StopCoroutine(IEnumerator routine) => Engine.StopRoutine(routine);
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class HideInInspector : System.Attribute
	{
	}

	public class Material
	{
		public Color color = new Color(1, 1, 1);
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = new Color(1, 1, 1);
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public bool useGravity = true;
		public Vector3 velocity;

		public void AddForce(Vector3 force) => velocity = velocity + force * (Time.deltaTime / mass);
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	/// <summary>A sphere at its object's position, of radius × localScale.x.</summary>
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class Collision
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;

		public void Stop()
		{
		}

		public void Play() => Debug.Log("sound " + clip.name);
	}
}
