// Stand-ins for UnityEngine.AudioSource, AudioClip and AudioListener: holders of the sound settings the game
// makes; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		public void Play() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public sealed class AudioListener
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	public partial class GameObject
	{
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public partial class Component
	{
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}
}
