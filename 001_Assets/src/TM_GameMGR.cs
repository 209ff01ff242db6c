/*
 * Loads one stage's chart set, links its rows into ready-to-use structures, and runs trigger
 * events through the host play UI. Load reads seven charts from the stage path, then calls
 * ArrangeUnitData, ArrangeTrigger, ArrangeAI and ArrangeSpawn in that order; each step turns flat
 * chart rows into arrays hung on their owners: actions on triggers, trigger tables on actions,
 * spawn groups or the manager, AI sets on units, spawn rows on groups. The DoTRIGGER overloads
 * read those tables and do nothing until a_vHostUI is set. The instance destroys itself on the
 * next scene load unless a_bDestroyOnLoad is cleared, while the static flags and search name
 * outlive it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
// using GameDataEditor;
// using VacuumShaders.TerrainToMesh;

//------------------------------------------------------------------
//작성일		:	2016-10-27	오후 5:02:43
//파일명		:	TM_GameMGR.cs
//기능			:	인게임 모드 정보관리
//------------------------------------------------------------------

[AddComponentMenu("")]
public class TM_GameMGR : TM_ChartMGR {

	/// <summary>
	/// Static holder behind a_inst; OnSceneLoaded destroys the instance through it.
	/// </summary>
	private static	TM_SingletonOBJ<TM_GameMGR>	m_vInstance = new TM_SingletonOBJ<TM_GameMGR>();

	/// <summary>
	/// Static, so these flags keep their values when the manager is destroyed on scene load.
	/// </summary>
	protected static bool						m_bRetryDaliyDungeonFlag = false;
	protected static bool						m_bRetryRaidDungeonFlag = false;
	protected static bool						m_bRetryKayaFlag = false;
	protected static bool						m_bConsecutivelyFlag = false;
	protected TM_PlayUI 				m_vHostUI;
	/// <summary>
	/// System trigger table indexed by TM_TriggerType; ArrangeTrigger fills it from none-type traps
	/// and DoTRIGGER(eType) reads it. It stays null until such a trap exists.
	/// </summary>
	protected TM_TriggerData[][]		m_vTriggers;
	/// <summary>
	/// True by default, so the manager lasts only until the next scene finishes loading.
	/// </summary>
	protected bool						m_bDestroyOnLoad = true;

	public static TM_GameMGR	a_inst	{	get{	return	m_vInstance.a_inst;	}	}
	protected override void	Awake()	
	{
		// Subscribed here and removed in OnDestroy, so a destroyed manager leaves no handler on
		// the static sceneLoaded event.
		SceneManager.sceneLoaded += OnSceneLoaded;

		base.Awake();
	}

	protected override void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;

		base.OnDestroy();
	}

	void	OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// The load mode is ignored, so single and additive loads both destroy the manager when the
		// flag is set.
		if(m_bDestroyOnLoad && m_vInstance != null)
			m_vInstance.Destroy();
	}


	//char	INIT	===========================================================
	protected override	bool	InitChartRange()	{
		//------------------------------------------------------------------
		//작성일		:	2016-10-27	오후 5:02:43
		//기타			:	차트 기본 정보를 초기화
		//------------------------------------------------------------------
		m_eMIN	= TM_ChartType.LocalStart;
		m_eMAX	= TM_ChartType.LocalEnd;
		return	true;
	}

	/// <summary>
	/// Links triggers in three passes. First it groups Action rows by trigger id. Next it attaches
	/// each group to its trigger and registers the trigger under every trap id it lists. Last it
	/// copies each trap's lists into the trigger table of the trap's owner. Triggers with no
	/// actions are never registered. Example: trigger 7 of trap type act with traps {3,5} and
	/// trigger type t ends up in a_vTriggers[t] of Action 3 and Action 5.
	/// </summary>
	protected virtual	void	ArrangeTrigger()	{
		//------------------------------------------------------------------
		//작성일		:	2016-10-27	오후 6:29:14
		//기능			:	트리거 정보 정리
		//기타			:	트리거 차트 데이터를 이벤트 별로 재배치
		//------------------------------------------------------------------
		Dictionary<int, List<TM_TriggerData>[]>[]	dicTRAPs	= new Dictionary<int, List<TM_TriggerData>[]>[4];
		Dictionary<int, List<TM_ActionData>>		dicACTIONs	= new Dictionary<int, List<TM_ActionData>>();

		TM_ChartDB	vACT	= GetChartDB(TM_ChartType.Action);
		// Without an Action chart or its rows the method stops and leaves every trigger table as
		// it was.
		if(vACT == null)	return;
		Dictionary<int, TM_ChartData>	dicACTION	= vACT.GetDIC();
		if(dicACTION == null)	return;
		foreach(TM_ActionData vACTION in dicACTION.Values)	{
			//------------------------------------------------------------------
			//작성일		:	2016-10-27	오후 6:39:11
			//기능			:	액션 배치 정리
			//기타			:	액션을 트리거 별로 재배치
			//------------------------------------------------------------------
			if(vACTION == null)	continue;

			//	트리거에 연결된 액션 정리
			List<TM_ActionData>	lstACT	= null;
			if(dicACTIONs.ContainsKey(vACTION.a_iTriggerID))	{
				if(dicACTIONs[vACTION.a_iTriggerID] == null)
					dicACTIONs[vACTION.a_iTriggerID]	= new List<TM_ActionData>();
				lstACT	= dicACTIONs[vACTION.a_iTriggerID];
			}
			else	{	lstACT	= new List<TM_ActionData>();	dicACTIONs.Add(vACTION.a_iTriggerID, lstACT);	}
			lstACT.Add(vACTION);
		}
		// Loops over a copy of the keys because entries are reassigned to null inside the loop.
		foreach(int iTriggerID in new List<int>(dicACTIONs.Keys))	{
			//	트리거 이벤트 설정
			TM_TriggerData	vTRIGGER	= GetData<TM_TriggerData>(TM_ChartType.LocalStart, iTriggerID);
			if(vTRIGGER != null)	{
				TM_ActionData[]	vACTIONs	= TM_Util.ListToArray(dicACTIONs[iTriggerID]);
				if(vACTIONs	!= null)	{
					TM_TrapType	eTrapType	= vTRIGGER.a_eTrapType;
					vTRIGGER.a_vActions	= vACTIONs;
					// One registration per listed trap, so a trigger listing the same trap twice
					// appears twice in that list.
					for(int iIndex = 0; iIndex < vTRIGGER.a_iTrapCount; ++iIndex)	{
						List<TM_TriggerData>[]	vTraps	= null;
						int						iTrap	= vTRIGGER.a_vTrap[iIndex];
						if(dicTRAPs[(int)eTrapType] == null)	dicTRAPs[(int)eTrapType] = new Dictionary<int, List<TM_TriggerData>[]>();
						if(dicTRAPs[(int)eTrapType].ContainsKey(iTrap))	{
							if(dicTRAPs[(int)eTrapType][iTrap] == null)	dicTRAPs[(int)eTrapType][iTrap] = new List<TM_TriggerData>[(int)TM_TriggerType.count];
							vTraps	= dicTRAPs[(int)eTrapType][iTrap];
						}
						else	{	vTraps	= new List<TM_TriggerData>[(int)TM_TriggerType.count];	dicTRAPs[(int)eTrapType].Add(iTrap, vTraps);	}
						if(vTraps[(int)vTRIGGER.a_eType] == null)	vTraps[(int)vTRIGGER.a_eType]	= new List<TM_TriggerData>();
						vTraps[(int)vTRIGGER.a_eType].Add(vTRIGGER);
					}
				}
				else
					vTRIGGER	= null;
			}
			// Actions whose trigger row is missing are cleared and their entry set to null.
			if(vTRIGGER == null)	{	dicACTIONs[iTriggerID].Clear();	dicACTIONs[iTriggerID] = null;	}
		}
		for(int ind0 = 0; ind0 < dicTRAPs.Length; ++ind0)	{
			//	트리거 트랩 설정
			if(dicTRAPs[ind0] != null)	{
				foreach(int iTrapID in dicTRAPs[ind0].Keys)	{
					//	트리거를 가지는 대상 얻어오기
					TM_TriggerData[][]	vTriggers	= null;
					// Picks the owner of this trap's trigger table: the manager for none, the
					// Action row for act, the SpawnGroup row for unit and Tutorial. A missing
					// owner row skips the trap.
					switch((TM_TrapType)ind0)	{
					case	TM_TrapType.none:
						if(m_vTriggers == null)	m_vTriggers	= new TM_TriggerData[(int)TM_TriggerType.count][];
						// Every none-type trap id writes into this same table, whatever its id.
						vTriggers	= m_vTriggers;
						break;
					case	TM_TrapType.act:
						TM_ActionData	vACTION	= GetData<TM_ActionData>(TM_ChartType.Action, iTrapID);
						if(vACTION != null)	{
							if(vACTION.a_vTriggers == null)	vACTION.a_vTriggers	= new TM_TriggerData[(int)TM_TriggerType.count][];
							vTriggers	= vACTION.a_vTriggers;
						}
						break;
					case	TM_TrapType.unit:
						TM_SpawnGroupData	vSPAWN	= GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, iTrapID);
						if(vSPAWN != null)	{
							if(vSPAWN.a_vTriggers == null)	vSPAWN.a_vTriggers	= new TM_TriggerData[(int)TM_TriggerType.count][];
							vTriggers	= vSPAWN.a_vTriggers;
						}
						break;
					case	TM_TrapType.Tutorial:
						TM_SpawnGroupData	vTutorialSPAWN	= GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, iTrapID);
						if(vTutorialSPAWN != null)	{
							// A group with no table gets a fresh one; otherwise its existing slot
							// arrays are put in front of the tutorial lists, so the copy below
							// keeps them alongside the tutorial triggers.
							if(vTutorialSPAWN.a_vTriggers == null)	vTutorialSPAWN.a_vTriggers	= new TM_TriggerData[(int)TM_TriggerType.count][];
							else if(dicTRAPs[ind0][iTrapID] != null)	{
								//	유닛 트랩으로 이미 연결된 트리거 유지
								List<TM_TriggerData>[]	vTutorialList	= dicTRAPs[ind0][iTrapID];
								// Bounded by both lengths, so a shorter existing table merges only
								// the slots it has.
								for(int iSlot = 0; iSlot < vTutorialList.Length && iSlot < vTutorialSPAWN.a_vTriggers.Length; ++iSlot)	{
									if(vTutorialSPAWN.a_vTriggers[iSlot] == null)	continue;
									if(vTutorialList[iSlot] == null)	vTutorialList[iSlot]	= new List<TM_TriggerData>();
									vTutorialList[iSlot].InsertRange(0, vTutorialSPAWN.a_vTriggers[iSlot]);
								}
							}
							vTriggers	= vTutorialSPAWN.a_vTriggers;
						}
						break;
					}
					if(vTriggers != null)	{
						// Each slot is replaced by an array built from its list, overwriting what
						// the owner held there.
						List<TM_TriggerData>[]	vTrigger	= dicTRAPs[ind0][iTrapID];
						if(vTrigger != null)	{
							for(int ind1 = 0; ind1 < vTrigger.Length; ++ind1)
								vTriggers[ind1]	= TM_Util.ListToArray(vTrigger[ind1]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Lets each unit row prepare its own derived data; Load runs this first, before AI sets are
	/// attached.
	/// </summary>
	protected virtual	void	ArrangeUnitData()	{
		TM_ChartDB vChart = GetChartDB(TM_ChartType.Unit);

		if(vChart == null)
		return;

		Dictionary<int, TM_ChartData>	dicUnit	= vChart.GetDIC();
		if(dicUnit == null)	return;
		foreach(TM_UnitData vUnit in dicUnit.Values)	{
			//------------------------------------------------------------------
			//작성일		:	2016-11-28	오후 4:19:05
			//기능			:	유닛 데이터 정리
			//------------------------------------------------------------------
			if(vUnit == null)	continue;
			vUnit.ArrangeData();
		}
	}

	/// <summary>
	/// Groups AI rows by unit id, then by set id, and puts each set as an array into the unit's
	/// a_dicAI, replacing any set with the same id. Rows whose skill is not found, or whose skill
	/// type is series, are left out, though a_vSkill is still written on them. Example: rows for
	/// unit 10 with set ids 1, 1, 2 give a_dicAI[1] two entries and a_dicAI[2] one.
	/// </summary>
	protected virtual	void	ArrangeAI()	{
		//------------------------------------------------------------------
		//작성일		:	2016-11-28	오후 4:31:29
		//기능			:	AI 차트 정보 정리
		//기타			:	유닛 데이터에 연결
		//------------------------------------------------------------------
		Dictionary<int, Dictionary<int, List<TM_AIData>>>	dicTables	= new Dictionary<int, Dictionary<int, List<TM_AIData>>>();
		TM_ChartDB vChart = GetChartDB(TM_ChartType.AI);

		if(vChart == null)
		return;

		Dictionary<int, TM_ChartData>	dicTable	= vChart.GetDIC();
		if(dicTable == null)	return;
		foreach(TM_AIData vData in dicTable.Values)	{
			//------------------------------------------------------------------
			//작성일		:	2016-11-28	오후 4:31:50
			//기능			:	AI 정리
			//기타			:	유닛, 장비 별로 재배치
			//------------------------------------------------------------------
			if(vData == null)	continue;

			vData.a_vSkill	= GetData<TM_UnitSkillData>(TM_ChartType.UnitSkill, vData.a_iSkill);
			if(vData.a_vSkill != null)	{
				TM_SkillType	dSkillType		= vData.a_vSkill.a_eType;
				// Series skills are skipped; every other type goes on to the grouping below.
				if(dSkillType != TM_SkillType.series)	{ }
				else	continue;

				Dictionary<int, List<TM_AIData>>	dicUnitTable	= null;
				List<TM_AIData>						lstTable	= null;

				//	캐릭터 아이디로 정렬
				if(dicTables.ContainsKey(vData.a_iUnitID))	{
					if(dicTables[vData.a_iUnitID] == null)	dicTables[vData.a_iUnitID] = new Dictionary<int, List<TM_AIData>>();
					dicUnitTable	= dicTables[vData.a_iUnitID];
				}
				else	{	dicUnitTable	= new Dictionary<int, List<TM_AIData>>();	dicTables.Add(vData.a_iUnitID, dicUnitTable);	}
				//	이벤트 AI인지 확인
				if(dicUnitTable.ContainsKey(vData.a_iSetID))	{
					if(dicUnitTable[vData.a_iSetID] == null)	dicUnitTable[vData.a_iSetID] = new List<TM_AIData>();
					lstTable	= dicUnitTable[vData.a_iSetID];
				}
				else	{	lstTable	= new List<TM_AIData>();	dicUnitTable.Add(vData.a_iSetID, lstTable);	}
				lstTable.Add(vData);
			}
		}

		foreach(int iUnitID in dicTables.Keys)	{
			//------------------------------------------------------------------
			//작성일		:	2016-11-28	오후 5:01:07
			//기능			:	AI를 유닛에 적용
			//------------------------------------------------------------------
			TM_UnitData	vUnit	= GetData<TM_UnitData>(TM_ChartType.Unit, iUnitID);
			// AI rows for unit ids missing from the Unit chart are dropped.
			if(vUnit == null)	continue;

			foreach(int iSetID in dicTables[iUnitID].Keys)	{
				TM_AIData[]	vAIs	= TM_Util.ListToArray(dicTables[iUnitID][iSetID]);
				if(vAIs	== null)	continue;

				if(vUnit.a_dicAI.ContainsKey(iSetID))	vUnit.a_dicAI[iSetID]	= vAIs;
				else	vUnit.a_dicAI.Add(iSetID, vAIs);
			}
		}
	}

	/// <summary>
	/// Groups Spawn rows by a_iGroupID, gives each SpawnGroup that is found the array of its rows,
	/// and points every row back at its group. Rows whose group id has no SpawnGroup row get no
	/// back link. Example: rows 1 and 2 with group 4 make group 4's a_vSpawnData hold both, each
	/// with a_vSpawnGroup set to group 4.
	/// </summary>
	protected virtual	void	ArrangeSpawn()	{
		//------------------------------------------------------------------
		//작성일		:	2016-11-30	오후 7:11:51
		//기능			:	스폰 정리
		//기타			:	그룹별 재배치, 1:1로 연결
		//------------------------------------------------------------------
		Dictionary<int, List<TM_SpawnData>>	dicSpawns	= new Dictionary<int, List<TM_SpawnData>>();
		TM_ChartDB vChart = GetChartDB(TM_ChartType.Spawn);

		if(vChart == null)
		return;

		Dictionary<int, TM_ChartData>	dicSpawn	= vChart.GetDIC();
		if(dicSpawn == null)	return;
		foreach(TM_SpawnData vData in dicSpawn.Values)	{
			//------------------------------------------------------------------
			//작성일		:	2016-11-30	오후 7:12:49
			//기능			:	스폰 정리
			//기타			:	그룹 별로 정리
			//------------------------------------------------------------------
			if(vData == null)	continue;

			List<TM_SpawnData>	lstSpawn	= null;
			if(dicSpawns.ContainsKey(vData.a_iGroupID))	{
				if(dicSpawns[vData.a_iGroupID] == null)	dicSpawns[vData.a_iGroupID] = new List<TM_SpawnData>();
				lstSpawn	= dicSpawns[vData.a_iGroupID];
			}
			else	{	lstSpawn	= new List<TM_SpawnData>();	dicSpawns.Add(vData.a_iGroupID, lstSpawn);	}
			lstSpawn.Add(vData);
		}

		foreach(int iSpawnID in dicSpawns.Keys)	{
			//------------------------------------------------------------------
			//작성일		:	2016-11-30	오후 7:17:36
			//기능			:	스폰 정리
			//------------------------------------------------------------------
			TM_SpawnGroupData	vGroup	= GetData<TM_SpawnGroupData>(TM_ChartType.SpawnGroup, iSpawnID);
			if(vGroup == null)	continue;
			vGroup.a_vSpawnData	= TM_Util.ListToArray(dicSpawns[iSpawnID]);
			if(vGroup.a_vSpawnData != null)	{
				for(int ind = 0; ind < vGroup.a_vSpawnData.Length; ++ind)	{
					vGroup.a_vSpawnData[ind].a_vSpawnGroup	= vGroup;
				}
			}
		}
	}

	//char	PROC	===========================================================
	public virtual	IEnumerator	Load(string strFileName, Vector3 vStartPOS, Vector3 vStartDIR)	{
		//------------------------------------------------------------------
		//작성일		:	2016-10-27	오후 5:11:08
		//기능			:	차트 읽어오기
		//------------------------------------------------------------------
		m_vStartPOS			= vStartPOS;
		// Start position and direction are stored before loading begins, so a_vStartPOS and
		// a_vStartDIR are readable while the charts load.
		m_vStartDIR			= vStartDIR;
		// Waits for the base loader to read the seven charts from m_strLocalPath plus the file
		// name; the names and types are listed in matching order.
		yield return	StartCoroutine(
			Load(
				new TM_ChartFILE(	m_strLocalPath + strFileName,
					new string[]	{
						"TM_TRIGGER_CHART",
						"TM_ACTION_CHART",
						"TM_UNIT_CHART",
						"TM_UNITSKILL_CHART",
						"TM_AI_CHART",
						"TM_SPAWN_CHART",
						"TM_SPAWNGROUP_CHART"
					},
					new TM_ChartType[]	{
						TM_ChartType.LocalStart,
						TM_ChartType.Action,
						TM_ChartType.Unit,
						TM_ChartType.UnitSkill,
						TM_ChartType.AI,
						TM_ChartType.Spawn,
						TM_ChartType.SpawnGroup
					}
				)
			)
		);
		// Linking runs only after every chart has loaded, since each step looks up rows in other
		// charts.
		ArrangeUnitData();
		ArrangeTrigger();
		ArrangeAI();
		ArrangeSpawn();
	}
	/// <summary>
	/// Collects every unit's model path plus the stage result window prefab and passes them, with
	/// fMIN and fRANGE unchanged, to TM_ResMGR for preloading, yielding until that finishes. A
	/// missing Unit chart ends it with nothing loaded.
	/// </summary>
	public virtual	IEnumerator	WarmingUP(float	fMIN, float fRANGE)	{
		//------------------------------------------------------------------
		//작성일		:	2016-11-17	오후 5:08:59
		//기능			:	유닛 프리팹 사전 로딩
		//기타			:	스킬 이펙트는 스킬에서 적용
		//------------------------------------------------------------------
		TM_ChartDB vDB = GetChartDB(TM_ChartType.Unit);

		if(vDB == null)
		yield break;

		Dictionary<int, TM_ChartData>	dicUNIT		= vDB.GetDIC();
		if(dicUNIT	== null)	yield break;

		List<string>	vPATHs	= new List<string>();
		foreach(TM_UnitData vUNIT in dicUNIT.Values)	{
			if(vUNIT == null)	continue;
			vPATHs.Add(vUNIT.a_strModel);
		}
		vPATHs.Add("Prefabs/UI/Stage/result_window");
		yield return StartCoroutine(TM_ResMGR.a_inst.PreLoadOBJs(vPATHs, fMIN, fRANGE));
	}

	/// <summary>
	/// Runs each trigger in order through the single-trigger overload; nothing runs when the array
	/// is null or no host UI is set.
	/// </summary>
	public virtual	void	DoTRIGGER(TM_TriggerData[] vTriggers, TM_OBJBase vHost, int iTrap)	{
		//------------------------------------------------------------------
		//작성일		:	2016-10-27	오후 6:40:38
		//기능			:	트리거 이벤트 실행
		//기타			:	지정 이벤트 데이터들을 개별실행
		//------------------------------------------------------------------
		if(vTriggers == null || m_vHostUI == null)	return;
		for(int iIndex = 0; iIndex < vTriggers.Length; ++iIndex)	{
			DoTRIGGER(vTriggers[iIndex], vHost, iTrap);
		}
	}
	/// <summary>
	/// A null host falls back to the host UI. The host handles local triggers itself; all others go
	/// to the host UI's OnTRIGGER, which still receives the host and trap id.
	/// </summary>
	public virtual	void	DoTRIGGER(TM_TriggerData vData, TM_OBJBase vHost, int iTrap)	{
		//------------------------------------------------------------------
		//작성일		:	2016-10-27	오후 6:40:53
		//기능			:	트리거 이벤트 실행
		//기타			:	지정 이벤트 데이터 실행
		//------------------------------------------------------------------
		if(vData == null || m_vHostUI == null)	return;
		if(vHost == null)	vHost	= m_vHostUI;
		if(vData.a_bIsLocalTrigger)	vHost.OnTRIGGER(			vData, vHost, iTrap);
		else						m_vHostUI.OnTRIGGER(	vData, vHost, iTrap);
	}
	/// <summary>
	/// Runs the system triggers that ArrangeTrigger stored in m_vTriggers for this type, with trap
	/// id 0; it does nothing before that table exists, and eType must fall within
	/// TM_TriggerType.count.
	/// </summary>
	public virtual	void	DoTRIGGER(TM_TriggerType		eType, TM_OBJBase vHost)	{
		//------------------------------------------------------------------
		//작성일		:	2016-10-27	오후 6:41:12
		//기능			:	트리거 이벤트 실행
		//기타			:	시스템 연결 트리거
		//------------------------------------------------------------------
		if(m_vHostUI == null || m_vTriggers == null || m_vTriggers[(int)eType] == null)	return;
		if(vHost == null)	vHost	= m_vHostUI;
		DoTRIGGER(m_vTriggers[(int)eType], vHost, 0);
	}

	public static	void	InitMGR()	{
		//------------------------------------------------------------------
		//작성일		:	2016-11-20
		//기타			:	본 함수 호출시 전역 매니저들에 대한 인스턴스 생성을 유도하여
		//					초기화 및 게임 데이터의 어웨이크 시점을 강제한다.
		//------------------------------------------------------------------
	}


	//PROPERTY_RGN
	public	TM_PlayUI										a_vHostUI					{	get{	return	m_vHostUI;							}	set{	m_vHostUI					= value;	}	}
	public	bool											a_bDestroyOnLoad			{	get{	return	m_bDestroyOnLoad;					}	set{	m_bDestroyOnLoad			= value;	}	}
	public	TM_TriggerData[][]								a_vTriggers					{	get{	return	m_vTriggers;									}	}
	/// <summary>
	/// Static, so the search name keeps its value when the manager is destroyed on scene load.
	/// </summary>
	protected static string m_strFindTargetName = string.Empty; //찾으려는 이름( Profile 몇번 셋트인지 찾으려는 이름 )
	public static string a_strFindTargetName
	{
		get { return m_strFindTargetName; }
		set { m_strFindTargetName = value; }
	}
	//PROPERTY_RGN	#	end


	//PROPERTY_RGN
	protected static string m_strLocalPath = "stage/";
	//	시작 지점
	protected Vector3								m_vStartPOS					= Vector3.zero;
	//	시작 방향
	protected Vector3								m_vStartDIR					= Vector3.zero;
	//	시작 지점
	public	Vector3									a_vStartPOS					{	get{	return	m_vStartPOS;						}	}
	//	시작 방향
	public	Vector3									a_vStartDIR					{	get{	return	m_vStartDIR;						}	}
	//PROPERTY_RGN	#	end

	public static bool a_bRetryDayliDungeonFlag
	{
		get { return m_bRetryDaliyDungeonFlag; }
		set { m_bRetryDaliyDungeonFlag = value; }
	}
	public static bool a_bRetryRaidDungeonFlag
	{
		get { return m_bRetryRaidDungeonFlag; }
		set { m_bRetryRaidDungeonFlag = value; }
	}
	public static bool a_bRetryKayaFlag
	{
		get { return m_bRetryKayaFlag; }
		set { m_bRetryKayaFlag = value; }
	}
	public static bool a_bConsecutivelyFlag
	{
		get { return m_bConsecutivelyFlag; }
		set { m_bConsecutivelyFlag = value; }
	}
}
