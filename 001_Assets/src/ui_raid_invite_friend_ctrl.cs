/*
 * Builds, filters and sorts the raid helper list under a UIGrid. ResetFriendList clears the input
 * and the rows, then requests the friend list from the server. The DoEntryFriend callback adds
 * rows for the player's other characters, helper bots for the other classes, and one row per
 * friend, then removes companions the parent already chose and sorts by exp. DoSearchFriend shows
 * only the rows whose name matches the input exactly, or reloads the list when the input is empty.
 * Every row is a TM_RaidFriendItemCtrl from the same prefab, wired to m_vParent.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/RaidInviteFriend Ctrl")]
public class TM_RaidInviteFriendCtrl : TM_SimpleComp
{
    [SerializeField] protected TM_RaidPrepareCtrl   m_vParent       = null;
    [SerializeField] protected UIInput              m_vInput        = null;
    [SerializeField] protected UIScrollView         m_vScrollView   = null;
    [SerializeField] protected UIPanel              m_vPanel        = null;
    [SerializeField] protected UIGrid               m_vGrid         = null;

    public void ResetFriendList()
    {
        ResetInput(string.Empty);
        ClearFriendList();
        // The friend list arrives asynchronously, and DoEntryFriend is resolved by name.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_FRIEND_GAME(null, CreateEventDelegate(this, "DoEntryFriend")));
    }

    private void DoEntryFriend(TM_FriendInfo[] vFRIENDs)
    {
        // Own characters and bots are added before friends; the sort at the end sets the final
        // order anyway.
        EntryMyCharacter();
        EntryRaidBasicBOT();

        if (vFRIENDs != null)
        {
            foreach (TM_FriendInfo vFRIEND in vFRIENDs)
            {
                GameObject vInstChild = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_raid_friend_item", m_vGrid.transform, null);
                // A failed row creation returns at once, so the remaining friends are not added
                // and the removal and sort below are skipped.
                if (vInstChild == null)
                    return;
                TM_RaidFriendItemCtrl itemCTRL = vInstChild.GetComponent<TM_RaidFriendItemCtrl>();
                if (itemCTRL == null)
                {
                    TM_UIBase.a_vCurrentUI.DestroyUI(vInstChild);
                    return;
                }

                // The parent is assigned so the row's invite handlers can pass the chosen helper
                // to the raid prepare controller.
                itemCTRL.a_vRaidPrepareCTRL = m_vParent;
                itemCTRL.ResetFIREND(vFRIEND, TM_RaidFriendItemCtrl.TM_FriendItemType.friend);
            }
        }
        DoRemoveAlreadySelect();
        SortFriendList();
        return;
    }

    private void DoRemoveAlreadySelect()
    {
        if (m_vParent == null)
            return;

        List<TM_RaidFriendItemCtrl> vDELETEs = new List<TM_RaidFriendItemCtrl>();
        TM_RaidAlong[] vALONGs = m_vParent.a_vAlongFriends;
        foreach (TM_RaidAlong vAlong in m_vParent.a_vAlongFriends)
        {
            if (vAlong == null)
                continue;

            // Inactive rows are included, so rows hidden by an earlier search are matched as well.
            TM_RaidFriendItemCtrl[] vFRIENDs = m_vGrid.GetComponentsInChildren<TM_RaidFriendItemCtrl>(true);
            foreach(TM_RaidFriendItemCtrl friendCTRL in vFRIENDs)
            {
                if (friendCTRL == null)
                    continue;
                // Rows match by nickname and class id together; the player's own characters share
                // one nickname, so the class tells them apart.
                if (vAlong.a_strNickName == friendCTRL.a_strFriendName && (int)vAlong.a_eClassType == friendCTRL.a_btClassID)
                {
                    vDELETEs.Add(friendCTRL);
                }
            }
        }

        // Matches are collected first and destroyed afterwards, so rows are not removed while the
        // grid is being scanned.
        if (vDELETEs != null && vDELETEs.Count > 0)
            CalcFriendList(TM_Util.ListToArray(vDELETEs));
    }

    private void CalcFriendList(TM_RaidFriendItemCtrl[] vDELETEs)
    {
        foreach (TM_RaidFriendItemCtrl friendCTRL in vDELETEs)
        {
            if (friendCTRL == null)
                continue;

            TM_UIBase.a_vCurrentUI.DestroyUI(friendCTRL.gameObject);
        }
    }

    private void SortFriendList()
    {
        // The custom comparison is used on the next layout, which repositionNow requests.
        m_vGrid.sorting = UIGrid.Sorting.Custom;
        m_vGrid.onCustomSort = DoSortByLevel;
        m_vGrid.repositionNow = true;
    }

    private int DoSortByLevel(Transform vTr1, Transform vTr2)
    {
        TM_RaidFriendItemCtrl lhs = vTr1.GetComponent<TM_RaidFriendItemCtrl>();
        TM_RaidFriendItemCtrl rhs = vTr2.GetComponent<TM_RaidFriendItemCtrl>();
        if (lhs == null || rhs == null)
            return 0;

        // Comparing rhs to lhs sorts by exp from high to low; e.g. lhs 300 and rhs 500 gives 1, so
        // the row with 500 comes first.
        return rhs.a_lExp.CompareTo(lhs.a_lExp);
    }

    private void EntryRaidBasicBOT()
    {
        // The active class is the slot index plus one; e.g. slot 0 maps to class value 1, which is
        // then removed, so bots are offered only for the other classes.
        TM_ClassType eClassType = (TM_ClassType)(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex + 1);
        List<TM_ClassType> vCLASSes = new List<TM_ClassType>();
        vCLASSes.AddRange(new TM_ClassType[] { TM_ClassType.burster, TM_ClassType.saber, TM_ClassType.blade});
        vCLASSes.Remove(eClassType);

        for (byte i = 0; i < vCLASSes.Count; ++i)
        {
            TM_RaidHelperData raidHELPER = TM_GlobalChartMGR.a_inst.GetData<TM_RaidHelperData>(TM_ChartType.RaidHelper, (int)vCLASSes[i]);
            if (raidHELPER == null)
                continue;
            GameObject vInstChild = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_raid_friend_item", m_vGrid.transform, null);
            if (vInstChild == null)
                continue;
            TM_RaidFriendItemCtrl itemCTRL = vInstChild.GetComponent<TM_RaidFriendItemCtrl>();
            if (itemCTRL == null)
                TM_UIBase.a_vCurrentUI.DestroyUI(vInstChild);
            else
            {
                TM_FriendInfo vInfo = new TM_FriendInfo();
                // A bot row gets account number 0, game DB 0 and the chart's nickname and exp.
                vInfo.Init(0, raidHELPER.a_lExp, raidHELPER.a_strNickName, 0, vCLASSes[i], 0, 0);
                itemCTRL.a_vRaidPrepareCTRL = m_vParent;
                itemCTRL.ResetFIREND(vInfo, TM_RaidFriendItemCtrl.TM_FriendItemType.basicbot);
            }
        }
    }

    private void EntryMyCharacter()
    {
        // Slots 0 to 2 minus the active one; e.g. active slot 1 gives rows for slots 0 and 2.
        byte btIndex = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex;

        List<byte> vSLOTs = new List<byte>();
        vSLOTs.AddRange(new byte[] { 0, 1, 2 });
        vSLOTs.Remove(btIndex);

        for (byte i = 0; i < vSLOTs.Count; ++i)
        {
            GameObject vInstChild = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_raid_friend_item", m_vGrid.transform, null);
            if (vInstChild == null)
                continue;
            TM_RaidFriendItemCtrl itemCTRL = vInstChild.GetComponent<TM_RaidFriendItemCtrl>();
            if (itemCTRL == null)
                TM_UIBase.a_vCurrentUI.DestroyUI(vInstChild);
            else
            {
                TM_CharacterDB charDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharDB(vSLOTs[i]);
                TM_FriendInfo vInfo = new TM_FriendInfo();
                // Own rows use the account's serial number and nickname; the game DB string is
                // parsed with int.Parse, which throws on non-numeric text.
                vInfo.Init(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, charDB.a_lEXP, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName,int.Parse(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB), (TM_ClassType)charDB.a_iID, 0, 0);
                itemCTRL.a_vRaidPrepareCTRL = m_vParent;
                itemCTRL.ResetFIREND(vInfo, TM_RaidFriendItemCtrl.TM_FriendItemType.mine);
            }
        }
    }

    private void ResetInput(string strInput)
    {
        // Also the target of the message boxes' OK button, which clears the search field by name.
        m_vInput.value = strInput;
    }

    public void DoSearchFriend()
    {
        // Searching for one's own nickname is rejected with a message, and OK clears the field.
        if (m_vInput.value == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_cant_find_myname"), new string[1] { "text_key_ui_ok" },
                                  new EventDelegate[1][] { new EventDelegate[1] { CreateEventDelegate(this, "ResetInput", string.Empty) } }, false);
            return;
        }

        // An empty search reloads the whole list from the server instead of filtering.
        if (m_vInput.value == string.Empty)
        {
            ClearFriendList();
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_FRIEND_GAME(null, CreateEventDelegate(this, "DoEntryFriend")));
            return;
        }

        // Inactive rows are included so a new search can show rows that a previous one hid.
        TM_RaidFriendItemCtrl[] vFRIENDs = m_vGrid.GetComponentsInChildren<TM_RaidFriendItemCtrl>(true);
        bool bCheck = false;
        foreach(TM_RaidFriendItemCtrl friendCTRL in vFRIENDs)
        {
            if (friendCTRL == null)
                continue;
            
            // The match is an exact, case-sensitive comparison of the whole name.
            if (friendCTRL.a_strFriendName != m_vInput.value)
                friendCTRL.gameObject.SetActive(false);
            else
            {
                friendCTRL.gameObject.SetActive(true);
                bCheck = true;
            }
        }

        // When nothing matches, a message is shown and every row is made visible again.
        if (!bCheck)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_impossible_by_this_name"), new string[1] { "text_key_ui_ok" },
                                  new EventDelegate[1][] { new EventDelegate[1] { CreateEventDelegate(this, "ResetInput", string.Empty) } }, false);
            foreach (TM_RaidFriendItemCtrl friendCTRL in vFRIENDs)
            {
                if (friendCTRL == null)
                    continue;
                friendCTRL.gameObject.SetActive(true);
            }
        }
        // Reflows the grid after the visibility changes.
        m_vGrid.repositionNow = true;
    }

    private void ClearFriendList()
    {
        TM_RaidFriendItemCtrl[] vFRIENDs = m_vGrid.GetComponentsInChildren<TM_RaidFriendItemCtrl>(true);
        foreach (TM_RaidFriendItemCtrl comp in vFRIENDs)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(comp.gameObject);
        }
        // The scroll view returns to its start position, so a rebuilt list is shown from the top.
        ResetScrollView();
        m_vGrid.repositionNow = true;
    }

    private void ResetScrollView()
    {
        // A fixed local position and a zero clip offset are set before ResetPosition recomputes
        // the view.
        m_vScrollView.transform.localPosition = new Vector3(0, -47, 0);
        m_vPanel.clipOffset = new Vector2(0, 0);
        m_vScrollView.ResetPosition();
    }
}
