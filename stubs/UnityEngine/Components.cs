// Stands in for UnityEngine's Animator, Canvas, CanvasGroup, GUITexture, StateMachineBehaviour, WebCamTexture and FontStyle.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal = 0, Bold = 1 }

	// No state machine runs: the parameters the scripts set are recorded for a run to read.
	public class Animator : Behaviour
	{
		public readonly List<string> firedTriggers = new List<string>();
		public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetTrigger(string name) { firedTriggers.Add(name); }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
		public Rect pixelInset { get; set; }
	}

	// A ScriptableObject in Unity; here a plain engine object made with new.
	public abstract class StateMachineBehaviour : Object { }

	// There is no camera: Play and Stop only switch isPlaying.
	public class WebCamTexture : Texture
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
