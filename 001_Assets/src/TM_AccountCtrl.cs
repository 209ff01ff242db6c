/*
 * Keeps an account's resources, three character slots and guild data, and sends them and the
 * player's item, shop, mission and account actions to the server as Unity coroutines. The shared
 * m_eSTEP field drives the save: SaveToAPI loops on it, runs the request or sub-routine for the
 * current step, and stops only when it reads Completed. From the resource save onward, each
 * DoAPI_SAVE_ routine moves m_eSTEP to the next one, giving the order resources, characters,
 * items, stages, skills, then commit. The other DoAPI_ routines pack the account serial, device ID
 * and server time into APIUpdate calls, mostly for the character in m_btSlotIndex.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleJSON;

[AddComponentMenu("")]
public partial class TM_AccountCtrl : TM_SimpleComp
{
	// Variables
	public const byte m_btSlotCount = 3;

	/// <summary>
	/// Current step of the save sequence. SaveToAPI sets it to API_BEGIN_SAVE and the DoAPI_SAVE_
	/// routines read and rewrite it, so two saves running together would steer each other's steps
	/// through this one field.
	/// </summary>
	private STEP			m_eSTEP = STEP.Count;

						protected DateTime					m_dtServerNow = DateTime.MinValue;
						protected TM_MissionCategoryType	m_eMissionDirect = TM_MissionCategoryType.count;
						protected float[]					m_fPartyShareRate = new float[4];
						protected bool						m_bDBSync = true;

	/// <summary>
	/// Resource counts by type. Before sending all entries, DoAPI_SAVE_RESOURCEs adds any type from
	/// adv_point to Territory_key that is missing here.
	/// </summary>
	protected Dictionary<TM_ResourceType, long>		m_vResources = new Dictionary<TM_ResourceType, long>();
	protected Dictionary<TM_ResourceType, DateTime>	m_vKeyChargeTime = new Dictionary<TM_ResourceType, DateTime>();

	/// <summary>
	/// Selected character slot. It starts at m_btSlotCount (3), one past the last index of
	/// m_vCHARs, so it must be set to 0, 1 or 2 before any routine here indexes m_vCHARs with it.
	/// </summary>
	protected byte				m_btSlotIndex = m_btSlotCount;

	/// <summary>
	/// One entry per slot. Null entries are empty slots, and every save routine skips them.
	/// </summary>
	protected TM_CharacterDB[]	m_vCHARs = new TM_CharacterDB[m_btSlotCount];

	protected TM_GuildPersonalInfomation	m_vGuildPersonalInfo = new TM_GuildPersonalInfomation();
	protected List<TM_GuildMember>			m_vGuildMembers = new List<TM_GuildMember>();



						// Account
						protected TM_AccountType	m_eAccountType;
						protected string			m_strAccountID;
						protected string			m_strNickName;
						protected long				m_lSerialNO;
						protected float				m_fStartTIME;
						protected TM_InventoryIconType	m_eInventoryIconType;

						// Mission Archive
						protected bool	m_bMissionArchive;

						// Time & Potion
						protected int	m_iUsedBoostGold;
						protected int	m_iUsedBoostEXP;
						protected int	m_iUsedBoostItem;
						protected int	m_iUsePotionCount;

						// API
						protected bool	m_bAPI_STAGE_RESULT_MISSION;
						protected bool	m_bAPI_PVE_STAGE_RESULT;
						protected bool	m_bAPI_STAGE_RESULT;
						protected bool	m_bAPIProcess;
						protected bool	m_bAPIResultFail;

						// Resource
						protected string	m_strGameDB;

						// Save
						protected long	m_lVerFILE;
						protected long	m_lVerAPI;

						// Guild
						protected TM_Guild	m_vGuild;
						
						// Terrotry
						protected int	m_iTerritoryWeeklyTime;
						public byte m_btSelectedTerritoryID;
						public long m_lPlunderGuildID;
						public int m_iLevelupMail;

	//*********************************************************************************************************
	//API
	private	const string		m_strIconSizeKEY			= "Icon Size";
	private	const	string		m_strResourceTypeKEY		= "Type";
	private	const	string		m_strResourceCountKEY		= "Count";
	private	const	string		m_strResourceTimeKEY		= "MaxTime";
	private	const string		m_strStageIDKEY				= "Stage ID";
	private	const string		m_strSkillIDKEY				= "Skill ID";
	private	const string		m_strGearSetKEY				= "Gear SET";
	private	const string		m_strItemIDKEY				= "Item ID";
	private	const string		m_strMissionIDKEY			= "Mission ID";
	private	const	string		m_strReleaseGUIDKEY			= "Release GUID";

	private	const	string		m_strItemOptionCount		= "OptionCOUNT";
	private	const	string		m_strItemOptionID			= "OptionID";

	private	const string		m_strVerFILE				= "File Version";
	private	const string		m_strVerAPI					= "API Version";
	private	const string		m_strTableTypeKEY			= "Table Type";
	private	const string		m_strValuesKEY				= "Values";

	private const string		m_strDeviceIDKEY			= "Device ID";
	private const string		m_strGameDBKEY				= "Game DB";
	private const string		m_strClassKEY				= "Class ID";
	private const string		m_strExpKEY					= "lEXP";
	private const string		m_strIsEquipSkill			= "IsEquip";
	private const string		m_strSlotIndex				= "Slot Index";

	//*********************************************************************************************************
	// Account Variables
	private const byte m_btPlatformID = 2; //3=IOS,	2=Android;

	//=========================================================================================================
	// Function

	//-------------------------------------------------------------------------------------------------
	// Init

	protected override void Awake()
	{
		// The account ID comes from the device identifier and is assigned before base.Awake runs.
		m_strAccountID	= SystemInfo.deviceUniqueIdentifier;
		base.Awake();
	}

	//-------------------------------------------------------------------------------------------------
	// API

	protected virtual IEnumerator SaveToAPI(long lNewVersion)
	{
		// In offline mode nothing is sent and m_eSTEP is left unchanged.
		if(TM_ResMGR.a_inst.a_bOFFLINE == true)	yield break;
		
		m_eSTEP = STEP.API_BEGIN_SAVE;
		// Each pass runs the action for the current step, so the handlers named in
		// CreateEventDelegate and the DoAPI_SAVE_ routines must move m_eSTEP on; if the step stays
		// the same, the same request is issued again on the next pass.
		while(m_eSTEP != STEP.Completed)
		{
			switch(m_eSTEP)
			{
			case STEP.API_BEGIN_SAVE:
				// The begin, commit and device-change requests all carry the game DB name, the
				// device ID and the account serial number.
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_begin_save, CreateEventDelegate(this, "OnAPI_BEGIN_SAVE"), m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO ) );
				break;
			case STEP.API_COMMIT_SAVE:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_commit_save, CreateEventDelegate(this, "OnAPI_COMMIT_SAVE"), m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO ) );
				break;

			case STEP.API_STEAL_DEVICE_FOR_BS:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_chg_device, CreateEventDelegate(this, "OnAPI_STEAL_DEVICE_FOR_BS"), m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO ) );
				break;
			case STEP.API_STEAL_DEVICE_FOR_CS:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_chg_device, CreateEventDelegate(this, "OnAPI_STEAL_DEVICE_FOR_CS"), m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO ) );
				break;

			case STEP.API_SAVE_ACCOUNT:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_save_acc
																, CreateEventDelegate(this, "OnAPI_SAVE_ACCOUNT")
																, m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO
																, (byte)m_eInventoryIconType, m_btSlotIndex, lNewVersion
																) );
				break;
			
			case STEP.API_RELOAD_DATA:
				// Runs LoadFromAPI from API_LOAD_ACCOUNT, then recomputes stats with UpdateSTATs
				// once loading has finished.
				yield return StartCoroutine(LoadFromAPI(STEP.API_LOAD_ACCOUNT));
				UpdateSTATs();
				break;

			case STEP.API_SAVE_RESOURCEs:
				// Enters the chain: resources hand off to characters, then items, stages, skills
				// and finally API_COMMIT_SAVE. Each routine skips its request when it has nothing
				// to send.
				yield return StartCoroutine(DoAPI_SAVE_RESOURCEs());
				break;

			case STEP.API_SAVE_SKILLs:
				yield return StartCoroutine(DoAPI_SAVE_SKILLs());
				break;

			case STEP.API_SAVE_STAGEs:
				yield return StartCoroutine(DoAPI_SAVE_STAGEs());
				break;

			case STEP.API_SAVE_ITEMs:
				yield return StartCoroutine(DoAPI_SAVE_ITEMs());
				break;

			case STEP.API_SAVE_CHARs:
				yield return StartCoroutine(DoAPI_SAVE_CHARs());
				break;


			// Any other step, such as one waiting for a reply, waits one frame and checks again.
			default:
				yield return null;
				break;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------
	protected virtual IEnumerator DoAPI_SAVE_RESOURCEs()
	{
		// Init
		JSONNode vPARAM = JSON.Parse("[]");

		// Add
		for(TM_ResourceType eType = TM_ResourceType.adv_point; eType <= TM_ResourceType.Territory_key; ++eType)
		{
			// Existing counts are kept and only absent types are added. The loop depends on
			// adv_point through Territory_key being one contiguous range in the enum order.
			if(m_vResources.ContainsKey(eType) == true)	continue;
			TM_ResourceData vData = TM_ResourceData.GetData(eType);
			if(vData == null)	continue;

			// A missing type is stored at its table maximum, so a type with a_iCountMAX of 5 is
			// saved and sent as 5. A type with no table data is left out.
			m_vResources.Add(eType, (long)vData.a_iCountMAX);
		}

		// Update
		foreach(TM_ResourceType iKeyValue in m_vResources.Keys)
		{
			// Each resource becomes one object: v2 holds the device ID, v3 the account serial, v4
			// the type's integer value and v5 its count.
			JSONNode vPARAM2						= JSON.Parse("{}");
				TM_JSONCtrl.SetString(vPARAM2, "v2"			, SystemInfo.deviceUniqueIdentifier);
				TM_JSONCtrl.SetString(vPARAM2, "v3"			, m_lSerialNO.ToString());
				TM_JSONCtrl.SetString(vPARAM2, "v4"			, ((int)iKeyValue).ToString());
				TM_JSONCtrl.SetString(vPARAM2, "v5"			, m_vResources[iKeyValue].ToString());
			vPARAM.Add(vPARAM2);
		}

		// With no resources there is nothing to send, so the step jumps straight to character
		// saving.
		if(vPARAM == null || vPARAM.Count < 1)
		{
			m_eSTEP	= STEP.API_SAVE_CHARs;
			yield break;
		}
		// The whole array is serialized once and URL-escaped so it travels as a single request
		// parameter.
		string		strPARAM	= WWW.EscapeURL(vPARAM.ToString());

		// Entered with m_eSTEP at API_SAVE_RESOURCEs. It returns to SaveToAPI only after the step
		// reaches Next, which is rewritten to API_SAVE_CHARs, or Completed, which also ends the
		// outer loop.
		while(m_eSTEP != STEP.Completed)
		{
			switch(m_eSTEP)
			{
			case STEP.API_SAVE_RESOURCEs:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_save_resource, CreateEventDelegate(this, "OnAPI_SAVE_RESOURCEs"), m_strGameDB, strPARAM ) );
				break;
			case STEP.Next:
				m_eSTEP	= STEP.API_SAVE_CHARs;
				yield break;

			default:
				yield return null;
				break;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------
	protected virtual IEnumerator DoAPI_SAVE_CHARs()
	{
		// Init
		JSONNode vPARAM			= JSON.Parse("[]");

		// Update
		for(byte b = 0; b < m_vCHARs.Length; ++b)
		{
			if(m_vCHARs[b] == null)	continue;

			// Each character supplies its own JSON. The account fields and the slot number are
			// added on top, so v4 is 0, 1 or 2.
			JSONNode vPARAM2	= m_vCHARs[b].ToAPI();
			if(vPARAM2 == null)		continue;

				TM_JSONCtrl.SetString(vPARAM2, "v2", SystemInfo.deviceUniqueIdentifier);
				TM_JSONCtrl.SetString(vPARAM2, "v3", m_lSerialNO.ToString());
				TM_JSONCtrl.SetString(vPARAM2, "v4", b.ToString());
			vPARAM.Add(vPARAM2);
		}

		if(vPARAM == null || vPARAM.Count < 1)
		{
			m_eSTEP	= STEP.API_SAVE_ITEMs;
			yield break;
		}
		string		strPARAM	= WWW.EscapeURL(vPARAM.ToString());

		while(m_eSTEP != STEP.Completed)
		{
			switch(m_eSTEP)
			{
			case STEP.API_SAVE_CHARs:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_save_char, CreateEventDelegate(this, "OnAPI_SAVE_CHARs"), m_strGameDB, strPARAM ) );
				break;
			case STEP.Next:
				m_eSTEP	= STEP.API_SAVE_ITEMs;
				yield break;

			default:
				yield return null;
				break;
			}
		}
	}
	protected virtual IEnumerator DoAPI_SAVE_ITEMs()
	{
		// Init
		JSONNode vPARAM			= JSON.Parse("[]");

		// Update
		for(byte b = 0; b < m_vCHARs.Length; ++b)
		{
			TM_CharacterDB vDB	= m_vCHARs[b];
			if(vDB == null)	continue;

			foreach(TM_ItemBase iItem in vDB.a_vITEMs)
			{
				if(iItem == null)	continue;

				JSONNode vPARAM2	= iItem.ToAPI();
				if(vPARAM2 == null)		continue;

					// Flags v13, v14 and v15 are 1 when the item is equipped in gear set 0, 1 or 2
					// of its character, else 0. The item is cast with "as TM_GearItem", which
					// yields null for items that are not gear.
					TM_JSONCtrl.SetString(vPARAM2, "v13", (vDB.IsEquipped(iItem as TM_GearItem, TM_GearSetType.set_0) ? 1 : 0).ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v14", (vDB.IsEquipped(iItem as TM_GearItem, TM_GearSetType.set_1) ? 1 : 0).ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v15", (vDB.IsEquipped(iItem as TM_GearItem, TM_GearSetType.set_2) ? 1 : 0).ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v2", SystemInfo.deviceUniqueIdentifier);
					TM_JSONCtrl.SetString(vPARAM2, "v3", m_lSerialNO.ToString());
					// v4 ties each item to the slot that owns it.
					TM_JSONCtrl.SetString(vPARAM2, "v4", b.ToString());
				vPARAM.Add(vPARAM2);
			}
		}

		if(vPARAM == null || vPARAM.Count < 1)
		{
			m_eSTEP	= STEP.API_SAVE_STAGEs;
			yield break;
		}
		string		strPARAM	= WWW.EscapeURL(vPARAM.ToString());

		while(m_eSTEP != STEP.Completed)
		{
			switch(m_eSTEP)
			{
			case STEP.API_SAVE_ITEMs:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_save_item, CreateEventDelegate(this, "OnAPI_SAVE_ITEMs"), m_strGameDB, strPARAM ) );
				break;
			case STEP.Next:
				m_eSTEP	= STEP.API_SAVE_STAGEs;
				yield break;

			default:
				yield return null;
				break;
			}
		}
	}

	protected virtual IEnumerator DoAPI_SAVE_STAGEs()
	{
		// Init
		JSONNode vPARAM			= JSON.Parse("[]");

		// Update
		for(byte b = 0; b < m_vCHARs.Length; ++b)
		{
			TM_CharacterDB vDB	= m_vCHARs[b];
			if(vDB == null)	continue;

			// Stages come from every slot's stage dictionary, one object each, tagged with the
			// slot number in v4.
			foreach(TM_StageDB iStage in vDB.a_dicSTAGEs.Values)
			{
				if(iStage == null)	continue;

				JSONNode vPARAM2	= iStage.ToAPI();
				if(vPARAM2 == null)		continue;

					TM_JSONCtrl.SetString(vPARAM2, "v2", SystemInfo.deviceUniqueIdentifier);
					TM_JSONCtrl.SetString(vPARAM2, "v3", m_lSerialNO.ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v4", b.ToString());
				vPARAM.Add(vPARAM2);
			}
		}

		if(vPARAM == null || vPARAM.Count < 1)
		{
			m_eSTEP	= STEP.API_SAVE_SKILLs;
			yield break;
		}
		string		strPARAM	= WWW.EscapeURL(vPARAM.ToString());

		while(m_eSTEP != STEP.Completed)
		{
			switch(m_eSTEP)
			{
			case STEP.API_SAVE_STAGEs:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_save_stage, CreateEventDelegate(this, "OnAPI_SAVE_STAGEs"), m_strGameDB, strPARAM ) );
				break;
			case STEP.Next:
				m_eSTEP	= STEP.API_SAVE_SKILLs;
				yield break;

			default:
				yield return null;
				break;
			}
		}
	}
	protected virtual IEnumerator DoAPI_SAVE_SKILLs()
	{
		// Init
		JSONNode vPARAM			= JSON.Parse("[]");

		// Update
		for(byte b = 0; b < m_vCHARs.Length; ++b)
		{
			TM_CharacterDB vDB	= m_vCHARs[b];
			if(vDB == null)	continue;

			foreach(TM_CharSkillBase iSkill in vDB.a_dicSKILLs.Values)
			{
				if(iSkill == null)	continue;

				JSONNode vPARAM2	= iSkill.ToAPI();
				if(vPARAM2 == null)		continue;

					// v7 records whether the skill is equipped on its character, as 1 or 0.
					TM_JSONCtrl.SetString(vPARAM2, "v7", (vDB.IsEquippedSkills(iSkill) ? 1 : 0).ToString());

					TM_JSONCtrl.SetString(vPARAM2, "v2", SystemInfo.deviceUniqueIdentifier);
					TM_JSONCtrl.SetString(vPARAM2, "v3", m_lSerialNO.ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v4", b.ToString());
				vPARAM.Add(vPARAM2);
			}
		}

		if(vPARAM == null || vPARAM.Count < 1)
		{
			// Skills are the last data step, so both the empty case and the Next case go to
			// API_COMMIT_SAVE.
			m_eSTEP	= STEP.API_COMMIT_SAVE;
			yield break;
		}
		string		strPARAM	= WWW.EscapeURL(vPARAM.ToString());

		while(m_eSTEP != STEP.Completed)
		{
			switch(m_eSTEP)
			{
			case STEP.API_SAVE_SKILLs:
				yield return StartCoroutine( TM_APICtrl.ExecAPI( TM_API.tm_save_skill, CreateEventDelegate(this, "OnAPI_SAVE_SKILLs"), m_strGameDB, strPARAM ) );
				break;
			case STEP.Next:
				m_eSTEP	= STEP.API_COMMIT_SAVE;
				yield break;

			default:
				yield return null;
				break;
			}
		}
	}

	//-------------------------------------------------------------------------------------------------

	public virtual IEnumerator DoAPI_ITEM_GROW(	bool bCash			, bool bTutorial	, long lBaseSerialNo		, int iMatCnt		, List<long> vMatSerialNo	)
	{
		// Validating
		if(vMatSerialNo.Count != 10)	yield break;

		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_GROW, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_ITEM_GROW )
													, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO				, GetServerDateNow().Ticks
													, bCash ? 1 : 0				, bTutorial ? 1 : 0					, lBaseSerialNo				, iMatCnt

													, vMatSerialNo[0]			, vMatSerialNo[1]					, vMatSerialNo[2]			, vMatSerialNo[3]
													, vMatSerialNo[4]			, vMatSerialNo[5]					, vMatSerialNo[6]			, vMatSerialNo[7]
													, vMatSerialNo[8]			, vMatSerialNo[9]	) );
	}

	/// <summary>
	/// Sends the base item serial and one material serial; when no material is given, 0 is sent as
	/// is. Advance, trans and reinforce use the same request shape and differ only in their step.
	/// </summary>
	public virtual IEnumerator DoAPI_ITEM_MIX(long lBaseSerialNo, long lMatSerialNo = 0)
	{
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_MIX, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_ITEM_MIX )
													, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO				, GetServerDateNow().Ticks
													, lBaseSerialNo				, lMatSerialNo		) );
	}

	public virtual IEnumerator DoAPI_ITEM_ADVANCE(long lBaseSerialNo, long lMatSerialNo = 0)
	{
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_ADVANCE, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_ITEM_ADVANCE )
													, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO				, GetServerDateNow().Ticks
													, lBaseSerialNo				, lMatSerialNo		) );
	}

	public virtual IEnumerator DoAPI_ITEM_TRANS(long lBaseSerialNo, long lMatSerialNo = 0)
	{
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_TRANS, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_ITEM_TRANS )
													, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO				, GetServerDateNow().Ticks
													, lBaseSerialNo				, lMatSerialNo		) );
	}

	public virtual IEnumerator DoAPI_ITEM_REINFORCE(long lBaseSerialNo, long lMatSerialNo = 0)
	{
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_REINFORCE, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_ITEM_REINFORCE )
												, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO				, GetServerDateNow().Ticks
												, lBaseSerialNo				, lMatSerialNo	) );
	}

	/// <summary>
	/// Material serials go in batches of ten, all inside one request. iMatCount gives how many
	/// slots of the last batch are in use.
	/// </summary>
	public virtual IEnumerator DoAPI_ITEM_SELL(	int iMatCount, List<long> vMatSerialNo	)
	{
		// 전체 횟수
		int		iAPICount		= vMatSerialNo.Count / 10;

		// 0일 경우 최종 길이 보정
		iMatCount				%= 10;
		// For example, iMatCount 17 becomes 7, so with 20 serials the first batch reports 10 and
		// the second 7. A count of 10 or 20 becomes 0 here and is set back to 10.
		if(iMatCount == 0)	iMatCount	= 10;

		// 최소 한개 이상의 API 길이가 되어야 한다.
		if(iAPICount == 0)	yield return null;

		//---------------------------------------------------------------------------
			// 초기화
			JSONNode vPARAM = JSON.Parse("[]");
			
			// iAPICount is Count / 10 rounded down, so serials past the last full group of ten are
			// not sent: 23 serials make two batches and the last 3 are left out. Fewer than ten
			// serials give zero batches; the routine then waits one frame, finds the array empty
			// and ends without a request.
			for(int i=0; i < iAPICount; ++i)
			{
				JSONNode vPARAM2	= JSON.Parse("{}");
					TM_JSONCtrl.SetString(vPARAM2, "v2", SystemInfo.deviceUniqueIdentifier);
					TM_JSONCtrl.SetString(vPARAM2, "v3", m_lSerialNO.ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v4", GetServerDateNow().Ticks.ToString());
					// Only the last batch reports the reduced count; every earlier batch reports
					// 10.
					TM_JSONCtrl.SetString(vPARAM2, "v5", (i == (iAPICount - 1)) ? iMatCount.ToString() : 10.ToString());

					TM_JSONCtrl.SetString(vPARAM2, "v6", vMatSerialNo[i * 10 + 0].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v7", vMatSerialNo[i * 10 + 1].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v8", vMatSerialNo[i * 10 + 2].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v9", vMatSerialNo[i * 10 + 3].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v10", vMatSerialNo[i * 10 + 4].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v11", vMatSerialNo[i * 10 + 5].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v12", vMatSerialNo[i * 10 + 6].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v13", vMatSerialNo[i * 10 + 7].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v14", vMatSerialNo[i * 10 + 8].ToString());
					TM_JSONCtrl.SetString(vPARAM2, "v15", vMatSerialNo[i * 10 + 9].ToString());
				vPARAM.Add(vPARAM2);
			}	

		//---------------------------------------------------------------------------
			if(vPARAM == null || vPARAM.Count < 1)	yield break;
			string		strPARAM	= WWW.EscapeURL(vPARAM.ToString());

		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_SELL, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_ITEM_SELL )
													, strPARAM	) );
	}

	/// <summary>
	/// Uses the gear set currently chosen on the selected slot's character. bAllRelease is sent as
	/// 1 or 0, beside the serials to equip and to release.
	/// </summary>
	public virtual IEnumerator DoAPI_ITEM_EQUIP(bool bAllRelease, long lEquipSerialNo, long lReleaseSerialNo)
	{
		//---------------------------------------------------------------------------
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_EQUIP, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_ITEM_EQUIP )
													, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO			, GetServerDateNow().Ticks
													, (byte)m_vCHARs[m_btSlotIndex].a_eGearSetID, bAllRelease ? 1 : 0
													, lEquipSerialNo			, lReleaseSerialNo	) );
	}

	/// <summary>
	/// Sends the same request as DoAPI_ITEM_EQUIP, but the caller's vFinish runs instead of
	/// OnAPIUpdateComplete. The gear set comes from GetCharacterDB, and the release-all flag is
	/// fixed at 0.
	/// </summary>
	public virtual IEnumerator DoAPI_SHIFTITEM_EQUIP(long lEquipSerialNo, long lReleaseSerialNo, EventDelegate vFinish)
	{
		//---------------------------------------------------------------------------
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_ITEM_EQUIP, vFinish
													, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO			, GetServerDateNow().Ticks
													, (byte)GetCharacterDB().a_eGearSetID, 0
													, lEquipSerialNo			, lReleaseSerialNo	) );
	}

	//-------------------------------------------------------------------------------------------------
	public virtual IEnumerator DoAPI_MISSIONS_UPDATE(EventDelegate onFinish = null)
	{
		// Init
		JSONNode vPARAM= JSON.Parse("[]");

		foreach(TM_MissionType eType in TM_MissionMGR.a_inst.a_dicMission.Keys)
			for(int i=0; i < TM_MissionMGR.a_inst.a_dicMission[eType].Count; ++i)
			{
				TM_MissionBase	vDB	= TM_MissionMGR.a_inst.a_dicMission[eType][i];
				// Only missions marked with a_bUpdate are sent; missions whose ToAPI returns null
				// are skipped too.
				if(vDB.a_bUpdate == false)	continue;

				JSONNode vPARAM2	= vDB.ToAPI();
				if(vPARAM2 == null)		continue;
					TM_JSONCtrl.SetString(vPARAM2, "v2", SystemInfo.deviceUniqueIdentifier);
					TM_JSONCtrl.SetString(vPARAM2, "v3", m_lSerialNO.ToString());
				vPARAM.Add(vPARAM2);
			}

		// onFinish runs on both exits: here when nothing needs sending, and below after the
		// request completes.
		if(vPARAM == null || vPARAM.Count < 1)
		{
			if(onFinish != null)
				onFinish.Execute();
			yield break;
		}

		string		strPARAM	= WWW.EscapeURL(vPARAM.ToString());
		
		yield return StartCoroutine( APIUpdate ( STEP.API_MISSIONS_UPDATE, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_MISSIONS_UPDATE )
													, strPARAM	) );

		if(onFinish != null)
			onFinish.Execute();
	}
	
	//-------------------------------------------------------------------------------------------------
	public virtual IEnumerator DoAPI_SHOP_PURCHASE(int iShopID)
	{
		// A non-positive ID, or an ID without shop data, ends the routine with no request.
		if(iShopID <= 0)	yield break;
		TM_ShopData vData	= TM_ShopMGR.a_inst.GetShopData(iShopID);
		if(vData == null)	yield break;

		//---------------------------------------------------------------------------
			// Inventory Check
			if(vData.a_eGoodsType == TM_ShopGoodsType.item && m_vCHARs[m_btSlotIndex].IsFullInventory(vData.a_iCount))
			{
				// For item goods, the selected character must have room for a_iCount items.
				// Otherwise a full-inventory popup is shown and nothing is bought.
				PopupFullInventory();
				yield break;
			}

		//---------------------------------------------------------------------------
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_SHOP_PURCHASE, CreateEventDelegate ( this, "OnAPIUpdateComplete", STEP.API_SHOP_PURCHASE )
													, m_strGameDB				, SystemInfo.deviceUniqueIdentifier	, m_lSerialNO, m_vCHARs[m_btSlotIndex].a_lSerialNO
													, m_vCHARs[m_btSlotIndex].a_vClassData.a_iClassCode, iShopID) );
	}

	/// <summary>
	/// Shop data is only checked for existence. The request has no completion delegate and sends
	/// the DB name, account serial, selected character serial and shop ID.
	/// </summary>
	public virtual IEnumerator DoAPI_SCULPTURE_BUFF(int iShopID)
	{
		if(iShopID <= 0)	yield break;
		TM_ShopData vData	= TM_ShopMGR.a_inst.GetShopData(iShopID);
		if(vData == null)	yield break;

		//---------------------------------------------------------------------------
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_SAVE_SCULPTURE_BUFF, null
													, m_strGameDB				, m_lSerialNO, m_vCHARs[m_btSlotIndex].a_lSerialNO
													, iShopID) );
	}

	
	//-------------------------------------------------------------------------------------------------
	public virtual IEnumerator DoAPI_MYSTERY_LOAD_REWARD(int iShopID)
	{
		if(iShopID <= 0)	yield break;
		TM_ShopData vData	= TM_ShopMGR.a_inst.GetShopData(iShopID);
		if(vData == null)	yield break;

		//---------------------------------------------------------------------------
		// API
		yield return StartCoroutine( APIUpdate ( STEP.API_MYSTERY_LOAD_REWARD, null
													, m_strGameDB
													, m_vCHARs[m_btSlotIndex].a_lSerialNO, iShopID) );

		//---------------------------------------------------------------------------
		// Complete
		TM_MysteryBoxCtrl	vCtrl	= TM_UIBase.a_vCurrentUI == null ? null : TM_UIBase.a_vCurrentUI.a_vMysteryBoxCTRL;
		// After the reward request, the current UI's mystery box is started when it can start and
		// closed otherwise. With no current UI, nothing happens.
		if(vCtrl != null)
		{
			if(vCtrl.CanStart() == true)	vCtrl.StartBOX();
			else							vCtrl.CloseBOX();
		}
	}

	//-------------------------------------------------------------------------------------------------
	// public : Account
	public virtual IEnumerator DoAPI_DELETE_ACCOUNT()
	{
		// Only the account serial is sent, with no completion delegate.
		yield return StartCoroutine( APIUpdate ( STEP.API_DELETE_ACCOUNT, null, m_lSerialNO ) );

		// Firebase sign-out follows only when the request left m_bAPIResultFail false.
		if(m_bAPIResultFail == false)
			TM_AccountMGR.a_inst.SignoutFirebase();
	}
}
