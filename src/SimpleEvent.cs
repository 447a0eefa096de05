using System;
using UnityEngine;

/// <summary>
/// Raises onStart when its object starts.
/// </summary>
public class SimpleEvent : MonoBehaviour
{
	public event Action onStart;

	void Start()
	{
		if (onStart != null)
		{
			onStart();
		}
	}
}
