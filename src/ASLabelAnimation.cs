using UnityEngine;

public class ASLabelAnimation : MonoBehaviour
{

		// Use this for initialization
		void Start ()
		{
				// Slides the label to local y 61.3 over one second; the object is not destroyed
				// afterwards.
				iTween.MoveTo (gameObject, iTween.Hash ("y", 61.3f, "islocal", true, "time", 1.0f));
		}
	
		// Update is called once per frame
		void Update ()
		{

		}
}
