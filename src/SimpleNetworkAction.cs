/*
 * Builds a JSON object from a user agent plus caller-supplied key/value pairs, encrypts it with a
 * stored key and an IV, and posts it as a form to a host-prefixed URL. Call setURL and
 * preparePostData before doAction. doAction runs the request as a coroutine on the
 * BattleDataManager singleton, waits up to the timeout, then disposes it without reading the
 * response.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SimpleNetworkAction
{
    /// <summary>
    /// Seconds, accumulated from Time.deltaTime once per frame in DoNetworkAction.
    /// </summary>
    private readonly float TIMEOUT_INTERVAL = 10f;

    private WWW m_wwwNetwork;
    private WWWForm m_wwwForm;

    private string m_url = string.Empty;
    private string m_encryptedPostData = string.Empty;

    private readonly string IvPassStr = "<ENCRYPTION_IV_PLACEHOLDER>";
    private string sKy;

    public SimpleNetworkAction()
    {
        // この端末の鍵とIVは他の通信と同じ設定 (Settings/Network) から。設定が無ければ上の既定値のまま
        if (!string.IsNullOrEmpty(AbstractNetworkAction.DefaultIV))
        {
            IvPassStr = AbstractNetworkAction.DefaultIV;
        }
    }

    public void setURL(string _url)
    {
        m_url = AbstractNetworkAction.HOST + _url;
    }

    public void preparePostData(List<PostData> postDataList)
    {
        if (postDataList == null)
        {
            return;
        }

        // A stored "nHash" pref wins. If none is stored and a shared default exists, that default
        // replaces the inline fallback.
        sKy = PlayerPrefs.GetString("nHash", "<ENCRYPTION_KEY_PLACEHOLDER>");
        if (!PlayerPrefs.HasKey("nHash") && !string.IsNullOrEmpty(AbstractNetworkAction.DEFAULTNHASH))
        {
            sKy = AbstractNetworkAction.DEFAULTNHASH;
        }
        JSONObject jsonObj = new JSONObject();

        // -General data

        jsonObj.AddField("agent", NetworkNative.getDefaultUserAgent());

        // -Post data

        foreach (PostData postData in postDataList)
        {
            jsonObj.AddField(postData.postKey, postData.postData);
        }

        // If preparePostData is never called or gets null, this stays empty and setSendData builds
        // no form.
        m_encryptedPostData = SimpleHash.EncryptRJ256(sKy, IvPassStr, jsonObj.print());
    }

    public void doAction()
    {
        EL_Singleton<BattleDataManager>.GetInstance().StartCoroutine(DoNetworkAction());
    }

    // 非公開メソッド

    private void setSendData()
    {
        // On this early return, m_wwwForm keeps its previous value, which is null if it was never
        // set.
        if (string.IsNullOrEmpty(m_encryptedPostData))
        {
            return;
        }

        m_wwwForm = new WWWForm();

        m_wwwForm.AddField("t", PlayerPrefs.GetString("token", null));
        m_wwwForm.AddField("ver", NetworkNative.getNativeVersionName());

        // -POST データ

        m_wwwForm.AddField("data", m_encryptedPostData);
    }

    private IEnumerator DoNetworkAction()
    {
        this.setSendData();

        if (!string.IsNullOrEmpty(m_url))
        {
            Debug.Log("Simple Network yielding. URL : " + m_url);
            float time = 0f;

            m_wwwNetwork = new WWW(m_url, m_wwwForm);
            while (!m_wwwNetwork.isDone && m_wwwNetwork.error != string.Empty)
            {
                // At 60 fps, deltaTime is about 0.0167, so the loop breaks after roughly 600
                // frames.
                time += Time.deltaTime;
                if (time >= this.TIMEOUT_INTERVAL)
                {
                    // time over
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            // Reached both on completion and on timeout.
            m_wwwNetwork.Dispose();
            m_wwwNetwork = null;
            Debug.Log("Simple Network yielded. URL : " + m_url);
        }
    }
}
