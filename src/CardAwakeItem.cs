/*
 * One row of the awakening dialog: it writes the skill text, fades it to half alpha when the skill
 * is not yet reached, and has the ball choose its on or off sprite.
 */
using UnityEngine;

public class CardAwakeItem : MonoBehaviour
{
	[SerializeField] private CardAwakeBall ballSprite;
	[SerializeField] private SysFontText sysFontText;

	public void SetItem( SkillData awakeSkill, bool isOn )
	{
		sysFontText.Text = awakeSkill.text;
		if ( isOn ) {
			sysFontText.FontColor = Color.white;
		} else {
			sysFontText.FontColor = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		}

		ballSprite.SetBall( awakeSkill, isOn );
	}
}
