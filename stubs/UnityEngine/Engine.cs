// Stand-in for Unity (not the engine itself): the frame loop that the host runs. Each frame goes as
// Unity orders it: Awake and OnEnable, then Start, of new behaviours; Update; coroutines; physics;
// then the destroyed objects go. Messages are methods found by name, private ones too.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int frame;
			public float until;
		}

		/// <summary>Every object of the loaded scenes, children too.</summary>
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static int frame;
		internal static readonly List<MonoBehaviour> fresh = new List<MonoBehaviour>();
		internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
		static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>Back to an empty engine at time 0, as a new run starts.</summary>
		public static void Clear()
		{
			objects.Clear();
			fresh.Clear();
			doomed.Clear();
			live.Clear();
			routines.Clear();
			touching.Clear();
			frame = 0;
			Input.Clear();
			Resources.prefabs.Clear();
			SceneManagement.SceneManager.loadedScenes.Clear();
			Random.numbers = new System.Random(1);
		}

		public static void Frame()
		{
			var started = fresh.Where(behaviour => objects.Contains(behaviour.gameObject)).ToList();
			fresh.Clear();
			foreach (var behaviour in started)
			{
				Send(behaviour, "Awake");
				Send(behaviour, "OnEnable");
			}
			foreach (var behaviour in started)
			{
				if (Send(behaviour, "Start") is IEnumerator steps)
				{
					behaviour.StartCoroutine(steps);
				}
				live.Add(behaviour);
			}

			foreach (var behaviour in live.ToList())
			{
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && objects.Contains(behaviour.gameObject))
				{
					Send(behaviour, "Update");
				}
			}

			foreach (var routine in routines.ToList())
			{
				if (routines.Contains(routine) && routine.frame < frame && Time.realtimeSinceStartup + 1e-4f >= routine.until)
				{
					Resume(routine);
				}
			}

			Move();
			Touch();
			Flush();
			Input.EndFrame();
			frame++;
		}

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator steps)
		{
			var routine = new Routine { owner = owner, steps = steps };
			routines.Add(routine);
			Resume(routine);
		}

		internal static void StopRoutine(IEnumerator steps) => routines.RemoveAll(routine => routine.steps == steps);

		static void Resume(Routine routine)
		{
			routine.frame = frame;
			if (!routine.steps.MoveNext())
			{
				routines.Remove(routine);
				return;
			}
			// yield return null waits for the next frame; WaitForSeconds for the clock.
			routine.until = routine.steps.Current is WaitForSeconds wait ? Time.realtimeSinceStartup + wait.seconds : 0;
		}

		/// <summary>Bodies with useGravity gain Physics.gravity, and all move by their velocity.</summary>
		static void Move()
		{
			foreach (var body in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
			{
				if (body.useGravity)
				{
					body.velocity = body.velocity + Physics.gravity * Time.deltaTime;
				}
				body.transform.position = body.transform.position + body.velocity * Time.deltaTime;
			}
		}

		/// <summary>Spheres that start to overlap send OnTriggerEnter, or OnCollisionEnter when neither is a trigger.</summary>
		static void Touch()
		{
			var colliders = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<SphereCollider>())
				.Where(c => c != null && c.enabled).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					SphereCollider a = colliders[i], b = colliders[j];
					Vector3 apart = a.transform.position - b.transform.position;
					float reach = a.radius * a.transform.localScale.x + b.radius * b.transform.localScale.x;
					if (apart.x * apart.x + apart.y * apart.y + apart.z * apart.z >= reach * reach || !now.Add((a, b)) || touching.Contains((a, b)))
					{
						continue;
					}
					if (a.isTrigger || b.isTrigger)
					{
						Send(a.gameObject, "OnTriggerEnter", b);
						Send(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Send(a.gameObject, "OnCollisionEnter", new Collision());
						Send(b.gameObject, "OnCollisionEnter", new Collision());
					}
				}
			}
			touching = now;
		}

		/// <summary>Destroyed objects go with their children, each behaviour getting OnDisable first.</summary>
		internal static void Flush()
		{
			foreach (var gone in doomed.ToList())
			{
				foreach (var each in gone.Tree().ToList().Where(objects.Remove))
				{
					foreach (var behaviour in each.components.OfType<MonoBehaviour>())
					{
						Send(behaviour, "OnDisable");
						live.Remove(behaviour);
					}
				}
				gone.transform.parent = null;
			}
			doomed.Clear();
			routines.RemoveAll(routine => !objects.Contains(routine.owner.gameObject));
		}

		static void Send(GameObject target, string message, object argument)
		{
			foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
			{
				Send(behaviour, message, argument);
			}
		}

		static object Send(MonoBehaviour behaviour, string message, params object[] arguments) =>
			behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(behaviour, arguments);
	}
}
