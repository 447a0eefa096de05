/*
 * Holds debug flags that the debug menus read and write, and each frame drives auto-play and
 * watches for a hidden tap gesture. While isAutoPlaying is set, Update calls FuncAutoNextStep,
 * which either picks the strongest quiz genre or answers correctly, depending on the quiz state.
 * With no menu open, eight consecutive clicks in the bottom-left 40 by 40 pixel corner add a
 * DebugMenuTop component, whose windows then run on this object.
 */
using UnityEngine;

/// <summary>
/// デバッグマネージャ
/// 
/// </summary>
public class DebugManager : EL_Singleton<DebugManager>
{
    /// <summary>
    /// オートプレイ？
    /// </summary>
    public bool isAutoPlaying;
    public bool isIgnoreCheatCheck;

	/// <summary>
	/// クエスト待機中か？
	/// </summary>
	public bool m_isQuestWait;

	// メモリ表示
	public bool isMemoryPrint;

	/// <returns><c>true</c>, if menu on was ised, <c>false</c> otherwise.</returns>
	public bool IsMenuOn()
	{
		// root reads as null again once its window component is destroyed, through Unity's
		// overloaded null comparison.
		return root != null;
	}

	public void OpenDebugMenu()
	{
		if(root == null)
		{
			root = gameObject.AddComponent<DebugMenuTop>();
		}
	}

	protected override void Initialize()
	{
	}

	/// <summary>
	/// メインロジック
	/// </summary>
	public void FuncAutoNextStep()
    {
		if(GameManager.GetInstance() == null){
			return ;
		}

        switch (GameManager.GetInstance().GetCurrentScene())
		{
		case GameManager.SceneState.QUEST:
            if (GameManager.GetInstance().IsTournament())
            {
                // トーナメント
                if (QuestManager.GetInstance().state == 10)
                {
                }
			}
			break;
		case GameManager.SceneState.BATTLE:
			switch (QuizManager.GetInstance().state)
			{
			case QuizManager.State.GenreSelect:
				// ジャンル選択
				{
					// 各ジャンルの攻撃力を呼ぶ
					int[] attr = new int[4];
					for (int i = 0; i < 4; i++)
					{
						attr[i] = QuizManager.GetInstance().GetGenreAttr(i);
					}
					int[] attack = new int[4];
					for (int i = 0; i < 4; i++)
					{
						attack[i] = DeckManager.GetInstance().GetAttackPower(attr[i]);
					}
					Debug.Log(string.Format("Damage: {0}, {1}, {2}, {3}", attack[0], attack[1], attack[2], attack[3]));

					int select_genre = 0;
					// The strict comparison keeps the first genre on ties: attacks 3, 7, 7, 2
					// select genre 1.
					int attack_max = attack[0];
					for (int i = 1; i < 4; i++)
					{
						if (attack_max < attack[i])
						{
							select_genre = i;
							attack_max = attack[select_genre];
						}
					}
					// 全部0ならランダム
					if (attack_max == 0)
					{
						// The integer Range excludes its upper bound, giving 0 to 3.
						select_genre = Random.Range(0, 4);
					}
					Debug.Log("Auto Select Genre : " + select_genre.ToString());

					// ジャンル決定
					QuizManager.GetInstance().DecideGenre(select_genre);
				}
				break;
			case QuizManager.State.Quiz:
				// クイズ正解action
				QuizManager.GetInstance().Correct();
				break;
			}
			break;
		case GameManager.SceneState.GUILD_MAIN:
			break;
		case GameManager.SceneState.TITLE_MAIN:
			break;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		if(isAutoPlaying == true)
		{
			FuncAutoNextStep ();
		}

		if (root == null)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (Input.mousePosition.x < 40 && Input.mousePosition.y < 40)
				{
					touch_count++;
				}
				else
				{
					// Any click outside the corner restarts the count.
					touch_count = 0;
				}

				if (touch_count == 8)
				{
					OpenDebugMenu();
				}
			}
		}
	}

	private void OnGUI()
	{
		if(isMemoryPrint == true)
		{
			// Heap size is in bytes and integer-divided down to whole MiB; systemMemorySize is
			// already in megabytes.
			GUILayout.Label (string.Format("{0}MB / {1}MB",  UnityEngine.Profiler.usedHeapSize / ( 1024 * 1024 ), SystemInfo.systemMemorySize));
		}
	}


	DebugMenuBase root;
	int touch_count;
}
