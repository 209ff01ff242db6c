/*
 * Owns one TM_Session per GROUP_TYPE and turns packets from those sessions into changes to game,
 * chat, guild and UI state. It also controls the order in which the sessions connect, reconnect
 * and shut down. CSession hands packets and connection events to OnSESSION_MSG, which only queues
 * them under a lock. Update drains that queue once per frame, and DoSESSION_MSG routes each entry
 * by protocol ID to a handler that either forwards it to the owning session or acts on the current
 * TM_UIBase screen and the account, chat, guild and event managers. Sessions come up in a chain: a
 * game room login reconnects the chat channel, and a channel login reconnects the guild chat;
 * closed sessions other than the game room retry only while the sessions before them in that chain
 * are ready. m_lClientSeqNo is taken from login and group-change replies and handed to every
 * session on connect, while the static m_dicNetSEQ keeps the newest sequence number seen per
 * networked object.
 */
using M4NetCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using M4NetLib;

/// <summary>
/// An empty AddComponentMenu path hides this component from Unity's Add Component menu.
/// </summary>
[AddComponentMenu("")]
public class TM_NetworkCtrl : TM_Component
{
    /// <summary>
    /// Client sequence number shared by all sessions: written by a successful CS_LOGIN_ACK or
    /// CS_CHANGEGROUP_ACK, passed to each session in OnConnect, and reset to 0 by CloseAllSession.
    /// </summary>
    protected long m_lClientSeqNo;

    /// <summary>
    /// One slot per GROUP_TYPE value below COUNT, indexed by the enum's integer value; the slots
    /// stay null until Awake fills them, so Awake must run before anything looks a session up
    /// through GetHost.
    /// </summary>
    protected TM_Session[] m_vHOSTs = new TM_Session[(int)GROUP_TYPE.COUNT];

    /// <summary>
    /// Hand-off buffer between the CSession callback and the per-frame Update; both sides lock this
    /// queue object itself, so enqueuing and draining never overlap.
    /// </summary>
    protected Queue<CPacket> m_vMSGs = new Queue<CPacket>();

    /// <summary>
    /// Static, so it is shared by every instance and survives this component: one dictionary per
    /// TM_NetOBJType, mapping object ID to the highest sequence number recorded for it; each
    /// dictionary is created lazily on first use.
    /// </summary>
    protected static Dictionary<long, int>[] m_dicNetSEQ = new Dictionary<long, int>[(int)TM_NetOBJType.Count];

    /// <summary>
    /// Records iSEQ for the object only when it is newer than the stored value, so the table holds
    /// the highest sequence seen rather than the latest arrival.
    /// </summary>
    public static void ResetNetSEQ(TM_NetOBJType eObjTYPE, long lObjID, int iSEQ)
    {
        // Type values at or past Count have no slot in m_dicNetSEQ and are ignored.
        if (eObjTYPE >= TM_NetOBJType.Count)
            return;

        // Dictionaries are created on first write, so GetNetSEQ and ClearNetSEQ must tolerate null
        // slots for types never written.
        var vDIC = m_dicNetSEQ[(int)eObjTYPE];
        if (vDIC == null)
        {
            vDIC = new Dictionary<long, int>();
            m_dicNetSEQ[(int)eObjTYPE] = vDIC;
        }

        // The first sequence seen for an object is stored as it is, whatever its value.
        if (!vDIC.ContainsKey(lObjID))
        {
            vDIC.Add(lObjID, iSEQ);
            return;
        }

        int iNetSEQ = vDIC[lObjID];
        // Compares the difference instead of the two values: stored 5 and incoming 7 gives 2, so 7
        // is kept; incoming 3 gives -2 and is dropped; an equal value gives 0 and changes nothing.
        // In unchecked arithmetic, stored int.MaxValue and incoming int.MinValue give a difference
        // of 1, so the wrapped value counts as newer.
        if (iSEQ - iNetSEQ > 0)
            vDIC[lObjID] = iSEQ;
    }

    /// <summary>
    /// Returns the recorded sequence, or 0 when the type is out of range, its dictionary was never
    /// created, or the object was never seen; callers cannot tell a stored 0 from a missing entry.
    /// </summary>
    public static int GetNetSEQ(TM_NetOBJType eObjTYPE, long lObjID)
    {
        if (eObjTYPE >= TM_NetOBJType.Count)
            return 0;

        var vDIC = m_dicNetSEQ[(int)eObjTYPE];
        return (vDIC != null && vDIC.ContainsKey(lObjID)) ? vDIC[lObjID] : 0;
    }

    /// <summary>
    /// Empties each existing dictionary but keeps the dictionary objects, so later writes reuse
    /// them instead of allocating new ones.
    /// </summary>
    public static void ClearNetSEQ()
    {
        for (var eType = TM_NetOBJType.None; eType < TM_NetOBJType.Count; eType++)
        {
            var vDIC = m_dicNetSEQ[(int)eType];
            if (vDIC != null)
                vDIC.Clear();
        }
    }

    /// <summary>
    /// Sessions are created before the callback is registered, so every slot is filled before any
    /// packet can reach OnSESSION_MSG.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Creates one session for each group type from GAME_ROOM up to but not including COUNT.
        for (GROUP_TYPE eType = GROUP_TYPE.GAME_ROOM; eType < GROUP_TYPE.COUNT; eType++)
            m_vHOSTs[(int)eType] = TM_Session.CreateSession(eType);

        // A single static callback on CSession; all sessions deliver through it, and each packet's
        // SHost tells the handlers which session it came from.
        CSession.SetEventCallback(OnSESSION_MSG);
    }

    /// <summary>
    /// Processes queued packets on Unity's main loop, so handlers can touch scene objects and start
    /// coroutines.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Handlers run while the lock is held and the queue is being enumerated, so nothing they
        // call may add to m_vMSGs before Clear runs; callbacks from elsewhere wait until the lock
        // is released.
        lock (m_vMSGs)
        {
            // Messages are handled in arrival order, and each handler finishes before the next
            // message starts.
            foreach (var vMSG in m_vMSGs)
                DoSESSION_MSG(vMSG);

            // Clearing after the loop drops every message just handled; nothing stays queued for
            // the next frame.
            m_vMSGs.Clear();
        }
    }

    /// <summary>
    /// All sessions are shut down before the base class tears down, so no session outlives this
    /// controller.
    /// </summary>
    protected override void OnDestroy()
    {
        CloseAllSession();

        base.OnDestroy();
    }

    /// <summary>
    /// Runs whenever CSession raises an event; it only queues, leaving the work to Update.
    /// </summary>
    protected virtual void OnSESSION_MSG(CPacket vMSG)
    {
        lock (m_vMSGs)
        {
            // Once more than 200 messages are waiting (201 or more), the controller sends a leave
            // request on every session, throws away the whole backlog, and drops the incoming
            // message as well.
            if (200 < m_vMSGs.Count)
            {
                // Assumes every slot was filled by Awake.
                for (GROUP_TYPE eType = GROUP_TYPE.GAME_ROOM; eType < GROUP_TYPE.COUNT; eType++)
                    m_vHOSTs[(int)eType].SendCS_LEAVE_REQ();

                m_vMSGs.Clear();
            }
            else
                m_vMSGs.Enqueue(vMSG);
        }
    }

    /// <summary>
    /// Routes one packet by protocol ID; IDs that match no case are ignored. SHost is cast with as,
    /// so a host that is not a TM_Session reaches the handler as null, and most handlers return
    /// early on that.
    /// </summary>
    protected virtual void DoSESSION_MSG(CPacket vMSG)
    {
        switch (vMSG.GetID())
        {
            case (int)CC_PROTOCOL.CS_SHOWOFF_ACK:
                // Each case fills a fresh packet object of the matching type from the raw CPacket
                // before calling its handler.
                OnCS_SHOWOFF(vMSG.SHost as TM_Session, vMSG.Read<CS_SHOWOFF>(new CS_SHOWOFF()));
                break;
            case (int)CC_PROTOCOL.CS_FRIENDINSQUARE_ACK:
                OnCS_FRIENDINSQUARE_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_FRIENDINSQUARE_ACK>(new CS_FRIENDINSQUARE_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_DEFENDLIST_ACK:
                OnCS_DEFENDLIST_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_DEFENDLIST_ACK>(new CS_DEFENDLIST_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_DEFEND_ACK:
                OnCS_DEFEND_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_DEFEND_ACK>(new CS_DEFEND_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_PVP_ACK:
                OnCS_PVP_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_PVP_ACK>(new CS_PVP_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_CHANGEGROUP_ACK:
                OnCS_CHANGEGROUP_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_CHANGEGROUP_ACK>(new CS_CHANGEGROUP_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_OBJACT_LIST_ACK:
                OnCS_OBJACT_LIST_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_OBJACT_LIST_ACK>(new CS_OBJACT_LIST_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_LOGIN_ACK:
                OnCS_LOGIN_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_LOGIN_ACK>(new CS_LOGIN_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_LEAVE_ACK:
                OnCS_LEAVE_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_LEAVE_ACK>(new CS_LEAVE_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_CHAT_ACK:
                OnCS_CHAT_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_CHAT_ACK>(new CS_CHAT_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_FRIENDINVITE_ACK:
                OnCS_INVITE_FRIEND_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_FRIENDINVITE_ACK>(new CS_FRIENDINVITE_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_SAVESTAGERESOURCE_ACK:
                OnCS_SAVE_STAGE_RESOURCE(vMSG.SHost as TM_Session, vMSG.Read<CS_SAVESTAGERESOURCE_ACK>(new CS_SAVESTAGERESOURCE_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_SAVESTAGEITEM_ACK:
                OnCS_SAVE_STAGE_ITEM(vMSG.SHost as TM_Session, vMSG.Read<CS_SAVESTAGEITEM_ACK>(new CS_SAVESTAGEITEM_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_MAINTAIN_ACK:
                OnCS_MAINTAIN_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_MAINTAIN_ACK>(new CS_MAINTAIN_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_GAMEROOMLIST_ACK:
                OnCS_GAMEROOMLIST_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_GAMEROOMLIST_ACK>(new CS_GAMEROOMLIST_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_EVENT_ACK:
                OnCS_EVENT_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_EVENT_ACK>(new CS_EVENT_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_ENABLEEVENT_ACK:
                OnCS_ENABLEEVENT_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_ENABLEEVENT_ACK>(new CS_ENABLEEVENT_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_TERRITORY_ACK:
                OnCS_TERRITORY_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_TERRITORY_ACK>(new CS_TERRITORY_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_GUILD_ACK:
                OnCS_GUILD_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_GUILD_ACK>(new CS_GUILD_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_RTDUEL_INVITE_ACK:
                OnCS_RTDUEL_INVITE_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_RTDUEL_INVITE_ACK>(new CS_RTDUEL_INVITE_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_RTDUEL_ANSWER_ACK:
                OnCS_RTDUEL_ANSER_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_RTDUEL_ANSWER_ACK>(new CS_RTDUEL_ANSWER_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_KICKVOTESTART_ACK:
                OnCS_KICKVOTE_START_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_KICKVOTESTART_ACK>(new CS_KICKVOTESTART_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_KICKVOTE_ACK:
                OnCS_KICKVOTE_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_KICKVOTE_ACK>(new CS_KICKVOTE_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_TERRITORYEND_ACK:
                OnCS_TERRITORYEND_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_TERRITORYEND_ACK>(new CS_TERRITORYEND_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_WHISPER_ACK:
                OnCS_WHISPER_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_WHISPER_ACK>(new CS_WHISPER_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_OBJACTION:
                // This case gets the raw CPacket, because OnCS_OBJACTION reads a sub-protocol ID
                // and an object header before building the typed message.
                OnCS_OBJACTION(vMSG.SHost as TM_Session, vMSG);
                break;
            case (int)CC_PROTOCOL.CS_OBJACTIONLIST:
                OnCS_OBJACTIONLIST(vMSG.SHost as TM_Session, vMSG.Read<CS_OBJACTIONLIST>(new CS_OBJACTIONLIST()));
                break;
            case (int)CC_PROTOCOL.CS_TERRITORYREWARD_ACK:
                OnCS_TERRITORY_REWARD_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_TERRITORYREWARD_ACK>(new CS_TERRITORYREWARD_ACK()));
                break;
            case (int)CC_PROTOCOL.CS_GUILDBATTLEINFO_ACK:
                OnCS_GUILDBATTLEINFO_ACK(vMSG.SHost as TM_Session, vMSG.Read<CS_GUILDBATTLEINFO_ACK>(new CS_GUILDBATTLEINFO_ACK()));
                break;
            // Broadcasts go straight to the current UI screen, and only when one exists and the
            // packet came from a TM_Session.
            case (int)CC_PROTOCOL.CS_BROADCASTING:
                {
                    if (TM_UIBase.a_vCurrentUI != null && vMSG.SHost is TM_Session)
                    {
                        // The sub-protocol ID is read first and the pre-data skipped before the
                        // body, so the typed read starts at the payload built for that inner ID.
                        var iID = vMSG.GetSubData(); vMSG.ReadPreData();
                        // The inner ID is passed on as a CC_PROTOCOL, so the UI decides what the
                        // broadcast means.
                        TM_UIBase.a_vCurrentUI.OnSESSION_MSG(vMSG.Read<CS_BROADCASTING>(new CS_BROADCASTING(iID)), (CC_PROTOCOL)iID);
                    }
                }
                break;
            // Connection events share this ID space with protocol IDs and travel through the same
            // queue, so they are handled in order with packets.
            case (int)CSession.RO_EVENT.CONNECT:
                OnConnect(vMSG.SHost as TM_Session);
                break;
            // Close is passed the untyped host, because OnClose must also handle hosts that are
            // not sockets.
            case (int)CSession.RO_EVENT.CLOSE:
                OnClose(vMSG.SHost);
                break;
        }
    }

    /// <summary>
    /// Handles one object action, either received directly or unpacked from a CS_OBJACTIONLIST.
    /// </summary>
    protected virtual void OnCS_OBJACTION(TM_Session vHOST, CPacket vMSG)
    {
        if (vHOST == null)
            return;

        // The sub-data is the inner protocol ID that the CS_OBJACTION body is built for and that
        // the UI receives.
        var iID = vMSG.GetSubData();
        byte btObjType = 0; long lObjID = 0; int iSeqNo = 0;
        // Pulls the object type, object ID and sequence number from the packet header.
        CS_OBJACTION.GetObj(vMSG, out btObjType, out lObjID, out iSeqNo);

        // The sequence is recorded before the UI sees the action, so GetNetSEQ already holds the
        // newest value during the UI callback; older sequences still reach the UI, they just leave
        // the stored value unchanged.
        ResetNetSEQ((TM_NetOBJType)btObjType, lObjID, iSeqNo);

        // The UI receives the inner protocol ID together with the object type and ID, so it can
        // route the action to the right object.
        TM_UIBase.a_vCurrentUI.OnOBJACTION_MSG(vMSG.Read<CS_OBJACTION>(new CS_OBJACTION(iID)), (CC_PROTOCOL)iID, (TM_NetOBJType)btObjType, lObjID);
    }

    /// <summary>
    /// Each entry goes through OnCS_OBJACTION in list order, so every sequence reaches ResetNetSEQ
    /// and the table ends at the highest one.
    /// </summary>
    protected virtual void OnCS_OBJACTIONLIST(TM_Session vHOST, CS_OBJACTIONLIST vMSG)
    {
        if (vHOST == null)
            return;

        for (var i = 0; i < vMSG.lstObjAction.Count; i++)
            OnCS_OBJACTION(vHOST, vMSG.lstObjAction[i]);
    }

    /// <summary>
    /// Applies a move of one session to a new group or map: it records the new IDs, updates the
    /// current screen and, when an address is given, reconnects that session.
    /// </summary>
    protected virtual void OnCS_CHANGEGROUP_ACK(TM_Session vHOST, CS_CHANGEGROUP_ACK vMSG)
    {
        if (vHOST == null)
            return;

        // Any nonzero result shows a one-button failure box and leaves every session unchanged.
        if (vMSG.btResult != 0)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_fail_invite"), new[] { "text_key_ui_ok" }, new EventDelegate[1][], true);
            return;
        }

        // The reply names its own group type; when it differs from the session it came in on, the
        // rest of the handler acts on the session of that type.
        if (vMSG.eType != vHOST.a_eType)
            vHOST = GetHost(vMSG.eType);

        if (vHOST == null)
            return;

        // Group and map IDs are stored before the screen reacts and before any reconnect, so
        // OnConnect and TryConnect use the new values.
        vHOST.a_iGroupID = vMSG.nGroup;
        vHOST.a_iMapID = vMSG.nMapID;

        // The sequence in the reply replaces the shared client sequence used by the next
        // OnConnect.
        m_lClientSeqNo = vMSG.lSeqNo;

        // The screen reaction depends on the session type; group types other than these three skip
        // straight to the reconnect step.
        switch (vHOST.a_eType)
        {
            // The chat control is refreshed for the new channel number only when the screen has
            // one.
            case GROUP_TYPE.CHAT_CHANNEL:
                if (TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null)
                {
                    TM_UIBase.a_vCurrentUI.a_vChattingCTRL.ResetChannelLabel(vMSG.nGroup);
                    TM_UIBase.a_vCurrentUI.a_vChattingCTRL.ChangeChannelDeleteItem();
                    TM_UIBase.a_vCurrentUI.a_vChattingCTRL.ChangeChannelNotice(vMSG.nGroup);
                }
                break;
            case GROUP_TYPE.CHAT_GUILD:
                // A guild chat group of 0 means the client now belongs to no guild chat group, so
                // the guild session is shut down; any address in the reply is still applied below.
                if (vMSG.nGroup == 0)
                    vHOST.ShutDown(false);
                break;
            case GROUP_TYPE.GAME_ROOM:
                // Exact type checks: a screen that only derives from TM_SquareUI, TM_PlayUI or
                // TM_GuildUI does not match any branch.
                if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI))
                {
                    TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
                    if (null != vUI)
                    {
                        // Only after the lobby has started: a positive target ID with a positive
                        // map starts the invited scene, and map 0 completes the scene. Any other
                        // pair, such as target 0 with map 12, does nothing.
                        if (vUI.a_bLobbyfirstStarted)
                        {
                            if (vMSG.lTargetID > 0 && vMSG.nMapID > 0)
                                vUI.StartInvitedScene(vMSG.nMapID);
                            else if (vMSG.nMapID == 0)
                                vUI.OnCompleteScene(vMSG.nMapID);
                        }
                    }
                }
                else if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI))
                {
                    TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
                    if (null != vUI)
                    {
                        // Only a running battlefield or subjugate stage reacts; other stage types
                        // ignore the map change.
                        if (vUI.a_bGameStarted)
                        {
                            switch (vUI.a_eStageType)
                            {
                                case TM_StageType.battlefield:
                                case TM_StageType.subjugate:
                                    // Saves the stage result first and changes channel only from
                                    // its callback. The timer is rounded up by adding 1 and
                                    // truncating, so 41.7 seconds is sent as 42, and the unsaved
                                    // experience and gold are sent with it.
                                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_RESULT_MISSION(TM_ResMGR.a_inst.a_iCurrentStageID, (int)(vUI.a_vGamePanel.a_fTimer + 1), vUI.a_vGamePanel.GetNotSavedExp(), vUI.a_vGamePanel.GetNotSavedGold(), CreateEventDelegate(vUI.a_vGamePanel, "DoChangeChannel", new object[] { vMSG.nMapID })));
                                    break;
                            }
                        }
                    }
                }
                else if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI))
                {
                    TM_GuildUI vUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
                    if (vUI != null)
                    {
                        vUI.OnChangeGroupAck();
                    }
                }
                break;
        }

        // A new address is applied only when the IP is non-empty and the port is positive;
        // otherwise the session keeps its current connection.
        if (!string.IsNullOrEmpty(vMSG.strIP) && vMSG.nPort > 0)
        {
            vHOST.SetConnectionInfo(vMSG.strIP, vMSG.nPort);

            // A game room session that is already ready is not reconnected directly; SetErrorSelf
            // is called on it instead, and every other session connects to the new address.
            if (vHOST.a_eType == GROUP_TYPE.GAME_ROOM && vHOST.a_bReady)
                vHOST.SetErrorSelf();
            else
                vHOST.Connect();
        }
    }

    /// <summary>
    /// A result of 0 is success; any other value is an error code passed on to the session.
    /// </summary>
    protected virtual void OnCS_LOGIN_ACK(TM_Session vHOST, CS_LOGIN_ACK vMSG)
    {
        if (vHOST == null)
            return;

        // On success the client sequence is stored before OnLogin, because OnLogin may start
        // reconnects whose OnConnect reads it.
        switch (vMSG.nResult)
        {
            case 0:
                m_lClientSeqNo = vMSG.lSeqNo;
                OnLogin(vHOST, vMSG.nGroupID, vMSG.btTeam);
                break;
            default:
                OnLoginError(vHOST, vMSG.nResult);

                // Result codes 5 and 6 also shut down every session and reset the client sequence
                // through CloseAllSession.
                if (vMSG.nResult == 5 || vMSG.nResult == 6)
                    CloseAllSession();

                break;
        }
    }

    /// <summary>
    /// Leave acknowledgements are handled entirely by the session they arrived on.
    /// </summary>
    protected virtual void OnCS_LEAVE_ACK(TM_Session vHOST, CS_LEAVE_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_LEAVE_ACK(vMSG);
    }

    /// <summary>
    /// Turns a chat packet into a chat log entry, with special handling for announcements and QA
    /// messages.
    /// </summary>
    protected virtual void OnCS_CHAT_ACK(TM_Session vHOST, CS_CHAT_ACK vMSG)
    {
        if (vHOST == null)
            return;

        // The packet's show type decides whether the message is an announcement, is ignored, or
        // goes into the normal chat log.
        switch(vMSG.eShowType)
        {
            case SHOW_TYPE.Announce:
                // The notice control is searched for under the current UI's root object on each
                // announcement, and the announcement is logged even when no notice control is
                // found.
                TM_ChatNoticeCtrl vChatNotice = TM_UIBase.a_vCurrentUI.a_vRootUI.GetComponentInChildren<TM_ChatNoticeCtrl>();
                if (vChatNotice != null)
                {
                    vChatNotice.ReceiveCS_MSG(vMSG);
                }
                TM_ChatInfo vChatInfo = new TM_ChatInfo();
                vChatInfo.a_eShowType = SHOW_TYPE.Announce;
                // GROUP_TYPE.COUNT matches no real session, which marks the entry as an
                // announcement rather than a message from a group.
                vChatInfo.a_eType = GROUP_TYPE.COUNT;
                vChatInfo.a_strMSG = vMSG.strChat;

                TM_ChattingMGR.a_inst.AddChatLog(vChatInfo);
                break;
            // QA messages are dropped here without a log entry.
            case SHOW_TYPE.QA:
                break;
            default:
                {
                    // Entries are stamped with server time at receipt, not with a time from the
                    // packet.
                    DateTime vNow = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
                    TM_ChatInfo vInfo = new TM_ChatInfo();
                    vInfo.a_eType = vMSG.eType;
                    // For ChatBan the text is a localization key and is translated; every other
                    // show type logs the text exactly as received.
                    vInfo.a_strMSG = vMSG.eShowType == SHOW_TYPE.ChatBan ? Localization.Get(vMSG.strChat) : vMSG.strChat;
                    vInfo.a_strWritter = vMSG.strName;
                    vInfo.a_vWriteTime = vNow;
                    vInfo.a_eShowType = vMSG.eShowType;
                    vInfo.a_lUnitID = vMSG.lUnitID;

                    TM_ChattingMGR.a_inst.AddChatLog(vInfo);
                }
                break;
        }

    }

    /// <summary>
    /// Builds a brag message (character, item, guild or resource event) for the chat log from a
    /// localized format string and the packet's value fields. Unlike most handlers it does not
    /// check whether the session is null.
    /// </summary>
    protected virtual void OnCS_SHOWOFF(TM_Session vHOST, CS_SHOWOFF vMSG)
    {
        // Fields shared by every show type are filled first; only the message text depends on the
        // show type and show kind.
        DateTime vNow = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
        TM_ChatInfo vInfo = new TM_ChatInfo();
        vInfo.a_eType = vMSG.eType;
        vInfo.a_strWritter = vMSG.strName;
        vInfo.a_vWriteTime = vNow;
        vInfo.a_eShowType = vMSG.eShowType;
        vInfo.a_lUnitID = vMSG.lUserID;

        // strShowKey is a localization key for a format string; {0} is always the player name and
        // the later slots vary by case.
        string showInfoMessage = Localization.Get(vMSG.strShowKey);

        // Nothing is logged when the key has no localized text.
        if (string.IsNullOrEmpty(showInfoMessage))
        {
            return;
        }

        // Type and kind combinations not handled below leave a_strMSG as TM_ChatInfo sets it, but
        // the entry is still logged.
        switch (vMSG.eShowType)
        {
            case SHOW_TYPE.Char:
                SHOW_KIND showChar = (SHOW_KIND)vMSG.btShowKind;
                switch (showChar)
                {
                    case SHOW_KIND.Bonus:
                        string className = string.Empty;
                        // Only three class values have a name; any other class leaves the name
                        // empty and fills {1} with an empty string.
                        switch ((TM_ClassType)vMSG.iValue1)
                        {
                            case TM_ClassType.burster:
                                className = Localization.Get("text_key_berserker");
                                break;
                            case TM_ClassType.saber:
                                className = Localization.Get("text_key_assassin");
                                break;
                            case TM_ClassType.blade:
                                className = Localization.Get("text_key_warlock");
                                break;
                        }

                        // Format slots: {0} player name, {1} localized class name.
                        vInfo.a_strMSG = string.Format(showInfoMessage, vMSG.strName, className);
                        break;
                }
                break;
            case SHOW_TYPE.Item:
                // The grade name is wrapped in a color tag built from the grade's hex color and
                // closed with [-], so only the grade text is colored.
                string grade = "[" + TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)(vMSG.iValue1)) + "]" + Localization.Get(TM_ItemCtrl.GetGradeName((TM_ItemGradeType)(vMSG.iValue1))) + "[-]";
                switch ((SHOW_KIND)vMSG.btShowKind)
                {
                    case SHOW_KIND.Level:
                        // Only the last three digits of iValue2 are shown: 2015 becomes 15 and
                        // 1007 becomes 7.
                        vInfo.a_strMSG = string.Format(showInfoMessage, vMSG.strName, grade, Localization.Get(vMSG.strValue1), vMSG.iValue2 % 1000);
                        break;
                    case SHOW_KIND.Grade:
                        // The action replaces the key-based format with a fixed key per action;
                        // actions not listed keep the text looked up from strShowKey.
                        switch ((SHOW_ACTION_TYPE)vMSG.btAction)
                        {
                            case SHOW_ACTION_TYPE.Pick:
                            case SHOW_ACTION_TYPE.MysteryBox:
                                // Pick and MysteryBox choose between three keys each: separate
                                // ones for the mythology and imperishability grades and a shared
                                // one for all other grades.
                                switch ((TM_ItemGradeType)vMSG.iValue1)
                                {
                                    case TM_ItemGradeType.mythology:
                                        showInfoMessage = Localization.Get(vMSG.btAction == (byte)SHOW_ACTION_TYPE.Pick ? "text_key_ui_chat_showoff_item_pick_mythology" : "text_key_ui_chat_showoff_item_mysterybox_mythology");
                                        break;
                                    case TM_ItemGradeType.imperishability:
                                        showInfoMessage = Localization.Get(vMSG.btAction == (byte)SHOW_ACTION_TYPE.Pick ? "text_key_ui_chat_showoff_item_pick_imperishability" : "text_key_ui_chat_showoff_item_mysterybox_imperishability");
                                        break;
                                    default:
                                        showInfoMessage = Localization.Get(vMSG.btAction == (byte)SHOW_ACTION_TYPE.Pick ? "text_key_ui_chat_showoff_item_pick" : "text_key_ui_chat_showoff_item_mysterybox");
                                        break;
                                }
                                break;
                            // These fixed keys are not checked for empty text the way strShowKey
                            // was.
                            case SHOW_ACTION_TYPE.Mix:
                                showInfoMessage = Localization.Get("text_key_ui_chat_showoff_item_mix");
                                break;
                            case SHOW_ACTION_TYPE.Advancement:
                                showInfoMessage = Localization.Get("text_key_ui_chat_showoff_item_advancement");
                                break;
                            case SHOW_ACTION_TYPE.Achieve:
                                showInfoMessage = Localization.Get("text_key_ui_chat_showoff_item_achieve");
                                break;
                            case SHOW_ACTION_TYPE.Raid:
                                showInfoMessage = Localization.Get("text_key_ui_chat_showoff_item_raid");
                                break;
                            case SHOW_ACTION_TYPE.Kaya:
                                showInfoMessage = Localization.Get("text_key_ui_chat_showoff_item_kaya");
                                break;
                            case SHOW_ACTION_TYPE.Territory:
                                showInfoMessage = Localization.Get("text_key_ui_chat_showoff_item_territory");
                                break;
                            case SHOW_ACTION_TYPE.Plunder:
                                showInfoMessage = Localization.Get("text_key_ui_chat_showoff_item_plunder");
                                break;
                        }
                        // Format slots: {0} player name, {1} colored grade, {2} localized item
                        // name from strValue1.
                        vInfo.a_strMSG = string.Format(showInfoMessage, vMSG.strName, grade, Localization.Get(vMSG.strValue1));
                        break;
                }
                break;
            case SHOW_TYPE.Guild:
                SHOW_KIND showMessage = (SHOW_KIND)vMSG.btShowKind;

                switch (showMessage)
                {
                    // Both values are inserted as received, without localization.
                    case SHOW_KIND.Guild_Help:
                        vInfo.a_strMSG = string.Format(showInfoMessage, vMSG.strName, vMSG.strValue1, vMSG.strValue2);
                        break;
                }
                break;
            case SHOW_TYPE.Resource:
                SHOW_KIND showResource = (SHOW_KIND)vMSG.btShowKind;

                switch (showResource)
                {
                    case SHOW_KIND.Bonus:
                        // iValue1 selects the resource type whose name key is localized, and
                        // iValue2 is the amount shown.
                        TM_ResourceType type = (TM_ResourceType)(vMSG.iValue1);
                        string keyData = TM_ResourceData.GetNameKeyData(type);
                        vInfo.a_strMSG = string.Format(showInfoMessage, vMSG.strName, Localization.Get(keyData), vMSG.iValue2);
                        break;
                }
                break;
        }

        // Logged even when the switch did not set a message, as long as the key's own text was not
        // empty.
        TM_ChattingMGR.a_inst.AddChatLog(vInfo);
    }

    /// <summary>
    /// Shows a battlefield invitation from a friend, but only when invites are enabled, the lobby
    /// square is on screen, and the player has cleared the stage required before the target map.
    /// </summary>
    protected virtual void OnCS_INVITE_FRIEND_ACK(TM_Session vHOST, CS_FRIENDINVITE_ACK vMSG)
    {
        // The invite option is checked first, so with invites disabled the packet is dropped
        // before any other check.
        if (TM_ResMGR.a_inst.a_BattleFieldInviteOption == false)
            return;

        if (vHOST == null)
            return;

        // Invites are shown only on TM_SquareUI or a subclass of it; on any other screen they are
        // dropped.
        TM_SquareUI vUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        if (vUI == null)
            return;

        TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vDB == null)
            return;

        // invite stage
        TM_StageDB vTargetStageDB = vDB.GetStageDB(vMSG.nMapID);
        // Maps missing from the character's stage records, or records without stage data, drop the
        // invite.
        if (vTargetStageDB == null || vTargetStageDB.a_vStageData == null)
            return;

        // necessary stage
        TM_StageDB vRequiredStageDB = vTargetStageDB.a_vStageData.a_vRequired == null ? null : vDB.GetStageDB(vTargetStageDB.a_vStageData.a_vRequired.a_iID);

        // No required stage, whether none is configured or none is recorded for the character,
        // counts as satisfied.
        bool bCheckedMap = vRequiredStageDB == null ? true : false;
        if (bCheckedMap == false && vRequiredStageDB != null)
        {
            // Only the results Perfect, Good and NotBad unlock the invite; any other result drops
            // it without a message.
            switch (vRequiredStageDB.a_eResult)
            {
                case TM_StageResult.Perfect:
                    bCheckedMap = true;
                    break;
                case TM_StageResult.Good:
                    bCheckedMap = true;
                    break;
                case TM_StageResult.NotBad:
                    bCheckedMap = true;
                    break;
            }
        }
        if (bCheckedMap == false)
        {
            return;
        }

        TM_StageData vData = vTargetStageDB.a_vStageData;

        // Format slots: {0} inviter name, {1} localized stage name.
        string strMessage = string.Format(Localization.Get("text_key_ask_battlefield_invite_message_01"), vMSG.strName, Localization.Get(vData.a_strNameKey));
        
        // OK calls AcceptInvite on the square UI with the group, map and friend ID; Cancel calls
        // ShowNextInviteMessage.
        GameObject vMB = TM_UIBase.a_vCurrentUI.MessageBox(
                            TM_MBType.TwoButton,
                            strMessage,
                            new[] { "text_key_ui_ok", "text_key_ui_cancel" },
                            new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(vUI,"AcceptInvite",vMSG.nGroupID,vMSG.nMapID,vMSG.lFriendID) }  , new EventDelegate[] { CreateEventDelegate(vUI,"ShowNextInviteMessage") }},
                            true);

        // When invite boxes are already queued, the new one is created hidden, so only the first
        // queued box is visible.
        if (vUI.a_vInviteMessage.Count != 0)
        {
            vMB.SetActive(false);
        }

        // Every box, visible or hidden, is appended to the square UI's invite list.
        vUI.a_vInviteMessage.Add(vMB);
    }

    /// <summary>
    /// Confirms or rejects a save of experience and gold earned in a stage; only acts while a
    /// TM_PlayUI is current.
    /// </summary>
    protected virtual void OnCS_SAVE_STAGE_RESOURCE(TM_Session vHOST, CS_SAVESTAGERESOURCE_ACK vMSG)
    {
        if (vHOST == null)
            return;

        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (vUI == null)
            return;

        // On failure the panel's saved experience and gold are both set to long.MaxValue, and a
        // one-button box opens the exit result window on OK.
        if (vMSG.nResult != 0)
        {
            if (vUI.a_vGamePanel != null)
                vUI.a_vGamePanel.SetSavedResource(long.MaxValue, long.MaxValue);

            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_connect"), new[] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(vUI,"ShowExitResultWindow") } }, true);
            return;
        }

        // On success the pending save packet with this index is removed and the totals confirmed
        // by the server are recorded.
        if (vUI.a_vGamePanel != null)
        {
            vUI.a_vGamePanel.a_dicSavePacket.Remove(vMSG.nIndex);
            vUI.a_vGamePanel.SetSavedResource(vMSG.lExp, vMSG.lGold);
        }
    }

    /// <summary>
    /// Confirms a dropped item save and attaches the server-assigned GUID to the matching stage
    /// item.
    /// </summary>
    protected virtual void OnCS_SAVE_STAGE_ITEM(TM_Session vHOST, CS_SAVESTAGEITEM_ACK vMSG)
    {
        if (vHOST == null)
            return;

        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if (vUI == null)
            return;

        // Failure uses the same connection error box as resource saves, which ends in the exit
        // result window.
        if (vMSG.nResult != 0)
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_error_connect"), new[] { "text_key_ui_ok" }, new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(vUI,"ShowExitResultWindow") } }, true);
            return;
        }

        TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vDB == null)
            return;

        // Scans every drop item without stopping at the first match, so each entry saved under
        // this index receives the GUID.
        for (int i = 0; i < vDB.a_vStageITEMs[(byte)StageITEM_TYPE.DROP_ITEM].Count; i++)
        {
            if (vDB.a_vStageITEMs[(byte)StageITEM_TYPE.DROP_ITEM][i].a_iSavedIndex == vMSG.nIndex)
            {
                // The pending save packet is removed only when some drop item matches the index.
                vUI.a_vGamePanel.a_dicSavePacket.Remove(vMSG.nIndex);
                vDB.a_vStageITEMs[(byte)StageITEM_TYPE.DROP_ITEM][i].a_lGUID = vMSG.lGUID;
            }
        }
    }

    /// <summary>
    /// Duel, kick-vote, PvP, defend, object-action-list, maintenance and room-list replies are
    /// handled by the session they arrived on.
    /// </summary>
    protected virtual void OnCS_RTDUEL_INVITE_ACK(TM_Session vHOST, CS_RTDUEL_INVITE_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_RTDUEL_INVITE_ACK(vMSG);
    }

    protected virtual void OnCS_RTDUEL_ANSER_ACK(TM_Session vHOST, CS_RTDUEL_ANSWER_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_RTDUEL_ANSWER_ACK(vMSG);
    }

    protected virtual void OnCS_KICKVOTE_START_ACK(TM_Session vHOST, CS_KICKVOTESTART_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_KICKVOTESTART_ACK(vMSG);
    }

    protected virtual void OnCS_KICKVOTE_ACK(TM_Session vHOST, CS_KICKVOTE_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_KICKVOTE_ACK(vMSG);
    }

    /// <summary>
    /// Ends a territory fight: it awards points to the local character, closes the game room, and
    /// fires the defender's wiped triggers.
    /// </summary>
    protected virtual void OnCS_TERRITORYEND_ACK(TM_Session vHOST, CS_TERRITORYEND_ACK vMSG)
    {
        if (vHOST == null)
            return;

        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        // Requires a TM_PlayUI with a main character and its unit data; otherwise nothing is
        // awarded or closed.
        if (vUI == null || vUI.a_vMainChar == null || vUI.a_vMainChar.a_vUnitBaseDB == null)
            return;

        TM_CharacterDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (vDB == null)
            return;

        // The attacker always gets ObjectDestroyPoint; anyone else gets
        // ObjectDestroyContributionPoint only when their plunder contribution has reached the
        // cutline. With a cutline of 30, a contribution of 45 earns the points and 20 earns
        // nothing.
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO == vMSG.lAttacker)
        {
            vUI.a_vMainChar.a_vUnitBaseDB.AddPoint((long)TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.ObjectDestroyPoint]);
        }else{
        
            if(vUI.a_vMainChar.a_fPlunderContribution >= TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.ContributionCutline]){
                vUI.a_vMainChar.a_vUnitBaseDB.AddPoint((long)TM_GuildChartDataMgr.m_dicTerritoryBasicDATA[TM_GuildTerritoryBasicType.ObjectDestroyContributionPoint]);
            }
        }

        // The UI is told the network is closing before the game room session is closed.
        vUI.OnNetworkClose();
        // StartCoroutine runs Close up to its first yield right away, so the leave request and
        // shutdown go out before the trigger below; only the wait for the disconnect continues
        // over later frames.
        StartCoroutine(Close(GROUP_TYPE.GAME_ROOM));

        // Start Trigger
        if (TM_GameMGR.a_inst.a_vHostUI != null)
        {
            // The defender ID is cast to int to look up the unit on the play screen.
            TM_UnitBase vTarget = vUI.FindUnit<TM_UnitBase>((int)vMSG.lDefender);

            // Triggers fire only when the unit exists and belongs to a spawn group, and they use
            // that group's wiped triggers and ID.
            if (vTarget != null && vTarget.a_vSpawnGroup != null)
                TM_GameMGR.a_inst.DoTRIGGER(vTarget.a_vSpawnGroup.GetTriggers(TM_TriggerType.wiped), vTarget, vTarget.a_vSpawnGroup.a_iID);
        }
    }

    /// <summary>
    /// Logs a whisper, then files it under a whisper room keyed by the other party's number and
    /// creates the room on first contact.
    /// </summary>
    protected virtual void OnCS_WHISPER_ACK(TM_Session vHOST, CS_WHISPER_ACK vMSG)
    {
        if (vHOST == null)
            return;

        // The room key defaults to the sender; for the local player's own echoed whisper it
        // becomes the target of the currently selected room, so both directions of a conversation
        // share one room.
        var roomNO = vMSG.lSender;
        if (vMSG.lSender == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO && TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null && TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_vSelcetWhisperRoom != null)
            roomNO = TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_vSelcetWhisperRoom.a_lTargetNo;
        

        // One server timestamp is used for the log entry and the whisper; the room's last-write
        // time below is read again.
        DateTime vNow = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
        TM_ChatInfo vInfo = new TM_ChatInfo();
        vInfo.a_eType = GROUP_TYPE.WHISPER;
        vInfo.a_strMSG = vMSG.strText;
        vInfo.a_strWritter = vMSG.strSenderName;
        vInfo.a_vWriteTime = vNow;
        vInfo.a_eShowType = SHOW_TYPE.None;
        vInfo.a_lUnitID = vMSG.lSender;

        // The whisper entry is added to a room's message list only while a whisper room is
        // selected in the chat control.
        TM_Whisper vWHISPER = new TM_Whisper();
        vWHISPER.a_strNickName = vMSG.strSenderName;
        vWHISPER.a_vWriteTime = vNow;
        vWHISPER.a_strMSG = vMSG.strText;
        

        // Every whisper goes into the general chat log, whether or not it is filed into a room
        // list.
        TM_ChattingMGR.a_inst.AddChatLog(vInfo);

        // For an existing room, the preview text and last-write time always change, even when the
        // message itself is not appended.
        if (TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.ContainsKey(roomNO))
        {
            TM_ChattingMGR.a_inst.a_dicWHISPERROOMs[roomNO].a_strFinalMSG = vMSG.strText;
            TM_ChattingMGR.a_inst.a_dicWHISPERROOMs[roomNO].a_dtFinalWriteTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();

            if (TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null && TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_vSelcetWhisperRoom != null)
            {
                TM_ChattingMGR.a_inst.a_dicWHISPERROOMs[roomNO].a_vWHISPERs.Add(vWHISPER);
            }
        }
        else
        {
            // The room is registered before its fields are set, so it is in the dictionary under
            // roomNO from this point on.
            TM_WhisperRoom vNew = new TM_WhisperRoom();
            

            TM_ChattingMGR.a_inst.a_dicWHISPERROOMs.Add(roomNO, vNew);

            vNew.a_lTargetNo = roomNO;
            vNew.a_dtFinalWriteTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
            vNew.a_strFinalMSG = vMSG.strText;

            if (TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null && TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_vSelcetWhisperRoom != null)
            {
                vNew.a_vWHISPERs.Add(vWHISPER);
            }

            // A new room takes the sender's name for a whisper from someone else; for the player's
            // own whisper it copies the selected room's nickname, and it stays unset when no room
            // is selected.
            if (vMSG.lSender == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO)
            {
                if (TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null && TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_vSelcetWhisperRoom != null)
                {
                    vNew.a_strFinalNickName = TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_vSelcetWhisperRoom.a_strFinalNickName;
                }
            }
            else
                vNew.a_strFinalNickName = vMSG.strSenderName;
        }
        // With a chat control open but no room selected, whisper mode is switched off and
        // OnWhisperMode is called.
        if (TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null && TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_vSelcetWhisperRoom == null)
        {
            TM_UIBase.a_vCurrentUI.a_vChattingCTRL.a_bWhisperMode = false;
            TM_UIBase.a_vCurrentUI.a_vChattingCTRL.OnWhisperMode();
        }
    }

    protected virtual void OnCS_PVP_ACK(TM_Session vHOST, CS_PVP_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_PVP_ACK(vMSG);
    }

    protected virtual void OnCS_DEFEND_ACK(TM_Session vHOST, CS_DEFEND_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_DEFEND_ACK(vMSG);
    }

    /// <summary>
    /// Each entry in the defend list goes through the session's single-entry defend handler, in
    /// list order.
    /// </summary>
    protected virtual void OnCS_DEFENDLIST_ACK(TM_Session vHOST, CS_DEFENDLIST_ACK vMSG)
    {
        if (vHOST == null)
            return;

        for (int i = 0; i < vMSG.lstDefend.Count; i++)
            vHOST.OnCS_DEFEND_ACK(vMSG.lstDefend[i]);
    }

    protected virtual void OnCS_OBJACT_LIST_ACK(TM_Session vHOST, CS_OBJACT_LIST_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_OBJACT_LIST_ACK(vMSG);
    }

    protected virtual void OnCS_MAINTAIN_ACK(TM_Session vHOST, CS_MAINTAIN_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_MAINTAIN_ACK(vMSG);
    }

    protected virtual void OnCS_GAMEROOMLIST_ACK(TM_Session vHOST, CS_GAMEROOMLIST_ACK vMSG)
    {
        if (vHOST == null)
            return;

        vHOST.OnCS_GAMEROOMLIST_ACK(vMSG);
    }

    /// <summary>
    /// Passes one event's ID, type, target, value, enabled flag and duration to the event manager.
    /// </summary>
    protected virtual void OnCS_EVENT_ACK(TM_Session vHOST, CS_EVENT_ACK vMSG)
    {
        if(vHOST == null)
            return;
        
        TM_EventMGR.a_inst.RecvEventData(vMSG.iID, vMSG.btType, vMSG.btTarget, vMSG.iValue, vMSG.bEnable, vMSG.dDuration);
    }

    /// <summary>
    /// Sets up an event in the event manager from the same fields except the enabled flag.
    /// </summary>
    protected virtual void OnCS_ENABLEEVENT_ACK(TM_Session vHOST, CS_ENABLEEVENT_ACK vMSG)
    {
        if(vHOST == null)
            return;

        TM_EventMGR.a_inst.InitEventData(vMSG.iID, vMSG.btType, vMSG.btTarget, vMSG.iValue, vMSG.dDuration);
    }

    /// <summary>
    /// Records the guild war state and refreshes the plunder shortcut.
    /// </summary>
    protected virtual void OnCS_TERRITORY_ACK(TM_Session vHOST, CS_TERRITORY_ACK vMSG)
    {
        if (vHOST == null)
            return;

        // bJustUI is set only when a plunder phase ends (state Plunder, new battle value 0) while
        // a TM_PlayUI is running a plunder stage. The check must run before the state is
        // overwritten below.
        bool bJustUI = false;
        // The exact type check means a screen derived from TM_PlayUI never sets bJustUI.
        if (TM_AccountCtrl.a_eWarState == TM_GuildWarState.Plunder && vMSG.btBattle == 0 && TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI) &&
            (TM_UIBase.a_vCurrentUI as TM_PlayUI).a_vStageDB != null && (TM_UIBase.a_vCurrentUI as TM_PlayUI).a_vStageDB.a_vStageData != null && (TM_UIBase.a_vCurrentUI as TM_PlayUI).a_vStageDB.a_vStageData.a_eType == TM_StageType.plunder)
        {
            bJustUI = true;
        }

        // The battle byte is stored directly as the new TM_GuildWarState.
        TM_AccountCtrl.a_eWarState = (TM_GuildWarState)vMSG.btBattle;
        TM_UIBase.a_vCurrentUI.UpdatePlunderShortCut(vMSG, bJustUI);
    }

    /// <summary>
    /// Posts plunder results to the guild chat: an end notice, then one occupation line and one
    /// reward line for each won territory. Unlike most handlers it does not check whether the
    /// session is null.
    /// </summary>
    protected virtual void OnCS_TERRITORY_REWARD_ACK(TM_Session vHOST, CS_TERRITORYREWARD_ACK vMSG)
    {
        {
            // The end notice is logged first, even when the lists below are empty.
            TM_ChatInfo vInfo = new TM_ChatInfo();
            vInfo.a_eType = GROUP_TYPE.CHAT_GUILD;
            vInfo.a_vWriteTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
            vInfo.a_strMSG = Localization.Get("text_key_ui_plunder_end_msg");

            TM_ChattingMGR.a_inst.AddChatLog(vInfo);
        }

        // With no territories or no ranks, only the chat list is refreshed.
        if (vMSG.lstTerritory.Count <= 0 || vMSG.lstRank.Count <= 0)
        {
            if(TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null)
            {
                TM_UIBase.a_vCurrentUI.a_vChattingCTRL.UpdateChattingList();
            }
        
            return;
        }

        // lstTerritory and lstRank are read in parallel by index i, so lstRank needs at least as
        // many entries as lstTerritory.
        for (int i = 0; i < vMSG.lstTerritory.Count; i++)
        {
            // Every map data entry whose ID equals the territory ID produces its own pair of
            // messages.
            for (int ii = 0; ii < TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA.Count; ii++)
            {
                if (TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA[ii].a_iID == vMSG.lstTerritory[i])
                {
                    TM_ChatInfo vInfo = new TM_ChatInfo();
                    vInfo.a_eType = GROUP_TYPE.CHAT_GUILD;
                    vInfo.a_vWriteTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
                    vInfo.a_strMSG = string.Format(Localization.Get("text_key_ui_format_plunder_reward_occupation"), Localization.Get(TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA[ii].a_strMapNameKEY));

                    TM_ChattingMGR.a_inst.AddChatLog(vInfo);

                    {
                        TM_ChatInfo vFameInfo = new TM_ChatInfo();
                        vFameInfo.a_eType = GROUP_TYPE.CHAT_GUILD;
                        vFameInfo.a_vWriteTime = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();

                        // Rank 1 reports the territory's minimum gold; any other rank reports fame
                        // from reward data row rank minus one.
                        if (vMSG.lstRank[i] == 1)
                        {
                            vFameInfo.a_strMSG = string.Format(Localization.Get("text_key_ui_format_plunder_reward_gold"), TM_GuildChartDataMgr.m_vGuildTerritoryMapDATA[ii].a_iGoldMin);
                        }
                        else
                        {
                            // A rank with no reward row (rank 3 with only 2 rows, for example)
                            // posts no fame line and only flags new mail.
                            if (TM_GuildChartDataMgr.m_vGuildRewardDATA.Count <= vMSG.lstRank[i] - 1)
                            {
                                TM_MailMGR.a_inst.a_bNewMail = true;
                                TM_UIBase.a_vCurrentUI.ResetMailIcon();

                                // This continue moves on to the next map data entry and skips both
                                // the fame line and the mail flag below, which this branch has
                                // already set.
                                continue;
                            }
                            vFameInfo.a_strMSG = string.Format(Localization.Get("text_key_ui_format_plunder_reward_fame"), TM_GuildChartDataMgr.m_vGuildRewardDATA[vMSG.lstRank[i] - 1].a_fRewardFame);
                        }
                        TM_ChattingMGR.a_inst.AddChatLog(vFameInfo);
                    }

                    // Every territory that reaches this point also marks new mail and refreshes
                    // the mail icon.
                    TM_MailMGR.a_inst.a_bNewMail = true;
                    TM_UIBase.a_vCurrentUI.ResetMailIcon();
                }
            }
        }

        // The chat list is redrawn once, after all lines are added.
        if(TM_UIBase.a_vCurrentUI.a_vChattingCTRL != null)
        {
            TM_UIBase.a_vCurrentUI.a_vChattingCTRL.UpdateChattingList();
        }

        return;
    }

    /// <summary>
    /// Applies guild events to cached guild state and the current screen, then posts a guild
    /// notice; some branches end early and post no notice.
    /// </summary>
    protected virtual void OnCS_GUILD_ACK(TM_Session vHOST, CS_GUILD_ACK vMSG)
    {
        if (vHOST == null)
            return;

        // The action byte selects the event; values with no case are ignored.
        switch ((TM_GuildCSAction)vMSG.btAction)
        {
            case TM_GuildCSAction.Attack:
                {
                    // The target value is cast to int for the notice.
                    TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Guild_Attack, (int)vMSG.lTarget, vMSG.strName);

                    TM_SquareUI vSquare = TM_UIBase.a_vCurrentUI as TM_SquareUI;
                    if (vSquare != null)
                    {
                        // The plunder outline is shown on the square UI, or on a play screen's
                        // game panel when there is one.
                        vSquare.OnPlunderOutlune(true);
                    }

                    TM_PlayUI vBattlefildUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
                    if (vBattlefildUI != null && vBattlefildUI.a_vGamePanel != null)
                    {
                        vBattlefildUI.a_vGamePanel.OnPlunderOutlune(true);
                    }
                }
                break;
            // Join: when the local player joined and had no guild, the guild chat session is
            // pointed at the new guild and reconnected. When the player already had a guild, or
            // another member joined while the guild UI is not open, the handler breaks before the
            // join notice.
            case TM_GuildCSAction.join:
                if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO == vMSG.lTarget)
                {
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null)
                    {
                        TM_Session vGuildSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.CHAT_GUILD);
                        if (vGuildSession == null)
                            return;

                        // The group ID must be set before ReConnect so the guild chat session
                        // joins the new guild; ReConnect only connects while the chat channel
                        // session is ready.
                        vGuildSession.a_iGroupID = vMSG.iValue;
                        TM_ResMGR.a_inst.a_vNetworkCtrl.ReConnect(GROUP_TYPE.CHAT_GUILD);

                        // The callback after loading the guild depends on the screen: an exact
                        // TM_GuildUI reopens Management, any TM_UIBaseMMO (tested by the as-cast
                        // in the condition) resets its guild info, and other screens get no
                        // callback.
                        if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI))
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(TM_UIBase.a_vCurrentUI as TM_GuildUI,"InitView",new object[] { TM_GuildInnerFrameKind.Management })));
                        }
                        else if (TM_UIBase.a_vCurrentUI as TM_UIBaseMMO)
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(TM_UIBase.a_vCurrentUI as TM_UIBaseMMO, "ResetGuildInfo")));
                        }
                        else
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(null));
                        }
                    }
                    else
                        break;
                }
                else
                {// 내가 아닌 다른 유저가 가입했다면 길드 멤버리스트를 갱신해줌
                    if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI))
                    {
                        TM_GuildUI vUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
                        // Management redraws its inner frame straight away; any other inner frame
                        // clears the members and reloads them from the server with 0 as the second
                        // argument.
                        TM_GuildInnerFrameKind eKind = vUI.a_vCurrView.a_eInnerFrame;

                        switch (eKind)
                        {
                            case TM_GuildInnerFrameKind.Management:
                                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                                vUI.a_vCurrView.a_vCurrInnerFrame.ResetInnerFrame(vUI.a_vCurrView);
                                break;
                            default:
                                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, 0, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor, CreateEventDelegate(vUI.a_vCurrView, "OnJustMemeberListUpdateReponse")));
                                break;
                        }
                    }
                    else
                        break;
                }


                // Reached only by the join paths that did not break above.
                TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Guild_Join, 0, vMSG.strName);

                break;
            // Secede: a guild session whose group ID is already 0 ends the handler without a
            // notice; otherwise the leave notice is always posted, whichever screen is open.
            case TM_GuildCSAction.secede:
                {
                    TM_Session vGuildSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.CHAT_GUILD);
                    if (vGuildSession == null)
                        return;

                    if (vGuildSession.a_iGroupID == 0)
                        break;

                    // When the local player left, the guild chat is cleared and shut down, the
                    // member cache is emptied, and the guild data is reloaded; a TM_GuildUI is
                    // sent to the Search frame.
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO == vMSG.lTarget)
                    {
                        // Group ID 0 is set before shutdown, so the session no longer points at
                        // the old guild.
                        vGuildSession.a_iGroupID = 0;
                        vGuildSession.ShutDown(false);
                        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                        
                        if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI))
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(TM_UIBase.a_vCurrentUI as TM_GuildUI,"InitView",new object[]{ TM_GuildInnerFrameKind.Search })));
                        }
                        else if (TM_UIBase.a_vCurrentUI as TM_UIBaseMMO)
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(TM_UIBase.a_vCurrentUI as TM_UIBaseMMO, "ResetGuildInfo")));
                        }
                        else
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(null));
                        }

                    }
                    else
                    {// 내가 아닌 다른 유저가 탈퇴했다면 길드 멤버리스트 갱신
                        if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI) && TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO != vMSG.lTarget)
                        {
                            TM_GuildUI vUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
                            TM_GuildInnerFrameKind eKind = vUI.a_vCurrView.a_eInnerFrame;

                            switch (eKind)
                            {
                                case TM_GuildInnerFrameKind.Management:
                                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                                    vUI.a_vCurrView.a_vCurrInnerFrame.ResetInnerFrame(vUI.a_vCurrView);
                                    break;
                                default:
                                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, 0, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor, CreateEventDelegate(vUI.a_vCurrView, "OnJustMemeberListUpdateReponse")));
                                    break;
                            }
                        }
                    }

                    TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Guild_Leave, 0, vMSG.strName);

                }
                break;
            // Position: updates the matching cached member's rank, and the player's own record too
            // when the player is the target.
            case TM_GuildCSAction.position:
                for (int i = 0; i < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Count; i++)
                {
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers[i].a_lMemberID == vMSG.lTarget)
                    {
                        // 내 직급정보도 변경
                        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO == vMSG.lTarget)
                        {
                            // The player's own position is updated alongside the member list so
                            // rank checks elsewhere see the new value.
                            TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition = (TM_GuildMemberPositionType)vMSG.iValue;
                        }

                        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers[i].a_eMemberPosition = (TM_GuildMemberPositionType)vMSG.iValue;

                        // Only the first member with this ID is updated.
                        break;
                    }
                }

                {
                    // Refreshes only when a guild UI is showing the Management frame; other frames
                    // keep the cached list as updated above.
                    TM_GuildUI vUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;

                    if (null != vUI)
                    {
                        TM_GuildInnerFrameKind eKind = vUI.a_vCurrView.a_eInnerFrame;

                        switch (eKind)
                        {
                            case TM_GuildInnerFrameKind.Management:
                                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                                TM_GuildInManagementInnerFrame vManagementInnerFrame = vUI.a_vCurrView.a_vCurrInnerFrame as TM_GuildInManagementInnerFrame;

                                // Unlike the join and leave refreshes, this reload passes the
                                // player's own serial number and reports to the management frame's
                                // OnMemberResponse.
                                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor, CreateEventDelegate(vManagementInnerFrame, "OnMemberResponse")));

                                // A position value of 255 hides the member control of the current
                                // view.
                                if (vMSG.iValue == 255)
                                    vUI.a_vCurrView.a_vGuildMemberCTRL.gameObject.SetActive(false);

                                break;
                            default:
                                break;
                        }
                    }
                }

                TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Guild_Position, vMSG.iValue, vMSG.strName);

                break;
            // Level notices carry the new level in iValue and no name.
            case TM_GuildCSAction.level:
                TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Level, vMSG.iValue, string.Empty);
                break;
            // Skill reset: every guild skill from SubWeaponBuff up to but not including Count goes
            // back to level 0, and the skill control is redrawn if it is showing.
            case TM_GuildCSAction.skillreset:
                for (TM_GuildSkillKind eKind = TM_GuildSkillKind.SubWeaponBuff; eKind < TM_GuildSkillKind.Count; eKind++)
                {
                    // Skill slots are indexed by kind value minus one, so a kind whose value is 3
                    // lands in slot 2.
                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[(int)eKind - 1].a_btLevel = 0; //0 스타트
                }

                {
                    TM_GuildUI vThisUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;

                    // The skill control is redrawn only when it is active in the current guild
                    // view.
                    if (null != vThisUI && vThisUI.a_vCurrView.a_vGuildSkillCTRL.gameObject.activeSelf)
                    {
                        vThisUI.a_vCurrView.a_vGuildSkillCTRL.ResetCTRL();
                    }
                }

                TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Guild_SkillReset, 0, string.Empty);
                break;
            case TM_GuildCSAction.skillup:
                // For skill-up the target field carries the skill kind and iValue the new level,
                // which is truncated to a byte.
                TM_GuildSkillKind eSkillKind = (TM_GuildSkillKind)(int)vMSG.lTarget;

                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_vSKILLs[(int)eSkillKind - 1].a_btLevel = (byte)vMSG.iValue;

                {
                    TM_GuildUI vThisUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;

                    if (null != vThisUI && vThisUI.a_vCurrView.a_vGuildSkillCTRL.gameObject.activeSelf)
                    {
                        vThisUI.a_vCurrView.a_vGuildSkillCTRL.ResetCTRL();
                    }
                }

                TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Guild_SkillUp, vMSG.iValue, vMSG.strName);

                break;
            // Kick-out mirrors secede, except that when another member is removed and no guild UI
            // is open the handler breaks before the notice.
            case TM_GuildCSAction.KickOut:
                {
                    TM_Session vGuildSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.CHAT_GUILD);
                    if (vGuildSession == null)
                        return;

                    // A guild session with group ID 0 already has no guild, so nothing is done and
                    // no notice is shown.
                    if (vGuildSession.a_iGroupID == 0)
                        break;

                    // When the player was the one removed, the same teardown and reload as for
                    // leaving runs, landing on the Search frame.
                    if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO == vMSG.lTarget)
                    {
                        vGuildSession.a_iGroupID = 0;
                        vGuildSession.ShutDown(false);
                        TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();

                        if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI))
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(TM_UIBase.a_vCurrentUI as TM_GuildUI, "InitView", new object[] { TM_GuildInnerFrameKind.Search })));
                        }
                        else if (TM_UIBase.a_vCurrentUI as TM_UIBaseMMO)
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(TM_UIBase.a_vCurrentUI as TM_UIBaseMMO, "ResetGuildInfo")));
                        }
                        else
                        {
                            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(null));
                        }
                    }
                    else
                    {// 내가 퇴출되지 않았다면 길드 멤버리스트 갱신
                        if (TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_GuildUI))
                        {
                            TM_GuildUI vUI = TM_UIBase.a_vCurrentUI as TM_GuildUI;
                            TM_GuildInnerFrameKind eKind = vUI.a_vCurrView.a_eInnerFrame;

                            switch (eKind)
                            {
                                case TM_GuildInnerFrameKind.Management:
                                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                                    vUI.a_vCurrView.a_vCurrInnerFrame.ResetInnerFrame(vUI.a_vCurrView);
                                    break;
                                default:
                                    TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildMembers.Clear();
                                    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_MEMBER(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo, 0, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iHonor, CreateEventDelegate(vUI.a_vCurrView, "OnJustMemeberListUpdateReponse")));
                                    break;
                            }
                        }
                        else
                            break;
                    }

                    // Reached when the player was removed or when another member's removal
                    // refreshed the guild UI.
                    TM_ChatCtrl.GuildNotice(SHOW_TYPE.Guild, SHOW_KIND.Guild_KickOut, 0, vMSG.strName);

                }
                break;
        }
    }

    /// <summary>
    /// Fills the plunder manager's ranking list for the active tab; tabs other than select and ing
    /// ignore the packet.
    /// </summary>
    protected virtual void OnCS_GUILDBATTLEINFO_ACK(TM_Session vHOST, CS_GUILDBATTLEINFO_ACK vMSG)
    {
        if (TM_UIBase.a_vCurrentUI.a_vPlunderMgrCtrl == null || vMSG == null)
            return;

        switch (TM_UIBase.a_vCurrentUI.a_vPlunderMgrCtrl.a_eCurrentTabType)
        {
            case TM_PlunderMgrTabType.select:
                TM_UIBase.a_vCurrentUI.a_vPlunderMgrCtrl.FillRankingItemINFO_Select(vMSG);
                break;
            case TM_PlunderMgrTabType.ing:
                TM_UIBase.a_vCurrentUI.a_vPlunderMgrCtrl.FillRankingItemINFO_Ing(vMSG);
                break;
        }
    }

    /// <summary>
    /// Adds the listed friends to the battlefield player list, but only when the whole chain from
    /// play screen to list component exists.
    /// </summary>
    protected virtual void OnCS_FRIENDINSQUARE_ACK(TM_Session vHOST, CS_FRIENDINSQUARE_ACK vMSG)
    {
        TM_PlayUI vBattlefield = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        TM_BFPlayerListComponentCtrl vCTRL = null;
        if (vBattlefield != null && vBattlefield.a_vGamePanel != null && vBattlefield.a_vGamePanel.a_vBattlefieldPlayerListCtrl != null && vBattlefield.a_vGamePanel.a_vBattlefieldPlayerListCtrl.a_vLComponentList != null)
        {
            vCTRL = vBattlefield.a_vGamePanel.a_vBattlefieldPlayerListCtrl.a_vLComponentList;

            vCTRL.AddFriendItem(vMSG.lstFriend);
        }
    }


    /// <summary>
    /// Hands the shared client sequence to a newly connected session, which uses it on login.
    /// </summary>
    protected virtual void OnConnect(TM_Session vHOST)
    {
        if (vHOST == null)
            return;

        vHOST.OnConnect(m_lClientSeqNo);
    }

    /// <summary>
    /// Reacts to a closed connection: it stops the alive check, lets the session report why it
    /// closed, and may schedule a delayed reconnect.
    /// </summary>
    protected virtual void OnClose(CSessionHost sh)
    {
        if (sh == null)
            return;

        // The alive check stops before anything else, whatever kind of host closed.
        CheckAliveChatSession(sh, LOCAL_EVENT.CLOSE);

        // Hosts that are not sockets are only marked disconnected and are never reconnected here.
        if (sh.m_bHostType != HOST_TYPE.SOCKET)
        {
            sh.Disconnected();
            return;
        }

        TM_Session vTarget = sh as TM_Session;
        if (vTarget == null)
            return;

        // The session's own close handling decides whether a retry is allowed; ERR_DISABLE_RETRY
        // stops here.
        SOCK_ERROR eError = vTarget.OnClose();
        if (eError == SOCK_ERROR.ERR_DISABLE_RETRY)
            return;

        // The game room session is never reconnected automatically from this path.
        if (vTarget.a_eType != GROUP_TYPE.GAME_ROOM)
        {
            // Chat sessions retry only when the screen is not waiting for the network or the game
            // room is ready; guild chat also needs the chat channel ready, matching the order
            // ReConnect enforces.
            if (TM_UIBase.a_vCurrentUI.a_bWaitForNET == false || GetHost(GROUP_TYPE.GAME_ROOM).a_bReady)
            {
                if (vTarget.a_eType == GROUP_TYPE.CHAT_GUILD)
                {
                    TM_Session vChannel = GetHost(GROUP_TYPE.CHAT_CHANNEL);
                    if (!vChannel.a_bReady)
                    {
                        return;
                    }
                }

                // Retries after 10 seconds; DelayReconnect drops the retry if another reconnect
                // has happened by then.
                StartCoroutine(DelayReconnect(vTarget, 10));
            }
        }
    }

    /// <summary>
    /// Completes a login on one session and starts the next session in the chain.
    /// </summary>
    protected virtual void OnLogin(TM_Session vHOST, int nGroupID, byte btTeam)
    {
        if (vHOST == null)
            return;

        // The session applies its group and team before any dependent session tries to connect.
        vHOST.OnLogin(nGroupID, btTeam);

        // Game room login brings up the chat channel, and chat channel login brings up the guild
        // chat; guild login starts nothing further.
        switch (vHOST.a_eType)
        {
            case GROUP_TYPE.GAME_ROOM:
                ReConnect(GROUP_TYPE.CHAT_CHANNEL);
                break;
            case GROUP_TYPE.CHAT_CHANNEL:
                ReConnect(GROUP_TYPE.CHAT_GUILD);
                break;
        }

        {
            {
                // The alive check starts only after a successful login, and OnClose stops it
                // again.
                CheckAliveChatSession(vHOST, LOCAL_EVENT.CONNECT);
            }
        }
    }

    /// <summary>
    /// Passes the error code to the session.
    /// </summary>
    protected virtual void OnLoginError(TM_Session vHOST, int nError)
    {
        vHOST.OnLoginError(nError);
    }

    /// <summary>
    /// Starts the alive check on connect and stops it on close; any other event does nothing.
    /// </summary>
    protected void CheckAliveChatSession(CSessionHost sh, LOCAL_EVENT eAction)
    {
        switch (eAction)
        {
            case LOCAL_EVENT.CONNECT:
                sh.StartCheckAlive();
                break;
            case LOCAL_EVENT.CLOSE:
                sh.StopCheckAlive();
                break;
        }
    }

    /// <summary>
    /// Returns the session for a group type, or null for COUNT and anything above it.
    /// </summary>
    public virtual TM_Session GetHost(GROUP_TYPE eType)
    {
        return eType < GROUP_TYPE.COUNT ? m_vHOSTs[(int)eType] : null;
    }

    /// <summary>
    /// Stores a new address on a session without connecting; unknown group types are ignored.
    /// </summary>
    public virtual void SetConnectionInfo(GROUP_TYPE eType, string strIP, int iPort)
    {
        TM_Session vHOST = GetHost(eType);
        if (vHOST == null)
            return;

        vHOST.SetConnectionInfo(strIP, iPort);
    }

    /// <summary>
    /// Points the guild chat session at another guild ID without reconnecting it.
    /// </summary>
    public virtual void ResetGuildID(int iGuildID)
    {
        TM_Session vHOST = GetHost(GROUP_TYPE.CHAT_GUILD);
        if (vHOST == null)
            return;

        vHOST.a_iGroupID = iGuildID;
    }

    /// <summary>
    /// Stores the game room's map ID and clears its group ID when the map changes: map 3 to 5
    /// resets the group to 0, while setting 3 again keeps it. The default clears the map to 0.
    /// </summary>
    public virtual void ResetMapID(int iMapID = 0)
    {
        TM_Session vHOST = GetHost(GROUP_TYPE.GAME_ROOM);
        if (vHOST == null)
            return;

        if (vHOST.a_iMapID != iMapID)
            vHOST.a_iGroupID = 0;
        vHOST.a_iMapID = iMapID;
    }

    /// <summary>
    /// Waits, then reconnects only if no other reconnect was recorded in the meantime.
    /// </summary>
    public IEnumerator DelayReconnect(TM_Session vHost, int iWaitForSeconds)
    {
        // Snapshot of the session's reconnect counter at scheduling time.
        int iDelayConnect = vHost.a_iDelayConnect;

        yield return new WaitForSeconds(iWaitForSeconds);

        // If two delays start while the counter is 4, the first to finish raises it to 5 and
        // reconnects; the second then sees 5, not 4, and does nothing.
        if (vHost.a_iDelayConnect == iDelayConnect)
        {
            vHost.a_iDelayConnect++;
            ReConnect(vHost.a_eType);
        }
    }

    /// <summary>
    /// Connects a session only when the one it depends on is ready; any other group type does
    /// nothing here.
    /// </summary>
    public virtual void ReConnect(GROUP_TYPE eType)
    {
        TM_Session vHOST = GetHost(eType);
        if (vHOST == null)
            return;

        switch (eType)
        {
            case GROUP_TYPE.GAME_ROOM:
                // The game room depends on nothing and always tries to connect.
                vHOST.TryConnect();
                break;
            case GROUP_TYPE.CHAT_CHANNEL:
                // The chat channel waits for the game room, unless the current screen does not use
                // the network.
                if (TM_UIBase.a_vCurrentUI.a_bUseNET == false || GetHost(GROUP_TYPE.GAME_ROOM).a_bReady)
                    vHOST.TryConnect();
                break;
            case GROUP_TYPE.CHAT_GUILD:
                // Guild chat connects only once the chat channel is ready.
                if (GetHost(GROUP_TYPE.CHAT_CHANNEL).a_bReady)
                    vHOST.TryConnect();
                break;
        }
    }

    /// <summary>
    /// Sets the address and connects immediately, with no check of the dependency chain; the
    /// defaults pass a null IP and port 0 to the session as they are.
    /// </summary>
    public virtual void Connect(GROUP_TYPE eType, string strIP = null, int iPort = 0)
    {
        TM_Session vHOST = GetHost(eType);
        if (vHOST == null)
            return;

        vHOST.SetConnectionInfo(strIP, iPort);
        vHOST.Connect();
    }

    /// <summary>
    /// Coroutine that leaves and shuts down one session, then waits frame by frame until it reports
    /// disconnected.
    /// </summary>
    public virtual IEnumerator Close(GROUP_TYPE eType)
    {
        TM_Session vHOST = GetHost(eType);
        // A missing or already disconnected session ends the coroutine at once.
        if (vHOST == null || !vHOST.a_bConnect)
            yield break;

        // The leave request goes out before shutdown, while the connection is still open.
        vHOST.SendCS_LEAVE_REQ();
        vHOST.ShutDown(false);

        // Polls once per frame; the coroutine runs until a_bConnect turns false.
        while (vHOST.a_bConnect)
            yield return null;
    }

    /// <summary>
    /// Shuts a connected session down without a leave request and marks it as closed because the
    /// app was paused.
    /// </summary>
    public virtual void CloseForPauseAPP(GROUP_TYPE eType)
    {
        TM_Session vHOST = GetHost(eType);
        if (vHOST == null || !vHOST.a_bConnect)
            return;

        // The flag is set before shutdown so that the close handling that follows can see it.
        vHOST.a_bCloseForPauseAPP = true;
        vHOST.ShutDown(false);
    }

    /// <summary>
    /// Applies the pause shutdown to each group type in turn.
    /// </summary>
    public virtual void CloseAllForPauseAPP()
    {
        for (GROUP_TYPE eType = GROUP_TYPE.GAME_ROOM; eType < GROUP_TYPE.COUNT; eType++)
            CloseForPauseAPP(eType);
    }

    /// <summary>
    /// Full shutdown: clears the shared client sequence and the group ID of every session, then
    /// shuts each one down.
    /// </summary>
    public virtual void CloseAllSession()
    {
        if (m_vHOSTs == null)
            return;

        // Resetting the sequence first means the next OnConnect sends 0 until a new login or group
        // change stores a fresh value.
        m_lClientSeqNo = 0;
        for (int i = 0; i < m_vHOSTs.Length; i++)
        {
            if (m_vHOSTs[i] != null)
            {
                m_vHOSTs[i].a_iGroupID = 0;
                // The group ID is cleared before shutdown, so a later reconnect does not rejoin
                // the old group.
                m_vHOSTs[i].ShutDown(true);
            }
        }
    }

    /// <summary>
    /// A session counts as usable when it exists and reports ready; an unknown group type gives
    /// false.
    /// </summary>
    public virtual bool CanUSE(GROUP_TYPE eType)
    {
        TM_Session vHOST = GetHost(eType);
        if (vHOST == null)
            return false;

        return vHOST.a_bReady;
    }

    /// <summary>
    /// The controller as a whole counts as ready when the game room session is.
    /// </summary>
    public virtual bool IsReady()
    {
        return CanUSE(GROUP_TYPE.GAME_ROOM);
    }
}
