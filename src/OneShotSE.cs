/*
 * Plays its assigned clip once on start and adds each frame's time in Update. When that reaches
 * the clip length it replays the clip if the AudioSource loops, or else destroys its own
 * GameObject, whose OnDestroy runs the registered completion callback once.
 */
using UnityEngine;

public class OneShotSE : MonoBehaviour
{
    public delegate void OnCompleteDelegate();
    /// <summary>
    /// Must be set before Start runs, since Start reads its length and plays it.
    /// </summary>
    public AudioClip SE;
    
    private float mLength;
    private float mSeconds;
	private OnCompleteDelegate onCompleteDelegate;

    // Use this for initialization
    void Start()
    {
        mLength = SE.length;
        mSeconds = 0;
        audio.PlayOneShot(SE);
    }

    void Update()
    {
        //一回再生したら破壊
        if ( mSeconds >= mLength )
        {
            // ループだったら最初に戻る
            if ( audio.loop == true )
            {
                LoopRestart ();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        mSeconds += Time.deltaTime;
    }
    /// <summary>
    ///ループだったときの再初期化 
    /// </summary>
    void LoopRestart()
    {
        mSeconds = 0;
        audio.PlayOneShot( SE );
    }
    private void OnDestroy()
    {
		if (onCompleteDelegate != null)
		{
			onCompleteDelegate();
			onCompleteDelegate = null;
		}
    }
    public void SetCompleteDelegate(OnCompleteDelegate _handle)
    {
        onCompleteDelegate = _handle;
    }
}
