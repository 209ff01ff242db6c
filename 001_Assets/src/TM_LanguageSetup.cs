/*
 * Shows and changes the UI language through toggles that are index-aligned with m_strLanguageName.
 * Reset clears every toggle and checks the one whose name equals Localization.language, leaving
 * all off if none matches. ChangeLanguage applies the first checked toggle, then refreshes the
 * channel display on the square or play UI.
 */
using System;
using UnityEngine;

[Serializable]
public class TM_LanguageSetup : TM_OptionAttribute
{
	[SerializeField]
	protected UIToggle[] m_LanguageType;

	private string[] m_strLanguageName = new string[5] { "한국어", "English", "Deutsch", "Español", "Français" };

	public override void Reset()
	{
		for (int i = 0; i < m_LanguageType.Length; i++)
		{
			m_LanguageType[i].Set(false);
		}
		for (int j = 0; j < m_strLanguageName.Length; j++)
		{
			if (Localization.language == m_strLanguageName[j])
			{
				m_LanguageType[j].Set(true);
				break;
			}
		}
	}

	public void ChangeLanguage()
	{
		for (int i = 0; i < m_LanguageType.Length; i++)
		{
			if (m_LanguageType[i].value)
			{
				Localization.language = m_strLanguageName[i];
				// The game-room host is handed to the square UI's top menu so it can reset its
				// channel ID display.
				TM_Session host = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
				TM_SquareUI squareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
				if (squareUI != null)
				{
					squareUI.a_vTopMenu.ResetChannelID(host);
				}
				TM_PlayUI playUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
				if (playUI != null)
				{
					playUI.DoUpdateChannelLabel();
				}
				break;
			}
		}
	}
}
