/*
 * Collects what a battle needs before it starts: enemy data, quiz data, and card textures for
 * enemies, small deck images and large summon images. Each image request is handed to
 * NetworkRequestManager with a setter from this class; each setter stores one texture, raises its
 * counter and, once the counter reaches the total recorded when the request was made, sets a ready
 * flag and calls the caller's receive delegate. checkIsReady2Battle needs all five flags.
 * initBattleDataManager resets flags and counters, so it belongs before a new batch of requests.
 */
using UnityEngine;
using System;
using System.Collections;

public class BattleDataManager : EL_Singleton<BattleDataManager>
{
    public bool hasBattleEnemyData = false;
    public bool hasQuizData = false;
    public bool hasEnemyImageData = false;
    /// <summary>
    /// Expected enemy image count, taken from the list size in setBattleEnemyData and compared with
    /// imgEnemyCount.
    /// </summary>
    int totalEnemyCount = 0;
    int imgEnemyCount = 0;

    public bool hasDeckImageData = false;
    /// <summary>
    /// One total serves both small deck images and big summon images; each retrieve method
    /// overwrites it from the list it is given.
    /// </summary>
    int totalUserDeckCount = 0;
    int imgDeckCount = 0;

    public bool hasSummonImageData = false;
    int summonImgCount = 0;

    public BattleEnemyData battleEnemyData;
    public ArrayList quizDataList;

    private bool isTiming = false;
    private float time = 0.0f;
    /// <summary>
    /// Threshold in seconds for cumulateTime; time counts up from zero by frame deltas.
    /// </summary>
    private float CUMULATIVE_TIME = 1.0f;

    protected override void Initialize()
    {
    }

    public void Start()
    {
    }

    public void Update()
    {
    }

    public void initBattleDataManager()
    {
        // Totals are not reset here because each request method sets its own total again.
        hasBattleEnemyData = false;
        hasQuizData = false;
        hasEnemyImageData = false;
        hasDeckImageData = false;
        hasSummonImageData = false;

        imgEnemyCount = 0;
        imgDeckCount = 0;
        summonImgCount = 0;
    }

    public void setBattleEnemyData(ArrayList battleEnemyDataList,
                                    NetworkRequestManager.RecieveImage recieveEnemyImage,
                                    NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
    {
        // A null list leaves the previous total in place, and the null list is still passed on to
        // requestImageData.
        if(battleEnemyDataList != null){
            totalEnemyCount = battleEnemyDataList.Count;
        }

        // The numeric argument is the size type code: 1 for enemies here, 0 for small deck images,
        // 2 for big ones.
        NetworkRequestManager.GetInstance().requestImageData(battleEnemyDataList,
                                                   1,
                                                   new NetworkRequestManager.CreateImageRequest(NetworkRequestManager.GetInstance().createCardImageRequest),
                                                   new NetworkRequestManager.SetImage(setEnemyImage),
                                                   recieveEnemyImage,
                                                   imageRequestDelegate,
                                                   0);
        // Set as soon as the request is issued, not when images arrive; hasEnemyImageData tracks
        // arrival.
        hasBattleEnemyData = true;
    }

    public void setBattleQuizData(ArrayList quizDataList)
    {
        this.quizDataList = quizDataList;
        // Only null counts as missing, so an empty list still sets hasQuizData.
        if (quizDataList == null) {
            hasQuizData = false;
        } else {
            hasQuizData = true;
        }
    }

    public void retrieveUserDeckImageSmall(ArrayList userDeckDataList,
                                                   NetworkRequestManager.RecieveImage recieveDeckImageSmall,
                                                   NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
    {
        // Unlike setBattleEnemyData there is no null check, so the list must be non-null or Count
        // throws.
        totalUserDeckCount = userDeckDataList.Count;

        NetworkRequestManager.GetInstance().requestImageData(userDeckDataList,
                                                   0,
                                                   new NetworkRequestManager.CreateImageRequest(NetworkRequestManager.GetInstance().createCardImageRequest),
                                                   new NetworkRequestManager.SetImage(setUserDeckImage),
                                                   recieveDeckImageSmall,
                                                   imageRequestDelegate,
                                                   0);
    }

    public void retrieveUserDeckImageBig(ArrayList userDeckDataList,
                                                   NetworkRequestManager.RecieveImage recieveDeckImageBig,
                                                   NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
    {
        totalUserDeckCount = userDeckDataList.Count;

        // Big images are routed to setSummonImage, which raises the summon counter and flag rather
        // than the deck ones.
        NetworkRequestManager.GetInstance().requestImageData(userDeckDataList,
                                                   2,
                                                   new NetworkRequestManager.CreateImageRequest(NetworkRequestManager.GetInstance().createCardImageRequest),
                                                   new NetworkRequestManager.SetImage(setSummonImage),
                                                   recieveDeckImageBig,
                                                   imageRequestDelegate,
                                                   0);
    }

    public void setEnemyImage(int result, Texture2D texture, object imgData, int imageSizeType, 
                                                         NetworkRequestManager.RecieveImage recieveImage){
        EnemyData enemyData = (EnemyData)imgData;
        enemyData.setTextureBySizeType(texture,imageSizeType);
        imgEnemyCount++;
        // With 3 enemies the delegate fires on the third call, passing only that call's result;
        // because the test is >=, any further call fires it again.
        if (imgEnemyCount >= totalEnemyCount) {
            hasEnemyImageData = true;
            recieveImage(result,imageSizeType);
        }
    }

    public void setUserDeckImage(int result, Texture2D texture, object imgData, int imageSizeType, 
                                                         NetworkRequestManager.RecieveImage recieveImage){
        UserDeckData deckData = (UserDeckData)imgData;
        deckData.setTextureBySizeType(texture,imageSizeType);
        imgDeckCount++;
        if (imgDeckCount >= totalUserDeckCount) {
            hasDeckImageData = true;
            recieveImage(result,imageSizeType);
        }
    }

    public void setSummonImage(int result, Texture2D texture, object imgData, int imageSizeType,
                                             NetworkRequestManager.RecieveImage recieveImage)
    {
        UserDeckData deckData = (UserDeckData)imgData;
        deckData.setTextureBySizeType(texture,imageSizeType);
        summonImgCount++;
        if (summonImgCount >= totalUserDeckCount) {
            hasSummonImageData = true;
            recieveImage(result,imageSizeType);
        }
    }

    /// <summary>
    /// Success also sets the shared requestBattleStatus to 2.
    /// </summary>
    public bool checkIsReady2Battle(){
        if (hasBattleEnemyData && hasQuizData && hasEnemyImageData && hasDeckImageData && hasSummonImageData) {
            NetworkRequestManager.requestBattleStatus = 2;
            return true;
        }
        return false;
    }

    public bool checkDeckImageRecieved(){
        if (hasDeckImageData && hasSummonImageData) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts the timer from zero; cumulateTime must then be called each frame to advance it.
    /// </summary>
    public void startCoutTime (IteratorTasks.Task task)
    {
        isTiming = true;
        time = 0;
    }

    public void cumulateTime ()
    {
        // Adds each frame's delta while time is below CUMULATIVE_TIME; the first call after it has
        // passed the threshold logs and stops timing.
        if (isTiming && time < CUMULATIVE_TIME) {
            time += Time.deltaTime;
            Debug.LogError ("cumulating time: " + time);
        } else if (isTiming && time > CUMULATIVE_TIME) {
            Debug.LogError ("Throwing Exception");
            isTiming = false;
        } else {
            return;
        }
    }

    public void endCoutTime ()
    {
        Debug.LogError ("cumulating time: " + time);
        isTiming = false;
        time = 0;
    }
}
