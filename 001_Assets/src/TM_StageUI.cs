/*
 * Drives a chapter-based stage map screen: it builds the current chapter's stage set, moves
 * between chapters with exit, move and enter tweens, and opens a preparation window for a chosen
 * stage. Chapter changes (OnNEXT, OnPREV, SelectChapter) play exit tweens and then run a chain:
 * OnFinishEXIT rebuilds the set and starts the move tween, OnFinishMOVE plays enter tweens, and
 * OnFinishENTER re-enables input and reopens any remembered stage. When a tween controller is
 * absent, each step calls the next one directly. The selected stage id lives in
 * TM_ResMGR.a_inst.a_iCurrentStageID and the chapter in the character DB, so both survive a scene
 * reload. Update also runs a countdown that restarts exploration while consecutive mode is on.
 */
using UnityEngine;
using System.Collections.Generic;
using M4NetLib;

[AddComponentMenu("")]
public class TM_StageUI : TM_UIBase
{
	/// <summary>
	/// Each value is an index into m_vMapObjects; count is only a bound, and GetMapObject returns
	/// null for any index the array does not reach.
	/// </summary>
	protected enum TM_MapObjectType
	{
		map_icon,
		map_fx,
		map_mask,
		count,
	}

	public TM_StagePrepareCtrl a_vPrepareWindow	{get{return m_vPrepareWindow;}}
	public GameObject a_vSTAGERoot	{get{return m_vSTAGERoot;}}

	/// <summary>
	/// Seconds left before the next automatic exploration; it is refilled from TM_FormulaData on
	/// start, on each restart and on cancel.
	/// </summary>
	private float m_fConsecutivelyTime;

	[SerializeField] protected UIPlayTween			m_vEnterPrevCtrl;				//- 전 챕터로 이동시 진입연출 제어자
	[SerializeField] protected UIPlayTween			m_vExitPrevCtrl;				//- 전 챕터로 이동시 퇴장연출 제어자
	[SerializeField] protected UIPlayTween			m_vEnterNextCtrl;				//- 다음 챕터로 이동시 진입연출 제어자
	[SerializeField] protected UIPlayTween			m_vExitNextCtrl;				//- 다음 챕터로 이동시 퇴장연출 제어자
	[SerializeField] protected UIPlayTween			m_vEnterCtrl;					//- 챕터 이동 후 진입연출 제어자
	[SerializeField] protected UIPlayTween			m_vExitCtrl;					//- 챕터 이동 후 퇴장연출 제어자
	[SerializeField] protected UIPlayTween			m_vStageSetCtrl;				//- 챕터 이동 후 맵아이콘 SET 퇴장연출 제어자
	[SerializeField] protected GameObject				m_vChapterParent;				//- 챕터 이동시 불릴 SET이 붙을 부모 오브젝트
	[SerializeField] protected TweenPosition			m_vMoveCtrl;					//- 챕터 이동시 SET을 이동시킬 제어자
	[SerializeField] protected GameObject				m_vChapterSET;					//- 챕터 정보
	[SerializeField] protected GameObject				m_vSTAGERoot;					//- 맵 아이콘 오브젝트 SET이 복제될 부모 오브젝트
	[SerializeField] protected GameObject[]			m_vMapObjects;					//- 맵 아이콘, 맵 FX, 맵 마스크 오브젝트 3종세트 SET
	[SerializeField] protected GameObject				m_vToggleSET;					//- 스테이지 선택 시 비활성화되야 할 UI SET
	[SerializeField] protected GameObject				m_vButtonP;						//- 전 챕터 이동 버튼 오브젝트
	[SerializeField] protected GameObject				m_vButtonN;						//- 다음 챕터 이동 버튼 오브젝트
	[SerializeField] protected UILocalize				m_vSubTitleKEY;					//- 챕터 서브 타이틀 키
	[SerializeField] protected UILocalize				m_vTitleKEY;					//- 챕터 타이틀 키
	[SerializeField] protected TM_StagePrepareCtrl	m_vPrepareWindow;				//- 스테이지 정보 및 준비 창
	[SerializeField] protected GameObject				m_vConsecutively;				//- 연속 탐사 시간 라벨
	[SerializeField] protected UILabel				m_vConsecutivelyTimeLabel;		//- 연속 탐사 라벨
	[SerializeField] protected TM_HottimeCtrl			m_vHottimeCtrl;					//- 캠페인 이벤트 컨트롤러
	[SerializeField] protected UILabel				m_vStarCountLabel;				//- 듀얼 미션 성공 갯수
	[SerializeField] protected UILabel				m_vMaxDropGrade;				//- 현재 스테이지 조건 등급
	[SerializeField] protected GameObject[]						m_vStageObjTween;				//- 챕터 이동 시 비활성 상태로 변경될 UI SET
	[SerializeField] protected TweenAlpha[]						m_vPrevIconTweenAlpha;			//- 과거 스테이지 아이콘 Alpha Tween
	[SerializeField] protected TweenScale[]						m_vPrevIconTweenScale;			//- 과거 스테이지 아이콘 Scale Tween
	[SerializeField] protected UILabel[]						m_vPrevIconMissionLabel;		//- 과거 스테이지 아이콘 미션 라벨
	[SerializeField] protected UISprite[]						m_vPrevIconSprite;				//- 과거 스테이지 아이콘 스프라이트
	[SerializeField] protected Color32[]						m_vPrevIconColor;				//- 과거 스테이지 아이콘 색상
	protected TM_CharacterDB m_vCHAR;															//- 캐릭터 DB
	protected TM_StageDB m_vStageDB;															//- 스테이지 DB
	protected UIPlayTween m_vENTER;																//- 챕터 이동 시 연출을 재생할 제어자
	protected GameObject m_vSTAGEs;																//- 맵 아이콘 SET 오브젝트
	/// <summary>
	/// Parallel to m_vHideMenu: entry i records whether menu i was active when HideMenu(true) ran,
	/// so only those menus are shown again afterwards.
	/// </summary>
	private List<bool> m_vHideList = new List<bool>();											//- 임시 연출 시 비활성화시킨 오브젝트 리스트
	/// <summary>
	/// Distinct stage image keys of the current chapter's buttons; ResetMAPOBJECTs shows only the
	/// map icon sprites whose names appear here.
	/// </summary>
	private List<string> m_vMapIconOBJs = new List<string>();									//- 맵 아이콘 리스트

	/// <summary>
	/// Values are compared against daily mission IDs in OnStageObjectIcon to choose which
	/// past-stage icon to highlight.
	/// </summary>
	protected enum TM_PrevIconRewardType
	{
		weapon = 107,
		sub_armor = 108,
		armor = 109,
		accessory = 110,
	}

	/// <summary>
	/// Indexes into m_vPrevIconColor, so that array needs at least two entries.
	/// </summary>
	protected enum TM_PrevIconColorType
	{
		enable = 0,
		disable = 1,
	}

	//- 초기화 작업
	protected override void Awake()
	{
		base.Awake();

		m_vCHAR = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();

		m_fConsecutivelyTime = TM_FormulaData.GetConsecutivelyExplorationWaittingTime();

		// Entry uses the next-chapter tween by default, so the first build in Start animates as if
		// moving forward.
		m_vENTER = m_vEnterNextCtrl;

		// Input stays off until OnFinishENTER finishes the entry chain.
		EnableINPUT(false);

		m_bUseBack = true;

		ResetEvent();
	}

	//- 초기화 작업
	protected override void Start()
	{
		TM_ResMGR.a_inst.KLJLPIOIPRQWJFLAJ45654897713URQO();

		base.Start();

		TM_ResMGR.a_inst.Load<GameObject>("Prefabs/UI/Common/ui_item_small");

		// A nonzero id means a stage was open before this scene loaded; its chapter is restored so
		// the map opens on it, and an id with no chart data is cleared instead.
		if (TM_ResMGR.a_inst.a_iCurrentStageID != 0)
		{
			TM_StageData vSTAGE = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
			if (vSTAGE != null)
			{
				m_vCHAR.a_iChapterID = vSTAGE.a_iChapter;
			}
			else
			{
				TM_ResMGR.a_inst.a_iCurrentStageID = 0;
			}
		}
		else
		{
			m_vPrepareWindow.Enable(false, null, null);
		}

		if (m_vToggleSET != null)
		{
			m_vToggleSET.SetActive(false);
		}

		// Builds the chapter right away with no exit animation; the chain then ends in
		// OnFinishENTER, which reopens the remembered stage.
		OnFinishEXIT();

		CheckContinuityExploreRsult();

		TM_TutorialMGR.a_inst.StartTutorial();

		TM_ShiftItemMGR.a_inst.DoOpenShiftCtrl(null);

		OnStageObjectIcon();

		SkillNewCheck();

		if(m_vTopMenu != null)
			m_vTopMenu.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Skill, m_bNewSkillCheck);

		// The rest only applies when returning to a known stage; otherwise consecutive mode is
		// left untouched.
		TM_StageDB vCurrentStage = m_vCHAR.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
		if (vCurrentStage == null)
		{
			return;
		}

		//- 탐사 포인트가 부족하면 연속 탐사를 중단
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point) < vCurrentStage.a_vStageData.a_lUseAdventurePoint)
		{
			TM_GameMGR.a_bConsecutivelyFlag = false;
			MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_advpoint_shortage"), new string[]{"text_key_ui_ok"}, new EventDelegate[][]{new EventDelegate[1]}, false);
		}
	}

	//- 업데이트
	protected override void Update()
	{
		base.Update();

		// The countdown label is shown only while consecutive mode is on; it is hidden every frame
		// otherwise.
		if (TM_GameMGR.a_bConsecutivelyFlag)
		{
			ConsecutivelyExploreTime();
		}
		else
		{
			m_vConsecutively.SetActive(false);
		}
	}

	protected GameObject GetMapObject(TM_MapObjectType eType)
	{
		if (m_vMapObjects != null && (int)eType < m_vMapObjects.Length)
		{
			return m_vMapObjects[(int)eType];
		}

		return null;
	}

	//- 계정데이터를 저장하고 지정된 씬을 불러오는 함수
	public override void SaveAccountAndLoadScene(TM_SceneLoader vLoader)
	{
		// With no stage selected the loader is left unchanged and the base call is skipped
		// entirely.
		if (vLoader == null || m_vStageDB == null || m_vStageDB.a_vStageData == null)
		{
			return;
		}

		vLoader.a_strTargetScene = m_vStageDB.a_vStageData.a_strScenePath;
		vLoader.a_strChartData = m_vStageDB.a_vStageData.a_strChartPath;
		vLoader.a_vStartPOS = m_vStageDB.a_vStageData.a_vStartPOS;
		vLoader.a_vStartDIR = m_vStageDB.a_vStageData.a_vStartROT;
		
		base.SaveAccountAndLoadScene(vLoader);
	}
	
	//- 스테이지 SET UI 를 리셋시키는 함수
	protected virtual void ResetSTAGEs()
	{
		if (m_vCHAR == null)
		{
			return;
		}

		if (m_vSTAGEs != null)
		{
			DestroyUI(m_vSTAGEs);
			m_vSTAGEs = null;
		}
		
		TM_ChapterData vCHAPTER = TM_GlobalChartMGR.a_inst.GetData<TM_ChapterData>(TM_ChartType.Chapter, m_vCHAR.a_iChapterID);
		if (vCHAPTER == null)
		{
			return;
		}

		m_vSTAGEs = AddDynamicUI(vCHAPTER.a_strStagesetPath, m_vChapterParent.transform);

		if (m_vSTAGEs == null)
		{
			return;
		}

		if (m_vStageSetCtrl)
		{
			m_vStageSetCtrl.tweenTarget = m_vSTAGEs;
		}

		if (m_vButtonP != null)
		{
			// Previous arrow hidden at or below the minimum chapter; for example, with a minimum
			// of 1 it is hidden on chapter 1.
			m_vButtonP.SetActive(TM_ChapterData.a_iChapterMIN >= m_vCHAR.a_iChapterID ? false : true);
		}
		
		if (m_vButtonN != null)
		{
			m_vButtonN.SetActive(TM_ChapterData.a_iChapterMAX <= m_vCHAR.a_iChapterID ? false : true);
		}

		ResetLocalizeKEY(m_vSubTitleKEY, vCHAPTER.a_strSubTitleKey);
		ResetLocalizeKEY(m_vTitleKEY, vCHAPTER.a_strTitleKey);

		TM_StageBtnSetCtrl vStageBtn = m_vSTAGEs.GetComponentInChildren<TM_StageBtnSetCtrl>();
		if (vStageBtn)
		{
			vStageBtn.ResetStageBtnSet();
		}
	}

	//- 맵 오브젝트를 리셋시키는 함수
	protected virtual void ResetMAPOBJECTs()
	{
		if (m_vSTAGEs == null)
		{
			return;
		}

		if (GetMapObject(TM_MapObjectType.map_icon) != null)
		{
			UISprite[] vCHILDREN = GetMapObject(TM_MapObjectType.map_icon).GetComponentsInChildren<UISprite>(true);

			// true includes inactive sprites, so icons hidden for an earlier chapter can be turned
			// back on.
			for (int iLoop1 = 0; iLoop1 < vCHILDREN.Length; iLoop1++)
			{
				if (vCHILDREN[iLoop1] == null)
				{
					continue;
				}
					
				vCHILDREN[iLoop1].gameObject.SetActive(m_vMapIconOBJs.Contains(vCHILDREN[iLoop1].spriteName) == true ? true : false);
			}
		}

		TM_ChapterData vCHAPTER = TM_GlobalChartMGR.a_inst.GetData<TM_ChapterData>(TM_ChartType.Chapter, m_vCHAR.a_iChapterID);
		if (vCHAPTER == null)
		{
			return;
		}

		if (GetMapObject(TM_MapObjectType.map_fx) != null)
		{
			for (int iLoop1 = 0; iLoop1 < GetMapObject(TM_MapObjectType.map_fx).transform.childCount; iLoop1++)
			{
				if(GetMapObject(TM_MapObjectType.map_fx).transform.GetChild(iLoop1) == null)
				{
					continue;
				}

				GetMapObject(TM_MapObjectType.map_fx).transform.GetChild(iLoop1).gameObject.SetActive(GetMapObject(TM_MapObjectType.map_fx).transform.GetChild(iLoop1).name.Equals(vCHAPTER.a_strStageFxName) == true ? true : false);
			}
		}
		
		if (GetMapObject(TM_MapObjectType.map_mask) != null)
		{
			for (int iLoop1 = 0; iLoop1 < GetMapObject(TM_MapObjectType.map_mask).transform.childCount; iLoop1++)
			{
				if (GetMapObject(TM_MapObjectType.map_mask).transform.GetChild(iLoop1) == null)
				{
					continue;
				}
				
				GetMapObject(TM_MapObjectType.map_mask).transform.GetChild(iLoop1).gameObject.SetActive(GetMapObject(TM_MapObjectType.map_mask).transform.GetChild(iLoop1).name.Equals(vCHAPTER.a_strStageMaskName) == true ? true : false);
			}
		}
	}

	//- 맵 아이콘 오브젝트 리스트를 리셋하는 함수
	protected void ResetMapIconObjList()
	{
		TM_StageBtnSetCtrl vBtnSET = m_vSTAGEs.GetComponentInChildren<TM_StageBtnSetCtrl>();
		if (vBtnSET == null || vBtnSET.a_vBtnSet == null || vBtnSET.a_vBtnSet.Length <= 0)
		{
			return;
		}
		
		m_vMapIconOBJs.Clear();
		
		for (int iLoop1 = 0; iLoop1 < vBtnSET.a_vBtnSet.Length; iLoop1++)
		{
			if (vBtnSET.a_vBtnSet[iLoop1] == null)
			{
				continue;
			}
			
			TM_StageCtrl vSTAGE = vBtnSET.a_vBtnSet[iLoop1].GetComponent<TM_StageCtrl>();
			if (vSTAGE == null)
			{
				continue;
			}
			
			TM_StageData vSTAGEDATA = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, vSTAGE.a_iStageID);
			if (vSTAGEDATA == null)
			{
				continue;
			}

			// Several stages sharing one image key add only a single entry.
			if (m_vMapIconOBJs.Contains(vSTAGEDATA.a_strStageImageNameKey) == false)
			{
				m_vMapIconOBJs.Add(vSTAGEDATA.a_strStageImageNameKey);
			}
		}
	}
	
	//- 현재 스테이지를 중심으로 SET 이 위치하도록 SET의 위치를 보정하는 함수
	protected void ResetTweenPOS(int iGroupID)
	{
		Vector3 vRootPOS = new Vector3();

		if(GetMapObject(TM_MapObjectType.map_icon) != null)
		{
			UISprite[] vChildList = GetMapObject(TM_MapObjectType.map_icon).GetComponentsInChildren<UISprite>(true);
			
			for(int iLoop1 = 0; iLoop1 < vChildList.Length; iLoop1++)
			{
				if(vChildList[iLoop1] == null)
					continue;
				
				TM_StageData vSTAGE = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
				if(vSTAGE != null && vSTAGE.a_strStageImageNameKey.Contains(vChildList[iLoop1].spriteName))
				{
					vRootPOS = vChildList[iLoop1].transform.localPosition;
				}
			}
		}

		TweenPosition[] vTweenPositions = m_vSTAGERoot.GetComponentsInChildren<TweenPosition>(true);
		foreach(TweenPosition vTween in vTweenPositions)
		{
			// Only x and y change; each tween keeps its own z start value.
			vTween.from.x = -vRootPOS.x;
			vTween.from.y = -vRootPOS.y;
		}
	}

	//- 듀얼 미션 성공 카운트 계산식
	public void CalcStarCount()
	{
		TM_StageBtnSetCtrl vStageBTNs = m_vSTAGEs.GetComponentInChildren<TM_StageBtnSetCtrl>();
		if (vStageBTNs == null)
		{
			return;
		}

		if (vStageBTNs.a_vBtnSet == null)
		{
			return;
		}
		
		List<int> a_vStageList = new List<int>();

		for(int iLoop1=0; iLoop1 < vStageBTNs.a_vBtnSet.Length; iLoop1++)
		{
			GameObject vStageBtnSet = vStageBTNs.a_vBtnSet[iLoop1];			
			
			if(vStageBtnSet == null)
				continue;
			
			TM_StageCtrl vStageCtrl = vStageBtnSet.GetComponent<TM_StageCtrl>();
			if(vStageCtrl == null)
				continue;
			
			a_vStageList.Add(vStageCtrl.a_iStageID);
		}
		
		int m_iClearStar = 0;
		
		if (a_vStageList.Count == 0)
		{
			return;
		}

		for (int iLoop1 = 0; iLoop1 < a_vStageList.Count; iLoop1++)
		{
			TM_StageDB vSTAGE = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(a_vStageList[iLoop1]);
			if (vSTAGE == null)
			{
				continue;
			}

			switch (vSTAGE.a_eResult)
			{
				// For example, two Perfect results and one Good give 3 + 3 + 2 = 8; any other
				// result adds nothing.
				case TM_StageResult.Perfect: m_iClearStar += 3; break;
				case TM_StageResult.Good: m_iClearStar += 2; break;
				case TM_StageResult.NotBad: m_iClearStar += 1; break;
			}
		}
		
		ResetFormatKEY(m_vStarCountLabel, "text_key_ui_format_chapter_star_count", new object[]{m_iClearStar, 36});

		// The last button in the set is taken as the stage that defines the grade line.
		TM_StageDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(a_vStageList[a_vStageList.Count-1]);
		if (vDB == null)
		{
			return;
		}
		
		string strColorHex = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)vDB.a_vStageData.a_iDropGradeMAX);
		// The rarity key is built from the grade plus one; grade 2, for example, reads
		// "text_key_rarity3".
		string strLevelMIN = Localization.Get("text_key_rarity" + (vDB.a_vStageData.a_iDropGradeMAX + 1));
		string vMaxGrade = Localization.Get(vDB.a_vStageData.a_strGainMaxGrade);
		
		m_vMaxDropGrade.text = Localization.Get("text_key_max_drop_grade") + "["+strColorHex+"]" + strLevelMIN + "[-] " + vMaxGrade;
	}

	/// <summary>
	/// Unlike OnNEXT and OnPREV, the index is stored as given; ResetSTAGEs returns early when no
	/// chapter data matches it.
	/// </summary>
	public void SelectChapter(int iIndex)
	{
		if (m_vCHAR == null)
		{
			return;
		}

		m_vENTER = m_vEnterNextCtrl;
		
		m_vCHAR.a_iChapterID = iIndex;

		EnableINPUT(false);

		if (m_vToggleSET != null)
		{
			m_vToggleSET.SetActive(false);
		}

		// If either exit tween exists, the current set animates out and the stage set tween plays
		// in reverse. With neither, the rebuild runs at once.
		if (m_vExitNextCtrl != null || m_vExitCtrl != null)
		{
			if (m_vExitNextCtrl != null)
			{
				m_vExitNextCtrl.Play(true);
			}
			
			if (m_vExitCtrl != null)
			{
				m_vExitCtrl.Play(true);
			}

			if (m_vStageSetCtrl != null)
			{
				m_vStageSetCtrl.Play(false);
			}

			OnStageObjectTween(true);
			OnStageObjectIcon();
		}
		else
		{
			OnFinishEXIT();
		}
	}

	public virtual void OnNEXT()
	{
		// Does nothing on the last chapter; this matches the next arrow being hidden there.
		if (m_vCHAR == null || TM_ChapterData.a_iChapterMAX <= m_vCHAR.a_iChapterID)
		{
			return;
		}
		
		m_vENTER = m_vEnterNextCtrl;
		
		m_vCHAR.a_iChapterID += 1;
		
		EnableINPUT(false);

		if (m_vToggleSET != null)
		{
			m_vToggleSET.SetActive(false);
		}
		
		if (m_vExitNextCtrl != null || m_vExitCtrl != null)
		{
			if (m_vExitNextCtrl != null)
			{
				m_vExitNextCtrl.Play(true);
			}
			
			if (m_vExitCtrl != null)
			{
				m_vExitCtrl.Play(true);
			}

			if (m_vStageSetCtrl != null)
			{
				m_vStageSetCtrl.Play(false);
			}

			OnStageObjectTween(true);
			OnStageObjectIcon();
		}
		else
		{
			OnFinishEXIT();
		}
	}

	public virtual void OnPREV()
	{
		if (m_vCHAR == null || TM_ChapterData.a_iChapterMIN >= m_vCHAR.a_iChapterID)
		{
			return;
		}
		
		// The previous-direction enter tween is stored for OnFinishMOVE to play after the move.
		m_vENTER = m_vEnterPrevCtrl;
		
		m_vCHAR.a_iChapterID -= 1;
					
		EnableINPUT(false);

		if (m_vToggleSET != null)
		{
			m_vToggleSET.SetActive(false);
		}
		
		if (m_vExitPrevCtrl != null || m_vExitCtrl != null)
		{
			if (m_vExitPrevCtrl != null)
			{
				m_vExitPrevCtrl.Play(true);
			}
			
			if (m_vExitCtrl != null)
			{
				m_vExitCtrl.Play(true);
			}

			if (m_vStageSetCtrl != null)
			{
				m_vStageSetCtrl.Play(false);
			}

			OnStageObjectTween(true);
			OnStageObjectIcon();
		}
		else
		{
			OnFinishEXIT();
		}
	}

	//- UIPlayTween에서 퇴장연출이 끝나고 불릴 델리게이트
	protected virtual void OnFinishEXIT()
	{
		ResetSTAGEs();

		if (m_vMoveCtrl == null || m_vSTAGEs == null)
		{
			OnFinishMOVE();
			return;
		}

		ResetMapIconObjList();
		ResetMAPOBJECTs();
		
		m_vMoveCtrl.from = m_vMoveCtrl.transform.localPosition;
		m_vMoveCtrl.to = -m_vSTAGEs.transform.localPosition;
		m_vMoveCtrl.to.z = m_vMoveCtrl.from.z;
		m_vMoveCtrl.enabled = true;

		m_vMoveCtrl.ResetToBeginning();
		m_vMoveCtrl.PlayForward();
	}

	//- UIPlayTween에서 이동연출이 끝나고 불릴 델리게이트
	protected virtual void OnFinishMOVE()
	{
		if (m_vENTER == null && m_vEnterCtrl == null)
		{
			OnFinishENTER();
			return;
		}

		if (m_vENTER != null)
		{
			m_vENTER.Play(true);
		}

		if (m_vEnterCtrl != null)
		{
			m_vEnterCtrl.tweenTarget = m_vSTAGEs;
			m_vEnterCtrl.Play(true);

			OnStageObjectTween(false);
		}
	}

	//- UIPlayTween에서 진입연출이 끝나고 불릴 델리게이트
	protected virtual void OnFinishENTER()
	{
		if (m_vToggleSET != null)
		{
			m_vToggleSET.SetActive(true);
		}

		// Reopens the preparation window for a stage chosen before the chapter animation, or
		// before the scene reload.
		if (TM_ResMGR.a_inst.a_iCurrentStageID != 0)
		{
			OnSTAGE(TM_ResMGR.a_inst.a_iCurrentStageID);
		}

		EnableINPUT(true);
		// Cleared so that a later chain without a chosen direction plays only m_vEnterCtrl.
		m_vENTER = null;
	}

	public virtual void ClosePrepare()
	{
		m_vPrepareWindow.Enable(false, null, null);

		if (m_vChapterSET)
		{
			m_vChapterSET.SetActive(true);

			TM_ChapterData vCHAPTER = TM_GlobalChartMGR.a_inst.GetData<TM_ChapterData>(TM_ChartType.Chapter, m_vCHAR.a_iChapterID);
			if (vCHAPTER != null)
			{
				ResetLocalizeKEY(m_vSubTitleKEY, vCHAPTER.a_strSubTitleKey);
				ResetLocalizeKEY(m_vTitleKEY, vCHAPTER.a_strTitleKey);
			}
		}

		OnDisableStageBtnSet(true);

		TM_ResMGR.a_inst.a_iCurrentStageID = 0;
	}

	public override void OnSTAGE(int iStageID, bool bActive = false)
	{
		if (m_vCHAR == null)
		{
			return;
		}

		m_vStageDB = m_vCHAR.GetStageDB(iStageID);
		if (m_vStageDB == null)
		{
			return;
		}

		TM_ResMGR.a_inst.a_iCurrentStageID = iStageID;
		m_vPrepareWindow.Enable(true, m_vCHAR, m_vStageDB);
		m_vPrepareWindow.SetBoostItem(bActive);
		m_vPrepareWindow.SetStageMsgBox();

		m_vCHAR.a_iChapterID = m_vStageDB.a_vStageData.a_iChapter;

		if (m_vChapterSET)
		{
			m_vChapterSET.SetActive(false);
		}
	}
	
	public void OnDisableStageBtnSet(bool bEnable)
	{
		if (m_vStageSetCtrl != null)
		{
			m_vStageSetCtrl.Play(bEnable);
		}
		
		TM_StageCtrl vSTAGECtrl = GetCurrentStageCtrl(TM_ResMGR.a_inst.a_iCurrentStageID);
		if(vSTAGECtrl)
		{
			ResetTweenPOS(vSTAGECtrl.GetTweenGroupID());
			vSTAGECtrl.DoTweenWorldmapCtrl(bEnable);
		}

		OnStageObjectTween(!bEnable);
	}

	public void OnStageObjectTween(bool bActive)
	{
		foreach(GameObject vStageObject in m_vStageObjTween)
		{
			UITweener[] vComponent = vStageObject.GetComponents<UITweener>();
			foreach(UITweener vTweener in vComponent)
			{
				if(bActive)
					vTweener.PlayForward();
				else
					vTweener.PlayReverse();
			}
		}
	}

	protected void OnStageObjectIcon()
	{
		if(m_vCHAR == null)
		{
			return;
		}
		
		int iChapterID = m_vCHAR.a_iChapterID;
		
		Dictionary<int, TM_StageDB> vClearStage = m_vCHAR.a_dicSTAGEs;
		
		List<TM_StageDB> vPrevStages = new List<TM_StageDB>();
		
		// Probes up to twelve stage ids per chapter; chapter 3, for example, gives 30100, 30200
		// and so on up to 31200. Ids that are not in the DB are skipped.
		for(int iLoop1=0; iLoop1<12; iLoop1++)
		{
			TM_StageDB vPrevStage = m_vCHAR.GetStageDB(iChapterID*10000+(iLoop1+1)*100);
			if(vPrevStage == null)
				continue;
			
			vPrevStages.Add(vPrevStage);
		}
		
		for(int iLoop1=0; iLoop1<vPrevStages.Count; iLoop1++)
		{
			// Icons are filled in order of the stages found, so m_vPrevIconSprite needs at least
			// that many slots.
			m_vPrevIconSprite[iLoop1].spriteName = vPrevStages[iLoop1].a_vStageData.a_strTabIcon;
			m_vPrevIconSprite[iLoop1].MakePixelPerfect();
		}
		
		List<TM_MissionBase> vMissions = TM_MissionMGR.a_inst.GetMissionBase(TM_MissionType.daily);
		if(vMissions == null)
		{
			ResetDefaultPrevIcon();
			return;
		}
		
		bool bDoTween = false;
		for(int iLoop1 = 0; iLoop1<vMissions.Count; iLoop1++)
		{
			if(vMissions[iLoop1].a_bComplete == false && vMissions[iLoop1].a_vMissionData.a_btStageType == (int)TM_StageType.mission)
			{
				switch((TM_PrevIconRewardType)vMissions[iLoop1].a_vMissionData.a_iID)
				{
				case TM_PrevIconRewardType.weapon:
					UpdatePrevIconTween("achieve_weapon");
					bDoTween = true;
					break;
					
				case TM_PrevIconRewardType.sub_armor:
					UpdatePrevIconTween("achieve_sub_armor");
					bDoTween = true;
					break;
					
				case TM_PrevIconRewardType.armor:
					UpdatePrevIconTween("achieve_armor");
					bDoTween = true;
					break;
					
				case TM_PrevIconRewardType.accessory:
					UpdatePrevIconTween("achieve_accessory");
					bDoTween = true;
					break;
				}
			}
			
			// Stops at the first mission that produced a highlight, so later matching missions are
			// ignored.
			if(bDoTween == true)
				break;
		}
		
		if(bDoTween == false)
		{
			ResetDefaultPrevIcon();
		}
	}

	private void UpdatePrevIconTween(string strName)
	{
		for(int iLoop1=0; iLoop1<m_vPrevIconSprite.Length; iLoop1++)
		{
			m_vPrevIconTweenAlpha[iLoop1].enabled = m_vPrevIconSprite[iLoop1].spriteName == strName ? false : true;
			m_vPrevIconTweenScale[iLoop1].enabled = m_vPrevIconSprite[iLoop1].spriteName == strName ? true : false;
			m_vPrevIconMissionLabel[iLoop1].enabled = m_vPrevIconSprite[iLoop1].spriteName == strName ? true : false;
			
			m_vPrevIconTweenAlpha[iLoop1].ResetToBeginning();
			m_vPrevIconTweenScale[iLoop1].ResetToBeginning();
			
			UISprite vSprite = m_vPrevIconTweenAlpha[iLoop1].GetComponent<UISprite>();
			if(vSprite != null)
			{
				vSprite.color = m_vPrevIconColor[m_vPrevIconSprite[iLoop1].spriteName == strName ? (int)TM_PrevIconColorType.enable : (int)TM_PrevIconColorType.disable];
			}
		}
	}

	//- 기본 PrevIcon으로 설정하고 색상을 회색톤으로 설정
	private void ResetDefaultPrevIcon()
	{
		// The loop runs over the label array's length, so the two tween arrays need at least as
		// many entries.
		for(int iLoop1=0; iLoop1<m_vPrevIconMissionLabel.Length; iLoop1++)
		{
			m_vPrevIconTweenAlpha[iLoop1].enabled = true;
			m_vPrevIconTweenScale[iLoop1].enabled = false;
			m_vPrevIconMissionLabel[iLoop1].enabled = false;
			
			m_vPrevIconTweenAlpha[iLoop1].ResetToBeginning();
			m_vPrevIconTweenScale[iLoop1].ResetToBeginning();
			
			UISprite vSprite = m_vPrevIconTweenAlpha[iLoop1].GetComponent<UISprite>();
			if(vSprite != null)
			{
				vSprite.color = m_vPrevIconColor[(int)TM_PrevIconColorType.disable];
			}
		}
	}

	public TM_StageCtrl GetCurrentStageCtrl(int iStageID)
	{
		if (m_vSTAGEs != null)
		{
			TM_StageCtrl[] vSTAGE_CTRLs = m_vSTAGEs.GetComponentsInChildren<TM_StageCtrl>();
			foreach(TM_StageCtrl vCTRL in vSTAGE_CTRLs)
			{
				if (vCTRL.a_iStageID == iStageID)
				{
					return vCTRL;
				}
			}
		}
		
		return null;
	}

	private void ConsecutivelyExploreTime()
	{
		m_fConsecutivelyTime -= Time.deltaTime;
		
		ResetFormatKEY(m_vConsecutivelyTimeLabel, "text_key_seconds", (int)m_fConsecutivelyTime);

		m_vConsecutively.SetActive(true);
		
		if(m_fConsecutivelyTime < 0f)
		{
			TM_ExploreButtonCtrl vBTN = a_vCurrentUI.a_vRootUI.GetComponentInChildren<TM_ExploreButtonCtrl>();
			if(vBTN == null)
				return;
			
			m_fConsecutivelyTime = TM_FormulaData.GetConsecutivelyExplorationWaittingTime();
			
			m_vConsecutivelyTimeLabel.enabled = false;
			
			vBTN.StarExplore();

			// For mission stages, the stage's drop grade range is copied into the shared
			// continuity reward, which is created on first use.
			if (m_vStageDB.a_vStageData.a_eType == TM_StageType.mission)
			{
				if (TM_AccountMGR.a_inst.a_vContinuityReward == null)
				{
					TM_AccountMGR.a_inst.a_vContinuityReward = new TM_ContinuityReward();
				}

				int iMIN = m_vStageDB.a_vStageData.a_iDropGradeMIN;
				int iMAX = m_vStageDB.a_vStageData.a_iDropGradeMAX;
				TM_AccountMGR.a_inst.a_vContinuityReward.m_iMinGrade = iMIN;
				TM_AccountMGR.a_inst.a_vContinuityReward.m_iMaxGrade = iMAX;
			}
		}
	}

	public void CancelConsecutivelyExplore()
	{
		m_fConsecutivelyTime = TM_FormulaData.GetConsecutivelyExplorationWaittingTime();
		
		TM_GameMGR.a_bConsecutivelyFlag = false;
	}

	public void HideMenu(bool bActive)
	{
		if(bActive == true)
		{
			m_vHideList.Clear();
			for(int iLoop1=0; iLoop1<m_vHideMenu.Length; iLoop1++)
			{
				m_vHideList.Add(m_vHideMenu[iLoop1].activeSelf == false ? false : true);
			}
		}
		
		for(int iLoop1=0; iLoop1<m_vHideList.Count; iLoop1++)
		{
			if(m_vHideList[iLoop1] == true)
			{
				m_vHideMenu[iLoop1].SetActive(m_vHideList[iLoop1] == !bActive ? true : false);
			}
		}

		for(int iLoop1=0; iLoop1<m_vStageObjTween.Length; iLoop1++)
		{
			m_vStageObjTween[iLoop1].SetActive(bActive == true ? false : true);
		}
		if(m_vMissionCTRL != null)
			m_vMissionCTRL.gameObject.SetActive(bActive == true ? false : true);
		
		if(m_vLetterBoxCTRL != null)
		{
			m_vLetterBoxCTRL.gameObject.SetActive(bActive == true ? false : true);
		}
		
		if(m_vSTAGEs != null)
		{
			m_vSTAGEs.SetActive(bActive == true ? false : true);		
		}
	}

	//- 안드로이드 기기의 백버튼을 눌렀을 때 불릴 함수
	protected override void OnTouchBackButton()
	{
		if(!Input.GetButtonDown("Back") || m_vBackLoader == null)
		{
			return;
		}

		if (TM_TutorialMGR.a_inst.a_vTutorialCTRL != null)
		{
			TM_TutorialMGR.a_inst.DenyBackButton();
			return;
		}

		if (TM_ShiftItemMGR.a_inst.a_vCtrl != null)
		{
			TM_ShiftItemMGR.a_inst.a_vCtrl.DoNextStep();
			return;
		}

		if (m_vShopResultCtrl != null)
		{
			m_vShopResultCtrl.CheckShowPopup();
			return;
		}

		if (m_vPopupUIs.transform.childCount > 0)
		{
			// Children are checked in order, and the first message box or continuity result found
			// is the only one closed.
			for (int iLoop1 = 0; iLoop1 < m_vPopupUIs.transform.childCount; iLoop1++)
			{
				TM_MessageBoxCtrl vDestroyBOX = m_vPopupUIs.transform.GetChild(iLoop1).GetComponent<TM_MessageBoxCtrl>();
				if (vDestroyBOX != null)
				{
					DestroyUI(vDestroyBOX.gameObject);
					return;
				}
				
				TM_ContinuityExploreResultCtrl vContinuityResult = m_vPopupUIs.transform.GetChild(iLoop1).GetComponent<TM_ContinuityExploreResultCtrl>();
				if (vContinuityResult != null)
				{
					vContinuityResult.ResetResultData();
					DestroyUI(vContinuityResult.gameObject);
					return;
				}							
			}

			if (m_vMissionCTRL != null || m_vLetterBoxCTRL != null || m_vArchiveCTRL != null)
			{
				if (m_vMissionCTRL)
				{
					OnCloseAttendPopup();
				}
				else if (m_vLetterBoxCTRL)
				{
					m_vLetterBoxCTRL.CloseLetterbox();
				}
				else if (m_vArchiveCTRL)
				{
					OnCloseArchive();
				}
				
				return;
			}
		}

		// A visible countdown is cancelled first, and the continuity result is checked before
		// anything else is closed.
		if(m_vConsecutively.activeSelf == true)
		{
			CancelConsecutivelyExplore();
			CheckContinuityExploreRsult();
			m_vConsecutively.SetActive(false);
			return;
		}

		bool bActive = m_vPrepareWindow.gameObject.activeSelf;
		if (bActive == false)
		{
			m_vBackLoader.LoadScene();
		}
		else if (bActive == true)
		{
			if (m_vPrepareWindow.a_vSuppressResult.gameObject.activeSelf)
			{
				m_vPrepareWindow.a_vSuppressResult.ResetResultLabel();
				m_vPrepareWindow.a_vSuppressResult.gameObject.SetActive(false);
				return;
			}

			// A true result means a link popup inside the window took the press, so the window
			// stays open.
			if (m_vPrepareWindow.SetLinkPopupActiveState())
			{
				return;
			}

			ClosePrepare();
		}
	}

	protected void ResetEvent()
	{
		if (m_vHottimeCtrl)
		{
			m_vHottimeCtrl.ResetEvent(TM_StageType.mission, true);
		}
	}
}
