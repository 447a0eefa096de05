using UnityEngine;

public class CardListCards : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// ドラッグ開始？
	/// </summary>
	private void OnButtonPressed(Vector3 dest)
	{
		Debug.Log("CardListCards --- OnButtonPressed");
	}
	
	/// <summary>
	/// 移動中？
	/// </summary>
	private void OnButtonMoved(Vector3 dest)
	{
		Debug.Log("CardListCards --- OnButtonMoved");
	}
	
	/// <summary>
	/// 離したタイミング
	/// </summary>
	private void OnButtonReleased(Vector3 dest)
	{
		Debug.Log("CardListCards --- OnButtonReleased");
	}
}
