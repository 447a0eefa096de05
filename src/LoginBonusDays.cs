/*
 * Shows the login day as one frame of the dailyBonusDays sprite animation, clamping the count to
 * 0..9, and lets callers move it by writing x and y of the viewport position fetched in Awake.
 */
using UnityEngine;

public class LoginBonusDays : MonoBehaviour {

	[SerializeField]
	private exSpriteAnimation animation_count;

	private exViewportPosition	viewportPosition;

	private void Awake()
	{
		viewportPosition = gameObject.GetComponent<exViewportPosition>();
	}

	/// <summary>
	/// Open the specified count.
	/// </summary>
	/// <param name="count">ログイン何日目か</param>
	public void Open( int count ){

		count = Mathf.Clamp( count, 0, 9 );

		animation_count.SetFrame("dailyBonusDays", count);
	}

	public void UpdatePosition( Vector2 _position )
	{
		viewportPosition.x = _position.x;
		viewportPosition.y = _position.y;
	}
	
}
