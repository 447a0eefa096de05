/*
 * Drives the world-map screen as a state machine that Update advances once per frame. SetAreaData
 * scans the area list, then may set the state to COMING_SOON, or to NEW_AREA_EVENT_BEGIN when it
 * also builds a list of newly unlocked areas. When both apply, the later NEW_AREA_EVENT_BEGIN
 * assignment wins. Update then spawns the matching prefab. Each event's completion callback sets
 * the state back to INIT, and INIT rebuilds the world menu and settles in MAIN.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ワールドマップ 管理
/// </summary>
public class WorldManager : EL_Singleton<WorldManager> {
    //--------------------------------------------------
    // ENUM
    //--------------------------------------------------
    public enum STATE
    {
        INIT,
        MAIN,
        NEW_AREA_EVENT_BEGIN,
        NEW_AREA_EVENT_EXEC,
        COMING_SOON,                // 未実装告知
        COMING_SOON_EXEC,
    }

    //--------------------------------------------------
    // 変数
    //--------------------------------------------------
    private ArrayList areaDataList;                                                             // 全エリアデータ
    private GameObject scene_object;                                                            // 表示中のシーンオブジェクト

    /// <summary>
    /// Starts as INIT, the enum's zero value, so the first Update builds the world menu without any
    /// explicit call.
    /// </summary>
    private STATE m_State;                                                                      // ステート

    /// <summary>
    /// Holds WorldEvent.EventData entries. SetAreaData replaces it with a fresh list on every
    /// successful call.
    /// </summary>
    private ArrayList event_area_data_list = new ArrayList();                                   // 新規開放イベント表示リスト(エリア)
	
	// ちょっと汚いが仕様で一気に複数開放できないので1つチェックする毎にセットにすることとしました
    private string m_ComingSoonTextureName = string.Empty;                                      // 未実装告知テクスチャ
	/// <summary>
	/// Reset to true by Init and by every INIT rebuild. Other code can change it through
	/// BannerEnable in between.
	/// </summary>
	private bool   m_isBanner = true;

    public WorldManager()
    {}

	
	public STATE State {
		get { return m_State; }
	}

	public bool BannerEnable {
		get { return m_isBanner; }
		set { m_isBanner = value; }
	}
	
    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize()
    { }

    public void Init()
    {
		m_isBanner	= true;

        EL_Singleton<PlayersStatus>.GetInstance().SetStageId( -1 );
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        switch (this.m_State)
        {
            case STATE.INIT:
                // ワールド再構築
                m_State = STATE.MAIN;
                EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(false);
                EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.QUEST, false);
				
                m_isBanner	= true;

                Destroy(scene_object);
                this.scene_object = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldMenu"));

                // Parenting under this manager and zeroing the local position places the menu at
                // the manager's origin.
                this.scene_object.transform.parent = this.gameObject.transform;
                this.scene_object.transform.localPosition = Vector3.zero;
                break;

            case STATE.MAIN:
                // Do nothing
                break;

            case STATE.NEW_AREA_EVENT_BEGIN:
                // While the master fade runs, the state stays NEW_AREA_EVENT_BEGIN and the check
                // repeats on the next frame.
                if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
                {
                    // フェード中は待ち
                    break;
                }
                // 新規開放イベント
                m_State = STATE.NEW_AREA_EVENT_EXEC;
                // The world menu is destroyed before the event prefab replaces it. The INIT that
                // follows destroys this event object in turn.
                Destroy(scene_object);
                this.scene_object = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldEvent"));

                this.scene_object.transform.parent = this.gameObject.transform;
                this.scene_object.transform.localPosition = Vector3.zero;


                this.scene_object.GetComponent<WorldEvent>().SetCompleteDelegate( () =>
                {
                    m_State = STATE.INIT;
                });
                // The shared list is passed as is; each SetAreaData call replaces it with a new list.
                this.scene_object.GetComponent<WorldEvent>().SetEventDataList(this.event_area_data_list );
                break;
            case STATE.COMING_SOON:
                // イベント発生
                m_State = STATE.COMING_SOON_EXEC;

                EL_Singleton<SoundManager>.GetInstance().StopBGM();
                GameObject gameObj = GameObject.Instantiate(Resources.Load("Prefabs/System/ComingSoon")) as GameObject;
                // The popup hangs under the GUI manager instead of scene_object, so the Destroy in
                // INIT does not remove it.
                gameObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
                Texture2D texture = Resources.Load(this.m_ComingSoonTextureName) as Texture2D;
                // On close, the master fade comes back in, the loaded texture is unloaded and the
                // world menu is rebuilt.
                gameObj.GetComponent<ComingSoon>().Open( texture, () =>
                    {
                        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
                        Resources.UnloadAsset(texture);
                        m_State = STATE.INIT;
                    });
                break;
        }
    }

	// 全エリアデータセット
	public void SetAreaData(ArrayList _areaData) {
        this.areaDataList = _areaData;
        // On null or empty input the method returns early. The event list and state keep their
        // previous values, but areaDataList still holds the rejected argument.
        if( this.areaDataList == null || this.areaDataList.Count <= 0 )
        {
			Debug.Log("SetAreaData Error");
            return;
        }
		
		this.m_ComingSoonTextureName = string.Empty;
		// Only the last index can pass every check, and its "next" area is treated as state 0.
		// Example: with five areas, the last at NEW and m_ComingSoonViewed at 3, i=4 passes. The
		// viewed index becomes 4 and the texture becomes nextstory_5.
		for( int i=0; i<areaDataList.Count; i++ )
		{
			AreaData area_data = areaDataList[ i ] as AreaData;
			AreaData next_area_data = i + 1 < areaDataList.Count ? areaDataList[i+1] as AreaData : null;
			
			// A null entry is treated as state 0, which falls below NEW and is skipped.
			Consts.PROGRESS area_st		= (Consts.PROGRESS)(area_data != null ? area_data.state : 0);
			Consts.PROGRESS next_area_st= (Consts.PROGRESS)(next_area_data != null ? next_area_data.state : 0);

			if( area_st < Consts.PROGRESS.NEW ) { continue; }
			if( next_area_st > Consts.PROGRESS.NEW ) { continue; }

			int comingSoonIndex = EL_Singleton<PlayersStatus>.GetInstance().m_ComingSoonViewed;
			
			// Areas whose index is at or below the recorded index are skipped, so the same notice
			// is not shown twice.
			if( i <= comingSoonIndex ) { continue; }
			
			// 未実装案内は最終エリアのみ出す
			if( i < this.areaDataList.Count - 1 ) { continue; }
			
			// The index is recorded even when i matches no case below. In that case the texture
			// name stays empty and no notice is shown.
			EL_Singleton<PlayersStatus>.GetInstance().m_ComingSoonViewed = i;

			switch (i) {
			case 3:
				this.m_ComingSoonTextureName = "Textures/Common/nextstory";
				break;
			case 4:
				this.m_ComingSoonTextureName = "Textures/Common/nextstory_5";
				break;
			case 5:
				this.m_ComingSoonTextureName = "Textures/Common/nextstory_6";
				break;
			}
			break;
		}
		
		if( !string.IsNullOrEmpty( this.m_ComingSoonTextureName ) )
		{
			// 未実装アリ
			this.m_State = STATE.COMING_SOON;
		}


        // 新規開放のエリアリストを作る
		// 1章は最初からデフォルト開放のため除く
        this.event_area_data_list = new ArrayList();
        // Index 0 is skipped because chapter 1 is open from the start.
        for (int i = 1; i < this.areaDataList.Count; i++)
        {
            AreaData area_data = (AreaData)areaDataList[i];
            
			Consts.PROGRESS progress = (Consts.PROGRESS)area_data.state;
            if (progress != Consts.PROGRESS.NEW) { continue; }

            // 新規開放エリア
            WorldEvent.EventData new_event	= new WorldEvent.EventData();
            new_event.state				= (Consts.PROGRESS)area_data.state;
            // area_index is the position in areaDataList. For example, a NEW area at position 2
            // yields area_index 2.
            new_event.area_index		= i;

            this.event_area_data_list.Add(new_event);
        }
		
		
		for( int i=0; i<areaDataList.Count; i++ )
		{
			AreaData eventAreaData = (AreaData)areaDataList[ i ];
			
			// This compares the raw state value to 3 and unlocks an achievement for every such
			// area on each call.
			if( eventAreaData.state >= 3 )
			{
				AchievementManager.GetInstance().UnlockAreaAchievement( eventAreaData.id );
			}
		}
		
        // 新規開放エリアが数があるか
        if ( this.event_area_data_list.Count > 0)
        {
            // Any non-empty list overrides a COMING_SOON set above.
            this.m_State = WorldManager.STATE.NEW_AREA_EVENT_BEGIN;
        }
    }

    // エリア移動イベント
    public void InvokeArea(AreaData _area_data) {
        // The target area is stored on GameManager before the switch to the AREA scene is
        // requested.
        EL_Singleton<GameManager>.GetInstance().SetNextAreaData(_area_data);
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.AREA);
    }
}
