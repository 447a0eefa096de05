/*
 * Switches to the picture book behind a fade. Once the fade-out completes, it removes the top menu
 * and category window, instantiates the picture book prefab under this object and initializes its
 * manager. It then polls every 0.01 seconds until the manager reports running before fading back
 * in.
 */
using UnityEngine;
using System.Collections;

public class PictbookScene : EL_Singleton<PictbookScene> {

	private GameObject m_pictbookObj = null;

	private EditCardManager Manager
	{
		get { return EditCardManager.GetInstance(); }
	}

	protected override void Initialize()
	{

	}

	public void Enter(){
		BootPictBook();
	}

	public void BootPictBook(){
		FaderManager.GetInstance().FadeOut_Master(()=>{
			GameManager.GetInstance().DestroyTopMenu();
			Manager.DestoryCategoryWindow();
			m_pictbookObj = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookMain"));
			m_pictbookObj.transform.parent = gameObject.transform;
			m_pictbookObj.transform.localPosition = new Vector3(0,0,0);
			PictBookManager.GetInstance().Init();
			// Started by name, so the string must match the coroutine method's name.
			StartCoroutine("pictureBookLoad");
		});
	}

	IEnumerator pictureBookLoad(){
		while(PictBookManager.GetInstance().isRunning() == false){
			yield return new WaitForSeconds(0.01f);
		}
		FaderManager.GetInstance().FadeIn_Master(null);
	}
}
