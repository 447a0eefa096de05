/*
 * Describes one purchasable product read from JSON. Product id, name, icon and discount are
 * unicode-converted, and both prices are read as floats.
 */
using UnityEngine;
[System.Serializable]
public class PurchaseItemData : AbstractData
{
	public string productId;

	public string name;

	public string iconImg;

	public float price;

	public float priceIncludeTax;

	public string discount;

	public PurchaseItemData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		productId = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "productId"));
		name = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "name"));
		iconImg = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "iconImg"));
		price = getJsonFloatField(jsonObject, "price");
		priceIncludeTax = getJsonFloatField(jsonObject, "priceIncludeTax");
		discount = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "discount"));
	}

	public void printPresent()
	{
		UnityEngine.Debug.Log("productId: " + productId + ", name: " + name + ", iconImg: " + iconImg + ", price: " + price + ", priceIncludeTax: " + priceIncludeTax + ", discount: " + discount);
	}

	public override bool validateData()
	{
		// The item is valid only with a non-empty productId, a non-empty name and a price above
		// zero. For example, a price of 0.0 rejects the item even if priceIncludeTax is positive.
		if (productId.Length > 0 && name.Length > 0 && price > 0f)
		{
			return true;
		}
		return false;
	}
}
