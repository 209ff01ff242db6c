/*
 * Base for player list views: Notify finds the character with the given unit ID in the current
 * play UI, stores it and returns true when it is the main character, and otherwise passes it to
 * the overridable UPDATEITEM.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_PlayerListCtrl : TM_SimpleComp
{
	protected TM_CharacterCtrl m_vMainChar;

	#region .. A04 ....
	public virtual void CalcRevivalTimer()
	{}
	#endregion

	// return 내 자신인 경우 true.
	public virtual bool Notify(TM_NotifyType eNotify, long lUnitID)
	{
		var vUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);

		if(vUI == null || vUI.a_vMainChar == null)
		{
			return false;
		}

		// An unknown unit ID returns false without touching the list.
		var vCharCtrl = vUI.FindUNIT<TM_CharacterCtrl>(TM_UnitType.Char, lUnitID);
		if(vCharCtrl == null)
		{
			return false;
		}

		var isMYSELF = (vUI.a_vMainChar.a_lUnitID == vCharCtrl.a_lUnitID);

		if(isMYSELF)
		{
			m_vMainChar = vCharCtrl;

			return true;
		}

		UPDATEITEM(eNotify, vCharCtrl);

		return false;
	}

	protected virtual void UPDATEITEM(TM_NotifyType eNotify, TM_CharacterCtrl vCharCtrl)
	{}
}
