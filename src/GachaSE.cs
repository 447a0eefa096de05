using UnityEngine;

public class GachaSE : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/**
	 * SEの再生 (単発再生用)
	 * 
	 * @param index SEの番号
	 */
	public void CallSE_Simple(int index) {
		// The index is cast straight to the SE enum, so it must be one of its values.
		EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.SE)index, -1);
	}
	
	/**
	 * SEの再生
	 * 
	 * @param sub_index SE_Gachaのサブ番号
	 */
	public void CallSE(int sub_index) {
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Gacha, sub_index);
	}
	
	/**
	 * SEの再生
	 * 
	 * @param index SE番号
	 */
	public void CallSE_crystal(int index) {
		// index is added to GachaOpen, so it must stay within the SE values that follow it.
		EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.SE)((int)SoundManager.SE.GachaOpen + index), -1);
	}
	
	/**
	 * SEの再生
	 * 
	 * @param index SE番号
	 */
	public void CallSE_10Len(int index) {
		// index is added to Gacha10Len_Thunder, so the sum must still be a valid SE value.
		EL_Singleton<SoundManager>.GetInstance().Play((SoundManager.SE)((int)SoundManager.SE.Gacha10Len_Thunder + index), -1);
	}
}
