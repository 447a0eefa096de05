/*
 * Shows one page of the event ranking and reloads it on request. Load marks a load in progress,
 * asks GuildManager for that page of ranking data, then for its images, and finally calls
 * initializeFromGuildRank again with what GuildManager now holds. The same method is also called
 * from outside for the first page, and it clears the loading flag in both cases. The textures
 * array is read at GuildManager.TextureOffset positions: the banner, the player's icon, and one
 * icon per listed row.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 期間限定ミッションランキング画面 (Prefabs/Guild/GuildEventRanking)
/// One page of the event ranking (ten places, as GuildManager loads them) under the event banner,
/// with the player's own place. The arrows load the next or previous page, the tabs switch between
/// today's and the total ranking, back returns to the guild screen and history opens the player's
/// past results.
/// </summary>
public class GuildEvRanking : MonoBehaviour
{
	private const int PAGE_ITEM_NUM = 10;

	[SerializeField]
	private GameObject m_banner;
	[SerializeField]
	private GuildEvRankingList m_playerRank;
	[SerializeField]
	private GameObject m_listRoot;
	/// <summary>
	/// Vertical spacing between rows: row i sits at y = -m_itemHeight * i, so with 80 the third row
	/// (i = 2) is at -160.
	/// </summary>
	[SerializeField]
	private float m_itemHeight = 80.0f;
	[SerializeField]
	private SysFontText m_pageText;

	private List<GuildEvRankingList> m_rankObjList = new List<GuildEvRankingList>();
	private GuildManager.RankingType m_type = GuildManager.RankingType.DAILY;
	private int m_page = 1;
	/// <summary>
	/// Until initializeFromGuildRank computes the real count this stays 1, so an arrow press before
	/// then asks for page 2 or 0 and is rejected in Load.
	/// </summary>
	private int m_maxPage = 1;
	/// <summary>
	/// True from Load until initializeFromGuildRank runs again; it blocks further loads as well as
	/// the history and back buttons.
	/// </summary>
	private bool m_isLoading;

	public void initializeFromGuildRank(PvnEventRankInfoData rankInfo, PvnEventRankData myRankData, List<PvnEventRankData> rankList, Texture2D[] textures)
	{
		m_banner.renderer.material.mainTexture = textures[(int)GuildManager.TextureOffset.IMG_BANNER];
		m_playerRank.setPlayerData(myRankData.lv, myRankData.pvnRankName, myRankData.pvnEventPoint, myRankData.rankOrder,
			textures[(int)GuildManager.TextureOffset.ICON_PLAYER], myRankData.leaderCardAttr, myRankData.leaderCardRarity);

		// The previous page's rows are destroyed first, so a reload replaces the list rather than
		// stacking new rows under the old ones.
		foreach (GuildEvRankingList obj in m_rankObjList)
		{
			Destroy(obj.gameObject);
		}
		m_rankObjList.Clear();

		// 右から順に出す
		for (int i = 0; i < rankList.Count; i++)
		{
			PvnEventRankData data = rankList[i];
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEvRankingList"));
			obj.transform.parent = m_listRoot.transform;
			obj.transform.localPosition = new Vector3(GuildEvRankingList.BASE_POS_X, -m_itemHeight * i, -1.0f);
			obj.transform.localScale = Vector3.one;
			GuildEvRankingList rankObj = obj.GetComponent<GuildEvRankingList>();
			// Row i takes the icon at ICON_ENEMY + i, so the texture array must hold one icon per
			// row, in the order of rankList. The last argument marks the player's own row by
			// matching user ids.
			rankObj.setData(data.name, data.lv, data.pvnRankName, data.pvnEventPoint, data.rankOrder,
				textures[(int)GuildManager.TextureOffset.ICON_ENEMY + i], data.leaderCardAttr, data.leaderCardRarity,
				data.userId == myRankData.userId);
			rankObj.appear(null);
			m_rankObjList.Add(rankObj);
		}

		// Ceiling division into pages of ten: 25 entries give (25 + 9) / 10 = 3 pages, and 0
		// entries give 0, which is raised to 1.
		m_maxPage = Mathf.Max(1, (rankInfo.entryCount + PAGE_ITEM_NUM - 1) / PAGE_ITEM_NUM);
		m_pageText.Text = m_page + "/" + m_maxPage;
		m_isLoading = false;
	}

	// ランキングと画像を読み直して表示する
	private void Load(GuildManager.RankingType type, int page)
	{
		// Out-of-range pages are ignored, so the right arrow on the last page and the left arrow
		// on page 1 do nothing.
		if (m_isLoading || page < 1 || page > m_maxPage)
		{
			return;
		}
		m_isLoading = true;
		m_type = type;
		// The type and page are stored before the request so that the arrows and the page text
		// built later use the page being loaded.
		m_page = page;

		GuildManager guild = GuildManager.GetInstance();
		// Images are requested only after the ranking data has arrived, and the view is rebuilt
		// only after both have finished.
		guild.loadRankingData(type, page, () => {
			guild.loadRankingImg(() => {
				initializeFromGuildRank(guild.getRankInfo(), guild.getMyRankData(), guild.getRankDataList(), guild.getTexList());
			});
		});
	}

	//---------------------------------------------------------------------------------------------
	// ボタン
	private void OnPressedArrowR(EX2D_Button button)
	{
		Load(m_type, m_page + 1);
	}

	private void OnPressedArrowL(EX2D_Button button)
	{
		Load(m_type, m_page - 1);
	}

	private void OnPressedDaily(EX2D_Button button)
	{
		Load(GuildManager.RankingType.DAILY, 1);
	}

	private void OnPressedTotal(EX2D_Button button)
	{
		Load(GuildManager.RankingType.TOTAL, 1);
	}

	private void OnPressedHistory(EX2D_Button button)
	{
		if (!m_isLoading)
		{
			GuildManager.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_HISTORY, false);
		}
	}

	private void OnPressedBack(EX2D_Button button)
	{
		if (!m_isLoading)
		{
			// The rank data is released before leaving for the guild main screen.
			GuildManager.GetInstance().releaseRankData();
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}
	}
}
