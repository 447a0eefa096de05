/*
 * Drop-down selector built on a caption and cloned rows. Setup must run first: it fills the row
 * list and finds the border sprite that SelectStart and SelectItem both use. SelectStart opens or
 * closes the list and clears the current choice. SelectItem reads the chosen row's number from its
 * object name, stores the choice and collapses the list. Each step resizes the border to match the
 * rows now shown and reports through the callbacks passed to Setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// UI Select Library  
/// </summary>
public class EX2D_Select : MonoBehaviour 
{
	private List<string> ListItems = null;
	
	[SerializeField]
	private GameObject ListItem = null;
	private List<GameObject> mListItems = new List<GameObject>();
	
	private Vector3 StartPosition;
	
	[SerializeField]
	private GameObject ListGroup = null;
	
	[SerializeField]
	private SysFontText Caption = null;
	
	private string m_SelectedString = null;
	public int SelectedIndex{get{ return m_SelectedIndex; }}
	/// <summary>
	/// Holds -1 while nothing is chosen; SelectStart puts it back to -1 each time the list is
	/// opened or closed.
	/// </summary>
	int m_SelectedIndex = -1;
	
	/// <summary>
	/// Returns an empty string instead of null when nothing has been chosen.
	/// </summary>
	public string SelectedString{get{ return m_SelectedString ?? ""; }}
	
	private exSpriteBorder spriteBorder;
	
	private string mCaption;
	
	private Action<int, string> m_OnSelectItem;
	private Action<int, string> m_OnSelectStart;
	
	public void Setup( string caption, List<string> items, Action<int, string> onSelectItem = null, Action<int, string> onSelectStart = null )
	{
		mCaption = caption;
		Caption.Text = caption;
		ListItems = items;
		m_OnSelectItem = onSelectItem;
		m_OnSelectStart = onSelectStart;
		
		spriteBorder = GetComponent<exSpriteBorder>();
		
		// Counting from 1 puts the first row one row below the caption. With a row height of 40,
		// SelectItem_1 sits at y = -40 and SelectItem_2 at y = -80.
		int i=1;
		foreach ( string item in ListItems ) {
			var ip = (GameObject)Instantiate(ListItem);
			ip.transform.parent = ListGroup.transform;
			ip.transform.name = "SelectItem_" + i;
			ip.transform.localPosition = new Vector3(0, ip.GetComponent<exSprite>().height*i*-1, -10);
			ip.GetComponentInChildren<SysFontText>().Text = item;
			ip.gameObject.SetActive(false);
			mListItems.Add(ip);
			++i;
		}
		
		ListItem.SetActive(false);
		spriteBorder.Commit();
	}
	
	public void SelectItem(EX2D_Button iButton)
	{
		Debug.Log(iButton.name);
		
		// The number comes from the object name given in Setup. For example, "SelectItem_3"
		// becomes "3", which gives index 2.
		string item_index = iButton.name.Replace("SelectItem_", "");
		m_SelectedIndex = int.Parse(item_index)-1;
	    m_SelectedString = ListItems[SelectedIndex];
	    Caption.Text = ListItems[SelectedIndex];
		
		foreach(GameObject item in mListItems)
		{
			item.SetActive(false);
		}
		
		spriteBorder.height = ListItem.GetComponent<exSprite>().height;
		spriteBorder.Commit();
		
		if ( m_OnSelectItem != null ) m_OnSelectItem(m_SelectedIndex, m_SelectedString);
	}
	
	public void SelectStart(EX2D_Button iButton)
	{
		Debug.Log("SelectStart");
		
		// Whether the first row is showing decides whether this press opens or closes the list.
		bool current_active = mListItems[0].activeInHierarchy;
		m_SelectedIndex = -1;
		m_SelectedString = null;
		Caption.Text = mCaption;
		
		if ( !current_active ) {
			foreach(GameObject item in mListItems) {
				item.SetActive(true);
			}
			
			// The height covers the caption row plus one row per item. With 3 items of height 40,
			// it is 160.
			spriteBorder.height = ListItem.GetComponent<exSprite>().height*(ListItems.Count+1);
		} else {
			foreach(GameObject item in mListItems) {
				item.SetActive(false);
			}
			
			spriteBorder.height = ListItem.GetComponent<exSprite>().height;
		}
		
		spriteBorder.Commit();
		
		// Opening calls the start callback, while closing without a choice calls the item callback
		// with -1 and null.
		if ( m_OnSelectStart != null && !current_active ) m_OnSelectStart(m_SelectedIndex, m_SelectedString);
		if ( m_OnSelectItem != null && current_active ) m_OnSelectItem(m_SelectedIndex, m_SelectedString);
	}
}
