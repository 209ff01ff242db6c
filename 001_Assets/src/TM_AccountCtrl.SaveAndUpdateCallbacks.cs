/*
 * Handles the server responses for account save, update, friend, arena, mission, shop and settings
 * requests, and decides from each one what the account controller's step machine does next. Each
 * callback first checks the transport result (a top-level "result" of 0, or the shared
 * OnAPI_UPATE_* checks), then reads the status row table0[0]["Result"], and finally applies the
 * later tables (table1, table2, …) to resources, items, missions or shop data. The outcome is
 * written to the shared m_eSTEP field: Next or a named step to continue, Completed to stop, Wait
 * to pause while a message box is open, or a RetrySAVE/RetryUPDATE/RetryLOAD call carrying the
 * step to repeat. m_bAPIResultFail is set on failures the user is told about, and the singletons
 * TM_ShopMGR.a_inst and TM_MissionCtrl.a_vLIST carry reward data on to the popup code in
 * Mission_GetReward.
 */
using UnityEngine;
using System;
using M4NetCommon;

public partial class TM_AccountCtrl : TM_SimpleComp
{
    //
    #region API CALLBACK : SAVE & UPDATE
    //SAVE
    protected virtual void OnAPI_BEGIN_SAVE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // A missing top-level "result" reads as -1, so it counts as a failure the same way an
        // explicit error does.
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetrySAVE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_SAVE);
            return;
        }
        // vRESULT now points at the first status row, and every later read in this method uses
        // that row rather than the whole response.
        vRESULT = vRESULT["table0"][0];
        // A missing "Result" defaults to -1 and is retried. -2 means another device holds the
        // account. Any other value continues the save.
        switch(TM_JSONCtrl.GetINT(vRESULT, "Result", -1))
        {
            case -1:
                RetrySAVE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_SAVE);
                break;
            case -2:
                // The step is parked at Wait before the box opens so the step loop does not move
                // on. The Continue button passes API_STEAL_DEVICE_FOR_BS to ResetSTEP, and the
                // Ignore button passes Completed.
                m_eSTEP = STEP.Wait;
                TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, Localization.Get("text_key_change_device"),
                        new string[] { "text_key_ui_continue", "text_key_ui_ignore" },
                        new EventDelegate[][] {
                            new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", STEP.API_STEAL_DEVICE_FOR_BS) },
                            new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", STEP.Completed) } } );
                break;
            default:
                // A successful begin-save goes straight to saving the account row.
                // OnAPI_SAVE_ACCOUNT then chains to API_SAVE_RESOURCEs.
                m_eSTEP = STEP.API_SAVE_ACCOUNT;
                break;
        }
    }
    protected virtual void OnAPI_COMMIT_SAVE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetrySAVE(Localization.Get("text_key_error_connect"), STEP.API_COMMIT_SAVE);
            return;
        }
        vRESULT = vRESULT["table0"][0];
        // The status codes here differ from begin-save. A missing Result defaults to -2 and is
        // retried, and -3 is the device-conflict code.
        switch (TM_JSONCtrl.GetINT(vRESULT, "Result", -2))
        {
            case -2:
                RetrySAVE(Localization.Get("text_key_error_connect"), STEP.API_COMMIT_SAVE);
                break;
            case -3:
                m_eSTEP = STEP.Wait;
                TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, Localization.Get("text_key_change_device"),
                        new string[] { "text_key_ui_continue", "text_key_ui_ignore" },
                        new EventDelegate[][] {
                            new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", STEP.API_STEAL_DEVICE_FOR_CS) },
                            new EventDelegate[] { CreateEventDelegate(this, "ResetSTEP", STEP.Completed) } } );
                break;
            default:
                // After a successful commit the flow goes to API_RELOAD_DATA rather than Next.
                m_eSTEP = STEP.API_RELOAD_DATA;
                break;
        }
    }

    //UPDATE
    protected virtual void OnAPI_BEGIN_UPDATE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // At least two tables are required because the success branch reads table1[0]. A one-table
        // response is retried at API_BEGIN_UPDATE.
        if (null == vRESULT || vRESULT.Count < 2 || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetrySAVE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
            return;
        }
        switch (TM_JSONCtrl.GetINT(vRESULT["table0"][0], "Result", -1))
        {
            case -1:
                RetrySAVE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
                break;
            case -2:
                // Unlike the save path, a device conflict on begin-update goes straight to the
                // steal step without asking the user.
                m_eSTEP = STEP.API_STEAL_DEVICE_FOR_BU;
                break;
            default:
                // The current version is passed as the default, so a key that is absent from
                // table1 leaves m_lVerFILE (and m_lVerAPI below) unchanged. The key names come
                // from m_strVerFILE and m_strVerAPI.
                m_lVerFILE = TM_JSONCtrl.GetLONG(vRESULT["table1"][0], m_strVerFILE, m_lVerFILE);
                m_lVerAPI = TM_JSONCtrl.GetLONG(vRESULT["table1"][0], m_strVerAPI, m_lVerAPI);
                m_eSTEP = STEP.Next;
                break;
        }
    }
    /// <summary>
    /// Each steal-device callback hands OnAPI_SAVE its own step plus the step to resume. BS resumes
    /// at API_SAVE_ACCOUNT, as a normal begin-save would.
    /// </summary>
    protected virtual void OnAPI_STEAL_DEVICE_FOR_BS(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SAVE(vRESULT, bERROR, strERROR, STEP.API_STEAL_DEVICE_FOR_BS, STEP.API_SAVE_ACCOUNT);
    }
    protected virtual void OnAPI_STEAL_DEVICE_FOR_CS(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // CS resumes at API_COMMIT_SAVE, so the commit is sent again after taking over the device.
        OnAPI_SAVE(vRESULT, bERROR, strERROR, STEP.API_STEAL_DEVICE_FOR_CS, STEP.API_COMMIT_SAVE);
    }
    protected virtual void OnAPI_STEAL_DEVICE_FOR_BU(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // BU continues with Next, as a successful begin-update would.
        OnAPI_SAVE(vRESULT, bERROR, strERROR, STEP.API_STEAL_DEVICE_FOR_BU, STEP.Next);
    }
    #endregion

    //
    #region API CALLBACK : SAVE
    protected virtual void OnAPI_SAVE_ACCOUNT(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // Links the save chain, which runs account row, then resources, then Next.
        OnAPI_SAVE(vRESULT, bERROR, strERROR, STEP.API_SAVE_ACCOUNT, STEP.API_SAVE_RESOURCEs);
    }
    protected virtual void OnAPI_SAVE_RESOURCEs(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SAVE_JSON(vRESULT, bERROR, strERROR, STEP.API_SAVE_RESOURCEs, STEP.Next);
    }
    #endregion

    //
    #region API CALLBACK : UPDATE : CHARACTER
    protected virtual void OnAPI_SAVE_CHARs(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SAVE_JSON(vRESULT, bERROR, strERROR, STEP.API_SAVE_CHARs, STEP.Next);
    }
    #endregion

    //
    #region API CALLBACK : UPDATE : ITEM
    protected virtual void OnAPI_SAVE_ITEMs(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SAVE_JSON(vRESULT, bERROR, strERROR, STEP.API_SAVE_ITEMs, STEP.Next);
    }
    protected virtual void OnAPI_ITEM_GROW(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // Grow, mix, advance, transcend, reinforce and equip all share OnAPI_ITEM_RESULT. Only
        // selling has its own parsing.
        OnAPI_ITEM_RESULT(vRESULT, bERROR, strERROR);
    }
    protected virtual void OnAPI_ITEM_MIX(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_ITEM_RESULT(vRESULT, bERROR, strERROR);
    }
    protected virtual void OnAPI_ITEM_ADVANCE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_ITEM_RESULT(vRESULT, bERROR, strERROR);
    }
    protected virtual void OnAPI_ITEM_TRANS(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_ITEM_RESULT(vRESULT, bERROR, strERROR);
    }
    protected virtual void OnAPI_ITEM_REINFORCE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_ITEM_RESULT(vRESULT, bERROR, strERROR);
    }
    protected virtual void OnAPI_ITEM_SELL(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // A sell response carries a DATA array with one entry per sold batch. A null vRESULT, a
        // missing DATA or an empty DATA all retry from API_BEGIN_UPDATE.
        var vDATA = (null == vRESULT) ? null : vRESULT["DATA"];
        if (null == vDATA || vDATA.Count < 1)
        {
            RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
            return;
        }
        // Entries are applied in order, and a failure stops the loop without undoing earlier ones.
        // For example, with three entries where the second has Result -1, the first entry's
        // resource update and deletions stay applied and a retry is requested.
        for (int i = 0; i < vDATA.Count; ++i)
        {
            var vINFO = vDATA[i]["table0"];
            if (null == vINFO || TM_JSONCtrl.GetINT(vINFO[0], "Result", -1) != 0)
            {
                RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
                return;
            }
            OnAPI_RESOURCE_UPDATE(vDATA[i]["table1"], bERROR, strERROR);
            // When the deletion helper returns false, the method returns without setting m_eSTEP.
            if (!OnAPI_ITEM_DELETE(vDATA[i]["table2"], bERROR, strERROR))
            {
                return;
            }
        }
        // Next is reached only when every entry passed both checks.
        m_eSTEP = STEP.Next;
    }
    protected virtual void OnAPI_ITEM_EQUIP(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_ITEM_RESULT(vRESULT, bERROR, strERROR);
    }
    #endregion

    //
    #region API CALLBACK : UPDATE : STAGE
    protected virtual void OnAPI_SAVE_STAGEs(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SAVE_JSON(vRESULT, bERROR, strERROR, STEP.API_SAVE_STAGEs, STEP.Next);
    }
    #endregion

    //
    #region API CALLBACK : UPDATE : SKILL
    protected virtual void OnAPI_SAVE_SKILLs(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SAVE_JSON(vRESULT, bERROR, strERROR, STEP.API_SAVE_SKILLs, STEP.Next);
    }
    protected virtual void OnAPI_SKILL_EQUIP(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SKILL_RESULT(vRESULT, bERROR, strERROR);
    }
    protected virtual void OnAPI_SKILL_LEARN(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SKILL_RESULT(vRESULT, bERROR, strERROR);
    }
    protected virtual void OnAPI_SKILL_STATUP(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        OnAPI_SKILL_RESULT(vRESULT, bERROR, strERROR);
    }
    #endregion

    //
    #region API CALLBACK : UPDATE : FRIEND
    protected virtual void OnAPI_LOAD_FRIEND_GAME(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse)
    {
        // Each friend callback uses the same guard, but failures go through RetryLOAD, not
        // RetryUPDATE. The step each one passes is the one to repeat.
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_FRIEND_GAME);
            return;
        }
        // The game-list, character-list and detail callbacks pass the caller's vResponse delegate
        // through. The other friend callbacks pass null.
        OnAPI_FRIEND_RESULT(vRESULT, bERROR, strERROR, vResponse);
    }
    protected virtual void OnAPI_LOAD_FRIEND_INVITE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_LOAD_FRIEND_INVITE);
            return;
        }
        OnAPI_FRIEND_RESULT(vRESULT, bERROR, strERROR, null);
    }
    protected virtual void OnAPI_FRIENDINVITE_GAME(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_FRIENDINVITE_GAME);
            return;
        }
        OnAPI_FRIEND_RESULT(vRESULT, bERROR, strERROR, null);
    }
    protected virtual void OnAPI_FRIEND(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_FRIEND);
            return;
        }
        OnAPI_FRIEND_RESULT(vRESULT, bERROR, strERROR, null);
    }
    protected virtual void OnAPI_FRIENDFIND(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_FRIENDFIND);
            return;
        }
        OnAPI_FRIEND_RESULT(vRESULT, bERROR, strERROR, null);
    }
    protected virtual void OnAPI_FRIENDCHARLIST(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_FRIENDCHARLIST);
            return;
        }
        // The character list is parsed by OnAPI_FRIEND_CHAR_LIST instead of the general friend
        // handler.
        OnAPI_FRIEND_CHAR_LIST(vRESULT, bERROR, strERROR, vResponse);
    }
    protected virtual void OnAPI_FRIENDDETAILINFO(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR, EventDelegate vResponse)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_FRIENDDETAILINFO);
            return;
        }
        OnAPI_FRIEND_RESULT(vRESULT, bERROR, strERROR, vResponse);
    }
    protected virtual void OnAPI_FRIENDRAID(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (null == vRESULT || bERROR || TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0)
        {
            RetryLOAD(Localization.Get("text_key_error_connect"), STEP.API_FRIENDRAID);
            return;
        }
        OnAPI_FRIEND_RESULT(vRESULT, bERROR, strERROR, null);
    }
    #endregion

    //
    #region API CALLBACK : UPDATE : ARENA
    protected virtual void OnAPI_ARENA(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // Arena responses are checked and applied entirely by OnAPI_ARENA_RESULT.
        OnAPI_ARENA_RESULT(vRESULT, bERROR, strERROR);
    }
    #endregion

    #region API CALLBACK : UPDATE : MISSION
    protected virtual void OnAPI_MISSIONS_UPDATE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // The steps passed are API_BEGIN_UPDATE and API_COMMIT_UPDATE_MISSION, so a successful
        // mission save moves on to the commit step.
        OnAPI_SAVE_JSON(vRESULT, bERROR, strERROR, STEP.API_BEGIN_UPDATE, STEP.API_COMMIT_UPDATE_MISSION);
    }

    protected virtual void OnAPI_COMMIT_UPDATE_MISSION(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // The checks run in sequence, and any false result returns without advancing m_eSTEP. The
        // mission rows are read from table1.
        if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }
        if (!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }
        if (!OnAPI_MISSION_UPDATE(vRESULT["table1"], bERROR, strERROR))
        {
            return;
        }
        m_eSTEP = STEP.Next;
    }

    protected virtual void OnAPI_MISSION_GETREWARD(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }
        if (!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }
        // Resources come from table1 and mission rows from table2. A false result from the mission
        // update returns before any items are added.
        OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR, false);
        if (!OnAPI_MISSION_UPDATE(vRESULT["table2"], bERROR, strERROR))
        {
            return;
        }

        // Reward items in table3 are added to the inventory, and their GUIDs are appended to
        // TM_MissionCtrl.a_vLIST. This method appends to that list and never clears it.
        if (vRESULT["table3"].Count > 0)
        {
            OnAPI_ITEM_ADD(vRESULT["table3"], bERROR, strERROR);
            for (int i = 0; i < vRESULT["table3"].Count; ++i)
            {
                TM_MissionCtrl.a_vLIST.Add(TM_JSONCtrl.GetLONG(vRESULT["table3"][i], "GUID", 0L));
            }
        }
        // The random-resource list is cleared on every reward response and refilled with at most
        // the first table4 row, so it holds zero or one entry afterward.
        TM_ShopMGR.a_inst.a_vRandResourceItem.Clear();
        if (vRESULT["table4"].Count > 0)
        {
            TM_RandomResourceItem data = new TM_RandomResourceItem();
            data.FromJSON(vRESULT["table4"][0]);
            TM_ShopMGR.a_inst.a_vRandResourceItem.Add(data);
        }
        m_eSTEP = STEP.Next;
    }

    /// <summary>
    /// Shows the reward popup for mission rewards collected in TM_MissionCtrl.a_vLIST. All listed
    /// GUIDs are copied into a_vPurchaseGearGUID, including ones that GetItem cannot resolve, but
    /// only resolved items are checked for the SKILL type.
    /// </summary>
    private void Mission_GetReward(TM_MissionCtrl vMissionCtrl)
    {
        TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Clear();
        bool bSKILL = false;
        for (int i = 0; i < TM_MissionCtrl.a_vLIST.Count; ++i)
        {
            TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Add(TM_MissionCtrl.a_vLIST[i]);
            var item = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetItem(TM_MissionCtrl.a_vLIST[i]);
            if (item == null)
            {
                continue;
            }
            if(item.a_vItemData.a_eType == TM_ItemType.SKILL)
            {
                bSKILL = true;
            }
        }

        // A popup opens only when some reward is a skill item or a random resource item is
        // waiting. For example, two non-skill gear GUIDs and an empty random list return here with
        // no popup.
        if (!bSKILL && TM_ShopMGR.a_inst.a_vRandResourceItem.Count < 1)
        {
            return;
        }
        GameObject popupShopResult = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_shop_result", TM_UIBase.a_vCurrentUI.a_vPopupUIs.transform);
        if (null == popupShopResult)
        {
            return;
        }

        TM_ShopResultItemCtrl vShopResultItemCtrl = popupShopResult.GetComponent<TM_ShopResultItemCtrl>();
        if (null == vShopResultItemCtrl)
        {
            // The popup object is destroyed when it lacks the result component, so no empty popup
            // stays on screen.
            TM_UIBase.a_vCurrentUI.DestroyUI(popupShopResult);
            return;
        }
        vShopResultItemCtrl.a_vCompleteMissionCtrl = vMissionCtrl;
        TM_UIBase.a_vCurrentUI.a_vShopResultCtrl = vShopResultItemCtrl;
        // With one random resource and no GUIDs, the single layout is shown with count 1.
        // Otherwise the ten layout is used when there is more than one GUID, and the count is the
        // number of GUIDs.
        if (TM_ShopMGR.a_inst.a_vRandResourceItem.Count > 0 && TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count < 1)
        {
            vShopResultItemCtrl.ResetShopResultItem(TM_ShopResultItemType.One, TM_RewardType.Mission, SHOW_ACTION_TYPE.Achieve, TM_ShopMGR.a_inst.a_vRandResourceItem.Count);
        }
        else
        {
            vShopResultItemCtrl.ResetShopResultItem((TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count > 1 ? TM_ShopResultItemType.Ten : TM_ShopResultItemType.One), TM_RewardType.Mission, SHOW_ACTION_TYPE.Achieve, TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count);
        }

        // At most one menu is hidden: the first of these UI types that matches the current UI. Any
        // other UI type leaves its menu as it is.
        TM_ShopUI vShopUI = TM_UIBase.a_vCurrentUI as TM_ShopUI;
        if (vShopUI != null)
        {
            vShopUI.HideMenu(true);
            return;
        }
        TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        if (vSquareUI != null)
        {
            vSquareUI.HideMenu(true);
            return;
        }
        TM_InventoryUI vInventoryUI = TM_UIBase.a_vCurrentUI as TM_InventoryUI;
        if (vInventoryUI != null)
        {
            vInventoryUI.HideMenu(true);
            return;
        }
        TM_SkillUI vSkillUI = TM_UIBase.a_vCurrentUI as TM_SkillUI;
        if (vSkillUI != null)
        {
            vSkillUI.HideMenu(true);
            return;
        }
        TM_StageUI vStageUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
        if (vStageUI != null)
        {
            vStageUI.HideMenu(true);
            return;
        }
        TM_ItemAtlasUI vItemAtlasUI = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI;
        if (vItemAtlasUI != null)
        {
            vItemAtlasUI.HideMenu(true);
            return;
        }
        TM_GuildUI vGuildUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
        if (vGuildUI != null)
        {
            vGuildUI.HideMenu(true);
            return;
        }

    }
    #endregion

    #region API CALLBACK : UPDATE : SHOP
    protected virtual void OnAPI_SHOP_PURCHASE(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }

        // Specific failure codes are tested before the generic result check. A missing table0
        // satisfies the first condition and gets the honor-point message.
        var vResult = vRESULT["table0"];
        if (null == vResult || TM_JSONCtrl.GetINT(vResult[0], "Result", -1) == -20)
        {
            // These branches mark the failure and park at Wait until the OK button calls
            // ResetStepSkip.
            m_bAPIResultFail = true;
            m_eSTEP = STEP.Wait;
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_honorpoint_shortage"), new string[] { "text_key_ui_ok"}, new EventDelegate[][]
            {
                        new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") }
            });
            return;
        }
        if (null == vResult || TM_JSONCtrl.GetINT(vResult[0], "Result", -1) == -201)
        {
            m_bAPIResultFail = true;
            m_eSTEP = STEP.Wait;
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_purchase_already_receive_mail"), new string[] { "text_key_ui_ok"}, new EventDelegate[][]
            {
                        new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") }
            });
            // For -201 and -203 the stored purchase receipt is deleted, along with showing the
            // message.
            TM_IAPPurchaseMGR.a_inst.DeleteLocalReceipt();

            return;
        }
        if (null == vResult || TM_JSONCtrl.GetINT(vResult[0], "Result", -1) == -203)
        {
            m_bAPIResultFail = true;
            m_eSTEP = STEP.Wait;
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_purchase_receipt_invalid"), new string[] { "text_key_ui_ok"}, new EventDelegate[][]
            {
                        new EventDelegate[] { CreateEventDelegate(this, "ResetStepSkip") }
            });
            TM_IAPPurchaseMGR.a_inst.DeleteLocalReceipt();

            return;
        }
        if (!OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }
        // Resources come from table1 and shop state from table2. The Plus Club display is
        // refreshed only while the shop UI is the current UI; Unity's object bool test treats a
        // destroyed component as false.
        OnAPI_RESOURCE_UPDATE(vRESULT["table1"], bERROR, strERROR);

        TM_ShopMGR.a_inst.LoadShopInst(vRESULT["table2"]);
        TM_ShopUI vShopUI = TM_UIBase.a_vCurrentUI as TM_ShopUI;
        if (vShopUI)
        {
            vShopUI.ResetPlusClubUI();
        }

        if (vRESULT["table3"].Count > 0)
        {
            OnAPI_ITEM_ADD(vRESULT["table3"], bERROR, strERROR);
            // The purchase GUID list is rebuilt from table3 each time, so it holds only this
            // purchase's items.
            TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Clear();
            for (int i = 0; i < vRESULT["table3"].Count; ++i)
            {
                TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Add(TM_JSONCtrl.GetLONG(vRESULT["table3"][i], "GUID", 0L));
            }
            
            // 열 개 구매하면 지배의 사발을 보장하도록. 지배의 사발을 [9] 배열 앞에 위치시킨다.
            if (TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count > 1)
            {
                // This swap relies on a multi-item purchase returning at least ten GUIDs, because
                // index 9 must exist.
                long vTriggerGUID = TM_ShopMGR.a_inst.a_vPurchaseGearGUID[0];
                TM_ShopMGR.a_inst.a_vPurchaseGearGUID[0] = TM_ShopMGR.a_inst.a_vPurchaseGearGUID[9];
                TM_ShopMGR.a_inst.a_vPurchaseGearGUID[9] = vTriggerGUID;
            }
        }
        if (null != vRESULT["table4"] && vRESULT["table4"].Count > 0)
        {
            // This field changes only when table4 is present and non-empty. Otherwise it keeps its
            // previous value.
            m_iLevelupMail = TM_JSONCtrl.GetINT(vRESULT["table4"][0], "Levelup Mail", 0);    // 0:미수신;
        }
        m_eSTEP = STEP.Next;
    }

    protected virtual void OnAPI_SAVE_SCULPTURE_BUFF(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }

        // Only a missing status row or a non-zero Result counts as failure. A row without a
        // "Result" key defaults to 0 and is treated as success.
        var table0 = vRESULT["table0"][0];
        if (null == table0)
        {
            m_bAPIResultFail = true;
            m_eSTEP = STEP.Completed;
            return;
        }

        int iResult = TM_JSONCtrl.GetINT(table0, "Result", 0);
        if (iResult != 0)
        {
            // 실패했을 경우 클라이언트는 그대로 진행.
            m_bAPIResultFail = true;
            // Completed, not a retry, ends this request while leaving the client state as it was.
            m_eSTEP = STEP.Completed;
            return;
        }

        // 성공했을 경우 shop inst 갱신.
        TM_ShopMGR.a_inst.LoadShopInst(vRESULT["table1"]);
        m_eSTEP = STEP.Next;
    }

    protected virtual void OnAPI_MYSTERY_LOAD_REWARD(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }

        // A missing Result defaults to 0 and takes the success path. -11 and -12 are the two
        // shortage cases, and any other value is retried from API_BEGIN_UPDATE.
        int iResult = TM_JSONCtrl.GetINT(vRESULT["table0"][0], "Result", 0);

        switch (iResult)
        {
            case 0:
                break;
            case -11:
                // The OK button calls OpenShopOdin on the current UI, and Cancel has no delegate.
                // The step is set to Completed rather than Wait, so the flow does not pause on
                // this box.
                TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.TwoButton, Localization.Get("text_key_ui_odin_shortage"),
                        new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
                        new EventDelegate[][] {
                            new EventDelegate[] { CreateEventDelegate(TM_UIBase.a_vCurrentUI, "OpenShopOdin") },
                            null } );
                m_eSTEP = STEP.Completed;
                m_bAPIResultFail = true;
                return;
            case -12:
                TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, Localization.Get("text_key_error_mysterybox_key_shortage"),
                        new string[] { "text_key_ui_ok" },
                        new EventDelegate[][] { null }, false );
                m_eSTEP = STEP.Completed;
                m_bAPIResultFail = true;
                return;
            default:
                RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
                return;
        }

        var rewards = vRESULT["table1"];
        var resource = vRESULT["table2"];
        // Both reward and resource tables and the mystery box controller must exist. If any is
        // missing, the request ends as a failure without applying anything.
        if (null == rewards || null == resource || null == TM_UIBase.a_vCurrentUI || null == TM_UIBase.a_vCurrentUI.a_vMysteryBoxCTRL)
        {
            m_eSTEP = STEP.Completed;
            m_bAPIResultFail = true;
            return;
        }

        // Rewards are handed to the mystery box display before the resource totals are updated
        // from table2.
        TM_UIBase.a_vCurrentUI.a_vMysteryBoxCTRL.ResetRESULTs(rewards);
        OnAPI_RESOURCE_UPDATE(resource, bERROR, strERROR);

        m_eSTEP = STEP.Next;
    }
    #endregion
    #region API CALLBACK : UPDATE : SETTINGS

    protected virtual void OnAPI_DELETE_ACCOUNT(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            return;
        }

        var vResult = vRESULT["table0"][0];

        // A missing Result defaults to 0 and counts as success. -1 shows the guild-master message
        // and ends as a failure, and any other code retries from API_BEGIN_UPDATE.
        int iResult = TM_JSONCtrl.GetINT(vResult, "Result", 0);
        switch (iResult)
        {
            case 0:
                break;
            case -1:
                TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, Localization.Get("text_key_cannot_delete_account_guild_master"),
                        new string[] { "text_key_ui_ok" },
                        new EventDelegate[][] { null }, false );
                m_eSTEP = STEP.Completed;
                m_bAPIResultFail = true;

                return;
            default:
                RetryUPDATE(Localization.Get("text_key_error_connect"), STEP.API_BEGIN_UPDATE);
                return;
        }

        m_eSTEP = STEP.Next;
    }

    protected virtual void OnAPI_CHARACTER_SELECT(SimpleJSON.JSONNode vRESULT, bool bERROR, string strERROR)
    {
        // On failure the character UI's back-button flag is cleared when that UI is current, and
        // the method returns without setting m_eSTEP.
        if (!OnAPI_UPATE_WWWRESULT_CHECK(vRESULT, bERROR, strERROR) || !OnAPI_UPATE_RESULT_CHECK(vRESULT, bERROR, strERROR))
        {
            TM_CharacterUI vCharacterUI = TM_UIBase.a_vCurrentUI as TM_CharacterUI;
            if(vCharacterUI != null )
            {
                vCharacterUI.a_bBackBtnCheck = false;
            }
            
            return;
        }

        // The slot index is read from table1 under the key held in m_strSlotIndex. When the key is
        // absent, the previous index is kept.
        m_btSlotIndex = TM_JSONCtrl.GetBYTE(vRESULT["table1"][0], m_strSlotIndex, m_btSlotIndex);
        m_eSTEP = STEP.Next;
    }
    #endregion
}
