/*
 * Shows a number from 0 to 99 using a head sprite and up to two digit sprites taken from number1's
 * atlas. Single digits use only number1 and hide number2. Two-digit values put the tens in number2
 * and the ones in number1, and any value of 100 or more is shown as 99.
 */
using System;
using UnityEngine;

public class Number : MonoBehaviour {
  public exSprite head;
  public exSprite number1;
  public exSprite number2;

  private String[] numberFile = {"q0", "q1", "q2", "q3", "q4", "q5", "q6", "q7", "q8", "q9"};

  public void SetNumber(int num) {
    // One-digit layout: head at x -50 and the digit at x 50.
    if (num < 10) {
      head.gameObject.transform.localPosition = new Vector3(-50, 0, -10);
      Utils.DeactivateChildren(number1.gameObject, true);
      number1.SetSprite(number1.atlas, number1.atlas.GetIndexByName(numberFile[num]), false);
      number1.gameObject.transform.localPosition = new Vector3(50, 0, -10);
      number1.Commit();
      Utils.DeactivateChildren(number2.gameObject, false);
    } else {
      // Example: 123 is capped to 99, so both digits show q9; 42 puts q4 in number2 and q2 in
      // number1, with head at -95, tens at 5 and ones at 95.
      if (num >= 100) {
        num = 99;
      }
      head.gameObject.transform.localPosition = new Vector3(-95, 0, -10);
      Utils.DeactivateChildren(number1.gameObject, true);
      number1.SetSprite(number1.atlas, number1.atlas.GetIndexByName(numberFile[(num%10)]), false);
      number1.gameObject.transform.localPosition = new Vector3(95, 0, -10);
      number1.Commit();
      Utils.DeactivateChildren(number2.gameObject, true);
      // number2 takes its sprite from number1's atlas, so both must share that atlas.
      number2.SetSprite(number1.atlas, number1.atlas.GetIndexByName(numberFile[(int)num/10]), false);
      number2.gameObject.transform.localPosition = new Vector3(5, 0, -10);
      number2.Commit();
    }
  }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
