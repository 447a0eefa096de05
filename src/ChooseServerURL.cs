/*
 * Debug panel for choosing a server. Open loads the option list into m_Select and stores two
 * callbacks. OK reports the selected index, and Direct hides this panel and opens an
 * InputServerURL editor filled from the selected preset. The editor's app, image and parameter
 * URLs go back through the string callback, and cancelling the editor shows this panel again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChooseServerURL : MonoBehaviour
{
    [SerializeField]		public EX2D_Select	m_Select;
	
    
    Action<int> m_OnCloseHandle;
	Action<string, string, string> m_onCloseHandleStr;
    
    public void Open( string defaultString, List<string> selectList, Action<int> onCloseHandle, Action<string, string, string> onCloseHandleStr ) {
        m_Select.Setup(defaultString, selectList, null, null);
        m_OnCloseHandle = onCloseHandle;
        m_onCloseHandleStr = onCloseHandleStr;
    }

    /// <summary>
    /// Does nothing while no item is selected (negative index). The handler is cleared after one
    /// use, so each Open allows one OK report.
    /// </summary>
    private void OnPressedOK( EX2D_Button button ) {
        if( m_Select.SelectedIndex < 0 ) {
            return;
        }
        
        m_OnCloseHandle( m_Select.SelectedIndex );
        m_OnCloseHandle = null;
    }

    private void OnPressedDirect( EX2D_Button button ) {
        gameObject.SetActive( false );
        string url, graphURL, urlParam;

        // Only indices 0 and 1 read the AbstractNetworkAction tables. Index 2 or higher, or no
        // selection, opens the editor with all three fields blank.
        if (m_Select.SelectedIndex >= 2 || m_Select.SelectedIndex < 0) {
            url         = string.Empty;
            graphURL    = string.Empty;
            urlParam    = string.Empty;
        } else {
            url         = AbstractNetworkAction.HostURL[m_Select.SelectedIndex];
            graphURL    = AbstractNetworkAction.ImageHostURL[m_Select.SelectedIndex];
            urlParam    = AbstractNetworkAction.RequestParamList[m_Select.SelectedIndex];
        }

        GameObject obj = Instantiate( Resources.Load( "Prefabs/Debug/InputServerURL" ) ) as GameObject;

        obj.transform.parent        = gameObject.transform.parent;
        obj.transform.localPosition = new Vector3( 0.0f, 0.0f, -20.0f );
        InputServerURL sub = obj.GetComponent<InputServerURL>();
        sub.Open( url, graphURL, urlParam, (InputServerURL.RESULT result) => {
            // On OK the editor object is destroyed and this panel stays hidden. Any other result
            // shows this panel again.
            if( result == InputServerURL.RESULT.OK ) {
                
				m_onCloseHandleStr( sub.GetAppURL(), sub.GetGraphURL(), sub.GetURLParam() );
                
                Utils.SafeDestroy( ref obj );
            } else {
                gameObject.SetActive( true );
            }
        } );
    }
}
