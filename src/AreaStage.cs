/*
 * Sets up one stage button on an area map from a StageData record and passes presses to
 * AreaManager. SetInfo must run before any press, because OnStagePressed reads the index and
 * stage_data that it stores. SetInfo places the button, writes its number, picks the icon from the
 * icon type and shows a clear or new badge from the progress state. Locked stages are deactivated.
 */
using UnityEngine;

public class AreaStage : MonoBehaviour {
	// 状態に応じて出し分けようかと思って作った編集ウィンドウ上で設定するデフォルトのスプライト
	public exSprite						stateSprite;
	// オフセット、エリア配列用のインデックス
	int									index;
	// ステージのデータ
	StageData							stage_data;
	public exSpriteFont					stageNumber;
	public exSprite						iconSprite;


	/// <summary>
	/// The displayed number is one-based: index 0 shows "1". Depth is fixed at z -15 before the
	/// adjustment for NEW and NORMAL states below.
	/// </summary>
	public void SetInfo(int _index, StageData _stage_data){
		index = _index;
		stage_data = _stage_data;

		gameObject.transform.localPosition = new Vector3(stage_data.x, stage_data.y, -15f);

		stageNumber.text = (index + 1).ToString();
		stageNumber.Commit();

		// Icon types other than the boss and trial cases keep the sprite set in the editor.
		switch ((Consts.STAGE_ICON_TYPE)stage_data.iconType) {
		case Consts.STAGE_ICON_TYPE.BOSS:
		case Consts.STAGE_ICON_TYPE.TUTORIAL_BOSS:
			iconSprite.SetSprite(iconSprite.atlas, iconSprite.atlas.GetIndexByName("quest_boss"));
			iconSprite.Commit();
			break;
		case Consts.STAGE_ICON_TYPE.TRIAL:
			iconSprite.SetSprite(iconSprite.atlas, iconSprite.atlas.GetIndexByName("quest_tri"));
			iconSprite.Commit();
			break;
		}

		switch ((Consts.PROGRESS)stage_data.state) {
		case Consts.PROGRESS.LOCKED:
			gameObject.SetActive(false);
			break;
		case Consts.PROGRESS.NEW:
			break;
		case Consts.PROGRESS.NORMAL:
			stateSprite.gameObject.SetActive(false);
			break;
		case Consts.PROGRESS.JUST_CLEARD:
		case Consts.PROGRESS.CLEARD:
			stateSprite.gameObject.SetActive(true);
			stateSprite.SetSprite(stateSprite.atlas, stateSprite.atlas.GetIndexByName("clear"));
			stateSprite.Commit();
			break;
		}

		// 初クリアステージじゃない場合に状態を確認して出し分け
		switch ((Consts.PROGRESS)stage_data.state) {
		// NEW and NORMAL panels start their spin tween and move 5 units nearer on z, from -15 to
		// -20.
		case Consts.PROGRESS.NEW:
		case Consts.PROGRESS.NORMAL:
			// パネルがくるくる回るように修正
			iconSprite.GetComponent<SimpleITween>().Play();
			Vector3 pos = base.transform.localPosition;
			pos.z -= 5;
			base.transform.localPosition = pos;
			break;
		}

		// This runs last, so the "new" badge replaces a "clear" badge set above when both apply.
		if(stage_data.questNew && stage_data.state > 0){
			stateSprite.gameObject.SetActive(true);
			stateSprite.SetSprite(stateSprite.atlas, stateSprite.atlas.GetIndexByName("new"));
			stateSprite.Commit();
		}
	}

	// ボタンプレス時のアクション
	void OnStagePressed(EX2D_Button button){
		// A locked stage plays only the cancel sound and returns before the decide sound.
		if ((Consts.PROGRESS)stage_data.state == Consts.PROGRESS.LOCKED) {
			SoundManager.GetInstance().Play(SoundManager.SE.Cancel, -1);
			return;
		}

		SoundManager.GetInstance().Play(SoundManager.SE.Decide, -1);

		switch ((Consts.PROGRESS)stage_data.state) {
		case Consts.PROGRESS.LOCKED:
			break;
		default:
			// データが入っているなら対象のステージの情報を呼出してAreaManagerに送る
			InvokeStage();
			break;
		}
	}

	void InvokeStage(){
		// Only the position index is sent, not the StageData.
		AreaManager.GetInstance().InvokeStage(index);
		// エリアマネージャーに対し、選択されたのが何番かを送る
	}
}
