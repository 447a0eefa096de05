/*
 * Relays OnBoardColorChange(no) by SendMessage to the method named in m_boardColorChange on
 * m_callBackClass, and does nothing when either is unset.
 */
using UnityEngine;

public class GachaEventCB : MonoBehaviour
{
	//--------------------------------------------------
	// inspector

	[SerializeField] private GameObject m_callBackClass;

	[SerializeField] private string m_boardColorChange;
	
	//--------------------------------------------------

	//--------------------------------------------------

	public void OnBoardColorChange( int no )
	{
		if (this.m_callBackClass != null && !string.IsNullOrEmpty (this.m_boardColorChange)) 
		{
			this.m_callBackClass.SendMessage (this.m_boardColorChange, no);
		}
	}
}
