/*
 * Shows a top-three celebration and destroys itself when done. Open shows the graphic for place 1,
 * 2 or 3 and fades a backing sprite in. When the fade completes, the rank animation plays, and
 * Update calls Close once it stops. Close fades out, invokes the callback once and destroys the
 * object.
 */
using UnityEngine;

public class PvnResultRankIn : MonoBehaviour {

	public delegate void OnCloseComplete();

	enum STATE{
		OPEN,
		EXEC,
		CLOSE,
		EXIT
	}

	[SerializeField]
	GameObject obj_rank_1 = null;
	[SerializeField]
	GameObject obj_rank_2 = null;
	[SerializeField]
	GameObject obj_rank_3 = null;
	[SerializeField]
	GameObject obj_rank = null;
	[SerializeField]
	exSprite sprite_collider = null;
	[SerializeField]
	Animation anim_rank = null;

	OnCloseComplete onCloseComplete;
	STATE state;

	float fade_time = 0.25f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		switch(this.state){
		case STATE.EXEC:
			if(anim_rank.isPlaying == false){
				this.Close();
			}
			break;
		}
	}

	public void Open(int _rank, OnCloseComplete _handle = null)
	{
		state = STATE.OPEN;
		this.onCloseComplete = _handle;

		anim_rank.playAutomatically = false;
		anim_rank.Stop();
		// A rank outside 1 to 3 activates none of the three graphics.
		obj_rank_1.SetActive(_rank == 1);
		obj_rank_2.SetActive(_rank == 2);
		obj_rank_3.SetActive(_rank == 3);
		obj_rank.SetActive(false);

		iTween.ValueTo(gameObject,
		               iTween.Hash("from", 0,
		            "to", 1,
		            "time", fade_time,
		            "onupdate", "OnColliderUpdate",
		            "oncomplete", "OnColliderOpenComplete"));
	}

	void OnColliderOpenComplete()
	{
		state = STATE.EXEC;

		obj_rank.SetActive(true);
		anim_rank.Play();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.LevelUp);
	}

	public void Close(){
		state = STATE.CLOSE;
		iTween.ValueTo(gameObject,
		               iTween.Hash("from", 1,
		            "to", 0,
		            "time", fade_time,
		            "onupdate", "OnColliderUpdate",
		            "oncomplete", "OnColliderCloseComplete"));
	}

	void OnColliderCloseComplete()
	{
		state = STATE.EXIT;
		if(onCloseComplete != null){
			onCloseComplete();
			// Cleared so the callback cannot run twice.
			onCloseComplete = null;
		}
		Destroy(gameObject);
	}

	void OnColliderUpdate(float param)
	{
		Color c = sprite_collider.color;
		// Alpha peaks at 0.75 when param is 1 and returns to 0 as the close fade ends.
		c.a = 0.75f * param;
		sprite_collider.color = c;
	}
}
