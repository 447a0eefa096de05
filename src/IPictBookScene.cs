/*
 * Abstract base for picture-book screen components. Subclasses implement preloading, the fade-in
 * completion hook and back-button handling, while the shared load state starts IDLE, is reset by
 * initialize and is read through isLoading.
 */
using UnityEngine;

/// <summary>
/// 図鑑画面関連の基底クラス
/// </summary>
public abstract class IPictBookScene : MonoBehaviour
{
    protected enum LoadState
    {
        IDLE,
        LOADING,
    };

    protected LoadState m_loadState = LoadState.IDLE;

    public abstract void preLoad();
    public abstract void onFadeInComplete();
    public abstract bool onBackButtonPressed();

    public virtual void initialize()
    {
        m_loadState = LoadState.IDLE;
    }

    public bool isLoading()
    {
        return (m_loadState == LoadState.LOADING);
    }
}
