using UnityEngine;

/// <summary>
/// One item of a ScrollList.
/// </summary>
public class ScrollListItem : MonoBehaviour
{
}
