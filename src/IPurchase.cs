using System.Collections.Generic;

/// <summary>
/// Receiver of the store's answers, which ItemShop hands to every component in the scene that
/// implements it.
/// </summary>
public interface IPurchase
{
	// 購入完了
	void BuyItemComplete(string itemId);

	// アイテムリスト（価格表）取得完了
	void ShowItemListComplete(Dictionary<string, string> priceDic);
}
