/*
 * Asks the player once for store feedback, each frame checking that the stage-clear flag is 1 and
 * that the current UI is the square or stage UI. The feedback state lives in TM_ResMGR and is
 * persisted by SaveFeedbackRelation. m_bAskFlag keeps the prompt from reopening during a session.
 * The three buttons mark the state Complete, or AfterWards, which asks again two hours later by
 * server time.
 */
using UnityEngine;
using System;

public class TM_FeedbackMGR : TM_Manager
{
	private static TM_SingletonOBJ<TM_FeedbackMGR> m_vInstance = new TM_SingletonOBJ<TM_FeedbackMGR>();
	public static TM_FeedbackMGR a_inst { get { return m_vInstance.a_inst; } }
	protected bool	m_bAskFlag = true;
	protected override void Update()
	{
		base.Update();
		if (null == TM_UIBase.a_vCurrentUI)
			return;
			
		if (TM_UIBase.a_vCurrentUI.GetType() != typeof(TM_SquareUI) && TM_UIBase.a_vCurrentUI.GetType() != typeof(TM_StageUI))
			return;
			
		if (TM_ResMGR.a_inst.a_iFeedbackStageClear3_7 != (int)1 || m_bAskFlag == false)
			return;
			
		switch (TM_ResMGR.a_inst.a_eFeedbackFlag)
		{
		case TM_FeedbackFlag.DontTry:
			DoAskFeedback();
			break;
		case TM_FeedbackFlag.AfterWards:
			{
				// Compares absolute hours since the deferral. For example, 2.5 hours later is at
				// least 2, so the prompt opens again.
				if (Math.Abs((TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow() - TM_ResMGR.a_inst.a_dtFeedbackAfterWardsSec).TotalHours) >= 2)	//2시간 후
				{
					DoAskFeedback();
				}					
				else
					break;
			}
			break;
		// Any other flag, such as Complete, turns off asking for the rest of the session.
		default:
			{
				if (m_bAskFlag)
					m_bAskFlag = false;

				return;
			}				
		}
	}
	/// <summary>
	/// Runs only while the flag is DontTry. It checks character slots 0–2 for stage 30700 cleared
	/// as Perfect, Good or NotBad, and on the first match it marks the state Complete, sets the
	/// clear flag and saves.
	/// </summary>
	public void CheckAlreadyClearUser()
	{
		if (TM_ResMGR.a_inst.a_eFeedbackFlag != TM_FeedbackFlag.DontTry)
			return;

		for(byte i=0; i<3; ++i)
		{
			TM_CharacterDB zCharDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB(i);
			if(null == zCharDB)
				continue;
			
			TM_StageDB zStageDB = zCharDB.GetStageDB(30700);
			if(null == zStageDB)
				continue;
			
			switch (zStageDB.a_eResult)
			{
			case TM_StageResult.Perfect:
			case TM_StageResult.Good:
			case TM_StageResult.NotBad:
				TM_ResMGR.a_inst.a_eFeedbackFlag = TM_FeedbackFlag.Complete;	//already cleared
				TM_ResMGR.a_inst.a_iFeedbackStageClear3_7 = (int)1;
				TM_ResMGR.a_inst.SaveFeedbackRelation();
				return;
			}
		}
	}
	public void DoAskFeedback()
	{
		if (TM_UIBase.a_vCurrentUI.GetType() != typeof(TM_SquareUI) && TM_UIBase.a_vCurrentUI.GetType() != typeof(TM_StageUI))
			return;

		switch (TM_UIBase.a_vCurrentUI.GetType().ToString())
		{
		case "TM_StageUI":
			{
				TM_StageUI zStageUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
				// Does not prompt while the suppress result window is showing.
				if (null == zStageUI 
					|| null == zStageUI.a_vPrepareWindow 
					|| null == zStageUI.a_vPrepareWindow.a_vSuppressResult 
					|| zStageUI.a_vPrepareWindow.a_vSuppressResult.gameObject.activeSelf)
					return;
			}
			break;
		}			
		
		// Cleared before the message box opens so that Update does not open another one each
		// frame. DoAfterWordsFeedback sets it back to true.
		m_bAskFlag = false;

		// The strings passed to CreateEventDelegate must match the names of the private handler
		// methods below.
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.ThreeButton, Localization.Get("text_key_ui_feedback_msg")
		,new string[]{ "text_key_ui_ok", "text_key_ui_feedback_afterwards", "text_key_ui_feedback_donot" },
		new EventDelegate[][]{	new EventDelegate[]{ CreateEventDelegate(this, "DoFeedbackNow") },
							  	new EventDelegate[]{ CreateEventDelegate(this, "DoAfterWordsFeedback") },
							  	new EventDelegate[]{ CreateEventDelegate(this, "DoNotFeedback")} }, true);
		}
	
	private void DoFeedbackNow()
	{
		TM_ResMGR.a_inst.a_eFeedbackFlag = TM_FeedbackFlag.Complete;
		TM_ResMGR.a_inst.SaveFeedbackRelation();

		Application.OpenURL(TM_ResMGR.a_strStoreURL);
	}

	private void DoAfterWordsFeedback()
	{
		m_bAskFlag = true;
		TM_ResMGR.a_inst.a_eFeedbackFlag = TM_FeedbackFlag.AfterWards;
		TM_ResMGR.a_inst.a_dtFeedbackAfterWardsSec = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
		TM_ResMGR.a_inst.SaveFeedbackRelation();
	}
	private void DoNotFeedback()
	{
		TM_ResMGR.a_inst.a_eFeedbackFlag = TM_FeedbackFlag.Complete;
		TM_ResMGR.a_inst.SaveFeedbackRelation();
	}
}
