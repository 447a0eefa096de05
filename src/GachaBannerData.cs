/*
 * Reads a banner's gacha id from key "gachaid" and its image name from "img"; validateData accepts
 * any values.
 */
using UnityEngine;
public class GachaBannerData : AbstractData
{
	public int gachaid;

	public string img;

	public GachaBannerData()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		gachaid = getJsonIntField(jsonObject, "gachaid");
		img = getJsonStrField(jsonObject, "img");
	}

	public void printData()
	{
		UnityEngine.Debug.Log("gachaid: " + gachaid + ", img: " + img);
	}

	public override bool validateData()
	{
		return true;
	}
}
