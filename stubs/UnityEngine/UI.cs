// Stand-in for Unity (not the engine itself): the UI components and the scene manager that the game's
// scripts use.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}

	public class Image : Behaviour
	{
		public float fillAmount = 1;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single
	}

	/// <summary>A scene is the objects made while it was the last one loaded.</summary>
	public static class SceneManager
	{
		public static readonly List<string> loadedScenes = new List<string>();

		public static void UnloadScene(string sceneName)
		{
			loadedScenes.Remove(sceneName);
			foreach (var each in Engine.objects.Where(o => o.scene == sceneName))
			{
				Object.Destroy(each);
			}
			Engine.Flush();
		}

		/// <summary>Single: this scene replaces every loaded one. A scene that is not written loads empty.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			loadedScenes.ToList().ForEach(UnloadScene);
			loadedScenes.Add(sceneName);
		}
	}
}
