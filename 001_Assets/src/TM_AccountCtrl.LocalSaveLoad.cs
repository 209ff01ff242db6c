/*
 * Runs the server responses of the account login sequence and saves and loads the account state as
 * JSON tables. Each OnAPI_ callback checks the outer "result" and then the inner row. It either
 * moves m_eSTEP to the next step or calls RetryLOAD or RetryNICKNAME with the step to go back to.
 * Save methods each add one "tableN" node holding a table-type byte and a values node, and
 * LoadFromJSON sends each table back to a Load method by that type. Characters must be loaded
 * before items, stages or skills, because those loaders reject rows whose character slot is empty.
 * BeginUpdate is a coroutine that keeps reading m_eSTEP until it becomes Completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TM_AccountCtrl : TM_SimpleComp
{
    #region Methods
    /// <summary>
    /// Fails over to a retry of this same step when the response is missing, errored, or has an
    /// outer "result" other than 0. A missing "result" counts as -1, so it also retries.
    /// </summary>
    protected virtual void OnAPI_LOAD_NICKNAME(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_NICKNAME);
            return;
        }
        // The per-call status sits in the first row of table0 under "Result", separate from the
        // outer lower-case "result" checked above.
        vRESULT = vRESULT["table0"][0];
        if (TM_JSONCtrl.GetINT(vRESULT, "Result", -1) != 0)
        {
            // A non-zero inner Result sends the user back to nickname entry rather than retrying
            // the request.
            RetryNICKNAME(Localization.Get("text_key_ui_newid_msg"));
        }
        else
        {
            m_strNickName = TM_JSONCtrl.Get(vRESULT, "Nick Name");
            // A nickname was found, so the sequence moves on to loading the account.
            m_eSTEP = STEP.API_LOAD_ACCOUNT;
        }
    }
    protected virtual void OnAPI_SAVE_NICKNAME(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_SAVE_NICKNAME);
            return;
        }
        vRESULT = vRESULT["table0"][0];
        // Dispatches on the server's inner code, where a missing Result reads as -1. For example,
        // a row with no Result goes to the -1 case and restarts from API_LOGIN. A code of 0, or
        // any code not listed, counts as success.
        switch (TM_JSONCtrl.GetINT(vRESULT, "Result", -1))
        {
            case -2:
                RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_SAVE_NICKNAME);
                break;
            case -1:
                RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOGIN);
                break;
            case -3:
                // -3 reopens nickname entry with the retry message, so the user can choose another
                // name.
                RetryNICKNAME(Localization.Get("text_key_ui_retry_nick_msg"));
                break;
            case -4:
                // -4 shows the filter message through OnFilterNICKNAME instead of a plain retry.
                OnFilterNICKNAME(Localization.Get("text_key_ui_filter_nick_msg"));
                break;
            default:
                m_eSTEP = STEP.API_LOAD_ACCOUNT;
                break;
        }
    }
    /// <summary>
    /// Loads the account row and checks which device owns the account before any game data is
    /// requested.
    /// </summary>
    protected virtual void OnAPI_LOAD_ACCOUNT(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_ACCOUNT);
            return;
        }
        vRESULT = vRESULT["table0"];
        // An empty table0 has no account row, so the step is retried instead of indexing into an
        // empty table.
        if (vRESULT.Count <= 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_ACCOUNT);
            return;
        }
        vRESULT = vRESULT[0];

        // Clearing the version first lets LoadAccount adopt the server's API version instead of
        // comparing it with a version left from an earlier load.
        m_lVerAPI = 0;
        if (!LoadAccount(vRESULT))
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_ACCOUNT);
        }
        else if (TM_JSONCtrl.Get(vRESULT, m_strDeviceIDKEY) != SystemInfo.deviceUniqueIdentifier)
        {
            // If the stored device ID differs from this device, the step sequence stops on Wait
            // until the user chooses. Continue resets the step to API_CHANGE_DEVICE, and Quit
            // calls QuitApplication on the current UI.
            m_eSTEP = STEP.Wait;
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton
                                            , Localization.Get("text_key_change_device")
                                            , new string[] { "text_key_ui_continue", "text_key_ui_quit" }
                                            , new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", STEP.API_CHANGE_DEVICE) }
                                                                    , new EventDelegate[] { CreateEventDelegate(TM_UIBase.a_vCurrentUI, "QuitApplication") } }
                                            , true);
        }
        else
        {
            // The account belongs to this device, so the sequence goes straight to the data load.
            m_eSTEP = STEP.API_LOAD_DATA;
        }
    }
    /// <summary>
    /// Confirms that the account has moved to this device.
    /// </summary>
    protected virtual void OnAPI_CHANGE_DEVICE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_CHANGE_DEVICE);
            return;
        }
        vRESULT = vRESULT["table0"][0];
        // -2 retries the move, and -1 (also the value when Result is missing) reloads the account.
        // Any other code continues to the data load.
        switch (TM_JSONCtrl.GetINT(vRESULT, "Result", -1))
        {
            case -2:
                RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_CHANGE_DEVICE);
                break;
            case -1:
                RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_ACCOUNT);
                break;
            default:
                m_eSTEP = STEP.API_LOAD_DATA;
                break;
        }
    }
    /// <summary>
    /// The response comes as pairs of tables: the even table's first row gives the table type, and
    /// the next odd table holds that type's rows.
    /// </summary>
    protected virtual void OnAPI_LOAD_DATA(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_DATA);
            return;
        }
        // Stepping by two up to Count-1 pairs table0 with table1 and table2 with table3 when Count
        // is 4. When Count is 5, a fifth, unpaired entry is not read.
        for (int iIndex = 0; iIndex < vRESULT.Count - 1; iIndex += 2)
        {
            // A type the dispatcher does not handle makes it return false, which retries the whole
            // data load just like a bad table does.
            if (!LoadFromJSON((TM_TableType)TM_JSONCtrl.GetBYTE(vRESULT["table" + iIndex][0], m_strTableTypeKEY, 0)
                            , vRESULT["table" + (iIndex + 1)]))
            {
                RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_DATA);
                return;
            }
        }
        // The load completes only after every pair has loaded.
        m_eSTEP = STEP.Completed;
    }
    protected virtual void OnAPI_LOAD_SHOP(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (vRESULT == null || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_SHOP);
            return;
        }
        SimpleJSON.JSONNode vTABLE = vRESULT["table0"];
        // table0 carries the shop call's status, and a null table or a non-zero Result retries the
        // step.
        if (vTABLE == null || TM_JSONCtrl.GetINT(vTABLE[0], "Result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_SHOP);
        }
        else if (!TM_ShopMGR.a_inst.LoadShopData(vRESULT["table1"]))
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_SHOP);
        }
        else
        {
            // Tables 2 to 4 are passed on without any check on what the calls return.
            TM_ShopMGR.a_inst.LoadShopInst(vRESULT["table2"]);
            TM_ShopMGR.a_inst.LoadShopGambleData(vRESULT["table3"]);
            TM_ShopMGR.a_inst.LoadShopDayliInsertCost(vRESULT["table4"]);
            m_eSTEP = STEP.Completed;
        }
    }

    /// <summary>
    /// Has an empty body in this class.
    /// </summary>
    protected virtual void SaveToFILE(long lNewVersion) { }
    /// <summary>
    /// Adds an Account-type table at "table"+iTable. Its values are the slot index, lNewVersion as
    /// the file version, the current API version and the inventory icon type.
    /// </summary>
    protected virtual void SaveAccount(SimpleJSON.JSONNode vDATA, int iTable, long lNewVersion)
    {
        SimpleJSON.JSONNode vACCOUNT = SimpleJSON.JSON.Parse("{}");
        SimpleJSON.JSONNode vTRANSACTION = SimpleJSON.JSON.Parse("{}");

        // Every value is written as a string. LoadAccount reads them back with GetBYTE and
        // GetLONG.
        TM_JSONCtrl.Set(vACCOUNT, m_strSlotIndex, m_btSlotIndex.ToString());
        TM_JSONCtrl.Set(vACCOUNT, m_strVerFILE, lNewVersion.ToString());
        TM_JSONCtrl.Set(vACCOUNT, m_strVerAPI, m_lVerAPI.ToString());
        TM_JSONCtrl.Set(vACCOUNT, m_strIconSizeKEY, ((byte)m_eInventoryIconType).ToString());

        TM_JSONCtrl.Set(vTRANSACTION, m_strTableTypeKEY, ((byte)TM_TableType.Account).ToString());
        vTRANSACTION.Add(m_strValuesKEY, vACCOUNT);

        vDATA.Add("table" + iTable, vTRANSACTION);
    }
    /// <summary>
    /// Adds a Resource-type table with one row for each key in m_vResources, holding the type as an
    /// int, the current count and the charge time.
    /// </summary>
    protected virtual void SaveResource(SimpleJSON.JSONNode vDATA, int iTable)
    {
        SimpleJSON.JSONNode vRESOURCEs = SimpleJSON.JSON.Parse("[]");
        SimpleJSON.JSONNode vTRANSACTION = SimpleJSON.JSON.Parse("{}");

        foreach (TM_ResourceType eKEY in m_vResources.Keys)
        {
            SimpleJSON.JSONNode vRESOURCE = SimpleJSON.JSON.Parse("{}");
            TM_JSONCtrl.Set(vRESOURCE, m_strResourceTypeKEY, ((int)eKEY).ToString());
            TM_JSONCtrl.Set(vRESOURCE, m_strResourceCountKEY, GetResources(eKEY).ToString());
            TM_JSONCtrl.Set(vRESOURCE, m_strResourceTimeKEY, GetResourceChargeTime(eKEY).ToString());

            vRESOURCEs.Add(vRESOURCE);
        }

        TM_JSONCtrl.Set(vTRANSACTION, m_strTableTypeKEY, ((byte)TM_TableType.Resource).ToString());
        vTRANSACTION.Add(m_strValuesKEY, vRESOURCEs);

        vDATA.Add("table" + iTable, vTRANSACTION);
    }
    /// <summary>
    /// Adds a Character-type table with one row per occupied slot. Each row gets the class ID and
    /// slot index so LoadCHARs can rebuild the character from the class chart into the same slot.
    /// </summary>
    protected virtual void SaveCHARs(SimpleJSON.JSONNode vDATA, int iTable)
    {
        SimpleJSON.JSONNode vCHARs = SimpleJSON.JSON.Parse("[]");
        SimpleJSON.JSONNode vTRANSACTION = SimpleJSON.JSON.Parse("{}");
        for (byte i = 0; i < m_vCHARs.Length; i++)
        {
            // Empty slots, and characters whose ToJSON returns null, are left out of the table.
            if (m_vCHARs[i] != null)
            {
                SimpleJSON.JSONNode vCHAR = m_vCHARs[i].ToJSON();
                if (vCHAR != null)
                {
                    TM_JSONCtrl.Set(vCHAR, m_strClassKEY, m_vCHARs[i].a_vClassData.a_iID.ToString());
                    TM_JSONCtrl.Set(vCHAR, m_strSlotIndex, i.ToString());

                    vCHARs.Add(vCHAR);
                }
            }
        }
        TM_JSONCtrl.Set(vTRANSACTION, m_strTableTypeKEY, ((byte)TM_TableType.Character).ToString());
        vTRANSACTION.Add(m_strValuesKEY, vCHARs);

        vDATA.Add("table" + iTable, vTRANSACTION);
    }
    /// <summary>
    /// Puts the items of every character into one flat array. The slot index on each row is what
    /// ties an item to its owner on load.
    /// </summary>
    protected virtual void SaveITEMs(SimpleJSON.JSONNode vDATA, int iTable)
    {
        SimpleJSON.JSONNode vITEMs = SimpleJSON.JSON.Parse("[]");
        SimpleJSON.JSONNode vTRANSACTION = SimpleJSON.JSON.Parse("{}");

        for (byte i = 0; i < m_vCHARs.Length; i++)
        {
            SaveITEMs(vITEMs, i);
        }
        TM_JSONCtrl.Set(vTRANSACTION, m_strTableTypeKEY, ((byte)TM_TableType.Inventory).ToString());
        vTRANSACTION.Add(m_strValuesKEY, vITEMs);

        vDATA.Add("table" + iTable, vTRANSACTION);
    }
    /// <summary>
    /// Adds one row per non-null item of the given slot. Slots with no character add nothing.
    /// </summary>
    protected virtual void SaveITEMs(SimpleJSON.JSONNode vDATA, byte btCharSLOT)
    {
        if (m_vCHARs[btCharSLOT] == null)
        {
            return;
        }
        foreach (TM_ItemBase vITEM in m_vCHARs[btCharSLOT].a_vITEMs)
        {
            if (vITEM != null)
            {
                SimpleJSON.JSONNode uITEM = vITEM.ToJSON();
                if (uITEM != null)
                {
                    TM_JSONCtrl.Set(uITEM, m_strItemIDKEY, vITEM.a_vItemData.a_iID.ToString());
                    TM_JSONCtrl.Set(uITEM, m_strSlotIndex, btCharSLOT.ToString());
                    // Writes one 0/1 flag per gear set under m_strGearSetKEY followed by the set
                    // number, for example key0 and key1 when there are two sets. LoadITEMs reads
                    // these back to re-equip the item.
                    for (TM_GearSetType iSET = TM_GearSetType.set_0; iSET < TM_GearSetType.Count; iSET++)
                    {
                        TM_JSONCtrl.Set(uITEM, m_strGearSetKEY + (int)iSET, (m_vCHARs[btCharSLOT].IsEquipped(vITEM as TM_GearItem, iSET) ? 1 : 0).ToString());
                    }

                    vDATA.Add(uITEM);
                }
            }
        }
    }
    /// <summary>
    /// Puts the stages of every character into one flat Stage-type array, with the slot index
    /// marking the owner.
    /// </summary>
    protected virtual void SaveSTAGEs(SimpleJSON.JSONNode vDATA, int iTable)
    {
        SimpleJSON.JSONNode vSTAGEs = SimpleJSON.JSON.Parse("[]");
        SimpleJSON.JSONNode vTRANSACTION = SimpleJSON.JSON.Parse("{}");

        for (byte i = 0; i < m_vCHARs.Length; i++)
        {
            SaveSTAGEs(vSTAGEs, i);
        }
        TM_JSONCtrl.Set(vTRANSACTION, m_strTableTypeKEY, ((byte)TM_TableType.Stage).ToString());
        vTRANSACTION.Add(m_strValuesKEY, vSTAGEs);

        vDATA.Add("table" + iTable, vTRANSACTION);
    }
    /// <summary>
    /// Adds each non-null stage of the slot, tagged with the slot index. An empty slot adds
    /// nothing.
    /// </summary>
    protected virtual void SaveSTAGEs(SimpleJSON.JSONNode vDATA, byte btCharSLOT)
    {
        if (m_vCHARs[btCharSLOT] == null)
        {
            return;
        }
        foreach (TM_StageDB vSTAGE in m_vCHARs[btCharSLOT].a_dicSTAGEs.Values)
        {
            if (vSTAGE != null)
            {
                SimpleJSON.JSONNode uSTAGE = vSTAGE.ToJSON();
                if (uSTAGE != null)
                {
                    TM_JSONCtrl.Set(uSTAGE, m_strSlotIndex, btCharSLOT.ToString());

                    vDATA.Add(uSTAGE);
                }
            }
        }
    }
    /// <summary>
    /// Puts the skills of every character into one flat Skill-type array.
    /// </summary>
    protected virtual void SaveSKILLs(SimpleJSON.JSONNode vDATA, int iTable)
    {
        SimpleJSON.JSONNode vSKILLs = SimpleJSON.JSON.Parse("[]");
        SimpleJSON.JSONNode vTRANSACTION = SimpleJSON.JSON.Parse("{}");

        for (byte i = 0; i < m_vCHARs.Length; i++)
        {
            SaveSKILLs(vSKILLs, i);
        }
        TM_JSONCtrl.Set(vTRANSACTION, m_strTableTypeKEY, ((byte)TM_TableType.Skill).ToString());
        vTRANSACTION.Add(m_strValuesKEY, vSKILLs);

        vDATA.Add("table" + iTable, vTRANSACTION);
    }
    /// <summary>
    /// Adds each skill of the slot with its skill ID, slot index and an equip flag of 1 or 0.
    /// LoadSKILLs uses that flag to call EquipSkill again.
    /// </summary>
    protected virtual void SaveSKILLs(SimpleJSON.JSONNode vDATA, byte btCharSLOT)
    {
        if (m_vCHARs[btCharSLOT] == null)
        {
            return;
        }
        foreach (TM_CharSkillBase vSKILL in m_vCHARs[btCharSLOT].a_dicSKILLs.Values)
        {
            SimpleJSON.JSONNode uSKILL = vSKILL.ToJSON();
            if (uSKILL != null)
            {
                TM_JSONCtrl.Set(uSKILL, m_strSkillIDKEY, vSKILL.a_vCharSkillData.a_iID.ToString());
                TM_JSONCtrl.Set(uSKILL, m_strSlotIndex, btCharSLOT.ToString());

                bool isEquip = m_vCHARs[btCharSLOT].IsEquippedSkills(vSKILL);
                TM_JSONCtrl.Set(uSKILL, m_strIsEquipSkill, (isEquip ? 1 : 0).ToString());

                vDATA.Add(uSKILL);
            }
        }
    }
    /// <summary>
    /// Mission tables are built by TM_MissionMGR at the index the caller gives.
    /// </summary>
    protected virtual void SaveMISSIONs(SimpleJSON.JSONNode vDATA, int iTable)
    {
        TM_MissionMGR.a_inst.SaveMISSIONs(vDATA, iTable);
    }

    /// <summary>
    /// If no file exists at m_strDataPath, the current in-memory state is left unchanged.
    /// </summary>
    protected virtual void LoadFromFILE()
    {
        if (!System.IO.File.Exists(m_strDataPath))
        {
            return;
        }
        LoadFromJSON(TM_JSONCtrl.LoadFromFile(m_strDataPath));
    }
    protected virtual void LoadFromJSON(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return;
        }
        SimpleJSON.JSONNode vTRANSACTION;
        TM_TableType eTABLE;
        // Reads table0, table1 and so on until the first index that returns null, so a gap in the
        // numbering ends the read. The order of the tables decides the load order.
        for (int iIndex = 0; (vTRANSACTION = vDATA["table" + iIndex]) != null; iIndex++)
        {
            eTABLE = (TM_TableType)TM_JSONCtrl.GetBYTE(vTRANSACTION, m_strTableTypeKEY, 0);
            // Stops at the first table that fails to load, and tables already applied stay
            // applied.
            if (!LoadFromJSON(eTABLE, vTRANSACTION[m_strValuesKEY]))
            {
                break;
            }
        }
    }
    /// <summary>
    /// Sends the values node to the loader for its table type, and returns false for any type not
    /// listed.
    /// </summary>
    protected virtual bool LoadFromJSON(TM_TableType eType, SimpleJSON.JSONNode vDATA)
    {
        switch (eType)
        {
            case TM_TableType.Account:
                return LoadAccount(vDATA);
            case TM_TableType.Resource:
                return LoadRESOURCEs(vDATA);
            case TM_TableType.Character:
                return LoadCHARs(vDATA);
            case TM_TableType.Inventory:
                return LoadITEMs(vDATA);
            case TM_TableType.Stage:
                return LoadSTAGEs(vDATA);
            case TM_TableType.Skill:
                return LoadSKILLs(vDATA);
            case TM_TableType.Mission:
                return LoadMISSIONs(vDATA);
        }
        return false;
    }
    /// <summary>
    /// Checks the API version and applies the slot and file version, which keep their current
    /// values when their keys are missing.
    /// </summary>
    protected virtual bool LoadAccount(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return false;
        }
        long lVersion = TM_JSONCtrl.GetLONG(vDATA, m_strVerAPI, 0);
        // An unset version of 0 adopts the incoming one, and after that a mismatch is rejected.
        // For example, 0 then 42 adopts 42, and a later 43 returns false. A row without the key
        // reads as 0.
        if (m_lVerAPI == 0)
        {
            m_lVerAPI = lVersion;
        }
        else if (m_lVerAPI != lVersion)
        {
            return false;
        }
        m_btSlotIndex = TM_JSONCtrl.GetBYTE(vDATA, m_strSlotIndex, m_btSlotIndex);
        m_lVerFILE = TM_JSONCtrl.GetLONG(vDATA, m_strVerFILE, m_lVerFILE);
        return true;
    }
    /// <summary>
    /// Merges resources by type, updating keys that are present and adding new ones. Types absent
    /// from the data keep their values.
    /// </summary>
    protected virtual bool LoadRESOURCEs(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return false;
        }
        TM_ResourceType eKEY;
        for (int i = 0; i < vDATA.Count; i++)
        {
            eKEY = (TM_ResourceType)TM_JSONCtrl.GetINT(vDATA[i], m_strResourceTypeKEY, 0);

            if (m_vResources.ContainsKey(eKEY))
            {
                // A row without a count keeps the existing amount, while a new type with no count
                // starts at 0.
                m_vResources[eKEY] = TM_JSONCtrl.GetLONG(vDATA[i], m_strResourceCountKEY, m_vResources[eKEY]);
            }
            else
            {
                m_vResources.Add(eKEY, TM_JSONCtrl.GetLONG(vDATA[i], m_strResourceCountKEY, 0));
            }

            if (m_vKeyChargeTime.ContainsKey(eKEY))
            {
                // The charge time is always overwritten from the row, whether or not the key
                // already exists.
                m_vKeyChargeTime[eKEY] = TM_JSONCtrl.GetDateTime(vDATA[i], m_strResourceTimeKEY, false);
            }
            else
            {
                m_vKeyChargeTime.Add(eKEY, TM_JSONCtrl.GetDateTime(vDATA[i], m_strResourceTimeKEY, false));
            }
        }
        return true;
    }
    /// <summary>
    /// Rebuilds every character slot from class IDs. All slots are cleared first, so a bad row
    /// leaves only the rows before it loaded.
    /// </summary>
    protected virtual bool LoadCHARs(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return false;
        }
        // The selected slot falls back to 0 only when there is character data and IsValidSLOT
        // rejects the current index.
        if (vDATA.Count > 0 && !IsValidSLOT(m_btSlotIndex))
        {
            m_btSlotIndex = 0;
        }
        for (int i = 0; i < m_vCHARs.Length; i++)
        {
            m_vCHARs[i] = null;
        }
        for (int i = 0; i < vDATA.Count; i++)
        {
            // A missing slot index reads as the array length and is rejected. For example, with 3
            // slots a row without the index reads as 3, and the call fails.
            int iSEQ = TM_JSONCtrl.GetINT(vDATA[i], m_strSlotIndex, m_vCHARs.Length);
            if (iSEQ >= m_vCHARs.Length)
            {
                return false;
            }
            int iClassID = TM_JSONCtrl.GetINT(vDATA[i], m_strClassKEY, 0);
            // A class ID of 0, or a missing one, cannot be looked up in the chart, so loading
            // stops.
            if (iClassID == 0)
            {
                return false;
            }
            // If two rows give the same slot index, the later row replaces the earlier one.
            m_vCHARs[iSEQ] = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, iClassID));
            if (m_vCHARs[iSEQ] == null)
            {
                return false;
            }
            m_vCHARs[iSEQ].FromJSON(vDATA[i]);
        }
        return true;
    }
    /// <summary>
    /// Refills inventories. This requires the characters to be loaded already, because a row for an
    /// empty slot fails the whole load.
    /// </summary>
    protected virtual bool LoadITEMs(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return false;
        }
        for (int i = 0; i < m_vCHARs.Length; i++)
        {
            if (m_vCHARs[i] != null)
            {
                m_vCHARs[i].ClearInventory();
            }
        }
        for (int i = 0; i < vDATA.Count; i++)
        {
            int iSEQ = TM_JSONCtrl.GetINT(vDATA[i], m_strSlotIndex, m_vCHARs.Length);
            if (iSEQ >= m_vCHARs.Length || m_vCHARs[iSEQ] == null)
            {
                return false;
            }
            // An item ID missing from the chart yields no item, and that row is skipped without
            // failing the load.
            TM_ItemBase ITEM = TM_ItemBase.CreateItem<TM_ItemBase>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, TM_JSONCtrl.GetINT(vDATA[i], m_strItemIDKEY, 0)));
            if (ITEM != null)
            {
                // The item is first added to its owner, then filled from JSON, then given its
                // skill and stats, and only after that equipped in each gear set flagged 1.
                m_vCHARs[iSEQ].AddITEM(ITEM, false);
                ITEM.FromJSON(vDATA[i]);
                ITEM.CreateItemSkill();
                ITEM.UpdateSTATs();
                for (TM_GearSetType iSET = TM_GearSetType.set_0; iSET < TM_GearSetType.Count; iSET++)
                {
                    if (TM_JSONCtrl.GetBYTE(vDATA[i], m_strGearSetKEY + (int)iSET, 0) == 1)
                    {
                        m_vCHARs[iSEQ].EquipGEAR(ITEM as TM_GearItem, iSET);
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Rebuilds stage progress for each character, with the same slot rules as items.
    /// </summary>
    protected virtual bool LoadSTAGEs(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return false;
        }
        for (int i = 0; i < m_vCHARs.Length; i++)
        {
            if (m_vCHARs[i] != null)
            {
                m_vCHARs[i].a_dicSTAGEs.Clear();
            }
        }
        for (int i = 0; i < vDATA.Count; i++)
        {
            int iSEQ = TM_JSONCtrl.GetINT(vDATA[i], m_strSlotIndex, m_vCHARs.Length);
            if (iSEQ >= m_vCHARs.Length || m_vCHARs[iSEQ] == null)
            {
                return false;
            }
            TM_StageDB uSTAGE = TM_StageDB.CreateStageDB<TM_StageDB>(TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_JSONCtrl.GetINT(vDATA[i], m_strStageIDKEY, 0)));
            if (uSTAGE != null)
            {
                // Stages are keyed by stage data ID. Dictionary.Add throws if one character's rows
                // repeat a stage ID.
                m_vCHARs[iSEQ].a_dicSTAGEs.Add(uSTAGE.a_vStageData.a_iID, uSTAGE);
                uSTAGE.FromJSON(vDATA[i]);
            }
        }
        for (int i = 0; i < m_vCHARs.Length; i++)
        {
            // Recalculates cleared stages for every slot once all rows are in, and this includes
            // empty slots.
            TM_AccountMGR.a_inst.CalcClearStage(m_vCHARs[i]);
        }
        return true;
    }
    /// <summary>
    /// Rebuilds character skills with the same slot rules as items.
    /// </summary>
    protected virtual bool LoadSKILLs(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return false;
        }
        for (int i = 0; i < m_vCHARs.Length; i++)
        {
            if (m_vCHARs[i] != null)
            {
                m_vCHARs[i].ClearCharSkill();
            }
        }
        for (int i = 0; i < vDATA.Count; i++)
        {
            int iSEQ = TM_JSONCtrl.GetINT(vDATA[i], m_strSlotIndex, m_vCHARs.Length);
            if (iSEQ >= m_vCHARs.Length || m_vCHARs[iSEQ] == null)
            {
                return false;
            }
			
			TM_CharSkillBase SKILL = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, TM_JSONCtrl.GetINT(vDATA[i], m_strSkillIDKEY, 0)));
            if (SKILL != null)
            {
                m_vCHARs[iSEQ].AddSKILL(SKILL, true);
                SKILL.FromJSON(vDATA[i]);

                // Equip state comes from the saved 1/0 flag. An equipped skill is put back into
                // the character's equipped set before its stats are updated.
                SKILL.a_IsEquip = TM_JSONCtrl.GetINT(vDATA[i], m_strIsEquipSkill, 0) == 1 ? true : false;
                if (SKILL.a_IsEquip == true)
                    m_vCHARs[iSEQ].EquipSkill(SKILL);

                SKILL.UpdateSTATs();
            }
        }
        return true;
    }
    /// <summary>
    /// Mission rows are handed to TM_MissionMGR, and its result becomes this table's result.
    /// </summary>
    protected virtual bool LoadMISSIONs(SimpleJSON.JSONNode vDATA)
    {
        if (vDATA == null)
        {
            return false;
        }
        return TM_MissionMGR.a_inst.LoadMISSIONs(vDATA);
    }

    /// <summary>
    /// Drives the update handshake as a step loop. The loop only moves on when m_eSTEP changes and
    /// ends only at Completed. In offline mode it returns at once without touching the step.
    /// </summary>
    protected virtual IEnumerator BeginUpdate(STEP eSTEP, EventDelegate onFinish, params object[] vPARAMs)
    {
        if (TM_ResMGR.a_inst.a_bOFFLINE)
        {
            yield break;
        }
        m_eSTEP = STEP.API_BEGIN_UPDATE;
        GameObject vUI = null;
        while (m_eSTEP != STEP.Completed)
        {
            switch (m_eSTEP)
            {
                case STEP.API_BEGIN_UPDATE:
                    {
                        if (vUI == null)
                        {
                            // The wait popup is created once and reused across repeated
                            // begin-update attempts.
                            vUI = TM_UIBase.a_vCurrentUI.BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");
                        }
                        // The failure flag is cleared before each attempt so that the result of
                        // the previous call is not carried over.
                        m_bAPIResultFail = false;
                        // Sends the game DB, device ID, serial number and current server time
                        // ticks. The last argument is 1 only when the requested step is
                        // API_MISSIONS_UPDATE.
                        yield return StartCoroutine(
                        TM_APICtrl.ExecAPI(TM_API.tm_begin_update, CreateEventDelegate(this, "OnAPI_BEGIN_UPDATE")
                        , new object[] { m_strGameDB, SystemInfo.deviceUniqueIdentifier, m_lSerialNO, GetServerDateNow().Ticks, eSTEP == STEP.API_MISSIONS_UPDATE ? 1 : 0 }));
                        break;
                    }
                case STEP.API_STEAL_DEVICE_FOR_BU:
                    {
                        // Another device holds the session, so the pending stage and API flags are
                        // cleared and the loop parks on Wait. The login error is shown after the
                        // popup closes.
                        m_bAPI_STAGE_RESULT_MISSION = false;
                        m_bAPI_PVE_STAGE_RESULT = false;
                        m_bAPI_STAGE_RESULT = false;
                        m_bAPIProcess = false;
                        m_eSTEP = STEP.Wait;
                        if (vUI != null)
                        {
                            TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
                            vUI = null;
                        }
                        TM_UIBase.a_vCurrentUI.DoLoginErrorMSG();
                        break;
                    }
                case STEP.API_STAGE_RESULT_ITEM:
                    {
                        // Both stage-result steps run UpdateToAPI for that fixed step without
                        // parameters.
                        yield return StartCoroutine(UpdateToAPI(STEP.API_STAGE_RESULT_ITEM, null, null));
                        break;
                    }
                case STEP.API_STAGE_RESULT_ITEM_COMMIT:
                    {
                        yield return StartCoroutine(UpdateToAPI(STEP.API_STAGE_RESULT_ITEM_COMMIT, null, null));
                        break;
                    }
                case STEP.Next:
                    {
                        // Next runs the step the caller asked for, with the caller's parameters.
                        yield return StartCoroutine(UpdateToAPI(eSTEP, null, vPARAMs));
                        break;
                    }
                case STEP.Wait:
                    {
                        // While waiting, the popup is closed and the loop yields one frame at a
                        // time until m_eSTEP is changed from outside.
                        if (vUI != null)
                        {
                            TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
                            vUI = null;
                        }
                        yield return null;
                        break;
                    }
                default:
                    {
                        yield return null;
                        break;
                    }
            }
        }
        // Closes the popup if the loop reached Completed while it was still open.
        if (vUI != null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vUI);
        }
    }
    #endregion
}
