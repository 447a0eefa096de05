/*
 * Plays BGM, jingles and sound effects by turning enum values into Resources paths with a
 * three-digit zero-padded number, loading the clip and playing it through a prefab instance
 * parented to this object. At most one BGM source exists; switching unloads the old clip and
 * destroys its object. One jingle plays at a time and drops BGM volume to zero until its OneShotSE
 * completion callback restores it. Each sound effect gets its own self-destroying OneShotSE
 * object, and the newest one per effect id is kept for stopping and queries. Player sound settings
 * mute or skip playback.
 */
using UnityEngine;
using System;

/// <summary>
/// サウンド制御クラス
/// </summary>
public class SoundManager : EL_Singleton<SoundManager>
{
	/// <summary>
	/// Each value's integer is the number in its file path, so inserting a value shifts every later
	/// file.
	/// </summary>
	public enum BGM
	{
		Title = 0,					// タイトル
		Main,						// メイン
		Guild,						// ギルド
		Dungeon,			        // 街建物内
		DungeonOutdoor,				// 街外
		DungeonOutdoorNight,		// 街外夜
		Battle,						// 戦闘
		BossM,						// 戦闘　ボスM
		BossL,						// 戦闘　ボスL
		PvNDungion,					// 潜入
		PvNBattle,					// 潜入後戦闘
		PvNBoss,					// 潜入　ボス
		Gacha,						// ガチャ
        DungeonAndroid,             // いつもの街（Android対応）
		Gacha_10Len,                // ガチャ１０連
		SangokuQuest,				// 三国志クエスト選択ページ
		SangokuBattle,				// 三国志戦闘
		SangokuBoss,				// 三国志ボス
		RaidPortal,					// 遺跡ポータル
		RaidBossM,					// 遺跡　ボスM
		RaidBossL,					// 遺跡　ボスL
	}
	
	public enum JINGLE
	{
		QuestStart = 0,			    // クエスト開始
		QuestClear,					// クエスト完了
		BattleWin,					// 戦闘終了
		BattleReinforce,			// 強化完了
		BattleLose,					// Give Up
		LevelUp,					// レベルアップ
		GuildRankUp,				// ギルドランクアップ
		StageClear,					// ステージクリア
		AreaClear,					// エリアクリア
		Dummy009,						// ダミー
	}
	
	/// <summary>
	/// Values index playingSEList and form file numbers; Max sizes that array and must stay last.
	/// </summary>
	public enum SE
	{
		Decide = 0,					// 正常（決定）
		Cancel,						// 戻る
		Set,						// 装備/編成
		Buy,						// 購入
		Treasure_Appear,			// 宝箱出現
		Treasure_Open,				// 宝箱オープン
		Atk_F,						// 物理攻撃（大）
		Atk_F_Sp,					// 物理攻撃（特大）
		Atk_W,						// 魔法攻撃（大）
		Atk_W_Sp,					// 魔法攻撃（特大）
		Atk_T,						// 神聖攻撃（大）
		Atk_T_Sp,					// 神聖攻撃（特大）
		Recovery,					// 回復
		Shield,						// シールド
		ActionSkill,				// アクションスキル
		SpecialSkill,				// 戦闘スキル
		OtherSkill,					// 特性
		Gacha,						// ガチャによるカードゲット
		Composition,                // 合成
		Evolution,                  // 進化
		UI_Move,                    // コマンドＵＩ移動
		Power,                      // 自軍パワーバー変動
		Summon,                     // 召喚予告線
		Damage,                     // ダメージ時
		Kill,                       // 相手キャラ撃破
		Dead,                       // 自軍死亡
		ItemGet1,					// アイテムゲット(低)
		ItemGet2,					// アイテムゲット(中)
		ItemGet3,					// アイテムゲット(高)
		Good,						// グッド
		OK_1,						// OK(1)
		OK_2,						// OK(2)
		OK_3,						// OK(3)
		OK_4,						// OK(4)
		NG,							// NG
		Select,						// ボタンなどの選択音
		Footstep,					// 足音
		Em_Atk_F,					// 敵物理攻撃
		Em_Atk_W,					// 敵魔法攻撃
		Em_Atk_T,					// 敵神聖攻撃
		QuizDelete,					// クイズ不正解時
		CatVoice1,					// ネコの挨拶
		CatVoice2,					// ネコのありがとう
		TextSkip,					// テキストスキップ
		ZoomIn,						// ダンジョンズームイン
		NewArea,					// アイテムゲット後の新規エリア
        Greeting,                   // あいさつ
        GreetingAll,                // あいさつ（全体）
        SendMessage,                // メッセージ送信のため
        dummy049,                   // 新ＡＰＩ仕様で指定不要なため登録も無し: no009 戦闘シーン背後の雷SE
        Atk_F_Small,					// 物理攻撃（大）↓（小）に分離
        Atk_F_Big,					    // 物理攻撃（大）
        Atk_F_Sp_Small,					// 物理攻撃（特大）↓（小）に分離
        Atk_F_Sp_Big,					// 物理攻撃（特大）↓（超大）に分離
        Atk_W_Small,					// 魔法攻撃（大）↓（小）に分離		
        Atk_W_Big,					    // 魔法攻撃（大）
        Atk_W_Sp_Small,					// 魔法攻撃（特大）↓（小）に分離	
        Atk_W_Sp_Big,					// 魔法攻撃（特大）↓（超大）に分離
        Atk_T_Small,					// 神聖攻撃（大）↓（小）に分離		
        Atk_T_Big,					    // 神聖攻撃（大）
        Atk_T_Sp_Small,					// 神聖攻撃（特大）↓（小）に分離	
        Atk_T_Sp_Big,					// 神聖攻撃（特大）↓（超大）に分離
        GachaOpen,					    // ガチャによるカードゲット ガチャ起動
        GachaThunder,					// ガチャによるカードゲット 雷
        GachaBreak,					    // ガチャによるカードゲット 砂崩れ
        GachaFall,					    // ガチャによるカードゲット カードの落下
        GachaCard,					    // ガチャによるカードゲット カードオープン
        GachaLogo,					    // ガチャによるカードゲット ロゴ
        GachaCircle,					// ガチャによるカードゲット 蛍？
        SpecialSkill_PercentAttack,		// ビザンツ皇帝ドルファース（スペシャル）
        SpecialSkill_Delay,				// マッドサイエンティストＪ（スペシャル）タイム止める
        Gacha10Len_Thunder,				// 10連ガチャによるカードゲット 雷
        Gacha10Len_Lighting,			// 10連ガチャによるカードゲット 稲光が発光
        Gacha10Len_Energy,				// 10連ガチャによるカードゲット エネルギーが方々に走る
        Gacha10Len_Break,				// 10連ガチャによるカードゲット 布を絞るみたいな音
        Gacha10Len_BreakLast,			// 10連ガチャによるカードゲット 絞りきったときにパキーンってされる音？なんか上手く言えない音
        Gacha10Len_Fly,					// 10連ガチャによるカードゲット 横に白い靄みたいなものがシュンって動く音
        BG_Thunder,					    // BG雷効果音
        Firework,					    // 花火効果音（連続ログイン）
        WeakenAttribute,                // 属性弱体化効果音
        HPReduceAttackDamage,           // 攻撃ダメージが一定以下になる
        Poison,                         // 毒が撒かれた
        SpecialSkill_AttrNone,          // バーバさん（スペシャル）
        CardDetailSSIn,                 // カード詳細画面：スペシャルスキルIN
        CardDetailSSBig,                // カード詳細画面：スペシャルスキル効果
        RaidRoarLong,                   // 遺跡：鳴き声（長）
        RaidRoarShort,                  // 遺跡：鳴き声（短）
        RaidRoarDie,                    // 遺跡：鳴き声（撃破演出）
        RaidLand,                       // 遺跡：着地
        RaidDie,                        // 遺跡：死亡
        RaidStorage,                    // 遺跡：光の収束
        RaidAttackThunder,              // 遺跡：単体攻撃（雷）
        RaidAttackThunderAll,           // 遺跡：全体攻撃（大雷）
        RaidAttackFlashAll,             // 遺跡：全体攻撃（光）
        
		Max,
		
	}
	
	/// <summary>
	/// BGMのオブジェクト
	/// </summary>
	private AudioSource currentBGM;
	/// <summary>
	/// Path of the playing BGM; an empty string means none, and PlayBGM skips a call whose path
	/// equals it.
	/// </summary>
	private string currentBGMFile = string.Empty;
	/// <summary>
	/// Stored unclamped and applied when the next BGM starts, so a volume set with no BGM playing
	/// still takes effect.
	/// </summary>
	private float currentBGMVolume = 1.0f;
    /// <summary>
    /// -1 until the first Play(BGM).
    /// </summary>
    private int mLastBgmIndex = -1;

	/// <summary>
	/// ジングルのオブジェクト
	/// </summary>
	private GameObject currentJingle;
	private string currentJingleFile = string.Empty;
	/// <summary>
	/// One slot per SE value, holding the newest object played for it; Unity's destroyed-object
	/// null check makes a slot read null once that object has gone.
	/// </summary>
	private GameObject[] playingSEList = new GameObject[(int)SoundManager.SE.Max];
    /// <summary>
    /// True when a new jingle replaced one still playing.
    /// </summary>
    private bool isBGMVolumeResume = false;							// ジングルー＞BGMに変った時 
	private System.Action callBackJingle = null;

    public void setJingleCallback(Action act)
    {
        this.callBackJingle = act;
    }

    public void Play(BGM index)
    {
        // Index 7 gives "Sound/BGM/BGM007".
        PlayBGM(string.Format("Sound/BGM/BGM{0,0:D3}", (int)index));
        // Recorded even when PlayBGM plays nothing because the clip is missing.
        mLastBgmIndex = (int)index;
    }

    /// <summary>
    /// 最後に鳴らしたBGMを再生する(大奥→通常画面で元気がないBGMが鳴る対策)
    /// </summary>
    public void ResumeBGM()
    {
        // Because PlayBGM ignores the path already playing, this has an effect only when the last
        // index differs from the current file, as after StopBGM cleared it.
        if (mLastBgmIndex > -1)
        {
            Play((BGM)mLastBgmIndex);
        }
    }

	public void Play(JINGLE index)
	{
		PlayJingle( string.Format("Sound/Jingle/JIN{0,0:D3}", (int)index) );
	}
	
	public bool Play(SE index, int sub_index = -1)
	{
		string set_index = string.Format("Sound/SE/SE{0,0:D3}", (int)index);
        if ( sub_index >= 0 )
        {
            // Sub index 2 on Decide gives "Sound/SE/SE000_2"; the list slot is still keyed by the
            // SE value alone.
            set_index += "_" + sub_index;
        }
        GameObject obj = PlaySE( set_index, false);
        // A null object means effects are switched off or the clip is missing, so nothing is
        // recorded and false is returned.
        if ( obj != null ) {
            playingSEList[ (int)index ] = obj; 
            return true;
        }
		return false;
	}
	
	public void StopAllSE()
	{
		for(int i=0; i<playingSEList.Length; i++)
		{
			if (playingSEList[i] != null)
			{
				// Destroy takes effect at the end of the frame, so IsPlayingSE can still report
				// true for the rest of this frame.
				Destroy( playingSEList[i] );
			}
		}
	}
	
	public bool IsPlayingSE(SoundManager.SE id)
	{
		// 配列にあれば
		if (playingSEList[(int)id] != null)
			return true;
		return false;
	}
	
	
	public void PitchChangePlay(SoundManager.SE index)
	{
		string set_index = string.Format("Sound/SE/SE{0,0:D3}", (int)index);
		// Played at a random pitch and not recorded in playingSEList, so StopAllSE and IsPlayingSE
		// do not see it.
		PlaySE(set_index, true);
	}
	
	public bool PlayPitch(SoundManager.SE index, float pitch = 1.0f, int sub_index = -1)
	{
		string set_index = string.Format("Sound/SE/SE{0,0:D3}", (int)index);
		if ( sub_index >= 0 ) {
			set_index += "_" + sub_index;
		}
		GameObject obj = PlaySE( set_index );
        if ( obj != null ) {
			// Set after PlaySE reset the pitch to 1, and before OneShotSE.Start plays the clip.
			obj.audio.pitch = pitch;
			playingSEList[ (int)index ] = obj; 
			return true;
		}
		return false;
	}


	public void StopBGM()
	{
		Debug.Log( "Stop" + currentBGMFile );
		
		if( currentBGM != null )
		{
			Destroy( currentBGM.gameObject );
			currentBGM = null;
		}
		// Clearing the path lets the same BGM be played again.
		currentBGMFile = string.Empty;
	}
	
	private void PlayBGM(string path)
	{
		// A repeated request for the playing path leaves the music running rather than restarting
		// it.
		if(currentBGMFile.Equals(path))
			return;
		
		// リリース時に肩がかわる可能性あり、マスターデータかIF変更したら置き換え
		AudioClip setAudio = (AudioClip)Resources.Load(path);

		// A missing clip returns before the current BGM is touched, so the old music keeps
		// playing.
		if( setAudio == null ) {
			// ダウンロードしてない場合鳴らさない
			return;
		}
		
		// すでに何かが動作中だったら削除
		if( currentBGM != null ) {
			// Resource.UnloadAssetでメモリからオーディオ情報を削除
			if( currentBGM.clip != null ) {
				Resources.UnloadAsset( currentBGM.clip );
				currentBGM.clip = null;
			}
			GameObject.Destroy(currentBGM.gameObject);
			currentBGM = null;
		}
		
        Debug.Log("Play" + path);
		currentBGMFile = path;
		
		// prefab作成
		currentBGM = ((GameObject )Instantiate(Resources.Load("Prefabs/Sound/BGM"))).GetComponent<AudioSource>();
		currentBGM.gameObject.transform.parent = gameObject.transform;
		
		// 音設定
		currentBGM.clip = setAudio;
		
		// 再生
		currentBGM.Play();
		
		// 音量設定
		SetBGMVolume( currentBGMVolume );

        // 設定に応じて止める
        BGM_Config_Controll( currentBGM.gameObject );
	}
	
	public void SetBGMVolume(float _volume)
	{
		currentBGMVolume = _volume;	

		// 音量を操作
		if( currentBGM != null )
		{
			// Example: a stored 1.5 is applied as 1.0.
			currentBGM.volume = Mathf.Clamp01( currentBGMVolume );
		}
	}
	
	private void PlayJingle(string path)
	{
		// サウンド設定を取得
		if( EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == PlayersStatus.ConfigSoundFlag.FLAG_OFF ) {
			return;
		}

		// A repeated request for the jingle still recorded as playing is ignored.
		if( currentJingleFile.Equals( path ) == true ) {
			return;
		}
		
		// リリース時に肩がかわる可能性あり、マスターデータかIF変更したら置き換え
		AudioClip setAudio = (AudioClip)Resources.Load(path);
		if( setAudio == null ) {
			// ダウンロードしてない場合鳴らさない
			return;
		}
		
		// すでに何かが動作中だったら削除
		if( currentJingle != null )
		{
			// ジングルがならなっているときに
			isBGMVolumeResume = true;
			// Destroying the old jingle later runs its OnDestroy and so OnCompleteJingle; the flag
			// makes that call leave BGM volume at zero.
			Destroy( currentJingle );
			currentJingle = null;
		}
		else
		{
			isBGMVolumeResume = false;
		}
		
		Debug.Log("Play" + path);
		currentJingleFile = path;
		
		// prefab作成
		currentJingle = (GameObject)Instantiate(Resources.Load("Prefabs/Sound/Jingle"));
		currentJingle.transform.parent = gameObject.transform;
		
		// 音設定
		var se = currentJingle.GetComponent<OneShotSE>();
		// Set right after instantiation, before OneShotSE.Start reads and plays it on its first
		// frame.
		se.SE = setAudio;
		
		// 音量操作(ジングルを流している間はBGM流さない)
		SetBGMVolume( 0.0f );

		// OneShotSE calls this from OnDestroy when the jingle ends or its object is destroyed.
		se.SetCompleteDelegate(OnCompleteJingle);
        // 設定に応じて止める
        SE_Config_Controll(currentJingle);
	}
	
	/// <summary>
	/// ジングル終了後の処理
	/// </summary>
	private void OnCompleteJingle()
	{
		// コールバック
		if( isBGMVolumeResume == false ) {
			// Volume returns to 1.0 whatever it was before the jingle.
			SetBGMVolume( 1.0f );
		} else {
			// 最後に流したのがジングルの場合はBGM流さない
			isBGMVolumeResume = false;
		}
		currentJingle = null;
		currentJingleFile = string.Empty;
		if (callBackJingle != null && isBGMVolumeResume == false) {
			callBackJingle();
			callBackJingle = null;
		}
	}
	
	private GameObject PlaySE(string path, bool PitchChange = false)
	{
		// サウンド設定を取得
		if( EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == PlayersStatus.ConfigSoundFlag.FLAG_OFF ) {
            return null;
		}

		// リリース時に肩がかわる可能性あり、マスターデータかIF変更したら置き換え
		AudioClip setAudio = (AudioClip)Resources.Load(path);
		if( setAudio == null ) {
			// ダウンロードしてない場合鳴らさない
			return null;
		}
		
		// prefab作成
		GameObject seObject = (GameObject)Instantiate(Resources.Load("Prefabs/Sound/SE"));
		seObject.gameObject.transform.parent = gameObject.transform;
	
		// 音設定
		var se = seObject.GetComponent<OneShotSE>();
		// Assigned before OneShotSE.Start runs, which plays the clip; pitch set in the steps below
		// also applies before that first play.
		se.SE = setAudio;


        // 設定に応じて止める
        SE_Config_Controll(seObject);
        // Pitch is reset to 1 on each new object; PitchChange then picks a random one.
        SE_Pitch_Reset(seObject);
        if ( PitchChange == true ) {
		    SE_RandomPitch_Controll(seObject);
        }
        return seObject;
	}

    /// <summary>
    /// 取得
    /// </summary>
    public GameObject getCurrentBGM()
    {
        // Requires a BGM: with none, currentBGM is null and this access throws.
        return currentBGM.gameObject;
    }

    /// <summary>
    /// BGM再生中のオブジェクトをスイッチに応じてON/OFFする
    /// </summary>
    public void BGM_Config_Controll(GameObject in_obj)
    {        
        // サウンド設定を取得
        if( EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_BGM() == PlayersStatus.ConfigSoundFlag.FLAG_ON ) {
            // ミュートみたいな扱い
            if (currentBGM != null)
            {
                // Works on currentBGM, not the passed object; muting keeps the BGM running
                // silently so it resumes in place when unmuted.
                currentBGM.mute = false;
            }            
        }
        else if (currentBGM != null)
        {
             currentBGM.mute = true;
        }
    }

    /// <summary>
    /// SE再生中のオブジェクトをスイッチに応じてON/OFFする
    /// </summary>
    private void SE_Config_Controll(GameObject in_obj)
    {        
        // サウンド設定を取得
        if( EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == PlayersStatus.ConfigSoundFlag.FLAG_ON ) {
            // Muting instead of skipping lets the object still reach its length and destroy
            // itself.
            if( in_obj != null ) 
            {
                in_obj.audio.mute = false;
            }            
        }
        else
        {
            if( in_obj != null ) 
            {
                in_obj.audio.mute = true;
            }            
        }
    }

    /// <summary>
    /// ピッチを標準に設定しなおす
    /// </summary>
    private void SE_Pitch_Reset( GameObject in_obj )
    {
        if( in_obj != null ) 
        {
            in_obj.audio.pitch = 1.0f;
        }
    }

    /// <summary>
    /// ピッチをランダムに設定する
    /// </summary>
    private void SE_RandomPitch_Controll( GameObject in_obj )
    {
        if( in_obj != null ) 
        {
            // 0.95 から 1.15 の範囲でランダムに
            float val = UnityEngine.Random.Range( 0.95f, 1.15f );
            Debug.Log("floatval:" + val);
            // Float Random.Range includes both ends, so the pitch lies in [0.95, 1.15].
            in_obj.audio.pitch = val;
            
        }
    }

	/// <summary>
	/// Nothing to set up; fields have initializers.
	/// </summary>
	protected override void Initialize(){ 
	}	
}
