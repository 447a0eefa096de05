using UnityEngine;

/// <summary>
/// Fades the alpha of this object's ex2D sprite from one value to another. It plays by itself on
/// start unless isAutoPlay is cleared first.
/// </summary>
public class SimpleExSpriteAlpha : MonoBehaviour
{
	public bool isAutoPlay = true;

	public float from = 0.0f;
	public float to = 1.0f;
	public float time = 1.0f;
	public float delay = 0.0f;
	public iTween.EaseType easetype = iTween.EaseType.linear;

	void Start()
	{
		if (isAutoPlay)
		{
			Play();
		}
	}

	public void Play()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time, "delay", delay,
			"easetype", easetype, "onupdate", "OnUpdateAlpha"));
	}

	public void Stop()
	{
		iTween.Stop(gameObject);
	}

	private void OnUpdateAlpha(float alpha)
	{
		exSprite sprite = GetComponent<exSprite>();
		Color color = sprite.color;
		color.a = alpha;
		sprite.color = color;
	}
}
