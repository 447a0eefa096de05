/*
 * Holds build identifiers as compile-time string constants, with one tag each for Android and iOS
 * builds.
 */
using UnityEngine;

public class BuildVersion : MonoBehaviour
{
	// ビルドバージョンの情報を一元管理しておく場所

	public const string VERSION_NAME = "";
	public const string SERIAL_CODE = "YOUR_SERIAL_CODE";
	public const string ANDROID_TAG = "QUIZUS_2014_12_10_1_5_5_VC59";
	public const string IOS_TAG = "QUIZUS_1_5_6_BC_61_2014_12_18";
}
