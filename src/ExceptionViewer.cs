/*
 * Collects logged exceptions through Unity's log callback from Awake onward, and draws them on
 * screen as one text block with a button that empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExceptionViewer : MonoBehaviour
{
	List<string> Errors = new List<string>();
	
	void Awake() {
		Application.RegisterLogCallback(RegisterLogCallback);
	}
	
	public void RegisterLogCallback(string condition, string stackTrace, LogType type) {
		if (type == LogType.Exception) {
			// Only exceptions are kept, and message and stack trace are joined with no separator.
			Errors.Add(condition + stackTrace);
		}
		
	}
	
	public void OnGUI() {
		
		// The overlay is drawn only while at least one entry is stored.
		if (Errors.Count > 0) {
			string errorString = string.Empty;
			
			foreach(string error in Errors) {
				errorString += error;
			}
			
			GUI.TextArea(new Rect(0, 0, 450, 450), errorString);
			
			if (GUI.Button(new Rect(0, 480, 80, 30), "Clear")) {
				Errors.Clear();
			}
		}
	}
}
