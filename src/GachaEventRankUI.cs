/*
 * Shows a rarity badge for one result: Awake hides the badge root, and OpenRarity stops its
 * animations, ignores rarities below A, stores the rarity and starts a coroutine that reveals the
 * root, plays its animations and logo sound, and switches on only the child matching the rarity.
 */
using UnityEngine;
using System.Collections;

public class GachaEventRankUI : MonoBehaviour
{

    [SerializeField]
    private GameObject obj_rarity;       	//超激レアゲットテクスチャ
    [SerializeField]
    private GameObject obj_rarity_B;        //ツボ演出
    [SerializeField]
    private GameObject obj_rarity_BPlus;    //丸演出
    [SerializeField]
    private GameObject obj_rarity_A;        //盾演出
	[SerializeField]
	private GameObject obj_rarity_APlus;    //盾演出
	[SerializeField]
    private GameObject obj_rarity_S;        //指輪演出
	[SerializeField]
	private GameObject obj_rarity_SPlus;    //指輪演出
	[SerializeField]
    private GameObject obj_rarity_SS;    //レア演出

    /// <summary>
    /// Stored by OpenRarity for the coroutine, which receives only the delay.
    /// </summary>
    private Consts.RARITY m_rarity;

    // Use this for initialization
    void Awake()
    {
        Utils.DeactivateChildren(obj_rarity, false);
    }

    // Use this for initialization
    void Start()
    {

    }

    public void OpenRarity(Consts.RARITY rarity)
    {
        Utils.AnimationPlayAll(obj_rarity, false);

        if (rarity < Consts.RARITY.A)
        {
            return;
        }

        m_rarity = rarity;
        // Started by name with a zero delay, so the reveal runs in the coroutine rather than
        // inline.
        StartCoroutine("OnRarityDelayComplete", 0.0f);
    }

    public void CloseRarity()
    {
        // Destroys this whole UI object, not just the badge.
        Destroy(this.gameObject);
    }

    IEnumerator OnRarityDelayComplete(float time)
    {
        yield return new WaitForSeconds(time);

        //演出開始
        Utils.DeactivateChildren(obj_rarity, true);

        Utils.AnimationPlayAll(obj_rarity, true);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GachaLogo);

        Utils.DeactivateChildren(obj_rarity_B,      m_rarity == Consts.RARITY.B);
        Utils.DeactivateChildren(obj_rarity_BPlus,  m_rarity == Consts.RARITY.B_PLUS);
        Utils.DeactivateChildren(obj_rarity_A,      m_rarity == Consts.RARITY.A);
		Utils.DeactivateChildren(obj_rarity_APlus,  m_rarity == Consts.RARITY.A_PLUS);
		Utils.DeactivateChildren(obj_rarity_S,      m_rarity == Consts.RARITY.S);
		Utils.DeactivateChildren(obj_rarity_SPlus,  m_rarity == Consts.RARITY.S_PLUS);
		// SS uses >=, so SS and any rarity ranked above it share the SS effect.
		Utils.DeactivateChildren(obj_rarity_SS,     m_rarity >= Consts.RARITY.SS);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
