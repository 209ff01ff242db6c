/*
 * Handles saving and loading account data and the server's answers to API calls for items, skills,
 * friends, the arena and resource use. Save, Load, LoadStepFromAPI and APIUpdate share the
 * m_bAPIProcess flag as a lock, so only one API coroutine runs at a time and the others wait frame
 * by frame. The result handlers read numbered JSON tables ("table0", "table1", …), update
 * character data and set m_eSTEP to Next, Completed or Wait to report the outcome.
 * OnAPIUpdateComplete then hands the finished step to whichever screen is current. Character data
 * is created lazily, one per slot, for three slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using M4NetCommon;

public partial class TM_AccountCtrl : TM_SimpleComp
{
    /// <summary>
    /// Each cast gives null unless the current UI is that type, so only the matching screen gets
    /// its callback and the other steps do nothing.
    /// </summary>
    protected virtual void OnAPIUpdateComplete(STEP eSTEP)
    {
		TM_InventoryUI	vInvenUI	= TM_UIBase.a_vCurrentUI as TM_InventoryUI;
		TM_SkillUI		vSkillUI	= TM_UIBase.a_vCurrentUI as TM_SkillUI;
		TM_ShopUI		vShopUI		= TM_UIBase.a_vCurrentUI as TM_ShopUI;

        switch (eSTEP)
        {
		case STEP.API_ITEM_GROW:
			// Growth is the only step that looks at failure here. When the call failed or the data
			// is out of sync, the inventory turns its growth collider back on and returns to the
			// equip view instead of showing the result.
			if (m_bAPIResultFail || m_bDBSync == false)
			{
				if (vInvenUI != null)
				{
					vInvenUI.OnGrowthCollider(true);
					vInvenUI.OnReturnInventoryEquip();
				}
			}
			else
			{
				if (vInvenUI != null)
					vInvenUI.OnAPI_ITEM_GROW_COMPLETE();
			}
			break;

		case STEP.API_ITEM_MIX:
			if (vInvenUI != null)
				vInvenUI.OnAPI_ITEM_MIX_COMPLETE();
			break;

		case STEP.API_ITEM_ADVANCE:
			if (vInvenUI != null)
				vInvenUI.OnAPI_ITEM_ADVANCE_COMPLETE();
			break;

		case STEP.API_ITEM_TRANS:
			if (vInvenUI != null)
				vInvenUI.OnAPI_ITEM_TRANS_COMPLETE();
			break;

		case STEP.API_ITEM_REINFORCE:
			if (vInvenUI != null)
				vInvenUI.OnAPI_ITEM_REINFORCE_COMPLETE();
			break;

		case STEP.API_ITEM_SELL:
			if (vInvenUI != null)
				vInvenUI.OnAPI_ITEM_SELL_COMPLETE();
            break;

		case STEP.API_ITEM_EQUIP:
			if (vInvenUI != null)
                vInvenUI.OnAPI_ITEM_EQUIP_COMPLETE();
            break;

		// A purchase also advances missions and starts a mission update, whether or not the shop
		// screen is current.
		case STEP.API_SHOP_PURCHASE:
			if (vShopUI != null)
                vShopUI.OnAPI_SHOP_PURCHASE_COMPLETE();

            // 구매 완료 미션
            TM_MissionMGR.a_inst.ProgressMission();
            StartCoroutine(DoAPI_MISSIONS_UPDATE(null));
            break;

		case STEP.API_SKILL_EQUIP:
			if (vSkillUI != null)
                vSkillUI.OnAPI_SKILL_EQUIP_COMPLETE();
			break;
		
		case STEP.API_SKILL_LEARN:
			if (vSkillUI != null)
				vSkillUI.OnAPI_SKILL_LEARN_COMPLETE();
            break;

		case STEP.API_SKILL_STATUP:
			if (vSkillUI != null)
				vSkillUI.OnAPI_SKILL_STATUP_COMPLETE ();
            break;
        }
    }

    /// <summary>
    /// The Unity object test skips a null or destroyed control. The control is told about the
    /// reward before Mission_GetReward runs.
    /// </summary>
    protected void OnAPIMissionGetRewardComplete(TM_MissionCtrl vCtrl)
    {
        if (vCtrl)
        {
            vCtrl.OnAPI_MISSION_GETREWARD_COMPLETE(vCtrl.a_vMission);
            Mission_GetReward(vCtrl);
        }
    }

    //-------------------------- Get/Set ----------------------------
    public virtual TM_CharacterDB GetCharacterDB(byte btSlotIndex)
    {
        // Returns null for an out-of-range slot, so callers must handle null.
        if (IsValidSLOT(btSlotIndex) == false)
            return null;

        // A slot is built on its first request from class data row btSlotIndex + 1 (slot 0 reads
        // row 1). It gets its start parts, all skills and fresh stats before it is cached, and
        // later calls return the same object.
        if (m_vCHARs[btSlotIndex] == null)
        {
            TM_ClassData vClassData = TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, btSlotIndex + 1);
            m_vCHARs[btSlotIndex] = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(vClassData);
            TM_GlobalChartMGR.a_inst.EquipStartPartsItem(m_vCHARs[btSlotIndex]);
            TM_GlobalChartMGR.a_inst.AddAllSkill(m_vCHARs[btSlotIndex]);
            m_vCHARs[btSlotIndex].UpdateSTATs();
        }

        return m_vCHARs[btSlotIndex];
    }

    public virtual TM_CharacterDB GetCharacterDB()
    {
        // Uses the slot last set through ResetSlotIndex.
        return this.GetCharacterDB(m_btSlotIndex);
    }

    // Get: Slot Index
    public virtual bool IsValidSLOT(byte btSlotIndex)
    {
        // A byte is never negative, so only the upper bound matters: valid slots are 0, 1 and 2.
        if (btSlotIndex < 0 || btSlotIndex >= 3)
            return false;

        return true;
    }

    /// <summary>
    /// Returns false and keeps the current slot when the index is out of range.
    /// </summary>
    public virtual bool ResetSlotIndex(byte btSlotIndex)
    {
        if (IsValidSLOT(btSlotIndex) == false)
            return false;

        m_btSlotIndex = btSlotIndex;

        return true;
    }

    public TM_ItemBase GetItem(long lGUID)
    {
        // Unlike GetCharacterDB, this does not create the character, so it returns null if the
        // current slot was never built.
        if (m_vCHARs[m_btSlotIndex] == null)
            return null;

        // A linear scan that returns the first item with the GUID.
        foreach (TM_ItemBase vITEM in m_vCHARs[m_btSlotIndex].a_vITEMs)
        {
            if (vITEM.a_lGUID == lGUID)
                return vITEM;
        }

        return null;
    }

    /// <summary>
    /// Removes only the first item with a matching GUID, from the current slot only. If nothing
    /// matches, null is passed to Remove.
    /// </summary>
    public void DeleteItem(long lGUID)
    {
        if (m_vCHARs[m_btSlotIndex] == null)
            return;

        TM_ItemBase vDeleteItem = null;

        foreach (TM_ItemBase vITEM in m_vCHARs[m_btSlotIndex].a_vITEMs)
        {
            if (vITEM.a_lGUID == lGUID)
            {
                vDeleteItem = vITEM;
                break;
            }
        }

        m_vCHARs[m_btSlotIndex].a_vITEMs.Remove(vDeleteItem);
    }

    //-------------------------- Function ----------------------------
    public virtual IEnumerator Save(EventDelegate onFinish = null)
	{
        // The version stamp is taken before waiting for the lock. The same value goes to both the
        // API save and the file save, so the two copies carry one version.
        long lNewVersion = GetServerDateNow().Ticks;

        // The lock is released once the API coroutine finishes, before the file is written. The
        // file is written with no check of the API outcome.
        while(m_bAPIProcess)
            yield return null;
        m_bAPIProcess = true;
        yield return StartCoroutine(SaveToAPI(lNewVersion));
        m_bAPIProcess = false;

        SaveToFILE(lNewVersion);

        if (onFinish != null)
            onFinish.Execute();
    }

    /// <summary>
    /// Writes only the local file, without the lock and without contacting the server.
    /// </summary>
    public virtual void SaveToLocal()
    {
        long lNewVersion = GetServerDateNow().Ticks;

        SaveToFILE(lNewVersion);
    }

    public virtual IEnumerator Load(EventDelegate onFinish = null)
    {
        while(m_bAPIProcess)
            yield return null;
        // The load steps run in a fixed order under a single hold of the lock: login, shop data,
        // mail, chat groups, then in-app purchases.
        m_bAPIProcess = true;
        yield return StartCoroutine(LoadFromAPI(STEP.API_LOGIN));
		yield return StartCoroutine(LoadShopDataFromAPI ());
		yield return StartCoroutine(LoadFromAPI(STEP.API_LOAD_MAIL));
        yield return StartCoroutine(DoAPI_LOAD_CHAT_GROUP(null));
		yield return StartCoroutine(InitIAP());

        m_bAPIProcess = false;
        // m_bDBSync becomes true only after every server load has finished. APIUpdate refuses to
        // run until then.
        m_bDBSync = true;

		// The local file is read after the server data, and stats are recomputed from the combined
		// result.
		LoadFromFILE();

        UpdateSTATs();

        if (onFinish != null)
            onFinish.Execute();
    }

    /// <summary>
    /// Wraps a single load step in the same lock so it cannot overlap a save or an update.
    /// </summary>
    protected virtual IEnumerator LoadStepFromAPI(STEP eSTEP, params object[] vPARAMs)
    {
        while(m_bAPIProcess)
            yield return null;
        m_bAPIProcess = true;
        yield return StartCoroutine(LoadFromAPI(eSTEP, vPARAMs));
        m_bAPIProcess = false;
    }

	protected virtual IEnumerator APIUpdate(STEP eSTEP, EventDelegate onFinish, params object[] vPARAMs)
	{
		// The fail flag is reset on every call, so handlers such as OnAPI_USE_ODIN only have to
		// set it.
		m_bAPIResultFail = false;

        // Both precondition checks fail fast without taking the lock. A full inventory is checked
        // first, then the sync state.
        if(IsFullInventory(eSTEP) == true)
        {
            m_bAPIResultFail = true;
            PopupFullInventory();
            yield break;
        }

		if(m_bDBSync == false)
		{
			m_bAPIResultFail = true;
			PopupSyncAPI();
			yield break;
		}

        while(m_bAPIProcess == true)
            yield return null;
        m_bAPIProcess = true;
		yield return StartCoroutine(BeginUpdate(eSTEP, null, vPARAMs));
		m_bAPIProcess = false;

		// onFinish runs only when data is still in sync and no handler flagged a failure. The
		// top-menu refresh below still runs after a failed call.
		if((onFinish != null) && (m_bDBSync == true) && (m_bAPIResultFail == false))
           	onFinish.Execute();

        // 장착이 추가되었는지 뉴 이미지 표시
        TM_TopMenuCtrl vTopCtrl = TM_UIBase.a_vCurrentUI.a_vRootUI.GetComponentInChildren<TM_TopMenuCtrl>();
        if (vTopCtrl)
        {
	        vTopCtrl.ResetTopValue();
            vTopCtrl.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Inventory, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_bNewItem);
        }
	}

    private void OnAPI_SAVE_JSON(JSONNode vRESULT, bool bERROR, string strERROR, STEP eRetry, STEP eNEXT)
    {
        // The outer envelope must report "result" 0; a missing key reads as -1 and counts as
        // failure.
        if(vRESULT == null || bERROR == true || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetrySAVE(Localization.Get("text_key_error_connect"), eRetry);
            return;
        }

        vRESULT = vRESULT["DATA"];
        // Treats a missing or empty DATA array the same as a connection error.
        if(vRESULT == null || vRESULT.Count < 1)
        {
            RetrySAVE(Localization.Get("text_key_error_connect"), eRetry);
            return;
        }

        // Each DATA entry is one API answer. For example, with three entries where the second has
        // Result -2, the first sets m_eSTEP to eNEXT, the second requests a retry and ends the
        // loop, and the third is never read.
        int iAPICnt = vRESULT.Count;
        for (int i = 0; i < iAPICnt; i++)
        {
            if(OnAPI_SAVE(vRESULT[i], bERROR, strERROR, eRetry, eNEXT))
                return;
        }
    }

    /// <summary>
    /// Returns true when a retry was requested, which tells the caller to stop. An envelope failure
    /// also clears the character screen's back-button check.
    /// </summary>
    private bool OnAPI_SAVE(JSONNode vRESULT, bool bERROR, string strERROR, STEP eRetry, STEP eNEXT)
    {
        if(vRESULT == null || bERROR == true || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetrySAVE(Localization.Get("text_key_error_connect"), eRetry);
            TM_CharacterUI vUI = TM_UIBase.a_vCurrentUI as TM_CharacterUI;
            if(vUI != null) vUI.a_bBackBtnCheck = false;
            return true;
        }

        // Only the first row of table0 is read.
        vRESULT = vRESULT["table0"][0];

        int iRESULT = TM_JSONCtrl.GetINT(vRESULT, "Result", -1);

        // Only -1 (also the value when "Result" is missing) and -2 cause a retry. Any other value,
        // including other negative ones, counts as success and moves to eNEXT.
        switch(iRESULT)
        {
        default:
            m_eSTEP = eNEXT;
            break;

        case -1:
        case -2:
            RetrySAVE(Localization.Get("text_key_error_connect"), eRetry);
            return true;
        }

        return false;
    }

    private void OnAPI_SKILL_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
    {
        TM_SkillUI vUI = TM_UIBase.a_vCurrentUI as TM_SkillUI;

        if(vRESULT == null || bERROR == true || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            // Both connection-type failures set Wait and show a box whose OK resets the step to
            // Completed and tells the skill screen the update failed.
            m_eSTEP = STEP.Wait;

            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                              Localization.Get("text_key_error_connect_instability"),
                                              new string[] { "text_key_ui_ok" },
                                              new EventDelegate[][]
                                              {
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetSTEP", STEP.Completed),
                                                                         CreateEventDelegate(vUI, "OnAPI_SKILL_UPDATE_FAILED")}
                                              });
            return;
        }

        JSONNode vDATA = vRESULT["table0"];

        if(vDATA == null)
        {
            m_eSTEP = STEP.Wait;

            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                              Localization.Get("text_key_error_connect_instability"),
                                              new string[] { "text_key_ui_ok" },
                                              new EventDelegate[][]
                                              {
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetSTEP", STEP.Completed),
                                                                         CreateEventDelegate(vUI, "OnAPI_SKILL_UPDATE_FAILED")}
                                              });
            return;
        }

        // A missing "Result" reads as -1 and takes the default branch.
        int iRESULT = TM_JSONCtrl.GetINT(vDATA[0], "Result", -1);
        if(iRESULT < 0)
        {
            m_eSTEP = STEP.Wait;

            switch (iRESULT)
            {
            // With too little odin, OK resets the step and opens the purchase on the skill screen,
            // while cancel reports failure. The shortage and max-level cases use ResetStepSkip
            // instead of ResetSTEP(Completed).
            case -18:
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,
                                              Localization.Get("text_key_ui_odin_shortage"),
                                              new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
                                              new EventDelegate[][]
                                              {
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetStepSkip"),
                                                                         CreateEventDelegate(vUI, "BuyOdin")},
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetStepSkip"),
                                                                         CreateEventDelegate(vUI, "OnAPI_SKILL_UPDATE_FAILED")}
                                              });
                break;

            // With too little gold, both buttons do the same thing: reset the step and report
            // failure.
            case -19:
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,
                                              Localization.Get("text_key_ui_gold_shortage"),
                                              new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
                                              new EventDelegate[][]
                                              {
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetStepSkip"),
                                                                         CreateEventDelegate(vUI, "OnAPI_SKILL_UPDATE_FAILED")},
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetStepSkip"),
                                                                         CreateEventDelegate(vUI, "OnAPI_SKILL_UPDATE_FAILED")}
                                              });
                break;

            case -21:
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                              Localization.Get("text_key_ui_max_level_info"),
                                              new string[] { "text_key_ui_ok" },
                                              new EventDelegate[][]
                                              {
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetStepSkip"),
                                                                         CreateEventDelegate(vUI, "OnAPI_SKILL_UPDATE_FAILED")}
                                              });
                break;

            default:
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                              Localization.Get("text_key_error_connect_instability"),
                                              new string[] { "text_key_ui_ok" },
                                              new EventDelegate[][]
                                              {
                                                    new EventDelegate[] {CreateEventDelegate(this, "ResetSTEP", STEP.Completed),
                                                                         CreateEventDelegate(vUI, "OnAPI_SKILL_UPDATE_FAILED")}
                                              });
                break;
            }

            return;
        }

        // Success is dispatched on the step still in m_eSTEP. Learn and stat-up apply resources
        // from table1 before the skill data in table2. If an updater returns false, or the step is
        // not listed, m_eSTEP is left unchanged rather than set to Next.
        switch (m_eSTEP)
        {
        case STEP.API_SKILL_EQUIP:
            if(OnAPI_SKILL_EQUIP_UPDATE(vRESULT["table1"], bERROR, strERROR) == false)
                return;

            break;

        case STEP.API_SKILL_LEARN:
            OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);

            if(OnAPI_SKILL_LEARN_UPDATE(vRESULT["table2"], bERROR, strERROR) == false)
                return;

            break;

        case STEP.API_SKILL_STATUP:
            OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);

            if(OnAPI_SKILL_STATUP_UPDATE(vRESULT["table2"], bERROR, strERROR) == false)
                return;

            break;

        default:
            return;
        }

        m_eSTEP = STEP.Next;
    }

    private void OnAPI_ITEM_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // Both checks return false on failure and handle the error themselves, so this method only
        // returns.
        if(OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR) == false)
            return;

        if(OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR) == false)
            return;

        // Table layout by step: table1 holds resources, table2 holds updated or added items, and
        // table3 holds deleted items (grow, trans, mix) or the equip result row.
        switch (m_eSTEP)
        {
        case STEP.API_ITEM_GROW:
            OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);
            
            if(OnAPI_ITEM_UPDATE(vRESULT["table2"], bERROR, strERROR, false, 0) == false)
                return;
            
            if(OnAPI_ITEM_DELETE(vRESULT["table3"], bERROR, strERROR) == false)
                return;
            break;

        case STEP.API_ITEM_TRANS:
            OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);

            if(OnAPI_ITEM_UPDATE(vRESULT["table2"], bERROR, strERROR, false, 0) == false)
                return;
            
            if(OnAPI_ITEM_DELETE(vRESULT["table3"], bERROR, strERROR) == false)
                return;
            break;

        case STEP.API_ITEM_ADVANCE:
        case STEP.API_ITEM_REINFORCE:
            OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);

            if(OnAPI_ITEM_UPDATE(vRESULT["table2"], bERROR, strERROR, false, 0) == false)
                return;
            break;
                                                    
        case STEP.API_ITEM_MIX:
            OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);
            
            if(OnAPI_ITEM_ADD(vRESULT["table2"], bERROR, strERROR) == false)
                return;
            
            if(OnAPI_ITEM_DELETE(vRESULT["table3"], bERROR, strERROR) == false)
                return;

            // The mixed item's GUID is read from the first row of table2, after the add and delete
            // succeed. It is 0 if the key is missing.
            TM_MixItemCtrl.a_lResultNewSerialNo = TM_JSONCtrl.GetLONG(vRESULT["table2"][0], "GUID", 0);
            break;

        case STEP.API_ITEM_EQUIP:
            // Both values come from the first row of table3 before resources are applied. A Result
            // of 1 sets the match flag passed to OnAPI_ITEM_UPDATE together with the released
            // GUID.
            byte btMatch = TM_JSONCtrl.GetBYTE(vRESULT["table3"][0], "Result", 0);
            long lReleaseGUID = TM_JSONCtrl.GetLONG(vRESULT["table3"][0], m_strReleaseGUIDKEY, 0);
            OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);
            if(OnAPI_ITEM_UPDATE(vRESULT["table2"], bERROR, strERROR, (btMatch == 1)? true : false, lReleaseGUID) == false)
                return;

            break;

        default:
            return;
        }

        m_eSTEP = STEP.Next;
    }

    /// <summary>
    /// There is no envelope check here; each handler gets the raw answer. API_FRIENDRAID does
    /// nothing, and the step always ends as Completed whatever the handler did.
    /// </summary>
    private void OnAPI_FRIEND_RESULT(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse)
    {
        switch (m_eSTEP)
        {
        case STEP.API_LOAD_FRIEND_GAME:
            OnAPI_ADD_FRIEND_ITEM(vRESULT, bERROR, strERROR, vResponse);
            break;

        case STEP.API_LOAD_FRIEND_INVITE:
            OnAPI_INVITE_FRIEND(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_FRIENDINVITE_GAME:
            OnAPI_SENTINVITE(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_FRIEND:
            OnAPI_UPDATE_FRIEND(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_FRIENDFIND:
            OnAPI_FINDFRIEND(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_FRIENDDETAILINFO:
            OnAPI_FRIEND_DETAIL_INFO(vRESULT, bERROR, strERROR, vResponse);
            break;
            
        case STEP.API_FRIENDRAID:
            break;
        }

        m_eSTEP = STEP.Completed;
    }

    private void OnAPI_ARENA_RESULT(JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // On a connection failure the current step is offered for retry with a delegate that loads
        // the "ui_castle_town01" scene.
        if (vRESULT == null || bERROR == true || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryUPDATE(Localization.Get("text_key_error_connect"), m_eSTEP, CreateEventDelegate(TM_ResMGR.a_inst, "LoadScene", "ui_castle_town01", null, null, Vector3.zero, Vector3.zero));
            return;
        }

        switch (m_eSTEP)
        {
        case STEP.API_1VS1ARENA_INFO:
            OnAPI_1VS1ARENA_INFO(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_1VS1ARENA_CHECK_FEE:
            OnAPI_1VS1ARENA_CHECK_FEE(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_1VS1ARENA_WAITING:
            OnAPI_1VS1ARENA_WAITING(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_1VS1ARENA_BOT:
            OnAPI_1VS1ARENA_BOT(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_1VS1ARENA_RESULT:
            OnAPI_1VS1ARENA_RESULT(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_1VS1ARENA_CANCEL:
            OnAPI_1VS1ARENA_CANCEL(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_ARENA_LOAD_CHARBASE:
            OnAPI_ARENA_LOAD_CHARBASE(vRESULT, bERROR, strERROR);
            break;

        case STEP.API_ARENA_LOAD_CHARPOWERINFO:
            OnAPI_ARENA_LOAD_CHARPOWERINFO(vRESULT, bERROR, strERROR);
            break;
        }

        // Any step, listed or not, ends as Completed after dispatch.
        m_eSTEP = STEP.Completed;
    }

    private void OnAPI_BOT_RIVIVAL(JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // There is no envelope check. A missing table0 row or "Result" reads as -1, which matches
        // no case and shows nothing.
        int iRESULT = TM_JSONCtrl.GetINT(vRESULT["table0"][0], "Result", -1);

        switch(iRESULT)
        {
            case 0:
                // HP is restored only when the play screen and its game panel are current.
                TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
                if(vUI == null) break;

                if(vUI.a_vGamePanel != null)
                    vUI.a_vGamePanel.RivivalBotHP();
                break;

            case -10:
                // The message box gets one empty row of delegates, so OK has no action attached.
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                                                    Localization.Get("text_key_error_odin_shortage"),
                                                    new string[] { "text_key_ui_ok" },
                                                    new EventDelegate[1][]);
                break;
        }

        m_eSTEP = STEP.Next;
    }

    private void OnAPI_USE_ODIN(JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // Only 0 applies the resources in table1. -10 falls through to default, so every nonzero
        // result sets the fail flag. The step moves to Next either way.
        int iRESULT = TM_JSONCtrl.GetINT(vRESULT["table0"][0], "Result", -1);
        switch(iRESULT)
        {
            case 0:
                OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);
                break;

            case -10:

            default:
                m_bAPIResultFail = true;
                break;
        }

        m_eSTEP = STEP.Next;
    }

    private void OnAPI_FRIEND_CHAR_LIST(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse)
    {
        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        TM_FriendScreenCtrl vFriendScreen = vSquareUI == null ? null : vSquareUI.a_vFriendScreen;
        TM_GamePanelCtrl vGamePanel = vPlayUI == null ? null : vPlayUI.a_vGamePanel;

        TM_BFPlayerListComponentCtrl vPlayerList = null;

        if(vGamePanel != null && vGamePanel.a_vBattlefieldPlayerListCtrl != null
        && vGamePanel.a_vBattlefieldPlayerListCtrl.a_vLComponentList != null)
        {
            vPlayerList = vGamePanel.a_vBattlefieldPlayerListCtrl.a_vLComponentList;
        }

        // The friend-info array comes from the response's first parameter, which
        // OnAPI_ADD_FRIEND_ITEM fills before passing vResponse on. Without a response, that step
        // is skipped.
        TM_FriendInfo[] vInfos = vResponse == null ? null : vResponse.parameters[0].value as TM_FriendInfo[];

		List<long>	lstFriendDBNo	= new List<long>();


        // Each row of table0 is applied to up to three targets: the matching friend info, the
        // square's friend screen and the battlefield player list.
        int iLength = vRESULT["table0"].Count;
        for(int i = 0; i < iLength; i++)
        {
            long lFriendDBNo = TM_JSONCtrl.GetLONG(vRESULT["table0"][i], "Friend No");
            long lExp = TM_JSONCtrl.GetLONG(vRESULT["table0"][i], "Exp");
            byte btClassID = TM_JSONCtrl.GetBYTE(vRESULT["table0"][i], m_strClassKEY);

            if(vInfos != null)
            {
                foreach(TM_FriendInfo vInfo in vInfos)
                {
                    // Stops at the first info whose TryTailDATA accepts the row.
                    if(vInfo.TryTailDATA(lFriendDBNo, lExp, (TM_ClassType)btClassID))
                        break;
                }
            }

            if(vFriendScreen)
                vFriendScreen.UpdateCharacterInfo(lFriendDBNo, lExp, btClassID);

            if(vPlayerList)
            {
                vPlayerList.UpdateFriendListInfo(lFriendDBNo, lExp, btClassID);

				// Friend numbers are collected only when the player list exists. They are sent
				// together in one request to the game-room host, and nothing is sent if there is
				// no host session.
				lstFriendDBNo.Add(lFriendDBNo);
            }
        }

        if(vPlayerList)
        {
            TM_Session vHostSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
            if(vHostSession != null)
            {
                CS_FRIENDINSQUARE_REQ vPacket = new CS_FRIENDINSQUARE_REQ();
				vPacket.lstFriend		= lstFriendDBNo;
                vPacket.Send(vHostSession);
            }
        }
    }

    private void OnAPI_ADD_FRIEND_ITEM(JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse)
    {
        // Distinct game DB ids across all rows. The Contains check keeps each one once, so rows
        // with DB 1, 2, 1 give [1, 2].
        List<int> vTotalDBs = new List<int>();

        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        TM_PlayUI vPlayUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        TM_FriendScreenCtrl vFriendScreen = vSquareUI == null ? null : vSquareUI.a_vFriendScreen;
        TM_GamePanelCtrl vGamePanel = vPlayUI == null ? null : vPlayUI.a_vGamePanel;
        TM_BFPlayerListComponentCtrl vPlayerList = null;
        
        if(vGamePanel != null && vGamePanel.a_vBattlefieldPlayerListCtrl != null
        && vGamePanel.a_vBattlefieldPlayerListCtrl.a_vLComponentList != null)
        {
            vPlayerList = vGamePanel.a_vBattlefieldPlayerListCtrl.a_vLComponentList;
        }

        List<TM_FriendInfo> vInfoList = new List<TM_FriendInfo>();

        int iLength = vRESULT["table0"].Count;
        for(int i = 0; i < iLength; i++)
        {
            TM_FriendInfo vInfo = new TM_FriendInfo();
            // Each row becomes a TM_FriendInfo, which is shown on whichever friend views exist and
            // kept for the response.
            vInfo.FromJSON(vRESULT["table0"][i]);

            if(vFriendScreen)
                vFriendScreen.UpdateFriendList(vInfo.a_lFriendAccNo, vInfo.a_strFriendName, vInfo.a_iGameDB, vInfo.a_iLastLoginTime, vInfo.a_iHeartSendTime);

            if(vPlayerList)
            {
                vPlayerList.UpdateFriendList(vInfo.a_lFriendAccNo, vInfo.a_strFriendName, vInfo.a_iLastLoginTime);
            }

            if(vTotalDBs.Contains(vInfo.a_iGameDB) == false)
                vTotalDBs.Add(vInfo.a_iGameDB);

            vInfoList.Add(vInfo);
        }

        // The response's first parameter is replaced with the parsed array. This is the array
        // OnAPI_FRIEND_CHAR_LIST later updates.
        if(vResponse != null)
            vResponse.parameters[0] = new EventDelegate.Parameter(TM_Util.ListToArray(vInfoList));

        // Starts a basic friend-info request for the collected DB ids and passes the response
        // along.
        StartCoroutine(UpdateFriendInfo(TM_Util.ListToArray(vTotalDBs), TM_FriendListRequestType.basic, vResponse));
    }
}
