/*
 * Holds one record parsed from JSON by json2Data: ids, two texts, an icon type, float x and y,
 * crystal and state. validateData accepts it only with a positive id, and printWorldData logs the
 * ids and texts.
 */
using UnityEngine;

public class WorldData : AbstractData {
	public int id;
	public int worldId;
	public int areaId;
	public string name;
	public string text;
	public int iconType;
	public float x;
	public float y;
	public int crystal;
	public int state;
	
	public override void json2Data(JSONObject jsonObject)
	{
		id = this.getJsonIntField(jsonObject, "id");
		worldId = this.getJsonIntField(jsonObject, "worldId");
		areaId = this.getJsonIntField(jsonObject, "areaId");
		// Both texts go through the WithoutEncoding conversion, unlike the plain variant.
		name = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(jsonObject, "name"));
		text = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(jsonObject, "text"));
		iconType = this.getJsonIntField(jsonObject, "iconType");
		x = this.getJsonFloatField(jsonObject, "x");
		y = this.getJsonFloatField(jsonObject, "y");
		crystal = this.getJsonIntField(jsonObject, "crystal");
		state = this.getJsonIntField(jsonObject, "state");
	}
	
	public void printWorldData() {
		Debug.Log("id: " + id + ", worldId: " + worldId + ", areaId: " + areaId + ", name: " + name + ", text: " + text);
	}
	
	public override bool validateData(){
		if(id > 0) {
			return true;
		}
		return false;
	}
}
