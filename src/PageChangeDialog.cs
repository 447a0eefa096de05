/*
 * Dialog for choosing a page number on digit drums. Initialize passes the page, limits and digit
 * count to PageChangeCtrl and moves the arrow objects according to the width of the digit row. The
 * OK and close handlers report a Result and the drum value through the stored callback. Afterwards
 * the dialog destroys itself only when isAutoClose is set.
 */
using UnityEngine;

public class PageChangeDialog : MonoBehaviour {
    public enum Result {
	    Ok,
	    Cancel
    }

    public class InitData
    {
        public int curPage;
        public int pageMin;
        public int pageMax;
        public int figureMax;
        public bool isAutoClose;
    }

    [SerializeField]
    private PageChangeCtrl m_numberRoot;
    [SerializeField]
    private GameObject m_rightArrow;
    [SerializeField]
    private GameObject m_leftArrow;

    private InitData m_data;

    private System.Action<Result, int> m_onClose;

    public void Initialize(InitData _data, System.Action<Result, int> _onClose)
    {
        m_data = _data;
        m_onClose = _onClose;
        m_numberRoot.Initialize(m_data.curPage, m_data.pageMin, m_data.pageMax, m_data.figureMax);

        // Each arrow moves inward by 30 per extra digit plus 38, for example 98 units for three
        // digits; the right arrow moves left and the left arrow moves right.
        m_rightArrow.transform.localPosition += Vector3.left * (30f*(m_data.figureMax-1)+38f);
        m_leftArrow.transform.localPosition += Vector3.right * (30f*(m_data.figureMax-1)+38f);
    }

    private void OnButtonOK(EX2D_Button _btn)
    {
		int curPage = m_numberRoot.GetNumber();
		// An out-of-range value opens a separate message dialog and returns, so the callback is
		// not called and this dialog stays open for another try.
		if(curPage < m_data.pageMin || curPage > m_data.pageMax) {
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString((curPage > m_data.pageMax ? "PRESENT_PAGE_OVER" : "PRESENT_PAGE_UNDER")) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( delegate( int _result ) { 
			});
			return;
		}

        if( m_onClose != null )
        {
            m_onClose( Result.Ok, m_numberRoot.GetNumber() );
        }
        AutoDestroy();
    }

    private void OnButtonClose(EX2D_Button _btn)
    {
        if( m_onClose != null )
        {
            m_onClose( Result.Cancel, m_numberRoot.GetNumber() );
        }
        AutoDestroy();
    }

    private void AutoDestroy()
    {
        if( m_data.isAutoClose )
        {
            Destroy( gameObject );
        }
    }
}
