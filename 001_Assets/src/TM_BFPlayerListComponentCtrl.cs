/*
 * Drives one side's player list panel on a battlefield screen. ResetList colours the board, title
 * and symbol from the team index, writes the participant count, slides the panel in and rebuilds
 * the rows from the team list that a_vTeamList supplies. UpdateList then applies join, quit and
 * state notifications one at a time. On the left list, an invite row switches between the team
 * view and a friend view. The friend view is filled by UpdateFriendList, UpdateFriendListInfo and
 * AddFriendItem. A static nickname list, shared by every instance, keeps friends who are already
 * in the match out of the friend view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Battle field playerlist component Ctrl")]
public class TM_BFPlayerListComponentCtrl : TM_SimpleComp
{
    //===================================================
    // Field
    //===================================================
    [SerializeField]
    protected TM_Listlocation m_eLocation;
    /// <summary>
    /// Starts at none, so a_eTeamType must be set before ResetList: its integer value indexes the
    /// two-entry colour, sprite and key arrays below, and any value other than 0 or 1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    protected TM_TeamType m_eTeamType = TM_TeamType.none;
    /// <summary>
    /// On the left list this decides whether the grid shows team rows or friend rows; EntryITEM and
    /// EreaseITEM do nothing on the left unless it is playerlist.
    /// </summary>
    protected TM_InviteState m_eInviteState;
    [SerializeField]
    protected TweenPosition m_vTweenPosition;
    [SerializeField]
    protected UISprite m_vBoard;
    [SerializeField]
    protected UISprite m_vSymbol;
    [SerializeField]
    protected UILocalize m_vTitle;
    [SerializeField]
    protected UILabel m_vPlayerCount;
    [SerializeField]
    protected UIGrid m_vListGrid;
    [SerializeField]
    protected UIScrollView m_vListView;
    /// <summary>
    /// Assigned only through the write-only a_vTeamList and read without a null check by
    /// ResetPlayerList, ResetPlayerCount and EntryInviteITEM, so it must be set before those run.
    /// </summary>
    protected List<TM_CharacterCtrl> m_vTeamList;
    /// <summary>
    /// Holds only player rows; the invite row and friend rows are children of the grid but are
    /// never added here, so Quit, Update and OnTarget never reach them.
    /// </summary>
    protected List<TM_FieldPlayerListItemCtrl> m_vITEMs = new List<TM_FieldPlayerListItemCtrl>();
    /// <summary>
    /// Friends collected by UpdateFriendList; it is emptied each time the friend view is opened so
    /// it refills from scratch.
    /// </summary>
    protected List<TM_FriendInfo> m_vRecieveFriendList = new List<TM_FriendInfo>();
    /// <summary>
    /// The single invite row, kept so EntryInviteITEM can destroy the old one before creating a
    /// replacement.
    /// </summary>
    protected GameObject m_vInviteOBJ;
    /// <summary>
    /// Static, so all instances share one list of nicknames of listed players; UpdateFriendList
    /// skips any friend whose name is here.
    /// </summary>
    private static List<string> m_vTargetName = new List<string>();
    /// <summary>
    /// Entry 0 and entry 1 of each array belong to team index 0 and 1; the title keys put the
    /// blue-team text at 0 and the red-team text at 1.
    /// </summary>
    private Color[] m_vBoardColor = {new Color(0.0039f, 0.2392f, 0.302f), new Color(0.3529f, 0, 0)};
    private Color[] m_vSymbolColor = {new Color(0f, 1f, 0.8745f), new Color(0.9059f, 0f, 0.1686f)};
    private Color[] m_vTeamNameColor = {new Color(0f, 1f, 0.8745f), new Color(0.9059f, 0f, 0.1686f)};
    private String[] m_vSymbolSpriteName = {"battle_team_mark_02", "battle_team_mark_01"};
    private String[] m_vTitleNameKey = {"text_key_team_blue", "text_key_team_red"};
    //===================================================
    // MonoBehaviour 함수 
    //===================================================
    protected override void Awake()
    {
        base.Awake();

        // Awake on any instance wipes the shared nickname list, so names listed by a panel that
        // woke earlier are forgotten.
        if (m_vTargetName.Count != 0)
        {
            m_vTargetName.Clear();
        }
    }
    /// <summary>
    /// function(Update) 합니다.
    /// </summary>
    public void CalcRevivalTimer()
    {
        if (m_vITEMs == null)
            return;

        // Forwards the per-frame revival countdown to each player row.
        for(int i = 0; i < m_vITEMs.Count; i++)
        {
            m_vITEMs[i].CalcRevivalTimer();
        }
    }
    /// <summary>
    /// function(리스트 정보 초기화) 합니다.
    /// </summary>
    public void ResetList()
    {
        // ResetPlayerCount reads m_vTeamList, not the rows, so its order relative to
        // ResetPlayerList does not matter; the tween always plays forward here.
        ResetBoardColor();
        ResetTitle();
        ResetPlayerCount();
        ResetSymbol();
        ResetPlayTween(false);
        ResetPlayerList();
    }
    /// <summary>
    /// <note>
    /// 리스트에서 아이템을 제거합니다.
    /// </note>
    /// </summary>
    /// <param name="vCharCtrl"> 캐릭터 정보 </param>
    private void EreaseITEM(TM_CharacterCtrl vCharCtrl = null)
    {
        if (m_vITEMs == null)
            return;

        // A null character means clear everything: ResetFriendItem destroys every grid child,
        // including player, friend and invite rows, and only then is the tracking list emptied.
        if (vCharCtrl == null)
        {
            ResetFriendItem();
            
            m_vITEMs.Clear();
            return;
        }
        
        // On the left list a removal goes ahead only in the player view, because in the friend
        // view the grid holds friend rows; the right list always goes ahead.
        switch (m_eLocation)
        {
            case TM_Listlocation.left:
                if (m_eInviteState == TM_InviteState.playerlist)
                    break;
                else
                    return;
        }

        TM_PlayUI playUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        // Only the first row with a matching unit ID is removed, and the break is required because
        // removing from the list inside foreach would make the next iteration throw.
        foreach (var itemcrtl in m_vITEMs)
        {
            if (itemcrtl.a_vITEM.a_lUnitID == vCharCtrl.a_lUnitID)
            {
                // Drops the play UI's target reference when it is this row, before the row's
                // object is destroyed.
                if (playUI != null && playUI.a_vTargetCharCtrl != null && playUI.a_vTargetCharCtrl == itemcrtl)
                {
                    playUI.a_vTargetCharCtrl = null;
                }

                TM_UIBase.a_vCurrentUI.DestroyUI(itemcrtl.gameObject);
                m_vITEMs.Remove(itemcrtl);
                
                break;
            }
        }
    }
    /// <summary>
    /// <note>
    /// 리스트에 아이템을 추가합니다.
    /// </note>
    /// </summary>
    /// <param name="vCharCtrl"> 캐릭터 컨트롤 </param>
    private void EntryITEM(TM_CharacterCtrl vCharCtrl)
    {
        if (vCharCtrl == null)
            return;

        // Same gate as EreaseITEM: the left list adds player rows only while it shows the player
        // view.
        switch (m_eLocation)
        {
            case TM_Listlocation.left:
                if (m_eInviteState == TM_InviteState.playerlist)
                    break;
                else
                    return;
        }

        GameObject itemOBJ = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_field_playerlist", m_vListGrid.transform);

        if (itemOBJ == null)
            return;

        TM_FieldPlayerListItemCtrl itemCtrl = itemOBJ.GetComponent<TM_FieldPlayerListItemCtrl>();

        // A prefab without the row component is destroyed right away, so no untracked object stays
        // in the grid.
        if (itemCtrl == null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(itemOBJ);
            return;
        }

        // Both sides record the nickname once, but only right-side rows get a click handler;
        // left-side rows get a null callback and cannot be targeted.
        switch (m_eLocation)
        {
            case TM_Listlocation.left:
                if (!m_vTargetName.Contains(vCharCtrl.a_strNickName))
                {
                    m_vTargetName.Add(vCharCtrl.a_strNickName);
                }
                itemCtrl.ResetITEM(m_eLocation, TM_FieldType.battlefield, null, vCharCtrl);
                break;

            case TM_Listlocation.right:
                if (!m_vTargetName.Contains(vCharCtrl.a_strNickName))
                {
                    m_vTargetName.Add(vCharCtrl.a_strNickName);
                }
                // The handler is passed by its name as a string together with the character, so a
                // rename of OnTarget has to be matched here.
                itemCtrl.ResetITEM(m_eLocation, TM_FieldType.battlefield, CreateEventDelegate(this, "OnTarget", vCharCtrl), vCharCtrl);
                break;
        }

        m_vITEMs.Add(itemCtrl);
    }
    /// <summary>
    /// <note>
    /// 초대 버튼을 추가합니다.
    /// </note>
    /// </summary>
    private void EntryInviteITEM()
    {
        // Any existing invite row is destroyed first, so each call leaves at most one; on the
        // right list the method stops after this step.
        if (m_vInviteOBJ != null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vInviteOBJ);
            m_vInviteOBJ = null;
        }

        if (m_eLocation == TM_Listlocation.right)
            return;

        TM_StageDB stageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);

        if (stageDB == null || stageDB.a_vStageData == null)
            return;

        // No invite row on plunder stages or once the team list holds 4 or more entries. For
        // example, with 3 entries on a normal stage the row is still added.
        if (stageDB.a_vStageData.a_eType == TM_StageType.plunder || m_vTeamList.Count >= 4)
            return;

        GameObject itemOBJ = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_field_playerlist", m_vListGrid.transform);

        if (itemOBJ == null)
            return;

        TM_FieldPlayerListItemCtrl itemCtrl = itemOBJ.GetComponent<TM_FieldPlayerListItemCtrl>();

        if (itemCtrl == null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(itemOBJ);
            return;
        }

        // The invite row carries no character; pressing it calls OnInvite.
        itemCtrl.ResetITEM(m_eLocation, TM_FieldType.battlefield, CreateEventDelegate(this, "OnInvite"), null);

        m_vInviteOBJ = itemOBJ;
    }
    /// <summary>
    /// <note>
    /// (OnPress) 호출 합니다.
    /// </note>
    /// </summary>
    /// <param name="vTarget"> vTarget </param>
    private void OnTarget(TM_CharacterCtrl vTarget)
    {
        // Highlights only the row whose unit ID matches the pressed character and clears the
        // highlight on every other player row.
        foreach (var itemCrtl in m_vITEMs)
        {
            itemCrtl.SetTarget(itemCrtl.a_vITEM.a_lUnitID == vTarget.a_lUnitID ? true : false);
        }
    }
    private void OnInvite()
    {
        switch (m_eLocation)
        {
            case TM_Listlocation.left:
                // Only the left list toggles between player and friend view and then rebuilds; on
                // the right list pressing does nothing.
                m_eInviteState = (m_eInviteState == TM_InviteState.playerlist) ? TM_InviteState.friendlist : TM_InviteState.playerlist;
                ResetLeftList();
                break;
        }
    }
    /// <summary>
    /// Brings a left list that is showing friends back to the player view by toggling once; in the
    /// player view, or on the right list, nothing changes.
    /// </summary>
    public void ResetInvite()
    {
        switch(m_eInviteState)
        {
            case TM_InviteState.playerlist:
                break;

            case TM_InviteState.friendlist:
                OnInvite();
                break;
        }
    }

    //===================================================
    // 친구 목록 부분
    //===================================================
    public void UpdateFriendList(long lFriendID, String strName, int iLoginDate)
    {
        // Friends are kept only on the left list, only when iLoginDate is 0, and only if the name
        // is not already listed. The ID is not checked, so a repeated call with the same friend
        // adds a second entry.
        if (m_eLocation == TM_Listlocation.right || iLoginDate != 0 || m_vTargetName.Contains(strName))
            return;

        TM_FriendInfo frienfInfo = new TM_FriendInfo();

        frienfInfo.a_lFriendAccNo = lFriendID;
        frienfInfo.a_strFriendName = strName;
        frienfInfo.a_iLastLoginTime = iLoginDate;

        m_vRecieveFriendList.Add(frienfInfo);
    }
    private void ResetFriendItem()
    {
        // Destroys every child of the grid without touching m_vITEMs, so callers that also clear
        // the list (EreaseITEM with null) keep the two in step.
        List<Transform> childList = m_vListGrid.GetChildList();

        foreach(Transform child in childList)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(child.gameObject);
        }

        // The invite row was among the destroyed children, so the reference is cleared to keep
        // EntryInviteITEM from destroying it again.
        m_vInviteOBJ = null;
    }
    public void AddFriendItem(List<long> lstFriend)
    {
        EreaseITEM(null);
        ResetFriendItem();

        // Received friends whose IDs appear in lstFriend; at most one entry per friend.
        List<TM_FriendInfo> friendInfoLst = FilterFriendData(lstFriend); // 친구 로그인상태 리스트

        // A row is made only for received friends not found in lstFriend. For example, with
        // received IDs 10, 20 and 30 and lstFriend holding 20, rows are made for 10 and 30.
        for (int i = 0; i < m_vRecieveFriendList.Count; i++)
        {
            bool bCheck = false;

            for (int j = 0; j < friendInfoLst.Count; j++)
            {
                if (m_vRecieveFriendList[i].a_lFriendAccNo == friendInfoLst[j].a_lFriendAccNo)
                {
                    bCheck = true;
                }
            }

            if (bCheck)
                continue;

            GameObject itemOBJ = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_field_playerlist", m_vListGrid.transform);

            // A failed row creation returns at once, so the remaining friends and the trailing
            // toggle row are skipped.
            if (itemOBJ == null)
                return;

            TM_FieldPlayerListItemCtrl itemCtrl = itemOBJ.GetComponent<TM_FieldPlayerListItemCtrl>();

            if (itemCtrl == null)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(itemOBJ);
                return;
            }

            // Friend rows are not stored in m_vITEMs; the class number is narrowed to a byte.
            itemCtrl.ResetFriendName(m_vRecieveFriendList[i].a_lFriendAccNo, 
                                     m_vRecieveFriendList[i].a_strFriendName, 
                                     m_vRecieveFriendList[i].a_iLastLoginTime,
                                     m_vRecieveFriendList[i].a_lExp, 
                                     (byte)m_vRecieveFriendList[i].a_iGameDB);
        }

        // The toggle row goes last, after all friend rows.
        AddResetMenu();
    }

    private List<TM_FriendInfo> FilterFriendData(List<long> lstFriend)
    {
        // Pairs each received friend with lstFriend by account number; the Contains check keeps
        // one entry per friend even when lstFriend repeats an ID.
        List<TM_FriendInfo> retList = new List<TM_FriendInfo>();

        for (int i = 0; i < m_vRecieveFriendList.Count; i++)
        {
            for (int j = 0; j < lstFriend.Count; j++)
            {
                if (m_vRecieveFriendList[i].a_lFriendAccNo == lstFriend[j]
                    && !retList.Contains(m_vRecieveFriendList[i]))
                {
                    retList.Add(m_vRecieveFriendList[i]);
                }
            }
        }

        return retList;
    }

    private void AddResetMenu()
    {
        GameObject itemOBJ = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_field_playerlist", m_vListGrid.transform);

        if (itemOBJ == null)
            return;

        TM_FieldPlayerListItemCtrl itemCtrl = itemOBJ.GetComponent<TM_FieldPlayerListItemCtrl>();

        if (itemCtrl == null)
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(itemOBJ);
            return;
        }

        // Like the invite row it calls OnInvite, so pressing it switches the left list back to the
        // player view; EnableFriendType marks it for the friend view.
        itemCtrl.ResetITEM(m_eLocation, TM_FieldType.battlefield, CreateEventDelegate(this, "OnInvite"), null);
        itemCtrl.EnableFriendType();

        ResetScrollView();
        m_vListGrid.repositionNow = true;
    }

    public void UpdateFriendListInfo(long lFriendID, long lExp, byte btClassID)
    {
        // Updates every entry with this account number, duplicates included; unknown IDs are
        // ignored.
        for (int i = 0; i < m_vRecieveFriendList.Count; i++)
        {
            if (m_vRecieveFriendList[i].a_lFriendAccNo == lFriendID)
            {
                m_vRecieveFriendList[i].a_lExp = lExp;
                m_vRecieveFriendList[i].a_iGameDB = btClassID;
            }
        }
    }

    /// <summary>
    /// <note>
    /// 방에 들어 온 인원이나, 친구 목록을 갱신합니다.
    /// </note>
    /// </summary>
    private void ResetPlayerList()
    {
        // Rebuild order: destroy all grid children, add one row per team entry in list order, add
        // the invite row last, then reset scrolling and reposition the grid.
        EreaseITEM(null);

        for (int i = 0; i < m_vTeamList.Count; i++)
        {
            EntryITEM(m_vTeamList[i]);
        }

        EntryInviteITEM();

        ResetScrollView();
        m_vListGrid.repositionNow = true;
    }
    /// <summary>
    /// <note>
    /// 스크롤 포지션을 초기화 합니다.
    /// </note>
    /// </summary>
    private void ResetScrollView()
    {
        // Position and clip offset are zeroed before ResetPosition so the rebuilt list starts from
        // its origin, not from the old scroll offset.
        m_vListView.transform.localPosition = Vector3.zero;

        UIPanel panel = m_vListView.GetComponent<UIPanel>();

        if (panel != null)
        {
            panel.clipOffset = Vector2.zero;
        }

        m_vListView.ResetPosition();
    }
    /// <summary>
    /// <note>
    /// Position 갱신호출 합니다.
    /// </note>
    /// </summary>
    /// <param name="isReverse"> isReverse </param>
    public void ResetPlayTween(bool isReverse)
    {
        if (isReverse)
        {
            m_vTweenPosition.PlayReverse();
        }
        else
        {
            // Forward slides the panel in; ResetList always passes false.
            m_vTweenPosition.PlayForward();
        }
    }
    /// <summary>
    /// <note>
    /// 팀의 Symbol 을 초기화 합니다.
    /// </note>
    /// </summary>
    private void ResetSymbol()
    {
        m_vSymbol.spriteName = m_vSymbolSpriteName[(int)m_eTeamType];
        m_vSymbol.color = m_vSymbolColor[(int)m_eTeamType];
    }
    /// <summary>
    /// <note>
    /// 보드의 Color 초기화 합니다.
    /// </note>
    /// </summary>
    private void ResetBoardColor()
    {
        m_vBoard.color = m_vBoardColor[(int)m_eTeamType];
    }
    /// <summary>
    /// <note>
    /// 팀 이름을 초기화 합니다.
    /// </note>
    /// </summary>
    private void ResetTitle()
    {
        ResetLocalizeKEY(m_vTitle, m_vTitleNameKey[(int)m_eTeamType]);
        
        // The colour is applied only when the title object also carries a label.
        UILabel label = m_vTitle.GetComponent<UILabel>();

        if (label != null)
        {
            label.color = m_vTeamNameColor[(int)m_eTeamType];
        }
    }
    /// <summary>
    /// <note>
    /// 팀 인원 수를 초기화 합니다.
    /// </note>
    /// </summary>
    private void ResetPlayerCount()
    {
        TM_StageDB stageDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);

        if (stageDB == null || stageDB.a_vStageData == null)
            return;

        // At most 4 team entries are counted, and the left list adds 1. For example, 3 entries on
        // the left give 4, and 6 entries on the right give 4.
        int iPlayerCount = Mathf.Min(4, m_vTeamList.Count) + ((m_eLocation == TM_Listlocation.left) ? 1 : 0);
        // The maximum shown is 10 on plunder stages and 4 otherwise.
        ResetFormatKEY(m_vPlayerCount, "text_key_ui_format_participants", iPlayerCount, stageDB.a_vStageData.a_eType == TM_StageType.plunder ? 10 : 4);
    }
    /// <param name="eNotify"> eNotify </param>
    /// <param name="vCharCtrl"> vCharCtrl </param>
    public void UpdateList(TM_NotifyType eNotify, TM_CharacterCtrl vCharCtrl)
    {
        switch (eNotify)
        {
            case TM_NotifyType.Join:
                EntryITEM(vCharCtrl);
                // The invite row is rebuilt after each join, so it disappears once the team list
                // reaches 4 entries.
                EntryInviteITEM();
                m_vListGrid.repositionNow = true;
                break;

            case TM_NotifyType.Quit:
                EreaseITEM(vCharCtrl);
                // The nickname is removed from the shared list even when the left list is in
                // friend view and no row was removed.
                m_vTargetName.Remove(vCharCtrl.a_strNickName);
                m_vListGrid.repositionNow = true;
                break;

            case TM_NotifyType.Update:
                foreach (var itemCtrl in m_vITEMs)
                {
                    if (itemCtrl == null)
                        continue;

                    if (itemCtrl.a_vITEM.a_lUnitID == vCharCtrl.a_lUnitID)
                    {
                        // A character with remaining revival time is shown dead. For example, 3.5
                        // seconds gives Death and 0 gives Alive.
                        TM_ItemState eState = (vCharCtrl.a_fRemainRevivalTime > 0f) ? TM_ItemState.Death : TM_ItemState.Alive;

                        itemCtrl.UpdateItemInfo(eState);
                        // This return skips ResetPlayerCount, because a state change does not
                        // change the count.
                        return;
                    }
                }
                break;
        }

        ResetPlayerCount();
    }

    private void ResetLeftList()
    {
        switch (m_eInviteState)
        {
            case TM_InviteState.playerlist:
                ResetPlayerList();
                break;
            case TM_InviteState.friendlist:
                m_vRecieveFriendList.Clear();
                // Friends already received are dropped, and a friend load is started on this
                // component; the grid keeps its current rows until AddFriendItem rebuilds it.
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_FRIEND_GAME(null, null ));
                break;
        }
    }
    //===================================================
    // Method
    //===================================================
    public List<TM_CharacterCtrl> a_vTeamList
    {
        // Write-only and with no refresh; ResetList or ResetPlayerList must run to show a new
        // list.
        set { m_vTeamList = value; }
    }
    public TM_TeamType a_eTeamType
    {
        get { return m_eTeamType; }
        // Changing the team does not repaint; ResetList applies the new colours, symbol and title.
        set { m_eTeamType = value; }
    }
    public TM_Listlocation a_eLocation
    {
        get { return m_eLocation; }
    }
    public List<TM_FieldPlayerListItemCtrl> a_vITEMs
    {
        get { return m_vITEMs; }
    }
    public TM_InviteState a_eInviteState
    {
        get { return m_eInviteState; }
        // Setting the state directly does not rebuild the left list, unlike OnInvite.
        set { m_eInviteState = value; }
    }
}
