/*
 * Base for defence scenes: Initialize is required, other hooks do nothing, and LoadNetworkData
 * runs its callback at once.
 */
using UnityEngine;

public abstract class IDefenceScene : MonoBehaviour
{
    protected System.Action m_networkCallBack;

	public abstract void Initialize();

    public virtual void FinalizeScene()
    {
    }

    public virtual void OnFadeInCompleted()
    {
    }

    public virtual void LoadNetworkData(System.Action act)
    {
        if(act!=null)
            act();
    }

}
