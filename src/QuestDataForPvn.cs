/*
 * Declares a QuestData subtype that adds no members and parses exactly as its base does.
 */
using UnityEngine;

public class QuestDataForPvn : QuestData
{
}
