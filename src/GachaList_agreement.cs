/*
 * Hidden while the gacha is in tutorial mode. Each press handler instantiates the Notification
 * prefab, then opens a help page under AbstractNetworkAction.HOST with a localized title.
 */
using UnityEngine;

/// <summary>
/// ガチャリストの利用規約リンクの処理.
/// </summary>
public class GachaList_agreement : MonoBehaviour {
	
	private void Start () {
		// 一回のみガチャ時は表示しない.
		gameObject.SetActive(! GachaManager.GetInstance().IsTutorial());
	}

	private void Update () {
	
	}

	private void OnPressedTermCrystal () {
		// A new Notification instance is created on every press.
		Instantiate( Resources.Load("Prefabs/System/Notification" ) );
		NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + "/help/termscrystal", GameString.GetString("SYS_TERM_CRYSTAL"));
	}
	private void OnPressedTermSpecifi () {
		Instantiate( Resources.Load("Prefabs/System/Notification" ) );
		NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + "/help/commercialtransactions", GameString.GetString("SYS_TERM_SPECIFI"));
	}
	private void OnPressedTermSettlement () {
		Instantiate( Resources.Load("Prefabs/System/Notification" ) );
		NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + "/help/paymenthelp/", GameString.GetString("SYS_TERM_SETTLEMENT"));
	}
}
