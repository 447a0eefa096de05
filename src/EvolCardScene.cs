/*
 * Runs card evolution as a chain of asynchronous steps. Enter loads card info and opens the
 * window. RequestMaterialCardInfoAndBaseMiddleImage builds the material list from the base card
 * and downloads its images. RequestEvol then sends the base card and the owned materials found
 * earlier, so it depends on that earlier call. On success, local card data, decks and the user
 * status are refreshed, and the result images are fetched before the animation starts. Each
 * network step shows a retry dialog: YES repeats the step and NO moves to the fatal scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//====================================================================================
// 進化
//====================================================================================
public class EvolCardScene : EL_Singleton<EvolCardScene>
{
    #region 1. ウィンドウ

    #region 保持

    private EvolCardWindow m_window;
    private Action m_onExit;
    /// <summary>
    /// One entry per required material, whether or not the player owns one. Its textures are filled
    /// by index after download.
    /// </summary>
    MaterialCardInfo[] m_materialInfos = new MaterialCardInfo[]{};
    /// <summary>
    /// Only the owned cards found for the materials. RequestEvol sends exactly these.
    /// </summary>
    EditCardInfo[] m_usableMaterialCardInfo = new EditCardInfo[]{};

    #endregion

    private EditCardManager Manager
    {
        get { return EL_Singleton<EditCardManager>.GetInstance(); }
    }

    protected override void Initialize() { }

    #region public

    public void Refresh()
    {
        m_window.Refresh();
    }

    //====================================================================================
    // ウィンドウ表示
    //====================================================================================
    public void Enter(Action onExit)
    {
        m_onExit = onExit;

        Manager.RequestCardInfo(() =>
        {
            SetupWindow();
            EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
            Manager.DestoryCategoryWindow();
            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
        });
    }

    //====================================================================================
    // ウィンドウ閉じる
    //====================================================================================
    public void Exit()
    {
        // The window object is destroyed and the reference cleared before the caller's exit action
        // runs.
        Destroy(m_window.gameObject);
        m_window = null;
        m_onExit();
    }

    #endregion 

    private void SetupWindow()
    {
        m_window = (Instantiate(Resources.Load("Prefabs/EditCard/Evol/EvolCardWindow")) as GameObject).GetComponent<EvolCardWindow>();
        m_window.transform.parent = Manager.transform;
        m_window.transform.localPosition = new Vector3(0f, 0f, -100f);
        // Exit is handed to the window as its close action.
        m_window.Initialize(Exit);
    }

    #endregion

    #region 2. メイン処理

    #region public

    public int GetEvolCost(EditCardInfo info)
    {
        if (info == null)
            return 0;
        return info.evolMoney;
    }

    public bool IsPayableEvolMoneyCost(EditCardInfo info)
    {
        // No card counts as affordable. Otherwise the card's evolMoney must not exceed the
        // player's money.
        if (info == null)
            return true;
        return GetEvolCost(info) <= EL_Singleton<PlayersStatus>.GetInstance().Money;
    }

    public bool HasAllMaterial(EditCardInfo baseInfo)
    {
        // Compares how many materials are consumable with how many material ids are nonzero. For
        // example, evolSozai {101, 205, 0} needs 2, so two consumable materials make this true.
        return m_materialInfos.Where(mi => mi.IsConsumable).Count() == baseInfo.evolSozai.Where(id => id != 0).Count();
    }

    public bool IsEvolable()
    {
        return m_window.IsEvolable();
    }

    public bool IsBaseCard(EditCardInfo cardInfo)
    {
        return m_window.IsBaseCard(cardInfo);
    }

    #endregion

    #region 2-1.素材カードの情報を取得

    //====================================================================================
    // 素材カードの情報を取得
    //====================================================================================
    private Action<EditCardInfo, MaterialCardInfo[]> m_onCompleteDownloadMaterialData;

    public void RequestMaterialCardInfoAndBaseMiddleImage(EditCardInfo baseCardInfo, Action<EditCardInfo, MaterialCardInfo[]> onComplete)
    {
        m_onCompleteDownloadMaterialData = onComplete;
        // The base card is stored so the retry path and the completion step can reuse it.
        m_baseInfoBuff = baseCardInfo;

        //進化素材カードの数
        var sozaiCount = baseCardInfo.evolSozai.Where(id => id > 0).Count();

        //素材画像を持ってくる
        var sozaiImagePathArray = new List<string>();
        var sozaiToEditInfoArray = new List<EditCardInfo>();
        var sozaiDatas = new List<MaterialCardInfo>();
        // Reads only the first sozaiCount entries of the parallel evolSozai, evolSozaiName,
        // evolSozaiAttr and evolSozaiRarity arrays.
        for (int i = 0; i < sozaiCount; i++)
        {
            int sozaiCardId = baseCardInfo.evolSozai[i];
            string sozaiCardName = baseCardInfo.evolSozaiName[i];
            var sozaiCardInfo = new MaterialCardInfo(sozaiCardId, sozaiCardName, baseCardInfo.evolSozaiAttr[i], baseCardInfo.evolSozaiRarity[i]);

            sozaiImagePathArray.Add(Cards.GetImagePath(sozaiCardName));
            sozaiDatas.Add(sozaiCardInfo);

            var foundCard = EL_Singleton<EditCardManager>.GetInstance().FindInfoByCardIDForEvol(sozaiCardId);
            // A material the player does not own keeps its entry for display, but gets no
            // RealCardInfo and is not added to the usable list.
            if (foundCard == null)
                continue;

            // Found cards are marked selected and cannot be set as favourites.
            foundCard.IsSelected = true;
            foundCard.IsSettableFavorite = false;
            sozaiCardInfo.RealCardInfo = foundCard;
            sozaiCardInfo.HasCount = EL_Singleton<EditCardManager>.GetInstance().GetCardCount(sozaiCardId);

            sozaiToEditInfoArray.Add(foundCard);
        }
        m_materialInfos = sozaiDatas.ToArray();
        m_usableMaterialCardInfo = sozaiToEditInfoArray.ToArray();

        // Image paths are added in the same order as sozaiDatas, so texture i belongs to material
        // i.
        NetworkRequestManager.GetInstance().requestImagesByPath(sozaiImagePathArray, OnFinishRequestMaterialCardInfo);
    }

    private void OnFinishRequestMaterialCardInfo(int result, Texture2D[] textures)
    {
        // Any result below 1 counts as a failure. A retry restarts the whole material request with
        // the stored base card and callback.
        if (result < 1)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.TYPE_YESNO, result,
                (int _result) => {
                    if (_result == (int)DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        RequestMaterialCardInfoAndBaseMiddleImage(m_baseInfoBuff, m_onCompleteDownloadMaterialData);
                    }
                });
            return;
        }

        for (int i = 0; i < textures.Length; i++)
        {
            var texture = textures[i];
            m_materialInfos[i].SmallTex = texture;
        }

        // The base card's middle image is loaded last, and then the stored callback receives the
        // base card and its materials.
        EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(new EditCardInfo[] { m_baseInfoBuff }, OnCompleteRequestMaterial);
    }
    void OnCompleteRequestMaterial()
    {
        m_onCompleteDownloadMaterialData(m_baseInfoBuff, m_materialInfos);
    }

    #endregion

    #region 2-2.進化リクエスト

    #region 保持

    public string AfterEvolName
    {
        get; private set;
    }

    public Texture2D EvolResultMiddleTex
    {
        get; private set;
    }

    public Texture2D EvolResultBigTex
    {
        get; private set;
    }
    #endregion

    /// <summary>
    /// Index 0 is the base card, and indexes 1 to n map to the materials. For example, with two
    /// materials, index 2 gives the second material and index 3 gives null.
    /// </summary>
    public EditCardInfo GetInfoByIndex(int index)
    {
        if (index == 0)
        {
            return m_baseInfoBuff;
        }
        else if (index <= m_materialInfoBuff.Length)
        {
            return m_materialInfoBuff[index - 1];
        }
        return null;
    }

    public int GetTotalCardCount()
    {
        return 1 + m_materialInfoBuff.Length;
    }

    EditCardInfo m_baseInfoBuff;
    EditCardInfo[] m_materialInfoBuff;
    string m_resultBigImagePathBuff;
    string m_resultMiddleImagePathBuff;
    EditCardInfo m_resultInfo;

    //====================================================================================
    // 進化をリクエスト
    //====================================================================================
    public void RequestEvol(EditCardInfo baseInfo, Action onStartAnimation, Action onComplete)
    {
        m_onStartAnimation = onStartAnimation;
        m_onCompleteEvol = onComplete;
        Debug.Log("EvolBase_CardID ---- :" + baseInfo.id);
        m_baseInfoBuff = baseInfo;
        // The usable materials from the last material request are captured here, so later steps
        // use this same set even if that list is rebuilt.
        m_materialInfoBuff = m_usableMaterialCardInfo;

        var cardIds = new ArrayList();
        foreach (var matInfo in m_materialInfoBuff)
            cardIds.Add(matInfo.id);

        NetworkRequestManager.GetInstance().requestCardEvolve(baseInfo.id, cardIds, OnFinishEvol, OnErrorEvol);
    }

    private void OnErrorEvol(int state)
    {
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.TYPE_YESNO, state,
            (int _result) => {
                if (_result == (int)DialogManager.RESULT_NO)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    // A retry resends the same base card with the same callbacks, and captures the
                    // usable materials again.
                    RequestEvol(m_baseInfoBuff, m_onStartAnimation, m_onCompleteEvol);
                }
            });
    }

    //====================================================================================
    // 進化成立
    //====================================================================================
    private void OnFinishEvol(int result, ComposedCardData composed, ArrayList userCardDataList)
    {
        AfterEvolName = composed.name;
        m_resultBigImagePathBuff = Cards.GetImagePath(composed.bigImg);
        if (composed.rarity >= 9)
            m_resultMiddleImagePathBuff = Cards.GetExtraImagePath(composed.middleImg);   // レア度9以上はExtra画像を使う
        else
            m_resultMiddleImagePathBuff = Cards.GetImagePath(composed.middleImg);

        //除外カードID群・・・スマートコール引数用
        var cardIdList = new List<int>();

        //進化でなくなったカードの削除
        if (m_materialInfoBuff != null && m_materialInfoBuff.Length > 0)
        {
            // Two id lists are built from the materials. removeIdList holds each card's id and
            // drops those cards locally. cardIdList holds each cardID and, with the base card's
            // cardID, keeps their textures from being released.
            var removeIdList = new List<int>();

            foreach (var i in m_materialInfoBuff)
            {
                cardIdList.Add(i.cardID);
                removeIdList.Add(i.id);
            }
            EL_Singleton<EditCardManager>.GetInstance().RemoveCardInfos(removeIdList);
        }

        if (m_baseInfoBuff != null)
            cardIdList.Add(m_baseInfoBuff.cardID);

        //ユーザーカードデータ更新
        EL_Singleton<EditCardManager>.GetInstance().ReplaceCardInfos(userCardDataList);
        // After the server's card data replaces the local data, deck orders are rebuilt and the
        // cards are sorted again by the current sort type.
        EL_Singleton<EditCardManager>.GetInstance().RefreshDeckOrder();
        EL_Singleton<EditCardManager>.GetInstance().Sort(EL_Singleton<EditCardManager>.GetInstance().GetSortType());

        var compareInfo = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfo(composed.id);
        m_resultInfo = compareInfo;

        int composedID = composed.id;

        //近くのページを取りに行く処理
        var cardIdArray = cardIdList.ToArray();
        EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(() =>
        {
            var multiDeckData = EL_Singleton<GameManager>.GetInstance().GetUserMultiDeckData();
            var mdList = new List<UserDeckData[]>();
            // Copies every multi-deck entry. Any entry whose id equals the evolved card's id is
            // replaced by that card's fresh DeckData, and the result is written back as a new
            // array.
            foreach (var ddata in multiDeckData)
            {
                var dlist = new List<UserDeckData>();
                for (var i = 0; i < ddata.Length; i++)
                {
                    var data = ddata[i];
                    if (data.id == composedID)
                    {
                        var info = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfo(composedID);
                        data = info.DeckData;
                    }
                    dlist.Add(data);
                }
                mdList.Add(dlist.ToArray());
            }
            EL_Singleton<GameManager>.GetInstance().SetUserMultiDeckData(mdList.ToArray());

            EL_Singleton<GameManager>.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards(() =>
            {
                // Leader textures are loaded first. Other small deck textures are then released
                // before the user status is pulled.
                EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
                OnSuccessEvol();
            });

        }, force: true, noReleaseCardIds: cardIdArray);
    }

    private void OnSuccessEvol()
    {
        //進化成功、ユーザーのステータスをプル。
        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnPullUserStatus);
    }

    private void OnPullUserStatus(int result)
    {

        // Here only a negative result counts as a failure, unlike the < 1 checks on image
        // downloads.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.TYPE_YESNO, result,
                (int _result) => {
                    if (_result == (int)DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        OnSuccessEvol();
                    }
                });
        }
        else
        {
            //ダウンロード＆演出再生
            var requirements = m_materialInfoBuff.Concat(new EditCardInfo[] { m_baseInfoBuff }).ToArray();
            EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddleWithFrame(requirements, DownloadRequireImages);
        }
    }

    private void DownloadRequireImages()
    {
        //リザルトカードのイメージ取得
        string[] sozaiImagePathArray = new string[] { m_resultBigImagePathBuff, m_resultMiddleImagePathBuff };

        NetworkRequestManager.GetInstance().requestImagesByPath(sozaiImagePathArray, OnFinishDownloadRequireImages);
    }

    private void OnFinishDownloadRequireImages(int result, Texture2D[] textureArray)
    {
        if (result < 1)
        {

            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.TYPE_YESNO, result, 
                (int _result) => {
                    if (_result == (int)DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        DownloadRequireImages();
                    }
                });
            return;
        }

        for (int i = 0; i < textureArray.Length; i++)
        {
            var texture = textureArray[i];
            if (i == 0)
                EvolResultBigTex = texture;
            else if (i == 1)
                EvolResultMiddleTex = texture;
        }

        EvolMovInit();
    }

    #endregion

    #region 2-3.演出再生

    private Action m_onStartAnimation;
    private Action m_onCompleteEvol;

    private void EvolMovInit()
    {
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.Gacha);
        var movRes = Resources.Load("Prefabs/Card/_Hoshi/Evol_mov");
        var movObj = (GameObject)Instantiate(movRes);
        movObj.transform.parent = gameObject.transform;
        movObj.transform.localPosition = Vector3.zero;
        movObj.transform.localScale = Vector3.one;
        // The UI camera is disabled while the animation runs. The caller's start action follows.
        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;

        m_onStartAnimation();
    }

    public void OnCompleteEvolAnimation()
    {
        // Clears the result textures and releases middle textures before unloading unused assets,
        // so those assets are no longer referenced when the unload runs.
        EvolResultBigTex = null;
        EvolResultMiddleTex = null;
        EL_Singleton<EditCardManager>.GetInstance().ReleaseMiddleCardTexture();

        Resources.UnloadUnusedAssets();

        m_onCompleteEvol();
    }

    /// <summary>
    /// Returns the card found by the evolved card's id during OnFinishEvol. It is null before the
    /// first evolution.
    /// </summary>
    public EditCardInfo GetResultInfo()
    {
        return m_resultInfo;
    }
    #endregion
    #endregion
}
