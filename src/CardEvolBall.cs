/*
 * Shows either a black ball or an attribute icon by toggling two sprites so only one is visible at
 * a time.
 */
using UnityEngine;

public class CardEvolBall : MonoBehaviour
{
	[SerializeField] private exSprite m_ballBlack;
	[SerializeField] private exSprite m_ballElem;

	public void setBlack()
	{
		m_ballBlack.enabled = true;
		m_ballElem.enabled = false;
	}

	public void setElement( int attr )
	{
		m_ballBlack.enabled = false;
		m_ballElem.enabled = true;
		// Values 0, 1 and 2 each pick a different icon; any other value keeps whatever sprite the
		// element ball already had while still showing it.
		if(attr==0){
			m_ballElem.SetSprite( m_ballElem.atlas, m_ballElem.atlas.GetIndexByName("icon_attribute3_l"),false);
		}
		else if(attr==1){
			m_ballElem.SetSprite( m_ballElem.atlas, m_ballElem.atlas.GetIndexByName("icon_attribute1_l"),false);
		}
		else if(attr==2){
			m_ballElem.SetSprite( m_ballElem.atlas, m_ballElem.atlas.GetIndexByName("icon_attribute2_l"),false);
		}
		m_ballElem.Commit();
	}

	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
