/*
 * Shows one player's profile and lets the viewer act on it. Both Open overloads fill the same
 * labels through SetStatus. The friend overload also stores the FriendData and the three result
 * callbacks that the button handlers use later, so Open must run before any button is pressed.
 * Each button handler sends its request through FriendManager and, in the callback, updates the
 * buttons. It then forwards the server's arguments unchanged to the stored callback, whether the
 * request succeeded or not.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// プロフィールウィンドウ
/// The profile window of a friend (Prefabs/System/Profile) or of the player (ProfileSelf). On a
/// friend's profile the cheer and follow buttons go through FriendManager and report to the screen
/// that opened the window, and the message button opens the messages with that friend. On the
/// player's own profile the comment is edited with the keyboard and kept by the server. Close
/// destroys the window and calls the close handler.
/// </summary>
public class ProfileManager : EL_Singleton<ProfileManager>
{
	/// <summary>
	/// These three delegates match the callbacks FriendManager passes back, so the handlers can
	/// forward the arguments as received.
	/// </summary>
	public delegate void OnCheerDelegate(int result, int pointTotal);
	public delegate void OnFollowOnDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList);
	public delegate void OnFollowOffDelegate(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData);
	public delegate void OnCloseCompleteDelegate();

	[SerializeField]
	private SysFontText m_name;
	[SerializeField]
	private SysFontText m_level;
	[SerializeField]
	private SysFontText m_comment;
	[SerializeField]
	private SysFontText m_rankName;
	[SerializeField]
	private SysFontText m_followNum;
	[SerializeField]
	private SysFontText m_followerNum;
	[SerializeField]
	private SysFontText m_battleRecord;
	[SerializeField]
	private GameObject m_leaderCard;

	// 自分のプロフィールのみ
	[SerializeField]
	private EX2D_Button m_commentButton;

	// フレンドのプロフィールのみ
	[SerializeField]
	private GameObject m_mutual;
	[SerializeField]
	private EX2D_Button m_cheerButton;
	[SerializeField]
	private EX2D_Button m_followButton;
	[SerializeField]
	private EX2D_Button m_unfollowButton;
	[SerializeField]
	private EX2D_Button m_messageButton;

	/// <summary>
	/// Set only by the friend overload of Open. The cheer, follow and unfollow handlers pass it to
	/// FriendManager.
	/// </summary>
	private FriendData m_friendData;
	private OnCheerDelegate m_onCheer;
	private OnFollowOnDelegate m_onFollowOn;
	private OnFollowOffDelegate m_onFollowOff;
	/// <summary>
	/// Cleared after it runs, so the handler fires at most once per window.
	/// </summary>
	private OnCloseCompleteDelegate m_onCloseComplete;

	// プロフィールウィンドウ表示中
	public static bool isEnable()
	{
		// The window counts as shown whenever the singleton returns an instance.
		return GetInstance() != null;
	}

	// フレンドのプロフィール
	public void Open(FriendData friendData, Texture2D leaderTexture, UserData userData, UserStatusData userStatusData,
		ArrayList quizRecords, UserBattleRecordData battleRecord, int followingNum, bool isFollowing, bool isFollower,
		ArrayList pvnRecords, bool messagePossible, int bestGenreId,
		OnCheerDelegate onCheer, OnFollowOnDelegate onFollowOn, OnFollowOffDelegate onFollowOff, OnCloseCompleteDelegate onCloseComplete)
	{
		m_friendData = friendData;
		m_onCheer = onCheer;
		m_onFollowOn = onFollowOn;
		m_onFollowOff = onFollowOff;
		m_onCloseComplete = onCloseComplete;

		SetStatus(userStatusData, battleRecord, followingNum, leaderTexture);
		SetFollowState(isFollowing, isFollower);
		// If greetingFlag is already set, the cheer button starts disabled.
		m_cheerButton.ButtonEnable = !friendData.greetingFlag;
		// The message button is hidden unless messagePossible is true.
		m_messageButton.gameObject.SetActive(messagePossible);
	}

	// 自分のプロフィール
	public void Open(PlayersStatus player, UserDeckData leader, UserData userData, UserStatusData userStatusData,
		ArrayList quizRecords, UserBattleRecordData battleRecord, int followingNum, bool isFollowing, bool isFollower,
		ArrayList pvnRecords, bool messagePossible, int bestGenreId, OnCloseCompleteDelegate onCloseComplete)
	{
		// Only the close handler is stored. The friend-only buttons and m_friendData are left
		// untouched.
		m_onCloseComplete = onCloseComplete;

		// The leader card shows the leader deck entry's small texture.
		SetStatus(userStatusData, battleRecord, followingNum, leader.smallTexture);
	}

	public void Close()
	{
		// Unity's Destroy takes effect after the current update, so the fields below are still
		// usable while the handler runs.
		Destroy(gameObject);
		if (m_onCloseComplete != null)
		{
			m_onCloseComplete();
			// Clearing the handler makes a second Close, such as after OnPressedMessage, destroy
			// the window without calling it again.
			m_onCloseComplete = null;
		}
	}

	private void SetStatus(UserStatusData userStatusData, UserBattleRecordData battleRecord, int followingNum, Texture2D leaderTexture)
	{
		m_name.Text = userStatusData.name;
		// For example, level 12 is shown as "Lv.12".
		m_level.Text = "Lv." + userStatusData.level;
		m_comment.Text = userStatusData.appealComment;
		m_rankName.Text = userStatusData.pvnRankName;
		m_followNum.Text = followingNum.ToString();
		m_followerNum.Text = userStatusData.followerNum.ToString();
		// Shown as wins over battles: 7 wins in 10 battles reads "7/10".
		m_battleRecord.Text = battleRecord.winCount + "/" + battleRecord.battleCount;
		m_leaderCard.renderer.material.mainTexture = leaderTexture;
	}

	// フォロー中ならフォロー解除ボタン、相互なら相互マーク
	private void SetFollowState(bool isFollowing, bool isFollower)
	{
		// For example, isFollowing true and isFollower false shows only the unfollow button and
		// hides the mutual mark. Both true also shows the mark.
		m_followButton.gameObject.SetActive(!isFollowing);
		m_unfollowButton.gameObject.SetActive(isFollowing);
		m_mutual.SetActive(isFollowing && isFollower);
	}

	//---------------------------------------------------------------------------------------------
	// ボタン
	private void OnPressedCheer(EX2D_Button button)
	{
		EL_Singleton<FriendManager>.GetInstance().RequestSendGreeting(m_friendData, (int result, int pointTotal) => {
			// A positive result leaves the button disabled after a successful cheer. A result of
			// zero or below enables it again so the player can retry.
			m_cheerButton.ButtonEnable = (result <= 0);
			if (m_onCheer != null) m_onCheer(result, pointTotal);
		});
	}

	private void OnPressedFollow(EX2D_Button button)
	{
		EL_Singleton<FriendManager>.GetInstance().RequestAddFollowUser(m_friendData, (int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList) => {
			// The follow buttons change only on a positive result. The follower flag is read from
			// the first entry of the returned list.
			if (result > 0)
			{
				SetFollowState(true, ((FriendFollowStatusData)friendFollowStatusDataList[0]).isFollower);
			}
			// The opener is told about failures too, with the same arguments.
			if (m_onFollowOn != null) m_onFollowOn(result, userStatusData, friendTotalNumData, friendFollowStatusDataList);
		});
	}

	private void OnPressedUnfollow(EX2D_Button button)
	{
		EL_Singleton<FriendManager>.GetInstance().RequestDeleteFollowUser(m_friendData, (int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData) => {
			if (result > 0)
			{
				// After unfollowing, the follow button shows again and the mutual mark is hidden.
				SetFollowState(false, false);
			}
			if (m_onFollowOff != null) m_onFollowOff(result, userStatusData, friendTotalNumData);
		});
	}

	// メッセージ画面へ (FriendManager が表示中のフレンドを覚えている): そのフレンドとのメッセージを読んでから
	private void OnPressedMessage(EX2D_Button button)
	{
		// The window is closed before the request, so the close handler runs first. The callback
		// below only uses the managers, not this window.
		Close();
		// Requests the first page of messages.
		EL_Singleton<FriendManager>.GetInstance().RequestListMessage(1, (int result) => {
			// A negative result only shows the error dialog, and the scene does not change.
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, null);
				return;
			}
			EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MESSAGE_VIEW);
		});
	}

	private void OnPressedClose(EX2D_Button button)
	{
		Close();
	}

	// コメント編集 (キーボードで入力してサーバーへ)
	private void OnPressedComment(EX2D_Button button)
	{
		// Disabled so a second keyboard can't open. It is enabled again either on success or once
		// the error dialog is dismissed.
		m_commentButton.ButtonEnable = false;
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		// Parenting the keyboard to the window means destroying the window destroys the keyboard
		// too.
		obj_keyboard.transform.parent = transform;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = m_comment.Text;
		info.text_length_max = Consts.PROFILE_COMMENT_LENGTH_MAX;
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT inputResult, string comment) => {
			NetworkRequestManager.GetInstance().requestUserCommentUpdate(comment, (int result) => {
				// 失敗したらコメントはそのまま
				if (result < 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, (_result) => {
						m_commentButton.ButtonEnable = true;
					});
					return;
				}
				// On success the label and PlayersStatus.Comment are updated together, so other
				// screens see the new comment.
				m_comment.Text = comment;
				EL_Singleton<PlayersStatus>.GetInstance().Comment = comment;
				m_commentButton.ButtonEnable = true;
			});
		});
	}
}
