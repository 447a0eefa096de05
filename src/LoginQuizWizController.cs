/*
 * Drives the quiz mascot: Initialize hides the alternate character, enables the tap collider and
 * wraps the cat_fix child in a Cat, after which PlayCorrect and PlayIncorrect forward to that
 * wrapper's animations. Translate tweens the object to a local position with iTween and runs the
 * given callback when the move ends. Initialize must run before the play methods, since m_wiz is
 * null until then.
 */
using UnityEngine;

public class LoginQuizWizController : MonoBehaviour
{
	#region Serialize Field

	[SerializeField]
	GameObject m_catRoot;

	[SerializeField]
	Collider m_catCollider;

	[SerializeField]
	GameObject m_hum;

	#endregion
	#region Private Field

	interface IWiz
	{
		void Initialize ();
		void PlayCorrect ();
		void PlayMiss ();
	}

	/// <summary>
	/// Swaps textures loaded from Resources under Textures/NPC; a miss leaves the current texture
	/// as it is.
	/// </summary>
	class Hum : IWiz
	{
		GameObject m_humObj;

		public Hum (GameObject hum)
		{
			this.m_humObj = hum;
		}

		public void Initialize ()
		{
			SetTexture ("wiz256_wink");
		}

		public void PlayCorrect ()
		{
			SetTexture ("wiz256_nyaha");
		}

		public void PlayMiss ()
		{
		}

		private void SetTexture (string textureName)
		{
			m_humObj.renderer.material.mainTexture = (Texture)Resources.Load ("Textures/NPC/" + textureName);
		}
	}

	class Cat : IWiz
	{
		GameObject m_catObj;
		LoginQuizNekoAnimation m_animation;

		public Cat (GameObject cat)
		{
			this.m_catObj = cat;
		}

		/// <summary>
		/// The animation component is looked up here, so PlayCorrect and PlayMiss need Initialize
		/// first.
		/// </summary>
		public void Initialize ()
		{
			m_animation = m_catObj.GetComponent<LoginQuizNekoAnimation>();
			m_animation.Play( LoginQuizNekoAnimation.NEKO_ANIM_TYPE.LOOP_1 );
		}

		public void PlayCorrect ()
		{
			m_animation.Play( LoginQuizNekoAnimation.NEKO_ANIM_TYPE.NYAO );
		}

		public void PlayMiss ()
		{
			m_animation.Play( LoginQuizNekoAnimation.NEKO_ANIM_TYPE.JITOME );
		}
	}

	IWiz m_wiz;
	System.Action m_onCompleteTrans;

	#endregion

	public void Initialize()
	{
		m_hum.SetActive (false);
		m_catCollider.gameObject.SetActive (true);

		m_wiz = new Cat (m_catRoot.transform.FindChild("cat_fix").gameObject);
		m_wiz.Initialize ();
	}

	public void SetUntouchable()
	{
		m_catCollider.gameObject.SetActive (false);
	}

	public void PlayCorrect()
	{
		m_wiz.PlayCorrect ();
	}

	public void PlayIncorrect()
	{
		m_wiz.PlayMiss ();
	}

	public void Translate(Vector3 localPos, float time, System.Action onComplete)
	{
		m_onCompleteTrans = onComplete;

		// iTween calls OnCompleteTrans by name as a message to this object, so renaming that
		// method breaks the callback.
		iTween.MoveTo (gameObject, iTween.Hash (
			"islocal", true,
			"position", localPos,
			"oncomplete", "OnCompleteTrans",
			"time",	time,
			"easetype",iTween.EaseType.easeInOutBack));
	}

	private void OnCompleteTrans()
	{
		System.Action onComplete = m_onCompleteTrans;
		// Cleared before the call so the callback fires once per move.
		m_onCompleteTrans = null;
		if (onComplete != null) {
			onComplete();
		}
	}
}
