/*
 * Builds a texture resource path from an attribute bit mask and puts that texture on this object's
 * material.
 */
using UnityEngine;
using System.IO;

public class AttrIconHelper : MonoBehaviour
{
		[SerializeField]
		string basePath;
		[SerializeField]
		string prefix;
		[SerializeField]
		string suffix;
		[SerializeField]
		string fire;
		[SerializeField]
		string water;
		[SerializeField]
		string thunder;

		public void SetAttribute (int attr)
		{
				string fileName = string.Empty;
				// Bits 1, 2 and 4 append the fire, water and thunder names in that fixed order.
				// For example, attr 5 yields prefix + fire + thunder + suffix, and attr 0 yields
				// prefix + suffix.
				if ((attr & 1) > 0) {
						fileName += fire;
				}
				if ((attr & 2) > 0) {
						fileName += water;
				}
				if ((attr & 4) > 0) {
						fileName += thunder;
				}

				string atlasName = prefix + fileName + suffix;
				string path = Path.Combine (basePath, atlasName);

				renderer.material.mainTexture = (Texture2D)Resources.Load (path);
		}
}
