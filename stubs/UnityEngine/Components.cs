// Stand-in for the game engine's API (not the engine itself): components that hold state for the scripts.
// Nothing is rendered and no sound is played.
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
		public void SetBool(string name, bool value) { }
	}

	public class Animation : Behaviour {
		public void Play() { }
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
