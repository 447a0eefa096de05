using UnityEngine;

/// <summary>
/// シングルトン基底クラス
/// The component of T that woke last. It registers itself when it wakes, so a caller that
/// instantiates a view can call GetInstance() in the same frame; GetInstance() is null while there
/// is none. Once destroyed it compares equal to null, as Unity's objects do, but the fields it
/// kept can still be read (a result reads the quest's outcome after the quest has gone).
/// </summary>
public class EL_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	public static T GetInstance()
	{
		return s_instance;
	}

	protected void Awake()
	{
		s_instance = this as T;
		Initialize();
	}

	/// <summary>
	/// 初期化（Singletonクラス用）
	/// インスタンス作成後、１回だけ呼ばれる
	/// </summary>
	protected virtual void Initialize()
	{
	}
}
