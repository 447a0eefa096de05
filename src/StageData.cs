/// <summary>
/// Holds one map stage parsed from JSON: the ids placing it in a world and area, display texts, map
/// position, link to the previous stage, state, boss flag and quest counters. A stage is valid only
/// when its id is positive.
/// </summary>
public class StageData : AbstractData
{
	public int id;
	public int worldId;
	public int areaId;
	public string name;
	public string text = null;
	public int prevStageId = 0;
	public int iconType = 0;
	public float x;
	public float y;
	public int crystal;
	public int state = 0;
	public string npcImg;
	public bool questNew = false;
	public int questClearTotal = 0;

	// ボス戦フラグ
	public bool boss = false;

	public StageData() : base()
	{
	}

	public override void json2Data(JSONObject jsonObject) 
	{
		id = getJsonIntField(jsonObject, "id");
		worldId = getJsonIntField(jsonObject, "worldId");
		areaId = getJsonIntField(jsonObject, "areaId");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
		prevStageId = getJsonIntField(jsonObject, "prevStageId");
		iconType = getJsonIntField(jsonObject, "iconType");
		// The position arrives as text and is parsed as a whole number before it is stored in a
		// float, so Convert.ToInt32 throws FormatException on text such as "1.5".
		x = System.Convert.ToInt32(getJsonStrField(jsonObject, "x"));
		y = System.Convert.ToInt32(getJsonStrField(jsonObject, "y"));
		crystal = getJsonIntField(jsonObject, "crystal");
		state = getJsonIntField(jsonObject, "state");
		questClearTotal = getJsonIntField(jsonObject, "questClearTotal");

		// ボス戦判定
		int bossFlag;
		bossFlag = getJsonIntField(jsonObject, "boss");

		// Only a flag of exactly 1 marks a boss stage; 0, 2 or any other value gives false.
		if(bossFlag == 1){
			boss = true;
		}else{
			boss = false;
		}

		// npcImg is stored as received, without the unicode conversion used for name and text.
		npcImg = getJsonStrField(jsonObject, "npcImg");
		questNew = getJsonBoolField(jsonObject, "questNew");
	}

	public void printStageData()
	{
		Debug.Log("id: " + id + ", worldId: " + worldId + ", areaId: " + areaId + ", name: " + name + ", text: " + text + ", npcImg: " + npcImg + ", state: " + state + ", questNew: " + questNew + ",questClearTotal:" + questClearTotal + ",boss:" + boss);
	}

	public override bool validateData()
	{
		if (id > 0)
		{
			return true;
		}
		return false;
	}
}
