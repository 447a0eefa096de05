/*
 * Error.Code lists the game's integer result codes. NONE is zero and every other member is
 * negative.
 */
namespace Game
{
	//======================================================================
	//		エラーコード
	//======================================================================
	public class Error
	{
		public enum Code
		{
			/// <summary>
			/// Because all failures are negative, comparing a code with zero separates success from
			/// failure.
			/// </summary>
			NONE = 0,

			/// <summary>
			/// Data and image download failures run consecutively from -1112 to -1121. The
			/// cheat-detection codes run from -2101 to -2107.
			/// </summary>
			INVALID_REWARD_DATA = -1112,	// 報酬データが不正

			DUNGEON_DATA_RECV_FAILED			= -1113,	// ダンジョンデータ受信失敗
			IMAGE_RECV_FAILED_BY_ARRAY			= -1114,	// 画像ダウンロード失敗(byte配列受取)
			IMAGE_RECV_FAILED_BY_PATH			= -1115,	// 画像ダウンロード失敗(PATH受取)
			IMAGE_RECV_FAILED_BY_OBJECT			= -1116,	// 画像ダウンロード失敗(獲得オブジェクト受取)
			INVALID_OPERATION_SHUFFLEMENU		= -1117,	// 無効な操作であることを指定
			IMAGE_RECV_FAILED_BY_PATH_SUCCESSIVELY	= -1118,// 画像ダウンロード失敗(PATH受取[再生])

			IMAGE_RECV_FAILED_NOT_FOUND			= -1119,	// 画像ダウンロード失敗(ファイルなし)
			IMAGE_RECV_FAILED_NULL_PATH			= -1120,	// 画像ダウンロード失敗(メモリが取得できない)
			IMAGE_CACHE_FAILED					= -1121,	// 画像キャッシュ失敗

			// 不正行為があった場合
			CHEAT_ROOTED					= -2101,    // ルート化
			CHEAT_JAILBROKEN				= -2102,    // ジェイルブレイク
			CHEAT_ON_BLUESTACKS				= -2103,    // ブルースタックス
			CHEAT_HAS_SUPERUSER				= -2104,    // SuperUser.apkあり
			CHEAT_HAS_DEVICEFAKER			= -2105,    // DeviceFaker.apkあり.
			CHEAT_HAS_MEMSPECTOR			= -2106,    // Memspector.apkあり
			CHEAT_HAS_GAMECIH				= -2107,    // gameCIH.apkあり

			/// <summary>
			/// The server result and network status codes are mostly multiples of ten thousand.
			/// NULL_EXCEPTION at -50001 sits right beside SYSTEMERROR. Members are not declared in
			/// numeric order, so code that works with ranges must check the values themselves.
			/// </summary>
			RESULT_DATAERROR						= -20000,	// リザルトデータエラー(F-CODE200系エラー)
			RESULT_SERVERERROR						= -10000,	// リザルトデータエラー(F-CODE300系エラー)
			NETWORKREQUESTSTATUS_SYSTEMERROR		= -50000,	// ネットワークリクエストステータス(システムエラー)
			NETWORKREQUESTSTATUS_VERSIONERROR		= -60000,	// ネットワークリクエストステータス(バージョンエラー)
			NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR	= -70000,	// ネットワークリクエストステータス(画像なしエラー)
			NETWORKREQUESTSTATUS_DECRYPTIONERROR	= -80000,	// ネットワークリクエストステータス(復号エラー)
			NETWORKREQUESTSTATUS_TIMEOUT			= -100000,	// ネットワークリクエストステータス(ネットワークタイムアウト)
			NETWORKREQUESTSTATUS_NULL_EXCEPTION		= -50001,	// ネットワークリクエストステータス(NullExceptionエラー)
		}
	}
}
