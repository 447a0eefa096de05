/*
 * Converts a banner between JSON and fields using the short keys id, bi and lT, which json2Data
 * and data2Json share through the same constants. The link type travels as the integer position of
 * its LinkType member, so reordering the enum changes what stored numbers mean.
 */
using System;
using UnityEngine;
//using Constant;

/// <summary>
/// Banner data.
/// </summary>
public class BannerData : AbstractData
{
	private const string ID = "id";
	private const string BANNER_IMAGE = "bi";
	private const string LINK_TYPE = "lT";

	public enum LinkType{
		Gacha,
		EventDungeon,
		Tournament,
		Shop,
		Friend,
	}

	public int id;
	public string bannerImage;
	public LinkType type;

	public override bool validateData()
	{
		return true;
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		this.id = getJsonIntField(jsonObj, ID);
		this.bannerImage = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, BANNER_IMAGE));
		// An integer outside the enum still casts without error, giving a LinkType value with no
		// named member.
		type = (LinkType)getJsonIntField(jsonObj, LINK_TYPE);
	}
	
	public JSONObject data2Json()
	{
		JSONObject jObj = new JSONObject(JSONObject.Type.OBJECT);
		jObj.AddField(ID, this.id);
		jObj.AddField(BANNER_IMAGE, this.bannerImage);
		jObj.AddField(LINK_TYPE, (int)this.type);

		return jObj;
	}
}
