using UnityEngine;

/// <summary>
/// Receives animation events for the card mix animation and forwards them to sound playback and the
/// UI.
/// </summary>
public class CardMixMovSounds : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	/*
	 * SEを鳴らす
	 * アニメーション用メソッド
	 */
	public void SEPlay( int in_param )
	{
		// カードキラァ登場
		if( in_param == 1 )
		{
		}
		// 増殖音
		else if( in_param == 2 )
		{
		}
		// カードがカーソル位置へ移動
		else if( in_param == 3 )
		{
			SoundManager.GetInstance().Play( SoundManager.SE.Summon );
		}
		// カードキラァ
		else if( in_param == 4 )
		{
			SoundManager.GetInstance().Play( SoundManager.SE.Good );
		}
		// カードキラァ無しで成功
		else if( in_param == 5 )
		{
			SoundManager.GetInstance().Play( SoundManager.SE.Em_Atk_T );
		}
		// カードキラァ無しで失敗
		else if( in_param == 6 )
		{
			SoundManager.GetInstance().Play( SoundManager.SE.Em_Atk_F );
		}
		// 拡大SE（カードキラァ無し時）
		else if( in_param == 7 )
		{
			SoundManager.GetInstance().Play( SoundManager.SE.Atk_W );
		}
	}
	
	/*
	 * UIを表示する
	 */
	public void UiOpen()
	{
		// Called from an animation event so the UI opens at a fixed point in the animation.
		CardsMov_Evol.GetInstance().UiOpen();
	}
}
