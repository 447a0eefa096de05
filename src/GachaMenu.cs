/*
 * Builds a scrollable gacha selection list when the scene starts, then offers to resume an
 * interrupted paid draw. BuildPage either shows a dialog and returns to the world scene, or places
 * banner rows and one row per gacha data entry under swipe_parent, adding each row's height to
 * work_list_height so the next row sits below it. The final height sets the swipe range. A row
 * press goes to OnPressedList, which sets state to PLAY and starts the draw; OnPlayComplete either
 * moves GachaManager to its next scene or restores MAIN so presses are accepted again.
 */
using System.Collections;
using UnityEngine;
using static Consts;

public class GachaMenu : MonoBehaviour
{
	/// <summary>
	/// MAIN accepts list presses. PLAY is set when a draw starts, from a row press or from the
	/// resume dialog, and blocks further presses until OnPlayComplete gets a result of zero or
	/// less.
	/// </summary>
	enum STATE
	{
		MAIN,
		PLAY,
	}

	STATE state = STATE.MAIN;

	private GameObject [] gacha_banner_list;             // バナーリスト
	/// <summary>
	/// Next free slot in gacha_banner_list, advanced once per banner placed.
	/// </summary>
	private int            gacha_banner_list_index;
	private GameObject [] gacha_list;                    // ガチャ候医一覧
	/// <summary>
	/// Next free slot in gacha_list. It advances only when a row is actually created, so entries
	/// skipped in tutorial or with an unhandled id leave trailing slots null.
	/// </summary>
	private int            gacha_list_index;
	/// <summary>
	/// Shared header and background objects, each created by the first entry of its family and
	/// reused by later ones: FRIEND and FRIEND_10 share the mate menu, CRYSTAL and CARD_10 share
	/// the crystal menu, EVENT and EVENT_10 share the event menu.
	/// </summary>
	private GameObject     m_gachaMateMenu             = null;
	private GameObject     m_gachaCrystalMenu          = null;
	private GameObject     m_gachaEventMenu            = null;
	private GameObject     m_gachaAgreement            = null;

	// バナーテクスチャ保管用変数
	private Texture2D [] gachaBannerDataTexture;

	//====================================
	// スワイプコントローラ用オブジェクト
	//
	public GameObject swipe_parent;

	//====================================
	// メニュー配置用オフセット値インスペクタ
	//
	float list_default_y = 220.0f;           // 最上部配置座標
	/// <summary>
	/// Mate rows use this base instead of list_default_y, which lifts them 46 units into the mate
	/// menu panel. With no banners, the panel goes at 220 - 0 - 24 = 196, the height becomes 176,
	/// and the mate row goes at 266 - 176 = 90.
	/// </summary>
	float list_mate_y    = 266.0f;           // 仲間ガチャ配置位置
	float list_height_baner = 100.0f;        // バナー「リスト」毎の高さ
	float list_height_mate = 50.0f;          // 仲間ガチャ「リスト」毎の高さ
	float list_height_mate_10 = 80.0f;       // 仲間ガチャ10連「リスト」毎の高さ
	float list_height_mateMenu      = 176.0f;// 仲間ガチャメニュー部分の高さ
	float list_height_crystalCard_old = 352.0f;// 水晶ガチャメニュー(1箱)旧バージョン
	float list_height_crystalMenu   = 353.0f;// 水晶ガチャメニュー(1箱)部分の高さ
	float list_height_crystal       = 104.0f;// 水晶ガチャ「リスト」毎の高さ
	float list_height_card10        = 64.0f; // カード10連「リスト」毎の高さ
	float list_height_eventMenu     = 491.0f;// イベントガチャメニュー部分の高さ
	float list_height_agreement = 32.0f;     // カード排出確率ボタンの高さ

	/// <summary>
	/// Added to the total list height to get the swipe limit. A total of 900 gives a range of 0 to
	/// 500; a total of 300 gives -100 to 0.
	/// </summary>
	float swipe_max_y_offset = -400.0f;

	//====================================
	// メソッドここから
	//

	void OnDestroy()
	{
		// Releases the banner texture copies that BuildPage instantiated for this menu.
		Utils.DestroyTexture(ref gachaBannerDataTexture);
	}

	//====================================
	// Initialize
	//
	void Start ()
	{
		// The list is built first and the resume dialog opens over it. The retry check still runs
		// when BuildPage returned early.
		BuildPage();
		ShowRetryDialog_us();
	}

	/// <summary>
	/// 再開時ダイアログ表示
	/// </summary>
	void ShowRetryDialog_us()
	{
		// 再開時は
		if (CheckRegisterAction.IsGachaRetry_us() == true) {

			// ダイアログを表示
			GameObject dialogPrefab = Resources.Load( "Prefabs/System/Dialog" ) as GameObject;
			// The instance is not used again. The dialog is configured afterwards through the
			// DialogManager singleton.
			GameObject dialog = Instantiate( dialogPrefab ) as GameObject;
			EL_Singleton< DialogManager >.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "TO_INVOKE_RESULT" ) );
			EL_Singleton< DialogManager >.GetInstance().SetAutoDestroy( true );
			// Whatever the dialog result, closing it starts the stored retry draw with an empty
			// sub id and tutorial off. The final argument is true here and false in OnPressedList.
			EL_Singleton< DialogManager >.GetInstance().SetOnCloseCompleteDelegate(
				delegate( int result ) {

					// ここ引いてもらえばOK！
					state = STATE.PLAY;
					// The stored retry id is an int and is cast back to GACHA_ID.
					Consts.GACHA_ID gachaId = (Consts.GACHA_ID)CheckRegisterAction.GetRetryGachaId_us();
					EL_Singleton< GachaManager >.GetInstance().Play(gachaId, "", EL_Singleton<GameManager>.GetInstance().IsGachaFree(), false, OnPlayComplete, true);
				}
			);
		}
	}

	void BuildPage()
	{
		// ショップが無効になってたら、ガチャが使用できなることをダイアログ表示して、世界に戻ってもらう。
		BottomMenuManager bm = EL_Singleton<BottomMenuManager>.GetInstance();
		// A missing BottomMenuManager does not block the page; it is built as normal.
		if ((bm != null) && !bm.CheckButtonEnableGacha()) {

			GameObject dialogPrefab  = Resources.Load( "Prefabs/System/Dialog" ) as GameObject;
			GameObject dialog        = Instantiate( dialogPrefab ) as GameObject;
			EL_Singleton< DialogManager >.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "GACHA_OMIT" ) );
			EL_Singleton< DialogManager >.GetInstance().SetAutoDestroy( true );
			EL_Singleton< DialogManager >.GetInstance().SetOnCloseCompleteDelegate(
				delegate( int result ) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
				}
			);

			// Returns before any row is created, so gacha_list stays unallocated and no swipe
			// range is set.
			return;
		}

		//==== プレハブP作成
		// banner用テクスチャ確保
		ArrayList bannerDataList = EL_Singleton<GameManager>.GetInstance().GetGachaBannerDataList();
		Texture2D[] bannerDataTexture = EL_Singleton<GameManager>.GetInstance().GetGachaBannerDataTexture();
		// Frees any copies from an earlier build before reallocating. If the banner list is null
		// or empty, no new array is made and gacha_banner_list is left unallocated.
		Utils.DestroyTexture(ref gachaBannerDataTexture);
		if ( (bannerDataList!=null) && (bannerDataList.Count>0) ) {
			// The copy array is sized by the texture array, but the banner loop indexes it by the
			// banner data count, so the two lengths are expected to match.
			gachaBannerDataTexture = new Texture2D[bannerDataTexture.Length];
			for ( int i = 0; i < gachaBannerDataTexture.Length; ++i ) {
				// Sceneが2つ重なっていないといけないので、TextureをInstantiateする必要がある
				gachaBannerDataTexture[i] = Instantiate( bannerDataTexture[i] ) as Texture2D;
			}
			gacha_banner_list = new GameObject[ bannerDataList.Count];
		}

		// プレハブ生成時の配置座標として加算する
		float work_list_height = 0.0f;

		// ガチャリストをチェック
		ArrayList gachaList = EL_Singleton<GameManager>.GetInstance().GetGachaDataList();
		// One slot per data entry, whether or not that entry produces a row.
		gacha_list = new GameObject[ gachaList.Count];
		// Advances only for new-layout crystal, CARD_10, EVENT and EVENT_10 rows. Icon textures
		// are therefore consumed in the order of those rows, and mate rows and the old crystal row
		// take none.
		int icon_index = 0;		// 使用するICONインデックス

		bool isTutorial = EL_Singleton< GachaManager >.GetInstance().IsTutorial();
		// True when any entry has id 3 or 6. True selects the GachaList_crystal row under the
		// shared crystal menu, and false selects the GachaList_crystal_OLD row.
		bool isCard10_disable = checkEnableCard_10(gachaList);		// カード10連のチェック

		// 選択ボタンは固定で設置
		if( !isTutorial && ( bannerDataList != null ) ) {
			// Banners are skipped in tutorial. Each sits 100 below the previous, so three banners
			// land at y 220, 120 and 20 and leave work_list_height at 300.
			for (int i = 0; i < bannerDataList.Count; ++i) {
				gacha_banner_list[ gacha_banner_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_banner" ) as GameObject ) as GameObject;
				gacha_banner_list[ gacha_banner_list_index ].transform.parent        = swipe_parent.transform;
				gacha_banner_list[ gacha_banner_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );
				gacha_banner_list[ gacha_banner_list_index ].GetComponent<GachaList_banner>().Setup( gachaBannerDataTexture[i] );
				gacha_banner_list_index++;
				// 高さ調整
				work_list_height = work_list_height + this.list_height_baner;
			}
		}

		// The list is walked in data order, so row positions follow that order. An id with no
		// matching case produces no row.
		foreach( GachaData gacha in gachaList ) {
			switch( gacha.id ) {
			// 仲間ガチャ
			case(int)Consts.GACHA_ID.FRIEND:
				// The cost is recorded before the tutorial check, so it is set even when no row is
				// shown.
				EL_Singleton<GachaManager>.GetInstance().SetMateGachaCost(gacha.costFriendPoint);	// 仲間ガチャのコスト取得
				if( !isTutorial ) {
					if( m_gachaMateMenu == null ) {
						m_gachaMateMenu = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_mateCard" ) as GameObject ) as GameObject;
						m_gachaMateMenu.transform.parent        = swipe_parent.transform;
						// The extra 24 lowers the panel below the running height.
						m_gachaMateMenu.transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height - 24.0f, -1 );	// 余白値調整
						m_gachaMateMenu.GetComponent<GachaList_mate>().SetInfo( EL_Singleton<GameManager>.GetInstance().IsGachaFree() );
						work_list_height = work_list_height + this.list_height_mateMenu;
					}

					( gacha_list[ gacha_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_mate" ) as GameObject ) as GameObject ).transform.parent        = swipe_parent.transform;
					gacha_list[ gacha_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_mate_y - work_list_height, -1 );
					gacha_list[ gacha_list_index ].GetComponent<GachaList>().SetInfo( gacha, OnPressedList );
					gacha_list_index++;
					// 高さ調整
					work_list_height = work_list_height + this.list_height_mate;
				}
				break;

			// 仲間10連ガチャ
			case(int)Consts.GACHA_ID.FRIEND_10:
				EL_Singleton<GachaManager>.GetInstance().Set10LenMateGachaCost(gacha.costFriendPoint);	// 仲間ガチャのコスト取得
				if( !isTutorial ) {
					// A FRIEND_10 entry also writes the event cost. A later EVENT entry overwrites
					// it, so whichever comes last in the list wins.
					EL_Singleton<GachaManager>.GetInstance().SetEventGachaCost(gacha.costCrystal);		// 水晶ガチャのコスト取得

					if( m_gachaMateMenu == null ) {
						m_gachaMateMenu = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_mateCard" ) as GameObject ) as GameObject;
						m_gachaMateMenu.transform.parent        = swipe_parent.transform;
						m_gachaMateMenu.transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height - 24.0f, -1 );	// 余白値調整
						m_gachaMateMenu.GetComponent<GachaList_mate>().SetInfo( EL_Singleton<GameManager>.GetInstance().IsGachaFree() );
						work_list_height = work_list_height + this.list_height_mateMenu;

					}
					( gacha_list[ gacha_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_mate10Len" ) as GameObject ) as GameObject ).transform.parent        = swipe_parent.transform;
					// The ten-draw row sits 20 lower than a single mate row at the same running
					// height.
					gacha_list[ gacha_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_mate_y - work_list_height - 20.0f, -1 );

					gacha_list[ gacha_list_index ].GetComponent<GachaList>().SetInfo( gacha, OnPressedList );
					// Resizes the shared mate panel once a ten-draw row is present.
					m_gachaMateMenu.GetComponent<GachaList_mate>().Set10LenSize();
					gacha_list_index++;
					// 高さ調整
					work_list_height = work_list_height + this.list_height_mate_10;
				}
				break;

			// 水晶ガチャ(1箱)
			case(int)Consts.GACHA_ID.CRYSTAL:			// 従来水晶ガチャ
			// Both ids are laid out the same way.
			case(int)Consts.GACHA_ID.CRYSTAL_RETRY:		// 有償水晶ガチャで強制再開
				EL_Singleton<GachaManager>.GetInstance().SetRareGachaCost(gacha.costCrystal);		// 水晶ガチャのコスト取得
				
				// バージョンによって異なる描画差が出るので変更
				if( isCard10_disable == false ) {
					// The old layout has no shared header and no icon, and it advances the height
					// by 352 in one step.
					gacha_list[ gacha_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_crystal_OLD" ) as GameObject ) as GameObject;
					gacha_list[ gacha_list_index ].transform.parent        = swipe_parent.transform;
					gacha_list[ gacha_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );

					// 共通項目：リストの情報をセットし、各プレハブクラスに特別な情報を渡す
					gacha_list[ gacha_list_index ].GetComponent<GachaList>().SetInfo( gacha, OnPressedList );
					// リスト数を加算
					gacha_list_index++;
					// 高さ調整
					work_list_height = work_list_height + this.list_height_crystalCard_old;

				}
				else {
					// In the new layout, the first crystal entry creates the shared crystal menu
					// and adds 353 before its row is placed.
					if( m_gachaCrystalMenu == null ) {
						m_gachaCrystalMenu = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_crystalCard" ) as GameObject ) as GameObject;
						m_gachaCrystalMenu.transform.parent        = swipe_parent.transform;
						m_gachaCrystalMenu.transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );
						m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Initialize (GachaCardReplace.GachaType.CRYSTAL);
						work_list_height = work_list_height + this.list_height_crystalMenu;
					}
					gacha_list[ gacha_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_crystal" ) as GameObject ) as GameObject;
					gacha_list[ gacha_list_index ].transform.parent        = swipe_parent.transform;
					gacha_list[ gacha_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );

					// 共通項目：リストの情報をセットし、各プレハブクラスに特別な情報を渡す
					gacha_list[ gacha_list_index ].GetComponent<GachaList>().SetInfo( gacha, OnPressedList );
					// Assumes the icon texture array has an entry for every icon-bearing row up to
					// this point.
					gacha_list[ gacha_list_index ].GetComponent<GachaList_Icon>().SetIconTexture( EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[ icon_index ] );

					// 仲間ガチャ「ポインタ指定」
					if( ( gacha.id == 5 ) && !isTutorial ) {
						gacha_list[ gacha_list_index ].GetComponent<GachaList_crystal>().obj_button_header.SetActiveRecursively(true);
					}
					icon_index++;
					// リスト数を加算
					gacha_list_index++;
					// 高さ調整
					work_list_height = work_list_height + this.list_height_crystal;
				}
				break;

			// 水晶ガチャ(10連限定箱)
			case(int)Consts.GACHA_ID.CARD_10:
			case(int)Consts.GACHA_ID.CARD_10_RETRY:		// 有償カード10連で強制再開
				EL_Singleton<GachaManager>.GetInstance().Set10LenGachaCost(gacha.costCrystal);		// 水晶ガチャのコスト取得

				// 10連箱のみ、決して先行ロードされず、必ず作られるプレハブ
				if( m_gachaCrystalMenu == null ) {
					m_gachaCrystalMenu = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_crystalCard" ) as GameObject ) as GameObject;
					m_gachaCrystalMenu.transform.parent        = swipe_parent.transform;
					m_gachaCrystalMenu.transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );
					m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Initialize (GachaCardReplace.GachaType.CRYSTAL);
					work_list_height = work_list_height + this.list_height_crystalMenu;
				}
				gacha_list[ gacha_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_10card" ) as GameObject ) as GameObject;
				gacha_list[ gacha_list_index ].transform.parent        = swipe_parent.transform;
				gacha_list[ gacha_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );

				// 共通項目：リストの情報をセットし、各プレハブクラスに特別な情報を渡す
				gacha_list[ gacha_list_index ].GetComponent<GachaList>().SetInfo( gacha, OnPressedList );
				gacha_list[ gacha_list_index ].GetComponent<GachaList_Icon>().SetIconTexture( EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[ icon_index ] );
				// 仲間ガチャ「ポインタ指定」
				if( gacha.isDiscount ) {	// Discount
					// The discount icon is looked up by the row slot, gacha_list_index, not by
					// icon_index.
					Texture2D icon = EL_Singleton<GameManager>.GetInstance().GetGachaDiscountIconTexture( (gacha_list_index) );
					m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Set10RenDiscountInfo( icon , gacha.isDiscount );
				}
				else if( (gacha.id == 6) && !isTutorial ) {		// Try
					gacha_list[ gacha_list_index ].GetComponent<GachaList_10Card>().obj_button_header.SetActiveRecursively(true);
				}
				icon_index++;

				// リスト数を加算
				gacha_list_index++;
				// 高さ調整
				work_list_height = work_list_height + this.list_height_card10;
				break;

			// イベント紐づけガチャ
			case(int)Consts.GACHA_ID.EVENT:
			case(int)Consts.GACHA_ID.EVENT_RETRY:		// 有償イベントガチャで強制再開
				EL_Singleton<GachaManager>.GetInstance().SetEventGachaCost(gacha.costCrystal);		// ユーザデータからそれ専用のコストを取得する
				// 追加項目：バナーテクスチャの設定
				if( m_gachaEventMenu == null ) {
					// BackGround
					m_gachaEventMenu = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_eventCard" ) as GameObject ) as GameObject;
					m_gachaEventMenu.transform.parent        = swipe_parent.transform;
					// The event background is lowered by the same 24 margin as the mate panel.
					m_gachaEventMenu.transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height - 24.0f, -1 );	// 余白値調整
					m_gachaEventMenu.GetComponent<GachaCardReplace>().Initialize (GachaCardReplace.GachaType.EVENT);
					work_list_height = work_list_height + this.list_height_eventMenu;
				}
				gacha_list[ gacha_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_event" ) as GameObject ) as GameObject;
				gacha_list[ gacha_list_index ].transform.parent        = swipe_parent.transform;
				gacha_list[ gacha_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );

				// 共通項目：リストの情報をセットし、各プレハブクラスに特別な情報を渡す
				gacha_list[ gacha_list_index ].GetComponent<GachaList>().SetInfo( gacha, OnPressedList );
				gacha_list[ gacha_list_index ].GetComponent<GachaList_Icon>().SetIconTexture( EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[ icon_index ] );
				
				// 仲間ガチャ「ポインタ指定」
				if( ( gacha.id == 8 ) && !isTutorial ) {
					gacha_list[ gacha_list_index ].GetComponent<GachaList_event>().obj_button_header.SetActiveRecursively(true);
				}
				// Each event row grows the shared event background by 104, matching the
				// list_height_crystal advance below.
				m_gachaEventMenu.GetComponent<GachaCardReplace>().AddHeightBG( 104.0f );
				icon_index++;
				// リスト数を加算
				gacha_list_index++;
				// 高さ調整
				work_list_height = work_list_height + list_height_crystal;
				break;

			// イベント紐づけガチャ(10連限定箱)
			case(int)Consts.GACHA_ID.EVENT_10:
				EL_Singleton<GachaManager>.GetInstance().SetEvent10LenGachaCost(gacha.costCrystal);		// ユーザデータからそれ専用のコストを取得する

				if( m_gachaEventMenu == null ) {
					// BackGround
					m_gachaEventMenu = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_eventCard" ) as GameObject ) as GameObject;
					m_gachaEventMenu.transform.parent        = swipe_parent.transform;
					m_gachaEventMenu.transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height - 24.0f, -1 );	// 余白値調整
					m_gachaEventMenu.GetComponent<GachaCardReplace>().Initialize (GachaCardReplace.GachaType.EVENT);
					work_list_height = work_list_height + this.list_height_eventMenu;
				}
				gacha_list[ gacha_list_index ] = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_event10Len" ) as GameObject ) as GameObject;
				gacha_list[ gacha_list_index ].transform.parent        = swipe_parent.transform;
				gacha_list[ gacha_list_index ].transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );

				// 共通項目：リストの情報をセットし、各プレハブクラスに特別な情報を渡す
				gacha_list[ gacha_list_index ].GetComponent<GachaList>().SetInfo( gacha, OnPressedList );
				gacha_list[ gacha_list_index ].GetComponent<GachaList_Icon>().SetIconTexture( EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[ icon_index ] );
				// 仲間ガチャ「ポインタ指定」
				if( gacha.isDiscount ) {	// Discount
					Texture2D icon = EL_Singleton<GameManager>.GetInstance().GetGachaDiscountIconTexture( (gacha_list_index) );
					m_gachaEventMenu.GetComponent<GachaCardReplace>().Set10RenDiscountInfo( icon , gacha.isDiscount );
				}
				// 仲間ガチャ「ポインタ指定」
				else if( ( gacha.id == 10 ) && !isTutorial ) {
					gacha_list[ gacha_list_index ].GetComponent<GachaList_event10Len>().obj_button_header.SetActiveRecursively(true);
				}
				// The background grows by 104 here as well, although the running height advances
				// by only list_height_card10, which is 64.
				m_gachaEventMenu.GetComponent<GachaCardReplace>().AddHeightBG( 104.0f );
				icon_index++;
				// リスト数を加算
				gacha_list_index++;
				// 高さ調整
				work_list_height = work_list_height + this.list_height_card10;
				break;

			}
		}

		// 確率表示ボタン生産
		work_list_height = work_list_height + 32.0f;
		m_gachaAgreement = Instantiate( Resources.Load( "Prefabs/Gacha/GachaList_agreement" ) as GameObject ) as GameObject;
		m_gachaAgreement.transform.parent        = swipe_parent.transform;
		m_gachaAgreement.transform.localPosition = new Vector3( 0.0f, this.list_default_y - work_list_height, -1 );
		// 高さ調整
		work_list_height = work_list_height + this.list_height_agreement;


		//====================================
		// スワイプコントローラへスワイプ範囲を渡す
		EX2D_SwipeController.SetSwipeInfo( new EX2D_SwipeController.SwipeInfo(){
			target    = swipe_parent,
			pos_max   = new Vector2(  0, Mathf.Max( 0.0f, ( work_list_height + this.swipe_max_y_offset ) ) ),
			pos_min   = new Vector2(  0, Mathf.Min( 0.0f, ( work_list_height + this.swipe_max_y_offset ) ) ),
		} );

		// ショップ遷移から来ていたら、ショップに遷移する
		if (EL_Singleton<GameManager>.GetInstance().GachaOnShop == true) {
			// The flag is cleared before the shop opens, so the shop opens once per request.
			EL_Singleton<GameManager>.GetInstance().GachaOnShop = false;

			// The shop container is placed under the GUI manager at z -450, in front of the list
			// rows at z -1.
			GameObject container = Instantiate( Resources.Load("Prefabs/Shop/ShopContainer") ) as GameObject;
			container.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
			container.transform.localPosition = new Vector3( 0, 0, -450.0f );

			// CloseCompleteは積んだりしない
			EL_Singleton< ShopManager >.GetInstance().Init( delegate(){} );
		}
	}


	//
	// 毎フレーム更新
	//
	void Update()
	{

	}

	/// <summary>
	/// ガチャリストをチェック
	/// </summary>
	/// <returns></returns>
	private bool checkEnableCard_10( ArrayList gachaList ) {
		// Returns on the first match. An empty list gives false.
		foreach( GachaData data in gachaList ) {
			if( ( data.id == 3 ) || ( data.id == 6 ) ) {				// Event クリスタル
				return true;
			}
		}
		return false;
	}

	//====================================
	// リスト選択した際
	//
	void OnPressedList( Consts.GACHA_ID id, string subId )
	{
		// Ignores presses while a draw is running.
		if( state != STATE.MAIN ) return;		// ボタンが無効で終了
		// GachaManager can also veto presses through canPressButton.
		if( !EL_Singleton<GachaManager>.GetInstance().canPressButton ) return;

		// プレイ中
		state = STATE.PLAY;
		bool isTutorial = EL_Singleton< GachaManager >.GetInstance().IsTutorial();
		// Passes the current tutorial flag and false as the final argument, unlike the resume
		// path.
		EL_Singleton< GachaManager >.GetInstance().Play( id, subId, EL_Singleton<GameManager>.GetInstance().IsGachaFree(), isTutorial, OnPlayComplete, false );
	}
	
	//====================================
	// ガチャ演出終了時に呼ばれるハンドラ
	//
	void OnPlayComplete( int result )
	{
		// A positive result goes to the RESULT scene if a retry is pending, and otherwise to the
		// EVENT scene. In both cases state stays PLAY.
		if (result > 0) {
			if (CheckRegisterAction.IsGachaRetry_us() == true) {
				EL_Singleton< GachaManager >.GetInstance().ChangeScene( GachaManager.SCENE.RESULT, false );
			} else {
				EL_Singleton< GachaManager >.GetInstance().ChangeScene( GachaManager.SCENE.EVENT, false );
			}
		} else {
			// 演出失敗した場合
			state = STATE.MAIN;
		}
	}
}
