/*
 * Controls one row of the field player list. ResetITEM binds a character controller, or null for
 * an empty slot, and sets team colors, class icon, kick button, labels and target marker. Update
 * then refreshes the labels every frame through ResetInfo. A row can instead show a friend through
 * ResetFriendName, and InviteFriend sends that friend an invite on the game-room session. Labels
 * are indexed by TM_UserLabel order, and the board and gauge color arrays are indexed by team
 * value.
 */
using M4NetCommon;
using UnityEngine;

[AddComponentMenu("TMComponent/Field playerlist item Ctrl")]
public class TM_FieldPlayerListItemCtrl : TM_Component
{
	/// <summary>
	/// Index order of m_vItemLables; the inspector array must follow it. ResetFriendName uses the
	/// matching literals 0 to 4.
	/// </summary>
	private enum TM_UserLabel
	{
		level,
		name,
		kill,
		death,
		revival,
		kickdeath,
		notattacktime
	}

	/// <summary>
	/// The bound character; null marks an empty slot. SetTarget and KickPlayer read it without a
	/// null check, so they need a bound row.
	/// </summary>
	protected TM_CharacterCtrl m_vItemCtrl;

	protected TM_FieldType m_eFieldType;

	/// <summary>
	/// Resolved once while None and then kept, including across later ResetITEM calls.
	/// </summary>
	protected TM_ClassType m_eClass;

	protected TM_Listlocation m_eLocation;

	protected TM_TeamType m_eTeamType = TM_TeamType.none;

	protected EventDelegate m_vEventDelegate;

	/// <summary>
	/// Loaded lazily by the first DeathCheck; the count stage type means not yet loaded.
	/// </summary>
	protected TM_BattleFieldData m_vBattleData;

	protected TM_StageType m_eStageType = TM_StageType.count;

	private int m_iLoginDate;

	private long m_lFriendID;

	protected string m_strName = string.Empty;

	[SerializeField]
	protected UISprite m_vBoard;

	[SerializeField]
	protected GameObject[] m_vStateIcon;

	[SerializeField]
	protected GameObject[] m_vCharacterICONs;

	[SerializeField]
	protected UILabel[] m_vItemLables;

	[SerializeField]
	protected UISprite m_vHPGauge;

	[SerializeField]
	protected GameObject[] m_vItemBasic;

	[SerializeField]
	protected Color[] m_vBoardColors;

	[SerializeField]
	protected Color[] m_vHPGaugeColors;

	[SerializeField]
	protected Color[] m_vFontColors;

	[SerializeField]
	protected GameObject[] m_vFriendType;

	[SerializeField]
	protected GameObject m_vKickButton;

	public TM_CharacterCtrl a_vITEM
	{
		get
		{
			return this.m_vItemCtrl;
		}
	}

	public int a_iLoginDate
	{
		get
		{
			return this.m_iLoginDate;
		}
	}

	public long a_lFriendID
	{
		get
		{
			return this.m_lFriendID;
		}
		set
		{
			this.m_lFriendID = value;
		}
	}

	public string a_strName
	{
		get
		{
			return this.m_strName;
		}
	}

	/// <summary>
	/// Refreshes the labels every frame so they track the character's live stats.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		this.ResetInfo();
	}

	public void CalcRevivalTimer()
	{
		if (this.m_vItemCtrl == null)
		{
			return;
		}
		// A remaining time of 0 or less counts as alive, so 0.0 is alive and 2.3 is dead.
		TM_ItemState eSTATE = (double)this.m_vItemCtrl.a_fRemainRevivalTime <= 0.0 ? TM_ItemState.Alive : TM_ItemState.Death;
		this.UpdateSTATE(eSTATE);
	}

	public void ResetFriendName(long lFriendID, string strName, int iLoginDate, long lExp, byte btClassID)
	{
		this.m_vItemLables[1].text = strName;
		this.m_strName = strName;
		this.m_iLoginDate = iLoginDate;
		this.m_lFriendID = lFriendID;
		TM_LevelData tM_LevelData = TM_LevelData.ExpToLevelData(lExp);
		base.ResetFormatKEY(this.m_vItemLables[0], "text_key_ui_format_level", new object[]
		{
			tM_LevelData.a_iLevel
		});
		// Class IDs 1 to 3 turn on icons 0 to 2. Other IDs show no icon, and icons are never
		// turned off here.
		switch (btClassID)
		{
		case 1:
			this.m_vCharacterICONs[0].SetActive(true);
			break;
		case 2:
			this.m_vCharacterICONs[1].SetActive(true);
			break;
		case 3:
			this.m_vCharacterICONs[2].SetActive(true);
			break;
		}
		// A friend row hides kill, death and revival labels and shows friend type 0.
		this.m_vItemLables[2].gameObject.SetActive(false);
		this.m_vItemLables[3].gameObject.SetActive(false);
		this.m_vItemLables[4].gameObject.SetActive(false);
		this.m_vFriendType[0].SetActive(true);
	}

	public void ResetITEM(TM_Listlocation eLocation, TM_FieldType eFieldType, EventDelegate vEventDelegate, TM_CharacterCtrl vCtrl = null)
	{
		this.m_vEventDelegate = vEventDelegate;
		this.m_vItemCtrl = vCtrl;
		// The team value indexes m_vBoardColors and m_vHPGaugeColors, so both arrays need an entry
		// for none and for every team.
		this.m_eTeamType = (vCtrl == null) ? TM_TeamType.none : ((TM_TeamType)vCtrl.a_vTeam);
		// An empty slot only gets the none-team board color and the empty layout.
		if (vCtrl == null)
		{
			this.ResetBoardColor();
			this.ResetJoinState();
			return;
		}
		// The class must be resolved before ResetCharacterICON, which reads m_eClass.
		this.GetCless();
		this.m_eLocation = eLocation;
		this.m_eFieldType = eFieldType;
		this.ResetJoinState();
		this.ResetBoardColor();
		this.ResetHPGaugeColor();
		this.ResetCharacterICON();
		this.DeathCheck();
		this.ResetInfo();
		this.SetTarget(this.m_vItemCtrl.a_bTarget);
	}

	private TM_ClassType GetCless()
	{
		if (this.m_eClass == TM_ClassType.None)
		{
			// Stops at the first class whose data accepts the character's class code. If none
			// matches, m_eClass ends at count and no icon is shown.
			for (this.m_eClass = TM_ClassType.burster; this.m_eClass < TM_ClassType.count; this.m_eClass++)
			{
				TM_ClassData classData = TM_ClassData.GetClassData(this.m_eClass);
				if (classData.CheckClassCode(this.m_vItemCtrl.a_vCharacterDB.a_vClassData.a_iClassCode))
				{
					break;
				}
			}
		}
		return this.m_eClass;
	}

	public void UpdateItemInfo(TM_ItemState eSTATE)
	{
		if (this.m_vItemCtrl == null)
		{
			return;
		}
		// Rechecks the kick button and refreshes the labels; the state argument is not read.
		this.DeathCheck();
		this.ResetInfo();
	}

	private void ResetCharacterICON()
	{
		// The offset from burster picks the icon: burster is 0, the next class is 1, and only the
		// matching icon of the three stays active.
		int num = this.m_eClass - TM_ClassType.burster;
		for (int i = 0; i < 3; i++)
		{
			this.m_vCharacterICONs[i].SetActive((num == i) ? true : false);
		}
	}

	private void UpdateSTATE(TM_ItemState eSTATE)
	{
		// State icon 1 and the revival label are shown only while dead.
		if (this.m_vStateIcon[1] != null)
		{
			this.m_vStateIcon[1].SetActive((eSTATE == TM_ItemState.Alive) ? false : true);
		}
		if (this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.revival) != null)
		{
			this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.revival).gameObject.SetActive((eSTATE == TM_ItemState.Alive) ? false : true);
		}
		this.ResetLabelColor(TM_FieldPlayerListItemCtrl.TM_UserLabel.level, eSTATE);
		this.ResetLabelColor(TM_FieldPlayerListItemCtrl.TM_UserLabel.name, eSTATE);
		this.ResetLabelColor(TM_FieldPlayerListItemCtrl.TM_UserLabel.kill, eSTATE);
		this.ResetLabelColor(TM_FieldPlayerListItemCtrl.TM_UserLabel.death, eSTATE);
		if (this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.revival).gameObject.activeSelf)
		{
			// The countdown is truncated and then increased by one, so 2.3 s shows 3 and 0.4 s
			// shows 1.
			base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.revival), "text_key_ui_format_val", new object[]
			{
				(int)this.m_vItemCtrl.a_fRemainRevivalTime + 1
			});
		}
	}

	private void ResetBoardColor()
	{
		this.m_vBoard.color = this.m_vBoardColors[(int)this.m_eTeamType];
	}

	private void ResetLabelColor(TM_FieldPlayerListItemCtrl.TM_UserLabel eLABEL, TM_ItemState eUSERSTATE)
	{
		switch (eLABEL)
		{
		case TM_FieldPlayerListItemCtrl.TM_UserLabel.level:
		case TM_FieldPlayerListItemCtrl.TM_UserLabel.name:
			// Font color 0 is normal for level and name, 1 is normal for kill and death, and 2 is
			// used for any of them while dead.
			this.GetItemLabel(eLABEL).color = this.m_vFontColors[(eUSERSTATE == TM_ItemState.Death) ? 2 : 0];
			break;
		case TM_FieldPlayerListItemCtrl.TM_UserLabel.kill:
		case TM_FieldPlayerListItemCtrl.TM_UserLabel.death:
			// Outside battlefields, kill and death keep their current color.
			if (this.m_eFieldType == TM_FieldType.battlefield)
			{
				this.GetItemLabel(eLABEL).color = this.m_vFontColors[(eUSERSTATE == TM_ItemState.Death) ? 2 : 1];
			}
			break;
		}
	}

	public void ResetInfo()
	{
		if (this.m_vItemCtrl == null)
		{
			return;
		}
		base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.level), "text_key_ui_format_level", new object[]
		{
			this.m_vItemCtrl.a_vCharacterDB.a_iLevel
		});
		base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.name), "text_key_ui_format_val", new object[]
		{
			this.m_vItemCtrl.a_strNickName
		});
		// Subjugate hides kill and death. Battlefield fills kill, death, kick-death and not-attack
		// time. Other field types leave those labels untouched.
		switch (this.m_eFieldType)
		{
		case TM_FieldType.subjugate:
			this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.kill).gameObject.SetActive(false);
			this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.death).gameObject.SetActive(false);
			break;
		case TM_FieldType.battlefield:
			base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.kill), "text_key_ui_format_kill", new object[]
			{
				this.m_vItemCtrl.a_iKILL
			});
			base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.death), "text_key_ui_format_death", new object[]
			{
				this.m_vItemCtrl.a_iDEATH
			});
			base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.kickdeath), "text_key_ui_format_val", new object[]
			{
				this.m_vItemCtrl.a_iKICKDEATH
			});
			base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.notattacktime), "text_key_ui_format_val", new object[]
			{
				this.m_vItemCtrl.a_fNOTATTACKTIME
			});
			break;
		}
		this.m_vHPGauge.fillAmount = (float)this.m_vItemCtrl.a_intTOfloat;
		TM_PlayUI tM_PlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (tM_PlayUI != null)
		{
			// In plunder stages, team 1 rows replace the death text with contribution truncated to
			// one decimal percent: 0.12345 becomes 123, which shows as 12.3.
			if (tM_PlayUI.a_vStageDB != null && tM_PlayUI.a_vStageDB.a_vStageData != null && tM_PlayUI.a_vStageDB.a_vStageData.a_eType == TM_StageType.plunder && this.m_vItemCtrl.a_vTeam == 1)
			{
				base.ResetFormatKEY(this.GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel.death), "text_key_format_contribution", new object[]
				{
					(float)((int)(this.m_vItemCtrl.a_fPlunderContribution * 1000f)) / 10f
				});
			}
		}
	}

	private void ResetJoinState()
	{
		// Basic slot 0 is the bound layout and 1 is the empty one; EnableFriendType swaps 1 for 2.
		bool flag = (this.m_vItemCtrl == null) ? false : true;
		this.m_vItemBasic[0].SetActive(flag);
		this.m_vItemBasic[1].SetActive(!flag);
	}

	public void OnItemClick()
	{
		if (this.m_vEventDelegate == null)
		{
			return;
		}
		TM_Listlocation eLocation = this.m_eLocation;
		// Only left and right rows run the delegate; other locations ignore clicks.
		if (eLocation != TM_Listlocation.left)
		{
			if (eLocation == TM_Listlocation.right)
			{
				this.m_vEventDelegate.Execute();
			}
		}
		else
		{
			this.m_vEventDelegate.Execute();
		}
	}

	public void SetTarget(bool bActive)
	{
		// Targeting a row that is already marked clears the marker, hands the view back to the
		// main character and drops the UI's target. Otherwise the marker simply follows bActive.
		if (this.m_vStateIcon[0].activeSelf && bActive)
		{
			this.m_vStateIcon[0].SetActive(false);
			TM_UIBaseMMO tM_UIBaseMMO = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
			if (tM_UIBaseMMO != null && tM_UIBaseMMO.a_vMainChar != null)
			{
				tM_UIBaseMMO.MoveMAIN(tM_UIBaseMMO.a_vMainChar);
				tM_UIBaseMMO.a_vTargetCharCtrl = null;
			}
		}
		else
		{
			this.m_vStateIcon[0].SetActive(bActive);
		}
		// Keeps the character's target flag equal to the marker's visible state.
		this.m_vItemCtrl.a_bTarget = this.m_vStateIcon[0].activeSelf;
		if (this.m_vStateIcon[0].activeSelf)
		{
			TM_PlayUI tM_PlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
			if (tM_PlayUI == null || tM_PlayUI.a_vGamePanel == null)
			{
				return;
			}
			// The marked row becomes the play UI's target, and any fixed camera location is
			// cancelled.
			tM_PlayUI.a_vTargetCharCtrl = this;
			tM_PlayUI.a_vGamePanel.CancelFixLocation();
		}
	}

	public void InviteFriend()
	{
		TM_Session host = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.GAME_ROOM);
		if (host == null)
		{
			return;
		}
		// The invite carries the friend ID, the host's group ID and the current stage ID.
		new CS_FRIENDINVITE_REQ
		{
			lTargetID = this.m_lFriendID,
			nGroupID = host.a_iGroupID,
			nMapID = TM_ResMGR.a_inst.a_iCurrentStageID
		}.Send(host);
	}

	private void ResetHPGaugeColor()
	{
		this.m_vHPGauge.color = this.m_vHPGaugeColors[(int)this.m_eTeamType];
	}

	private UILabel GetItemLabel(TM_FieldPlayerListItemCtrl.TM_UserLabel eLABEL)
	{
		return (this.m_vItemLables == null || (int)eLABEL >= this.m_vItemLables.Length) ? null : this.m_vItemLables[(int)eLABEL];
	}

	public void EnableFriendType()
	{
		this.m_vItemBasic[1].SetActive(false);
		this.m_vItemBasic[2].SetActive(true);
	}

	public void KickPlayer()
	{
		TM_Session host = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.GAME_ROOM);
		if (host == null)
		{
			return;
		}
		// Starts a kick vote against the bound character's unit ID on the game-room session.
		host.SendCS_KICKVOTESTART_REQ(this.m_vItemCtrl.a_lUnitID);
	}

	public void DeathCheck()
	{
		if (this.m_vBattleData == null)
		{
			TM_CharacterDB characterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
			if (characterDB == null)
			{
				return;
			}
			TM_StageDB stageDB = characterDB.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
			if (stageDB == null)
			{
				return;
			}
			this.m_vBattleData = stageDB.a_vStageData.a_vStageBattleFieldData;
			this.m_eStageType = stageDB.a_vStageData.a_eType;
		}
		TM_StageType eStageType = this.m_eStageType;
		if (eStageType == TM_StageType.battlefield)
		{
			TM_PlayUI tM_PlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
			if (tM_PlayUI == null || tM_PlayUI.a_vMainChar == null)
			{
				return;
			}
			// In battlefield stages, the kick button appears for teammates of the main character
			// whose not-attack time is negative. This method never hides it.
			if (this.m_vBattleData != null && this.m_vItemCtrl.a_vTeam == tM_PlayUI.a_vMainChar.a_vTeam && this.m_vItemCtrl.a_fNOTATTACKTIME < 0f)
			{
				this.m_vKickButton.SetActive(true);
			}
		}
	}

	public void ResetKickButton(bool bState)
	{
		// Acts only while the button is hidden, so once shown it cannot be hidden through here.
		if (this.m_vKickButton.activeSelf)
		{
			return;
		}
		this.m_vKickButton.SetActive(bState);
	}

	public void ResetActiveStateIcon(int iIndex, bool bActive)
	{
		// iIndex must be valid for m_vStateIcon; elsewhere, index 0 is the target marker and 1 the
		// death marker.
		this.m_vStateIcon[iIndex].SetActive(bActive);
	}
}
