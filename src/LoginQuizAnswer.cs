/*
 * Represents one quiz answer. Initialize stores the answer info, shows its text and resets
 * IsSelect. OnDecide turns a world point into a ray through the UI camera; when the first hit
 * within 1000 units is this object's collider, it marks the answer selected and reports it to
 * LoginQuizController. ShowResult then pops a circle or cross sprite over the answer and grays the
 * background for a wrong one.
 */
using UnityEngine;

public class LoginQuizAnswer : MonoBehaviour {

	[SerializeField]
	private SysFontText	label;
	[SerializeField]
	private exSprite background;

	private LoginQuizData.AnswerInfo m_answerInfo;

	public bool IsCorrect {
		get {
			return m_answerInfo.isCorrect;
		}
	}

	public bool IsSelect { get; private set; }

	/// <summary>
	/// Initialize the specified answerInfo.
	/// </summary>
	/// <param name="answerInfo">Answer info.</param>
	public void Initialize( LoginQuizData.AnswerInfo answerInfo )
	{
		IsSelect = false;
		m_answerInfo = answerInfo;
		SetText(m_answerInfo.text);
	}

	public void SetText(string text){
		label.Text = text;
	}

	/// <summary>
	/// Raises the decide event.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void OnDecide( Vector3 pos )
	{
		// The point goes to screen space and back into a ray from the same camera, so the test
		// succeeds only if this answer is the nearest collider along that line.
		Vector3 mousePosition = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(pos);
		Ray ray = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenPointToRay(mousePosition);
		RaycastHit hit;
		if ( Physics.Raycast( ray, out hit, 1000 ) ) {
			if (gameObject == hit.collider.gameObject) {
				OnSelected();
			}
		}
	}

	/// <summary>
	/// Raises the selected event.
	/// </summary>
	private void OnSelected() {
		IsSelect = true;
		EL_Singleton<LoginQuizController>.GetInstance ().RecieveDecide (this);
	}

	public void ShowResult()
	{
		if (IsCorrect) {
			CreateMaruPanel (transform, 0);
		}else{
			CreateBatuPanel (transform, 0);
			background.color = new Color(0.5f, 0.5f, 0.5f, 1);
		}
	}

	private void CreateBatuPanel(Transform parent,float delay)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
		obj.transform.parent = parent;
		obj.transform.localPosition = new Vector3(-132.0f , 3.5f , -10.0f);
		obj.transform.localScale = new Vector3(0,0,0);
		// The sprite grows for 0.5s after delay, then a second tween shrinks it starting 1s after
		// delay; with delay 0 it is fully shown by 0.5s and starts shrinking at 1s.
		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.5f,"delay", delay, "easetype", iTween.EaseType.easeOutBack));

		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 0.5f,"delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));
	}

	private void CreateMaruPanel(Transform parent,float delay)
	{

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
		obj.transform.parent = parent;
		obj.transform.localPosition = new Vector3(-132.0f , 3.5f , -10.0f);
		obj.transform.localScale = new Vector3(0,0,0);
		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 1f, "y", 1f, "z", 1f, "time", 0.5f,"delay", delay, "easetype", iTween.EaseType.easeOutBack));

		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 0.5f,"delay", 1f + delay, "easetype", iTween.EaseType.easeInBack));
	}
}
