/*
 * Runs the battlefield entry screen. On Awake it collects one battlefield stage per difficulty
 * from the stage chart and sets the invite toggle. ResetBattlefieldPrepare then locks or unlocks
 * each difficulty button by the required stage's clear result, selects a default difficulty, and
 * starts the NPC talk, hot-time display and tutorial. Choosing a difficulty fills in the preview
 * image, magnification, rating comparison, rewards and drop range. Starting checks the clear
 * requirement again and either calls the stage-start API and loads the scene, or opens a message
 * box that the close handler dismisses before it closes the screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 배틀필드 준비 컨트롤러
/// </summary>
[AddComponentMenu("TMComponent/Battlefield Prepare Ctrl")]
class TM_BattlefieldPrepareCtrl : TM_SimpleComp
{
	#region .. constructor ..
	#endregion

	#region .. variable ..
	[SerializeField]
	protected UILabel[]						m_vLabels;
	[SerializeField]
	protected UILabel						m_vNpcTalkLabel;
	[SerializeField]
	protected string[]						m_vNpcTalks;
	[SerializeField]
	protected GameObject					m_vNpcTalkCursor;
	[SerializeField]
	protected GameObject[]					m_vDifficultyOPENs;
	[SerializeField]
	protected GameObject[]					m_vDifficultyLOCKs;
	
	[SerializeField]
	protected TM_StageCtrl					m_vStageCtrl;

	[SerializeField]
	protected TweenAlpha					m_vRatingWarningTween;
	/// <summary>
	/// Message box opened by this screen; while it is set, CloseBattlefieldPrepare only destroys
	/// it.
	/// </summary>
	protected GameObject					m_vRequestMsgUI;

	[SerializeField]
	protected UISprite						m_vStagePreviewIMG;
	
	[SerializeField]
	protected GameObject[]					m_vInviteAllow;
	/// <summary>
	/// Callback supplied by the caller of ResetBattlefieldPrepare and run when the screen closes.
	/// </summary>
	protected EventDelegate					m_vCloseDelegate;

    [SerializeField]
    protected TM_HottimeCtrl                m_vHottimeCtrl;

	/// <summary>
	/// Starts at count, a value that is never a key in m_dicStageDATA, until a difficulty is
	/// selected.
	/// </summary>
	protected TM_Difficulty					m_eCurrentDifficulty = TM_Difficulty.count;
	/// <summary>
	/// Battlefield stage data keyed by difficulty, filled by InitBattlefieldStage.
	/// </summary>
	protected Dictionary< TM_Difficulty, TM_StageData>	m_dicStageDATA =new Dictionary< TM_Difficulty, TM_StageData>();

	protected int							m_iCurrentNpcTalkIndex = 0;

	/// <summary>
	/// Localization keys indexed by the stage's drop grade values, so those values must fall
	/// between 0 and 7.
	/// </summary>
	protected string[] m_strRatingKEYs = new string[]
	{
		"text_key_rarity1", "text_key_rarity2", "text_key_rarity3",	"text_key_rarity4",
		"text_key_rarity5",	"text_key_rarity6",	"text_key_rarity7", "text_key_rarity8"
		
	};

	[SerializeField]
	protected Color32[]						m_vColor;

    protected const string m_strInfoKEY = "text_key_url_battlefield_explanation_global";
	#endregion

	#region .. function: protected ..
	/// <summary>
	/// Builds the stage table once on Awake, so every later reset works from the same chart
	/// snapshot.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		this.InitBattlefieldStage();
	}

	/// <summary>
	/// Call this each time the screen opens. The explanation page opens only the first time, and
	/// the saved flag stops it from opening again.
	/// </summary>
	public void ResetBattlefieldPrepare(EventDelegate vCloseDelegate)
	{
		TM_UIBase.a_vCurrentUI.a_vUICamera.enabled = true;
		m_vCloseDelegate	= vCloseDelegate;

		this.ResetDifficultyButtons();
		this.ResetNpcTalk();
        this.ResetEvent();

		TM_TutorialMGR.a_inst.ChoiceTutorial( TM_TutorialTYPE.Prepare_Battlefield );

        if (false == TM_ResMGR.a_inst.a_CheckBattlefieldExplanation)
        {
            TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
            TM_ResMGR.a_inst.a_CheckBattlefieldExplanation = true;
            TM_ResMGR.a_inst.SaveCheckExplanation(TM_ExplanatinTYPE.Battlefield);
        }
	}

	/// <summary>
	/// Scans every chart entry and keeps only battlefield stages. When two stages share a
	/// difficulty, the later one replaces the earlier.
	/// </summary>
	private void InitBattlefieldStage()
	{
		TM_ChartDB vDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>( TM_ChartType.Stage );
		if( null == vDB ) return;

		System.Collections.Generic.Dictionary<int, TM_ChartData>  vChartData = vDB.GetDIC();

		this.m_dicStageDATA.Clear();
		foreach( TM_StageData vData in vChartData.Values )
		{
			if( TM_StageType.battlefield != vData.a_eType ) continue;

			if( this.m_dicStageDATA.ContainsKey( vData.a_eDifficulty ) )
				this.m_dicStageDATA.Remove( vData.a_eDifficulty );
			this.m_dicStageDATA.Add( vData.a_eDifficulty, vData );

		}

		// Element 0 is shown when inviting is allowed and element 1 when it is not, so exactly one
		// of the two objects is active.
		m_vInviteAllow[0].SetActive( TM_ResMGR.a_inst.a_BattleFieldInviteOption == true ? true : false);
		m_vInviteAllow[1].SetActive( TM_ResMGR.a_inst.a_BattleFieldInviteOption == true ? false : true);

		return;
	}

	/// <summary>
	/// The first close while a message box is open dismisses only that box; a second close runs the
	/// caller's delegate.
	/// </summary>
	public void CloseBattlefieldPrepare()
	{
		if( m_vRequestMsgUI )
		{
			TM_UIBase.a_vCurrentUI.DestroyUI( m_vRequestMsgUI );
			m_vRequestMsgUI = null;
			return;
		}

		if( null == m_vCloseDelegate )
			return;

		m_vCloseDelegate.Execute();

		return;
	}

	/// <summary>
	/// Restarts the talk at its first line and shows the advance cursor only when there is at least
	/// one line.
	/// </summary>
	private void ResetNpcTalk()
	{
		m_iCurrentNpcTalkIndex	= 0;
		bool bEnable			= null != m_vNpcTalks && 0 < m_vNpcTalks.Length;
		m_vNpcTalkCursor.SetActive( bEnable );

		this.ResetNpcTalkLabel();
	}

	public void NextNpcTalk()
	{
		m_iCurrentNpcTalkIndex = Math.Min( m_iCurrentNpcTalkIndex+1, m_vNpcTalks.Length-1 );
		this.ResetNpcTalkLabel();

		if( m_vNpcTalks.Length-1 <= m_iCurrentNpcTalkIndex)
			m_vNpcTalkCursor.SetActive(false);
	}

	/// <summary>
	/// Localizes the current talk key and wraps it in the generic value format.
	/// </summary>
	private void ResetNpcTalkLabel()
	{
		if( null == m_vNpcTalks || 0 >= m_vNpcTalks.Length )
			return;

		this.ResetFormatKEY( m_vNpcTalkLabel
						   , "text_key_ui_format_val"
						   , Localization.Get(m_vNpcTalks[ m_iCurrentNpcTalkIndex ])
						   );

		return;
	}

	/// <summary>
	/// GUI: 난이도 설정
	/// </summary>
	public void OnSelectDifficulty( GameObject vSelf )
	{
		// Tints the pressed button with m_vColor[0] and all others with m_vColor[1]. Array
		// position i is taken as the difficulty value, so button order must follow TM_Difficulty.
		if( null == vSelf) return;
		
		for( int i=0; i<m_vDifficultyOPENs.Length; ++i )
		{
			UISprite vSprite = m_vDifficultyOPENs[i].GetComponent<UISprite>();
			if( !vSprite ) continue;

			vSprite.color = (m_vDifficultyOPENs[i] == vSelf) ? m_vColor[0] : m_vColor[1];
			// The selected difficulty is whichever index ended up with the highlight color.
			m_eCurrentDifficulty = ( vSprite.color == m_vColor[0] ) ? (TM_Difficulty)i : m_eCurrentDifficulty;
		}

		// Both refreshes read m_dicStageDATA at the chosen difficulty, so the selected button must
		// have stage data.
		this.ResetStagePreivewImage();
		this.ResetContents();
	}

	/// <summary>
	/// Sets each difficulty's open or lock object, then selects the lowest difficulty that has
	/// stage data, whether it is open or locked.
	/// </summary>
	private void ResetDifficultyButtons()
	{
		if( null == this.m_dicStageDATA || 0 >= this.m_dicStageDATA.Count )
			return;

		// 맵 정보 보유 여부, 오픈 조건 확인
		for( TM_Difficulty eDIFF=TM_Difficulty.easy;	eDIFF<TM_Difficulty.count; ++eDIFF )
		{
			// 맵 정보 없을 시 잠금
			if( !this.m_dicStageDATA.ContainsKey( eDIFF ) )
			{
				// A difficulty with no battlefield stage is always shown as locked.
				this.m_vDifficultyOPENs[(int)eDIFF].SetActive(false);
				this.m_vDifficultyLOCKs[(int)eDIFF].SetActive(true);
			}
			// 맵 정보 있을 시 오픈 조건 확인
			else
			{
				// A stage with no requirement is open; otherwise the player's record for the
				// required stage decides.
				TM_StageDB vRequired	= (null != this.m_dicStageDATA[eDIFF].a_vRequired) ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB( this.m_dicStageDATA[eDIFF].a_vRequired.a_iID ) : null;
				bool bOpenCondition		= null == vRequired;

				// 오픈 조건 검사 - null==vRequired : 진입조건 없음
				if( null != vRequired )
				{
					// A Perfect, Good or NotBad result opens the difficulty; any other result,
					// including one with no clear, leaves it locked.
					switch(  vRequired.a_eResult  )
					{
					case TM_StageResult.Perfect:
					case TM_StageResult.Good:
					case TM_StageResult.NotBad:		bOpenCondition = true; break;
					}
				}

				// 버튼 상태 정리
				this.m_vDifficultyOPENs[(int)eDIFF].SetActive(bOpenCondition);
				this.m_vDifficultyLOCKs[(int)eDIFF].SetActive(!bOpenCondition);
			}
		}

		// 기본 난이도 설정
		for( TM_Difficulty eDIFF=TM_Difficulty.easy;	eDIFF<TM_Difficulty.count; ++eDIFF )
		{
			// The first difficulty found with data becomes the default, and the method stops
			// there.
			if(!this.m_dicStageDATA.ContainsKey( eDIFF ))
				continue;

			this.OnSelectDifficulty( this.m_vDifficultyOPENs[(int)eDIFF] );
			return;
		}

		return;
	}

	/// <summary>
	/// GUI: 전투 시작
	/// </summary>
	public void OnStartBattlefield()
	{
		// Repeats the same clear check as ResetDifficultyButtons, so a locked difficulty cannot
		// start.
		if( null==m_vStageCtrl)
			return;

		if( !this.m_dicStageDATA.ContainsKey( this.m_eCurrentDifficulty ) )
			return;

		TM_StageData vStageData	= m_dicStageDATA[ this.m_eCurrentDifficulty ];
		TM_CharacterDB vCharDB	= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if( null == vStageData || null == vCharDB )
			return;

		// 클리어 기록 보유 여부 검사
		TM_StageDB vRequired	= ( null != vStageData.a_vRequired ) ? vCharDB.GetStageDB( vStageData.a_vRequired.a_iID ) : null;
		bool bClear				= ( null == vRequired );

		if( null != vRequired )
		{
			switch(  vRequired.a_eResult  )
			{
			case TM_StageResult.Perfect:
			case TM_StageResult.Good:
			case TM_StageResult.NotBad:		bClear = true; break;
			}			
		}

		if( bClear )
		{
			// Stores the stage ID before the API call, so LoadScene in OnAPIComplete knows which
			// stage to load.
			m_vStageCtrl.a_iStageID = m_dicStageDATA[ m_eCurrentDifficulty ].a_iID;
			// Runs the stage-start request as a coroutine; the scene loads only when the request
			// calls OnAPIComplete.
			StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_START( this.m_dicStageDATA[ this.m_eCurrentDifficulty ].a_iID, false, false, false, 0, 0, 0, 0, false, CreateEventDelegate(this, "OnAPIComplete") ) );
		}
		else
		{
			string strMessage	= string.Format( Localization.Get("text_key_ui_required_stage"), Localization.Get( vRequired.a_vStageData.a_strNameKey ) );
			// Keeps the message box so that the close handler dismisses it first.
			m_vRequestMsgUI		= TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, strMessage, new string[]{"text_key_ui_ok"});
		}

		return;
	}

	public void OnAPIComplete()
	{
		m_vStageCtrl.LoadScene();
	}

	private void ResetContents()
	{
		// Shows the reward multiplier for the current difficulty from the formula table, then the
		// rating and reward details.
		float fBattleRate	= TM_FormulaData.GetBattlefieldDiffcultyBtRate( this.m_eCurrentDifficulty );

		this.ResetFormatKEY( GetLabel( TM_BattlefieldPrepareLabel.Magnification ), "text_key_ui_format_magnification_val", fBattleRate );
		this.ResetRecommended( m_dicStageDATA[ this.m_eCurrentDifficulty ] );
	}

	/// <summary>
	/// 추천 장비 등급 표기
	/// </summary>
	private void ResetRecommended( TM_StageData vDATA )
	{
		// Fills in the rating comparison, rewards and drop range, and plays a warning when the
		// player's average rating is below the recommended one.
		TM_CoreLevelData vCoreLevel	= TM_CoreLevelData.GetCoreLevelData( vDATA.a_iCoreLevel );
		TM_CharacterDB vChar		= TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		// Stops any earlier warning first, so it plays only when the new comparison calls for it.
		this.RatingWarningTweenSTOP();

		if( null==vCoreLevel || null == vChar || null == vChar.a_vAverageRating ) return;

		// Sets the stage's level adjustment and recomputes stats, so the average rating reflects
		// play in this stage; the end of the method sets it back.
		vChar.a_iRevCoreLevel	= vDATA.a_iLevelREV;
		if( 0 < vChar.a_iRevCoreLevel )
			vChar.UpdateSTATs();

		string strCoreKEY		= Localization.Get( vCoreLevel.a_strRatingKEY );
		string strCoreRating	= TM_ResMGR.GetRatingColorHex( (TM_ItemGradeType)vCoreLevel.a_iRatingCode );
		string strUserKEY		= Localization.Get( vChar.a_vAverageRating.a_strRatingKEY );
		string strUserRating	= TM_ResMGR.GetRatingColorHex( (TM_ItemGradeType)vChar.a_vAverageRating.a_iRatingCode );

		int iBouns_Gold			= 0;
		int iBouns_Exp			= 0;

		TM_EventDB vTempData	= TM_EventMGR.a_inst.GetEventData( TM_EventType.hottime_goldboost );
		if( vTempData != null && vTempData.IsEvent() == true )
		{
			// Integer division turns the event value into a whole multiplier: 200 gives 2 and 150
			// gives 1.
			iBouns_Gold		= vTempData.a_iValue / 100;
		}

		vTempData				=  TM_EventMGR.a_inst.GetEventData( TM_EventType.hottime_expboost );	
		if( vTempData != null && vTempData.IsEvent() == true )
		{
			iBouns_Exp	= vTempData.a_iValue / 100;
		}

		// Example: 1000 base gold with a multiplier of 2 gives a 2000 bonus, so the label shows
		// 3000.
		iBouns_Gold		= (int)vDATA.a_lGoldinfo * iBouns_Gold;
		iBouns_Exp		= (int)vDATA.a_lEXPinfo * iBouns_Exp;

		this.ResetFormatKEY( GetLabel( TM_BattlefieldPrepareLabel.MyRating		), "text_key_format_rating_level_incolor", strUserRating, strUserKEY,	vChar.a_vAverageRating.a_iRatingLevel );
		this.ResetFormatKEY( GetLabel( TM_BattlefieldPrepareLabel.RecommendRating	), "text_key_format_rating_level_incolor", strCoreRating, strCoreKEY,	vCoreLevel.a_iRatingLevel );
		this.ResetFormatKEY( GetLabel( TM_BattlefieldPrepareLabel.RewardExp		), "text_key_format_reward_battle_exp",			vDATA.a_lEXPinfo + iBouns_Exp		);
		this.ResetFormatKEY( GetLabel( TM_BattlefieldPrepareLabel.RewardGold	), "text_key_format_reward_battle_gold",		vDATA.a_lGoldinfo + iBouns_Gold		);

		string strMINGradeColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vDATA.a_iDropGradeMIN);
		string strMAXGradeColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vDATA.a_iDropGradeMAX);

		// Wraps each grade name in a color tag and a closing [-] tag, so each grade shows in its
		// own color.
		string strMINGrade = "[" + strMINGradeColor + "]" + Localization.Get(m_strRatingKEYs[vDATA.a_iDropGradeMIN]) + "[-]";
		string strMAXGrade = "[" + strMAXGradeColor + "]" + Localization.Get(m_strRatingKEYs[vDATA.a_iDropGradeMAX]) + "[-]";
		ResetFormatKEY( GetLabel(TM_BattlefieldPrepareLabel.GainRange), "text_key_format_val_swungdesh_val", strMINGrade, strMAXGrade );
			
		// Warns when the player's rating code is lower, or the code is equal but the level within
		// it is lower.
		if ( (int)vChar.a_vAverageRating.a_iRatingCode < vCoreLevel.a_iRatingCode)
		{
			this.RatingWarningTweenPLAY();
		}
		else if ( (int)vChar.a_vAverageRating.a_iRatingCode == vCoreLevel.a_iRatingCode
			   && (int)vChar.a_vAverageRating.a_iRatingLevel < vCoreLevel.a_iRatingLevel )
		{
			this.RatingWarningTweenPLAY();
		}

		// Clears the temporary level adjustment and recomputes stats, so later screens see the
		// normal values.
		if( 0 < vChar.a_iRevCoreLevel )
		{
			vChar.a_iRevCoreLevel = 0;
			vChar.UpdateSTATs();
		}
	}

	/// <summary>
	/// 스테이지 난이도에 관련된 이미지 셋팅
	/// </summary>
	private void ResetStagePreivewImage()
	{
		if( null==m_vStagePreviewIMG )
			return;

		m_vStagePreviewIMG.spriteName = m_dicStageDATA[ this.m_eCurrentDifficulty ].a_strStageImageNameKey;
	}

	/// <summary>
	/// 등급 경고 연출 정지
	/// </summary>
	private void RatingWarningTweenSTOP()
	{
		// Switching to Once before playing in reverse makes the fade run back a single time and
		// stop.
		this.m_vRatingWarningTween.style = UITweener.Style.Once;
		this.m_vRatingWarningTween.PlayReverse();
	}

	/// <summary>
	/// 등급 경고 연출 시작
	/// </summary>
	private void RatingWarningTweenPLAY()
	{
		// PingPong keeps the warning blinking until RatingWarningTweenSTOP is called.
		this.m_vRatingWarningTween.enabled = true;
		this.m_vRatingWarningTween.style = UITweener.Style.PingPong;
		this.m_vRatingWarningTween.PlayForward();
	}

	/// <summary>
	/// Finds which difficulty the pressed lock belongs to. If none matches, the index ends at
	/// count, which is never a key, so the method returns.
	/// </summary>
	public void OnDifficultyLockNotice( GameObject vSelectLock )
	{
		// 난이도 찾기
		TM_Difficulty eINDEX = TM_Difficulty.count;
		for( eINDEX=TM_Difficulty.easy; eINDEX<TM_Difficulty.count; ++eINDEX )
		{
			if( this.m_vDifficultyLOCKs[(int)eINDEX] == vSelectLock )
				break;
		}

		if( null == this.m_dicStageDATA || !this.m_dicStageDATA.ContainsKey( eINDEX ) )
			return;

		TM_StageData vDATA		= this.m_dicStageDATA[ eINDEX ];
		TM_StageDB vRequired	= ( null != vDATA.a_vRequired ) ? TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB( vDATA.a_vRequired.a_iID ) : null;
		// The notice appears only when the recorded result is greater than TM_StageResult.Count in
		// enum order.
		if( null!=vRequired && TM_StageResult.Count < vRequired.a_eResult )
		{
			string strMessage = string.Format( Localization.Get("text_key_format_open_condition"), Localization.Get( vRequired.a_vStageData.a_strNameKey ) );
			m_vRequestMsgUI = TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, strMessage, new string[]{"text_key_ui_ok"});
		}

		return;
	}
    //---------------------------------------------
    // 설명창 확인 클릭.
    //---------------------------------------------
    public void OnClick_BattlefieldInfo()
    {
        TM_UIBase.a_vCurrentUI.OpenURL(Localization.Get(m_strInfoKEY));
    }

	/// <summary>
	/// 초대 설정
	/// </summary>
	public void SetAllowInvite( GameObject vObj )
	{
		// Pressing element 0, which is shown while invites are allowed, turns invites off;
		// pressing any other object turns them on.
		TM_ResMGR.a_inst.a_BattleFieldInviteOption = true;
		if ( m_vInviteAllow[ 0 ] == vObj )
		{
			TM_ResMGR.a_inst.a_BattleFieldInviteOption = false;
		}
		else
		{
			TM_ResMGR.a_inst.a_BattleFieldInviteOption = true;
		}

		// Saves the choice as 1 for allowed and 0 for not allowed.
		TM_ResMGR.a_inst.SaveBattleFieldInviteFlag( TM_ResMGR.a_inst.a_BattleFieldInviteOption == true ? 1 : 0 );
	}

	private UILabel GetLabel( TM_BattlefieldPrepareLabel eLABEL )
	{
		// Returns null when the label array is missing or too short for the requested slot.
		return ( null != m_vLabels && (int)eLABEL < m_vLabels.Length ) ? m_vLabels[(int)eLABEL] : null;
	}
	/// <summary>
	/// Each value is an index into m_vLabels, so the inspector order must be Magnification,
	/// GainRange, MyRating, RecommendRating, RewardExp, RewardGold.
	/// </summary>
	protected enum TM_BattlefieldPrepareLabel
	{
		Magnification,
		GainRange,
		MyRating,
		RecommendRating,
		RewardExp,
		RewardGold,
		Count,
	}

    /// <summary>
    /// Asks the hot-time display to show battlefield events, if one is assigned.
    /// </summary>
    protected void ResetEvent()
    {
        if (m_vHottimeCtrl)
        {
            m_vHottimeCtrl.ResetEvent(TM_StageType.battlefield, false);
        }
    }
	#endregion
}
