using UnityEngine;

public class AS_Label : MonoBehaviour
{

		// Use this for initialization
		void Start ()
		{
				// Rises to local y 50 over one second, then OnComplete destroys the label.
				iTween.MoveTo (gameObject, iTween.Hash ("y", 50.0f, "islocal", true, "time", 1.0f, "oncomplete", "OnComplete"));
		}
	
		// Update is called once per frame
		void Update ()
		{

		}

		void OnComplete ()
		{
				GameObject.Destroy (gameObject);
		}
}
