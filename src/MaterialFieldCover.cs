/*
 * Shows or hides every guide object on this cover together, via ShowGuides.
 */
using UnityEngine;

public class MaterialFieldCover : MonoBehaviour 
{
    [SerializeField]
    private GameObject[] m_guides;

    public void ShowGuides (bool enable)
    {
        foreach (GameObject guide in m_guides)
        {
            guide.SetActive (enable);
        }
    }
}
