using UnityEngine;

/// <summary>
/// Singleton base of the Facebook bridge components: EL_Singleton with an Instance property.
/// </summary>
public class Singleton<T> : EL_Singleton<T> where T : MonoBehaviour
{
	public static T Instance
	{
		get { return GetInstance(); }
	}
}
