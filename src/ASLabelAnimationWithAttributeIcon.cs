/*
 * Extends the inherited label rise with up to three element icons whose visibility depends on an
 * attribute value. SetSmallAttributeIcon asks Utils.ContainsAttr about indexes 0, 1 and 2, turns
 * the fire, water and thunder renderers on or off to match, and collects the visible sprites. It
 * then lays them out in a centred row.
 */
using UnityEngine;
using System.Collections.Generic;

public class ASLabelAnimationWithAttributeIcon : ASLabelAnimation
{
		[SerializeField]
		exSprite fireSprite;
		[SerializeField]
		exSprite waterSprite;
		[SerializeField]
		exSprite thunderSprite;

		public void SetSmallAttributeIcon (int attr)
		{
				List<exSprite> showIcons = new List<exSprite> ();

				if (Utils.ContainsAttr (attr, 0)) {
						fireSprite.renderer.enabled = true;
						showIcons.Add (fireSprite);
				} else {
						fireSprite.renderer.enabled = false;
				}

				if (Utils.ContainsAttr (attr, 1)) {
						waterSprite.renderer.enabled = true;
						showIcons.Add (waterSprite);
				} else {
						waterSprite.renderer.enabled = false;
				}

				if (Utils.ContainsAttr (attr, 2)) {
						thunderSprite.renderer.enabled = true;
						showIcons.Add (thunderSprite);
				} else {
						thunderSprite.renderer.enabled = false;
				}

				// Visible icons sit 17 units apart, centred on x 0, at local y 48, left to right
				// in the order fire, water, thunder. Two icons go to -8.5 and 8.5, three go to
				// -17, 0 and 17. With no icons shown, no position changes.
				switch (showIcons.Count) {
				case 1:
						showIcons [0].transform.localPosition = new Vector3 (0.0f, 48.0f, 0.0f);
						break;
				case 2:
						showIcons [0].transform.localPosition = new Vector3 (-8.5f, 48.0f, 0.0f);
						showIcons [1].transform.localPosition = new Vector3 (8.5f, 48.0f, 0.0f);
						break;
				case 3:
						showIcons [0].transform.localPosition = new Vector3 (-17.0f, 48.0f, 0.0f);
						showIcons [1].transform.localPosition = new Vector3 (0.0f, 48.0f, 0.0f);
						showIcons [2].transform.localPosition = new Vector3 (17.0f, 48.0f, 0.0f);
						break;
				}
		}
}
