using UnityEngine;

/// <summary>
/// Route node; m_param is the length multiplier used when m_type is SPEED.
/// </summary>
public class DefencePathNode : MonoBehaviour
{
	public enum Type
	{
		NORMAL = 0,
		SPEED,
		WAIT,
		MAX
	}

	[SerializeField]
	private Type			m_type;			// タイプ。
	[SerializeField]
	private float			m_param;		// パラメータ。

	public Type GetNodeType()
	{
		return m_type;
	}

	public float getParam()
	{
		return m_param;
	}

	// Use this for initialization
	void Start ()
	{
		return;
	}
	
	// Update is called once per frame
	void Update ()
	{
		return;
	}
}
