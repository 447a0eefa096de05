/*
 * Puts the character texture on the icon and picks a frame sprite by name from the frame's own
 * atlas: attribute 0, 1 and 2 map to own_frame3, own_frame1 and own_frame2, and other values leave
 * the frame unchanged.
 */
using UnityEngine;

public class CommonIcon : MonoBehaviour
{
	[SerializeField]
	GameObject m_charaIcon;
	[SerializeField]
	exSprite m_attrFrame;
	
		
	public void SetIconData(int _attr, Texture2D _tex)
	{

		
		m_charaIcon.renderer.material.mainTexture = _tex;
		if (_attr == 0)
		{
		    m_attrFrame.SetSprite(m_attrFrame.atlas, m_attrFrame.atlas.GetIndexByName("own_frame3"), false);
		}
		else if (_attr == 1)
		{
		    m_attrFrame.SetSprite(m_attrFrame.atlas, m_attrFrame.atlas.GetIndexByName("own_frame1"), false);
		}
		else if (_attr == 2)
		{
		    m_attrFrame.SetSprite(m_attrFrame.atlas, m_attrFrame.atlas.GetIndexByName("own_frame2"), false);
		}
	}
}
