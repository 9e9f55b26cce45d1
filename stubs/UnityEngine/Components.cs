// Stand-in for the game engine's API (not the engine itself): components that hold state for the scripts.
// Nothing is rendered and no sound is played.
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object {
		public string name = "";
	}

	public class Sprite : Object {
		public string name = "";
	}

	public class Material : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float pitch = 1, volume = 1;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Animator : Behaviour {
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool b; return bools.TryGetValue(name, out b) && b; }
	}

	public class Animation : Behaviour {
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
	}

	public class Light : Behaviour {
		public float range = 10;
	}

	public class TrailRenderer : Component {
		public bool enabled;
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
	}

	public class Slider : Behaviour {
		public float value;
	}

	public class Image : Behaviour {
		public Sprite sprite;
	}

	public class Button : Behaviour {
		public bool interactable = true;
	}
}
