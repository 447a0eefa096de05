/*
 * Maps one area record from server JSON onto public fields, builds a nested reward card when one
 * is sent, and holds a texture that callers attach later with setTexture and read back with
 * getTexture. validateData accepts the record only when id is positive.
 */
using System;

[Serializable]
public class AreaData : AbstractData
{
	public int id;
    public int worldId;
	public string name;
	//前エリア
	public int prevArea;
    public int cardId;
	public int crystal;
	public int state; //0:選択不可, 1:選択可能, 2:クリア, 3:全クリ
	public string imgName;
	public float x;
	public float y;
	public float guildX;
	public float guildY;
	public bool effEnable = true;
	public CardData rewardCard;
	private UnityEngine.Texture2D texture;

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject,"id");
        worldId = getJsonIntField(jsonObject, "worldId");
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject,"name"));
		prevArea = getJsonIntField(jsonObject,"prevArea");
        cardId = getJsonIntField(jsonObject, "cardId");
		crystal = getJsonIntField(jsonObject,"crystal");
		state = getJsonIntField(jsonObject,"state");
		imgName = convertJSONUnicode2UTF8(getJsonStrField(jsonObject,"imgName"));
		// These four positions are read as strings and passed through Convert.ToInt32, so "12"
		// becomes 12.0f and fractions are not kept; a missing key yields an empty string, on which
		// Convert.ToInt32 throws FormatException.
		x = Convert.ToInt32(getJsonStrField(jsonObject,"x"));
		y = Convert.ToInt32(getJsonStrField(jsonObject,"y"));
		effEnable = true;
		guildX = Convert.ToInt32(getJsonStrField(jsonObject, "guildX"));
		guildY = Convert.ToInt32(getJsonStrField(jsonObject, "guildY"));

        // When the key is absent rewardCard keeps its previous value, which is null on a new
        // object.
        if(jsonObject.HasField("rewardCard")){

            this.rewardCard = new CardData();
            this.rewardCard.json2CardDataWithId(jsonObject.GetField("rewardCard"));
        }
	}

	/// <summary>
	/// Sets the texture.
	/// </summary>
	/// <param name="texture">Texture.</param>
	public void setTexture(UnityEngine.Texture2D texture){
		// A null texture is ignored and the previous one is kept; Apply(false) uploads pixel
		// changes without rebuilding mipmaps.
		if(texture != null){
			this.texture = texture;
			this.texture.Apply(false);
		}
		Debug.Log("texture: " + texture);
	}
	/// <summary>
	/// Gets the texture.
	/// </summary>
	/// <returns>The texture.</returns>
	public UnityEngine.Texture2D getTexture(){
		return this.texture;
	}

	/*
	for debug
	*/
	public void printAreaData(){
		Debug.Log ("id: " + this.id + ", worldId: " + this.worldId + ", name: " + this.name + ", guildX: " + this.guildX + ", guildY: " + this.guildY);
		Debug.Log("**** rewardCard");
		this.rewardCard.printCardData();
	}

	public override bool validateData(){
		if(this.id > 0){
			return true;
		}
		return false;
	}
}
