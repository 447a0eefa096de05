// Stand-ins for UnityEngine.ParticleSystem and ParticleEmitter: particle effects, on a clock. Nothing is drawn;
// a system plays from Play() for its duration (seconds, 0 unless the view sets it) or, if it loops, until
// Stop(). It holds the start values the game sets.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration;
		public bool loop;
		[System.NonSerialized]
		bool m_Playing;
		[System.NonSerialized]
		float m_StartTime;

		public Color startColor { get; set; }
		public float emissionRate { get; set; }
		public float startRotation { get; set; }

		public bool isPlaying { get { return m_Playing && (loop || time < duration); } }

		public float time
		{
			get { return m_Playing ? Time.time - m_StartTime : 0f; }
			set { m_StartTime = Time.time - value; }
		}

		public void Play()
		{
			if (isPlaying) return;
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Stop() { m_Playing = false; }

		public void Clear() { }
	}

	public class ParticleEmitter : Component
	{
		public void Emit() { }
	}

	public partial class GameObject
	{
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public partial class Component
	{
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
