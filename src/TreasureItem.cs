/*
 * Plays a dropped treasure as a card or coin model. Once its drop animation stops, it spawns an
 * effect at the matching point in UI space that flies, shrinks and spins toward the DropManager
 * card or money counter. When that tween completes, or when this object is destroyed,
 * CommitAndDestroy reports a card to DropManager at most once and removes the effect. SetType
 * chooses the model, and any type other than TYPE_CARD shows the coin.
 */
using UnityEngine;

public class TreasureItem : MonoBehaviour
{
	public enum STATE
	{
		NONE = 0,
		DROP_ANIMATION_END_WAIT,
		STOK_ANIMATION_MOVE,
		STOK_ANIMATION_END_WAIT,
		
		MAX_NUM
	};
	
	public const int TYPE_CARD = 2;
	public const int TYPE_COIN = 4;
	
	/// <summary>
	/// Seconds used by the move, scale and spin tweens of the flying effect.
	/// </summary>
	const float STOK_ANIMATION_TIME = 0.6f;
	
	[SerializeField]
	GameObject Coin;
	[SerializeField]
	GameObject Card;
	[SerializeField]
	GameObject Anim;
	
	int type;
	public STATE m_State;
	Animation m_DropAnim = null;
	GameObject m_StokObj = null;
	/// <summary>
	/// Guards CommitCardCount, because CommitAndDestroy runs both from the tween's completion and
	/// from OnDestroy.
	/// </summary>
	bool m_isCommited = false;
	
	public void SetType(int _type)
	{
		type = _type;
		Card.SetActive(false);
		Coin.SetActive(false);
		if(type == TYPE_CARD)
		{
			Card.SetActive(true);
		}
		else
		{
			Coin.SetActive(true);
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// Starts waiting on the drop animation, which Update polls each frame.
		m_State = STATE.DROP_ANIMATION_END_WAIT;
		
		if(Anim == null)
		{
			Debug.LogError("TreasureItem : Anim is null.");
			return;
		}
		
		m_DropAnim = Anim.GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update()
	{
		switch(m_State)
		{
		case STATE.NONE:
			break;
			
		case STATE.DROP_ANIMATION_END_WAIT:
			if(!m_DropAnim.isPlaying)
			{
				// The state advances even when no DropManager exists, and in that case no effect
				// is spawned.
				m_State = STATE.STOK_ANIMATION_MOVE;
				
				if(EL_Singleton<DropManager>.GetInstance())
				{
					if(type == TYPE_CARD)
					{
						m_StokObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/TreasureEffectCard")) as GameObject;
					}
					else
					{
						m_StokObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/TreasureEffectMoney")) as GameObject;
					}
					
					GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
					DropManager dropManager = EL_Singleton<DropManager>.GetInstance();
					
					m_StokObj.GetComponent<exSprite>().renderCamera = gameManager.UICamera;
					
					m_StokObj.transform.localScale = new Vector3(3f, 3f, 3f);
					
					// Projects the item's world position through the battle camera, then maps that
					// screen point back through the UI camera to place the effect over the item.
					Vector2 screenPos = gameManager.BattleCamera.WorldToScreenPoint(transform.position);
					
					Vector3 worldPos = gameManager.UICamera.ScreenToWorldPoint(screenPos);
					
					worldPos.y += 40.0f;
					// Puts the effect 3 units in front of the card counter's z on every path. The
					// move tween changes only x and y, so this depth is kept.
					worldPos.z = dropManager.card.transform.position.z - 3;
					
					m_StokObj.transform.position = worldPos;
					
					m_StokObj.transform.rotation = Quaternion.identity;
					
					Vector3 to;
					if(type == TYPE_CARD)
					{
						to = dropManager.card.transform.position;
					}
					else
					{
						to = dropManager.money.transform.position;
					}
					
					iTween.MoveTo(m_StokObj.gameObject, iTween.Hash("x", to.x, "y", to.y, "time", STOK_ANIMATION_TIME));
					iTween.ScaleTo(m_StokObj.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "time", STOK_ANIMATION_TIME));
					
					// Spins the effect from 360 to -360 degrees, two full turns, through
					// OnRotateUpdate, and calls OnCompleteStok when the spin ends.
					iTween.ValueTo(this.gameObject, iTween.Hash("from", 360f, "to", -360f, "time", STOK_ANIMATION_TIME, "easetype",iTween.EaseType.linear, "onupdate", "OnRotateUpdate", "oncomplete", "OnCompleteStok"));
				}
			}
			break;
			
		case STATE.STOK_ANIMATION_MOVE:
			break;
			
		case STATE.STOK_ANIMATION_END_WAIT:
			break;
		}
	}
	
	void OnRotateUpdate(float rot)
	{
		if(m_StokObj)
		{
			m_StokObj.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rot));
		}
	}
	
	void OnCompleteStok()
	{
		CommitAndDestroy();
	}

	public void OnDestroy()
	{
		CommitAndDestroy();
	}
	/// <summary>
	/// Destroys only the effect, not this item. A coin item never calls CommitCardCount.
	/// </summary>
	public void CommitAndDestroy(){
		if(type == TYPE_CARD && m_isCommited == false)
		{
			EL_Singleton<DropManager>.GetInstance().CommitCardCount();
			m_isCommited = true;
		}
		
		if(m_StokObj != null)
		{
			Destroy(m_StokObj);
			m_StokObj = null;
		}
	}
	
}
