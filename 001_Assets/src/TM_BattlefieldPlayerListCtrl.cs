/*
 * Keeps the battlefield scoreboard: one roster per team of character controllers, plus two side
 * panels that show them. Player notifications pass through Notify, which refreshes the main
 * character's kill and death labels; UPDATEITEM adds, removes or replaces the character in its
 * team roster and forwards the same event to whichever panel shows that team.
 * ResetBattlefieldPlayerList puts the main character's team in the left panel and the other team
 * in the right one, then shows the backboard, close button and label tweens. ClosePlayerList
 * undoes that display state, and CalcRevivalTimer counts down every listed character's revival
 * time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 배틀필드전용 플레이어리스트 컨트롤러
/// </summary>
[AddComponentMenu("TMComponent/B.F playerlist Ctrl")]
public class TM_BattlefieldPlayerListCtrl : TM_PlayerListCtrl
{
	//팀 생성 개수 2.팀 목록 2.


	#region .. constructor ..
	#endregion

	#region .. variable ..
	[SerializeField]
	protected UILabel						m_vMyKillCount;
	[SerializeField]
	protected UILabel						m_vMyDeathCount;

	[SerializeField]
	protected TM_BFPlayerListComponentCtrl	m_vLComponentList;
	[SerializeField]
	protected TM_BFPlayerListComponentCtrl	m_vRComponentList;

	[SerializeField]
	protected TweenAlpha					m_vMyKillLabelTween;
	[SerializeField]
	protected TweenAlpha					m_vMyDeathLabelTween;
	[SerializeField]
	protected BoxCollider2D					m_vBackboardCollider;
	[SerializeField]
	protected GameObject					m_vCloseBtn;

	/// <summary>
	/// Roster of characters whose a_vTeam casts to TM_TeamType.Blue; JOIN adds to it, QUIT removes
	/// from it and UPDATELIST replaces entries.
	/// </summary>
	protected List<TM_CharacterCtrl>		m_vTEAMBLUE= new List<TM_CharacterCtrl>();
	protected List<TM_CharacterCtrl>		m_vTEAMRED = new List<TM_CharacterCtrl>();
	#endregion

	#region .. function ..
	/// <summary>
	/// Lowers each character's remaining revival time by the frame delta and floors it at zero,
	/// then asks both panels to refresh their own timers. Example: 0.01 remaining with a delta of
	/// 0.016 becomes -0.006, which the second check sets to 0.
	/// </summary>
	public override void CalcRevivalTimer()
	{
		if (null != this.m_vTEAMBLUE)
		{
			for (int idx = 0; idx < this.m_vTEAMBLUE.Count; ++idx)
			{
				// Only positive times are decremented, so characters that are already revived stay
				// at exactly zero.
				if (0.0f < this.m_vTEAMBLUE[idx].a_fRemainRevivalTime)
				{
					this.m_vTEAMBLUE[idx].a_fRemainRevivalTime -= TM_TimeMGR.a_inst.a_fDelta;
				}
				if (0.0f > this.m_vTEAMBLUE[idx].a_fRemainRevivalTime)
				{
					this.m_vTEAMBLUE[idx].a_fRemainRevivalTime = 0.0f;
				}
			}
		}
		if (null != this.m_vTEAMRED)
		{
			for (int idx = 0; idx < this.m_vTEAMRED.Count; ++idx)
			{
				if (0.0f < this.m_vTEAMRED[idx].a_fRemainRevivalTime)
				{
					this.m_vTEAMRED[idx].a_fRemainRevivalTime -= TM_TimeMGR.a_inst.a_fDelta;
				}
				if (0.0f > this.m_vTEAMRED[idx].a_fRemainRevivalTime)
				{
					this.m_vTEAMRED[idx].a_fRemainRevivalTime = 0.0f;
				}
			}
		}

		// Panels are updated after the rosters so that they read the times already counted down.
		if (this.m_vLComponentList)
			this.m_vLComponentList.CalcRevivalTimer();
		if (this.m_vRComponentList)
			this.m_vRComponentList.CalcRevivalTimer();
	}

	/// <summary>
	/// Refreshes the kill and death labels only when the base handler reports true, and always
	/// returns false itself.
	/// </summary>
	public override bool Notify( TM_NotifyType eNotify, long lUnitID )
	{
		if ( base.Notify(eNotify, lUnitID) )
		{
			this.ResetKD();
		}

		return false;
	}

	/// <summary>
	/// Updates the roster first, then forwards the event to each panel whose team type matches the
	/// character's team, so a panel only receives its own team's events.
	/// </summary>
	protected override void UPDATEITEM( TM_NotifyType eNotify, TM_CharacterCtrl vCharCtrl )
	{
		switch( eNotify )
		{
		case TM_NotifyType.Join:		this.JOIN(vCharCtrl);			break;
		case TM_NotifyType.Quit:		this.QUIT(vCharCtrl);			break;
		case TM_NotifyType.Update:		this.UPDATELIST(vCharCtrl);		break;
		}
		if( (int)this.m_vLComponentList.a_eTeamType == vCharCtrl.a_vTeam )
			this.m_vLComponentList.UpdateList( eNotify, vCharCtrl );
		if ( (int)this.m_vRComponentList.a_eTeamType == vCharCtrl.a_vTeam)
			this.m_vRComponentList.UpdateList( eNotify, vCharCtrl );
	}

	/// <summary>
	/// Does nothing until a main character exists, because the relation to the main character
	/// cannot be worked out before that.
	/// </summary>
	protected void JOIN( TM_CharacterCtrl vCharCtrl )
	{
		if ( null == this.m_vMainChar )
			return;

		// With a_bCannotBeTeamWithMonster set, a character is an ally only if it shares the main
		// character's team; otherwise team 0 counts as enemy and every other team as alliance.
		TM_RelationType vRelation = TM_UIBase.a_bCannotBeTeamWithMonster ? (vCharCtrl.a_vTeam == this.m_vMainChar.a_vTeam ? TM_RelationType.alliance : TM_RelationType.enemy) : (vCharCtrl.a_vTeam == 0 ? TM_RelationType.enemy : TM_RelationType.alliance);
		switch( (TM_TeamType)vCharCtrl.a_vTeam )
		{
		case TM_TeamType.Blue:
			{
				// Removing before adding keeps one entry per character even on a repeated Join,
				// and moves that entry to the end of the list.
				if ( true == this.m_vTEAMBLUE.Contains(vCharCtrl) )
					this.m_vTEAMBLUE.Remove(vCharCtrl);
				vCharCtrl.a_eRelationType = vRelation;
				this.m_vTEAMBLUE.Add(vCharCtrl);
			}
			break;

		case TM_TeamType.Red:
			{
				if ( true == this.m_vTEAMRED.Contains(vCharCtrl) )
					this.m_vTEAMRED.Remove(vCharCtrl);
				vCharCtrl.a_eRelationType = vRelation;
				this.m_vTEAMRED.Add(vCharCtrl);
			}
			break;
		}
	}

	/// <summary>
	/// Removes the character from its team's roster; a character that was never listed, or a team
	/// that is neither Blue nor Red, leaves both rosters unchanged.
	/// </summary>
	protected void QUIT( TM_CharacterCtrl vCharCtrl )
	{
		switch ((TM_TeamType)vCharCtrl.a_vTeam)
		{
		case TM_TeamType.Blue:
			{
				if ( true == this.m_vTEAMBLUE.Contains(vCharCtrl) )
					this.m_vTEAMBLUE.Remove(vCharCtrl);
			}
			break;

		case TM_TeamType.Red:
			{
				if ( true == this.m_vTEAMRED.Contains(vCharCtrl) )
					this.m_vTEAMRED.Remove(vCharCtrl);
			}
			break;
		}
	}

	/// <summary>
	/// Swaps in the new controller for the first entry with the same unit ID. If no entry matches,
	/// nothing is added, so a character must Join before Update has any effect.
	/// </summary>
	protected void UPDATELIST( TM_CharacterCtrl vCharCtrl )
	{
		switch ((TM_TeamType)vCharCtrl.a_vTeam)
		{
		case TM_TeamType.Blue:
			{
				if ( null == this.m_vTEAMBLUE)
					break;

				for (int i = 0; this.m_vTEAMBLUE.Count > i; i++)
				{
					// Matches on unit ID and not on the reference, so a new controller object for
					// the same unit replaces the old one.
					if (null != this.m_vTEAMBLUE[i] && this.m_vTEAMBLUE[i].a_lUnitID == vCharCtrl.a_lUnitID)
					{
						this.m_vTEAMBLUE[i] = vCharCtrl; 
						break;
					}
				}
				
			}
			break;

		case TM_TeamType.Red:
			{
				if ( null == this.m_vTEAMRED )
					break;

				for( int i=0; this.m_vTEAMRED.Count > i; ++i )
				{
					if ( null != this.m_vTEAMRED[i] && this.m_vTEAMRED[i].a_lUnitID == vCharCtrl.a_lUnitID)
					{
						this.m_vTEAMRED[i] = vCharCtrl; break;
					}
				}
				
			}
			break;
		}
	}

	/// <summary>
	/// Rebuilds the scoreboard display. The kill and death labels are refreshed before the
	/// main-character check, so they update even when the panels cannot be assigned.
	/// </summary>
	public void ResetBattlefieldPlayerList()
	{
		this.ResetKD();

		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (null == vPlayUI || null == vPlayUI.a_vMainChar )
		{
			return;
		}

		// The left panel always shows the main character's own team; a team outside Blue and Red
		// leaves the earlier panel assignments in place.
		switch ((TM_TeamType)vPlayUI.a_vMainChar.a_vTeam)
		{
		case TM_TeamType.Blue:
			this.m_vLComponentList.a_vTeamList = this.m_vTEAMBLUE;
			this.m_vLComponentList.a_eTeamType = TM_TeamType.Blue;

			this.m_vRComponentList.a_vTeamList = this.m_vTEAMRED;
			this.m_vRComponentList.a_eTeamType = TM_TeamType.Red; break;

		case TM_TeamType.Red:
			this.m_vLComponentList.a_vTeamList = this.m_vTEAMRED;
			this.m_vLComponentList.a_eTeamType = TM_TeamType.Red;

			this.m_vRComponentList.a_vTeamList = this.m_vTEAMBLUE;
			this.m_vRComponentList.a_eTeamType = TM_TeamType.Blue; break;
		}
		// Both panels rebuild their rows only after their list and team type are set.
		this.m_vLComponentList.ResetList();
		this.m_vRComponentList.ResetList();

		// Enabling the backboard collider lets the open scoreboard catch input; ClosePlayerList
		// disables it again.
		if (null != m_vBackboardCollider)
		{
			m_vBackboardCollider.enabled = true;
		}

		if (this.m_vCloseBtn)
			this.m_vCloseBtn.SetActive(true);
		if (this.m_vMyKillLabelTween)
			this.m_vMyKillLabelTween.PlayForward();
		if (this.m_vMyDeathLabelTween)
			this.m_vMyDeathLabelTween.PlayForward();
	}

	/// <summary>
	/// Writes the main character's kills and deaths into the two labels using localized format
	/// keys.
	/// </summary>
	private void ResetKD()
	{
		TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (null == vPlayUI || null == vPlayUI.a_vMainChar)
		{
			return;
		}

		this.ResetFormatKEY( m_vMyKillCount, "text_key_ui_format_kill", vPlayUI.a_vMainChar.a_iKILL );
		this.ResetFormatKEY( m_vMyDeathCount, "text_key_ui_format_death", vPlayUI.a_vMainChar.a_iDEATH );

		if (null != vPlayUI.a_vStageDB && null != vPlayUI.a_vStageDB.a_vStageData && vPlayUI.a_vStageDB.a_vStageData.a_eType == TM_StageType.plunder)
		{
			if (vPlayUI.a_vMainChar.a_vTeam == 1)
			{
				// In plunder stages on team 1, the death label shows contribution as a percentage
				// with one decimal place instead. Example: 0.12345 × 1000 = 123.45, which
				// truncates to 123, and 123 / 10 gives 12.3.
				ResetFormatKEY(m_vMyDeathCount, "text_key_format_contribution", (int)(vPlayUI.a_vMainChar.a_fPlunderContribution * 1000) / 10f );
			}
		}
	}

	/// <summary>
	/// Reverses what ResetBattlefieldPlayerList turned on: panel tweens reset, backboard input off,
	/// close button hidden, label tweens played backward.
	/// </summary>
	public void ClosePlayerList()
	{
		if( this.m_vLComponentList )	this.m_vLComponentList.ResetPlayTween(true);
		if( this.m_vRComponentList )	this.m_vRComponentList.ResetPlayTween(true);
		if( this.m_vBackboardCollider ) this.m_vBackboardCollider.enabled = false;
		if( this.m_vCloseBtn )			this.m_vCloseBtn.SetActive(false);
		if ( this.m_vMyKillLabelTween )	this.m_vMyKillLabelTween.PlayReverse();
		if ( this.m_vMyDeathLabelTween)	this.m_vMyDeathLabelTween.PlayReverse();
	}

	/// <summary>
	/// Counts the main character's roster, treating team 0 as the blue roster and team 1 as the red
	/// one; any other team value returns 0.
	/// </summary>
	public int GetMyTeamCount()
	{
		if (m_vMainChar.a_vTeam == 0)
		{
			return m_vTEAMBLUE.Count;
		}
		else if (m_vMainChar.a_vTeam == 1)
		{
			return m_vTEAMRED.Count;
		}
		return 0; 
	}
	#endregion

	#region .. get/set ..
	public TM_BFPlayerListComponentCtrl a_vLComponentList
	{
		get { return m_vLComponentList; }
	}

	public TM_BFPlayerListComponentCtrl a_vRComponentList
	{
		get { return m_vRComponentList; }
	}
	#endregion
}
