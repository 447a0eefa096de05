/*
 * Base for card-editing windows. SetUp instantiates the shared common UI (back and submit buttons)
 * and the shared inventory as children, and hooks the subclass's OnBack and OnSubmit overrides to
 * those buttons. Subclasses call SetUp before they use m_commonUI or m_inventory.
 */
using UnityEngine;
using System.Linq;

public class EditCardWindowBase : MonoBehaviour
{
	protected EditCardCommonUI m_commonUI;
	protected EditCardInventory m_inventory;
	
	virtual protected void OnBack(){}
	virtual protected void OnSubmit(){}
    
    protected void RefreshSubmitBtn(EditCardCommonUI.SubmitType type, bool isEnable)
    {
        m_commonUI.RefreshSubmitBtn(type, isEnable);
    }
	
	/// <summary>
	/// SetupCommonUI also builds the inventory, so this path does not build it again.
	/// </summary>
	protected void SetUp(){
        SetupCommonUI ();
        if (m_inventory == null) SetupCommonInventory();
	}
    
	protected void SetupCommonUI(){
		GameObject obj = (GameObject)Instantiate(Resources.Load ("Prefabs/EditCard/Common/EditCardCommonUI"));
		obj.transform.parent = transform;
		// z -10 puts the common UI in front of the window's own content.
		obj.transform.localPosition = new Vector3 (0, 0, -10);
		
		m_commonUI = obj.GetComponent<EditCardCommonUI>();
		m_commonUI.SetOnBack(OnBack);
		m_commonUI.SetOnSubmit(OnSubmit);

        SetupCommonInventory();

	}
	
  protected void BlockTouch(bool enable){
    if(enable){
      // true fades the master fader to black at 0.2 alpha over 0.1 seconds, and false fades it
      // back to fully transparent.
      EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASTER, 0.1f, new Color(0,0,0, 0.2f));
    }else{
      EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASTER, 0.1f, new Color(0,0,0,0));
    }
  }
  

  private void SetupCommonInventory()
  {
    GameObject gameObject = Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardInventory")) as GameObject;
    gameObject.transform.parent = this.transform;
    gameObject.transform.localPosition = Vector3.zero;
    m_inventory = gameObject.GetComponent<EditCardInventory>();

    m_inventory.Initialize();
  }

	private void SetSprite(exSprite sprite, string texName){
		sprite.SetSprite (sprite.atlas, sprite.atlas.GetIndexByName(texName), false);
		sprite.Commit ();
	}
	
    protected EditCardInfo[] CellToInfo(CardCellBase[] cells)
    {
        // Keeps cell order and yields one entry per cell, holding whatever CurrentInfo is for that
        // cell.
        return cells.Select(c => c.CurrentInfo).ToArray();
    }
}
