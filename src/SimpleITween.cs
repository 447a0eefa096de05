using System.Collections;
using UnityEngine;

/// <summary>
/// One iTween set up in the view: Play runs it on this object, Stop stops this object's tweens.
/// It plays by itself on start unless isAutoPlay is cleared first. The callbacks (onstart,
/// oncomplete) go by name to callbackTarget, or to this object when none is set.
/// </summary>
public class SimpleITween : MonoBehaviour
{
	public enum TYPE
	{
		MoveTo,
		MoveAdd,
		ScaleTo,
		RotateTo,
		RotateAdd,
	}

	public string id = string.Empty;
	public bool isAutoPlay = true;

	public TYPE type = TYPE.MoveTo;
	public Vector3 value;
	public bool islocal = true;
	public float time = 1.0f;
	public float delay = 0.0f;
	public iTween.EaseType easetype = iTween.EaseType.linear;
	public iTween.LoopType looptype = iTween.LoopType.none;

	public GameObject callbackTarget;
	public string onstart = string.Empty;
	public string oncomplete = string.Empty;

	void Start()
	{
		if (isAutoPlay)
		{
			Play();
		}
	}

	public void Play()
	{
		Hashtable args = iTween.Hash("x", value.x, "y", value.y, "z", value.z, "islocal", islocal,
			"time", time, "delay", delay, "easetype", easetype, "looptype", looptype);
		GameObject target = (callbackTarget != null) ? callbackTarget : gameObject;
		if (!string.IsNullOrEmpty(onstart))
		{
			args["onstart"] = onstart;
			args["onstarttarget"] = target;
		}
		if (!string.IsNullOrEmpty(oncomplete))
		{
			args["oncomplete"] = oncomplete;
			args["oncompletetarget"] = target;
		}

		switch (type)
		{
		case TYPE.MoveTo:		iTween.MoveTo(gameObject, args);	break;
		case TYPE.MoveAdd:		iTween.MoveAdd(gameObject, args);	break;
		case TYPE.ScaleTo:		iTween.ScaleTo(gameObject, args);	break;
		case TYPE.RotateTo:		iTween.RotateTo(gameObject, args);	break;
		case TYPE.RotateAdd:	iTween.RotateAdd(gameObject, args);	break;
		}
	}

	public void Stop()
	{
		iTween.Stop(gameObject);
	}
}
