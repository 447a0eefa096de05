/*
 * Modal list of a card's awakening skills. Awake parents it under the GUI manager and flattens the
 * window, then Open adds one CardAwakeItem per skill, sizes the frame, OK button and title from
 * the item count, and tweens the window open. The OK press shrinks it away, runs the stored
 * callback and then destroys the dialog object.
 */
using UnityEngine;

public class CardAwakeDialog : MonoBehaviour
{
	private const float itemHeight = 66.4f;
	private const float itemSpace = 0.0f;
	[SerializeField] GameObject window;
	[SerializeField] exSpriteBorder windowSprite;
	[SerializeField] GameObject okButtonObj;
	[SerializeField] GameObject awakeTitleObj;
	[SerializeField] SysFontText titleText;
	[SerializeField] CardAwakeItem itemPrefab;

	/// <summary>
	/// Set by Open and invoked in OnCloseComplete just before the dialog destroys itself.
	/// </summary>
	private System.Action _closeCallback;

	void Awake()
	{
		transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		transform.localPosition = new Vector3( 0, 0, -450.0f );
		// Vertical scale starts at 0 so Open's tween grows the window from a flat line.
		window.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="name"></param>
	/// <param name="awakeSkills"></param>
	/// <param name="awakeSkillLevel"></param>
	/// <param name="closeCallback"></param>
	public void Open( string name, SkillData[] awakeSkills, int awakeSkillLevel, System.Action closeCallback )
	{
		// 閉じた後に呼ばれるコールバックを保持
		_closeCallback				= closeCallback;

		iTween.ScaleTo( window, iTween.Hash( "y", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f ) );
		float totalSpace			= (awakeSkills.Length - 1 )* itemSpace;
		// For 3 skills: (66.4 × 3 + 0) / 2 − 27 = 72.6 and window height 72.6 × 2 + 200 = 345.2;
		// items then sit at y 72.6, 6.2 and −60.2.
		float itemPosY				= (itemHeight*awakeSkills.Length + totalSpace)/2.0f - 27f;
		float windowHeight			= itemPosY * 2 + 200f;	// (UIのデザインに沿った数値)
		if ( awakeSkills.Length < awakeSkills.Length ) {
			windowHeight += 60f;
		}

		// 生成
		for( int i=0; i<awakeSkills.Length; i++ ){
			CardAwakeItem t			= (CardAwakeItem)Instantiate( itemPrefab );
			t.transform.parent		= window.transform;
			t.transform.localPosition= new Vector3( -7f, itemPosY, -5f );
			t.transform.localScale	= Vector3.one * 0.8f;
			itemPosY				-= itemHeight;
			// The first awakeSkillLevel skills are lit: level 2 lights items 0 and 1 and leaves
			// the rest dimmed.
			bool isOn				= i < awakeSkillLevel;
			SkillData skillData		= awakeSkills[i];
			t.SetItem( skillData, isOn );
		}

		// ウインドウの縦幅を広げる
		windowSprite.height = windowHeight;
		windowSprite.Commit();

		// OKボタンの位置を調整
		var p = okButtonObj.transform.localPosition;
		// The OK button sits on the window's bottom edge and the title 50 units below its top
		// edge.
		p.y = -windowHeight/2f;
		okButtonObj.transform.localPosition = p;

		// タイトルの位置を調整
		p = awakeTitleObj.transform.localPosition;
		p.y = windowHeight/2f - 50f;
		awakeTitleObj.transform.localPosition = p;
		titleText.Text = name;
	}

	private void OnOKButtonPressed()
	{
		Close();
	}

	private void Close()
	{
		// ウインドウをclose
		iTween.ScaleTo( window,
						iTween.Hash(	"scale", Vector3.zero,
										"islocal", true,
										"time", 0.2f,
										"oncomplete", "OnCloseComplete",
										"oncompletetarget", gameObject ) );
	}

	/// <summary>
	/// Called by iTween through oncompletetarget once the shrink finishes; the callback runs before
	/// the object is destroyed.
	/// </summary>
	private void OnCloseComplete()
	{
		if( _closeCallback != null ){
			_closeCallback();
		}
		Destroy( gameObject );
	}
}
