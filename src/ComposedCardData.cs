/*
 * Adds no members to UserCardData; its constructor does nothing.
 */
using UnityEngine;

/// <summary>
/// userCardとの違いは変換後情報を持つこと
/// </summary>
public class ComposedCardData : UserCardData {

    public ComposedCardData() {

    }

}
