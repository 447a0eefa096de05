/*
 * Holds build-wide static settings. The static constructor calls init on first use of the class,
 * after the field initializers have run. With release true, init overwrites SAVE_VERSION from "0"
 * to "9999", turns analytics on and logging off, and resets LanguageIndex to 0.
 */
using UnityEngine;

public static class Property
{
	//---------------------------------------------------------------------------------------------
	// Defines
	public const int MAX_BUNDLES			= 4;

	
	//---------------------------------------------------------------------------------------------
	public static bool		release				= true;
	public static int		BundleIndex			= 0;	// バンドルはenの為0
	public static int		LanguageIndex		= 0;
	public static string	SAVE_VERSION		= "0";	// セーブ時のバージョン対策。SystemSaveSaveManagerにて。
	public static bool		analytics			= true;
	public static bool		logging				= false;
	public static string	logfile				= "quiz.log";
	
	// 様々なバージョンを調整しなければならないのでクラスで管理する・・・
	
	// BundleIdentifier
	public static string		BundleIdentifier	= "jp.brarovik.enquizwiz";
	
	// 対応言語リスト
	public static SystemLanguage[]		supportLanguages = {
		SystemLanguage.Japanese,
		SystemLanguage.English,
		SystemLanguage.Korean,
		SystemLanguage.Chinese
	};
	
	// 拡張子一覧
	public static string[]			extendIdentifiers	= {
		"jp.brarovik.quizwiz",
		"jp.brarovik.enquiz",
		"jp.brarovik.krquiz",
		"jp.brarovik.cnquiz"
	};
	
	//---------------------------------------------------------------------------------------------
	// Constructor
	// この方法がいいかはわからないけど、とりあえずこの方法で
	static Property()
	{
		init();
	}
	/// <summary>
	/// It is public, so it can be run again after release changes. With release false it changes
	/// nothing, and earlier values stay.
	/// </summary>
	public static void init()
	{		
		// 公開バージョンの場合
		if( release )
		{
			SAVE_VERSION	= "9999";
			analytics		= true;
			logging			= false;
			
			setLanguage();
		}
	}
	
	//---------------------------------------------------------------------------------------------
	// 言語
	private static void setLanguage()
	{
		// リリース時、Language は今はEnglishしかない様子
		LanguageIndex = 0;
	}
}
