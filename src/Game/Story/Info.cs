/*
 * Info builds one story entry from a JSON string using JSONObject. Kind, TutorialID and FileName
 * are read for every entry. The other fields are read depending on Kind: a StageID list and
 * StageState for AREA and QUEST_LIST, or QuestID for the boss and quest-start kinds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Story
{
	//======================================================================
    //		ストーリー情報
	//======================================================================
	public class Info
	{
		public enum Kind
		{
			INVALID = -1,
			AREA,
			BOSS_BEFORE,
			BOSS_AFTER,
			QUEST_START,
			QUEST_LIST,
		}

		public Kind m_Kind;
		public Consts.TUTORIAL_ID m_TutorialID;
		public string m_FileName;

		/// <summary>
		/// m_StageID stays null unless Kind is AREA or QUEST_LIST. m_QuestID stays zero for those
		/// two kinds.
		/// </summary>
		public List<int> m_StageID;
		public Consts.PROGRESS m_StageState;

		public int m_QuestID;

		public Info( string json )
		{
			try
			{
				JSONObject jsonObject = new JSONObject( json );
				// JSON numbers come from .n and are cast to int. For example, a Kind of 2 becomes
				// BOSS_AFTER.
				m_Kind = (Kind)(int)( jsonObject.GetField("Kind").n );
				m_TutorialID = (Consts.TUTORIAL_ID)(int)( jsonObject.GetField("TutorialID").n );
				m_FileName = jsonObject.GetField("FileName").str;

				// A Kind value outside the members matches no case. Only the three common fields
				// are set, and no error is raised.
				switch( m_Kind )
				{
				case Kind.AREA:
				case Kind.QUEST_LIST:
					// 拡張用に配列化
					m_StageID = new List<int>();
					ArrayList tmpArray = jsonObject.GetField("StageID").list;
					foreach( var elem_stage_id in tmpArray )
					{
						m_StageID.Add( (int)((elem_stage_id as JSONObject).n) );
					}
					m_StageState = (Consts.PROGRESS)(int)( jsonObject.GetField("StageState").n );
					break;
				case Kind.BOSS_BEFORE:
				case Kind.BOSS_AFTER:
				case Kind.QUEST_START:
					m_QuestID = (int)( jsonObject.GetField("QuestID").n );
					break;
				}
			}
			catch(Exception e)
			{
				// Fields assigned before the exception keep their values. m_Kind is the only field
				// marked, so test it before using an entry.
				Debug.LogError(e);
				m_Kind = Kind.INVALID;
			}
		}
	}
}
