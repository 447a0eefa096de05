/*
 * Picks the ball sprite for one awakening skill by building an atlas name from parts. The name is
 * "awake_", then the type name indexed by the skill's type, an optional attribute suffix, and
 * finally "on" or "off". A type outside the table, or a case missing a needed attribute, switches
 * to "awake_hanyou_", which is also the fallback when the built name is not found in the atlas.
 */
using UnityEngine;

public class CardAwakeBall : MonoBehaviour
{
	[SerializeField] private exSprite sprite;

	private const string prefix = "awake_";
	private const string unknownBallName = "hanyou";
	/// <summary>
	/// Indexed by SkillData.type, so the order must follow the numbering of SkillData.AwakeType.
	/// </summary>
	private readonly string[] awakeBallNames = { "atack",
												 "hp",
												 "cost",
												 "skill",
												 "panel",
												 "konjou",
												 "zokuseigard",
												 "zokuseiatack",
												 "zokuseihp",
												 "hpB",
												 "gold",
												 "exp",
												 "atackZ",
												 "hpZ" };


	public void SetBall( SkillData awakeSkill, bool isOn )
	{
		string spriteName = prefix;
		bool useUnknownTexture = false;
		if ( awakeSkill.type < awakeBallNames.Length ) {
			spriteName += awakeBallNames[awakeSkill.type] + "_";
			switch ( (SkillData.AwakeType)awakeSkill.type ) {
				case SkillData.AwakeType.PartyAttackUp:
				case SkillData.AwakeType.PartyHealthUp:
					// Party attack and health balls get an attribute suffix only when lit; an
					// unlit one keeps the plain type sprite, and a lit one with no fire, water or
					// thunder value falls back to hanyou.
					if ( isOn ) {
						if ( !string.IsNullOrEmpty( GetAttrName( awakeSkill ) ) ) {
							spriteName += GetAttrName( awakeSkill ) + "_";
						} else {
							useUnknownTexture = true;
						}
					}
					break;
				case SkillData.AwakeType.PanelColor:
					// PanelColor appends the attribute letter whether the ball is lit or not.
					spriteName += GetAttrName( awakeSkill ) + "_";
					break;
				case SkillData.AwakeType.Guard:
					// Guard reads param2 as a bit mask, so several letters can combine: 3 gives
					// "fw".
					if ( !string.IsNullOrEmpty( GetAttrName( awakeSkill.param2 ) ) ) {
						spriteName += GetAttrName( awakeSkill.param2 ) + "_";
					} else {
						useUnknownTexture = true;
					}
					break;
				default:
					break;
			}
		} else {
			useUnknownTexture = true;
		}

		if ( useUnknownTexture ) {
			spriteName = "awake_hanyou_";
		}
		spriteName += (isOn ? "on" : "off");

		var atlas = sprite.atlas;
		var index = sprite.atlas.GetIndexByName( spriteName );
		// A negative index means the atlas has no such sprite, so the hanyou sprite of the same on
		// or off state is used.
		if ( index < 0 ) {
			spriteName = "awake_hanyou_";//マーカー無しと解釈
			spriteName += (isOn ? "on" : "off");
			index = sprite.atlas.GetIndexByName( spriteName );
		}
		sprite.SetSprite( atlas, index, false );
		sprite.Commit();
	}

	private string GetAttrName( SkillData skill )
	{
		// The first positive field wins, checked in fire, water, thunder order.
		if ( skill.fire > 0 ) return "f"; 
		if ( skill.water > 0 ) return "w";
		if ( skill.thunder > 0 ) return "t"; 
		return string.Empty;
	}

	private string GetAttrName( int attr )
	{
		string r = string.Empty;
		// Bits 0, 1 and 2 append "f", "w" and "t" in that order, so 5 gives "ft".
		if( ( attr & (1<<0) ) > 0 ) r += "f";
		if( ( attr & (1<<1) ) > 0 ) r += "w";
		if( ( attr & (1<<2) ) > 0 ) r += "t";
		return r;
	}
}
