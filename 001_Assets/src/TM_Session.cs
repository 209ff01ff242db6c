/*
 * Client-side network sessions for a Unity game. A static factory builds a chat, guild or
 * game-room session from a GROUP_TYPE and sets its host type, keep-alive and type. The connection
 * runs in this order: SetConnectionInfo stores the endpoint, TryConnect or Connect opens the
 * socket and marks it connected but not ready, OnConnect sends the login request, OnLogin marks it
 * ready and stores the group and team, and OnClose resets that state. Most incoming
 * acknowledgements go to whichever screen TM_UIBase.a_vCurrentUI holds, after a type check;
 * outgoing requests fill a message and send it over this session. The game and guild subclasses
 * add conditions to Connect and IsReady, and a small generic class pairs a target unit with a
 * priority.
 */
using UnityEngine;
using M4NetCommon;
using M4NetLib;

//-----------------------------------------------------------------------------
public class TM_Session : CSessionHost
{
    //---------------------------------------------------------------
    protected int                       m_iGroupID;
    /// <summary>
    /// Set from the group id in OnLogin, except for a game-room session while TM_GuildUI is the
    /// current screen. SendCS_LEAVE_REQ sends this value, and OnClose sets it to 0.
    /// </summary>
    protected int                       m_iPrevGroupID;
    /// <summary>
    /// Sent as nMapID in the login request.
    /// </summary>
    protected int                       m_iMapID;
    /// <summary>
    /// Read and cleared by OnClose. It only changes the reported error when the socket closed with
    /// RECV_ZERO.
    /// </summary>
    protected bool                      m_bCloseForPauseAPP = false;

    /// <summary>
    /// Stays COUNT unless CreateSession assigns it. A session built without the factory therefore
    /// takes none of the GAME_ROOM branches.
    /// </summary>
    protected GROUP_TYPE                m_eType             = GROUP_TYPE.COUNT;
    
    /// <summary>
    /// Set in Connect before the outcome is known, and cleared only in OnClose. TryConnect uses it
    /// to block a second connect while a connection is in progress or open.
    /// </summary>
    protected bool                      m_bConnect          = false;
    /// <summary>
    /// False from Connect until OnLogin runs, and false again after OnClose.
    /// </summary>
    protected bool                      m_bReady            = false;        // login complete
    /// <summary>
    /// Reset to 0 on a successful login. Otherwise it changes only through the public property.
    /// </summary>
    protected int                       m_iDelayConnect     = 0;

    /// <summary>
    /// Team byte received in OnLogin.
    /// </summary>
    protected byte                      m_btTeam            = (byte)0;

    protected string                    m_strIP;
    protected int                       m_iPort;
    /// <summary>
    /// Passed as KeepAlive to each session that CreateSession builds.
    /// </summary>
    protected const int                 m_iSockTimeOUT      = 30000;        // 30 초 입니다.

    //---------------------------------------------------------------
    public int      a_iGroupID              { get { return m_iGroupID; } set { m_iGroupID = value; } }
    /// <summary>
    /// Must be set before connecting, because SendCS_LOGIN_REQ reads it when the login is sent.
    /// </summary>
    public int      a_iMapID                { get { return m_iMapID; } set { m_iMapID = value; } }
    /// <summary>
    /// Set before a close caused by pausing the app, so that OnClose can report CLOSE_APP_PAUSE in
    /// place of RECV_ZERO.
    /// </summary>
    public bool     a_bCloseForPauseAPP     { get { return m_bCloseForPauseAPP; } set { m_bCloseForPauseAPP = value; } }

    public GROUP_TYPE   a_eType             { get { return m_eType; } }

    public bool         a_bConnect          { get { return m_bConnect; } }
    public bool         a_bReady            { get { return m_bReady; } }
    public int          a_iDelayConnect     { get { return m_iDelayConnect; } set { m_iDelayConnect = value; } }

    public byte         a_btTEAM            { get { return m_btTeam; } }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    //              static functions
    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static TM_Session CreateSession(GROUP_TYPE eType)
    {
        // Stays null for any type other than the three handled below, such as COUNT. Callers must
        // check the result for null.
        TM_Session        vSess   = null;

        switch(eType)
        {
            case GROUP_TYPE.CHAT_CHANNEL:   vSess = new TM_ChatSession();       break;
            case GROUP_TYPE.CHAT_GUILD:     vSess = new TM_GuildSession();      break;
            case GROUP_TYPE.GAME_ROOM:      vSess = new TM_GameSession();       break;
        }

		// Host type, keep-alive and group type are applied only when a subclass was created.
		if (vSess != null) {
			vSess.m_bHostType = HOST_TYPE.C2S;
			vSess.KeepAlive = m_iSockTimeOUT;
			vSess.m_eType = eType;
		}
        return vSess;
    }
    //---------------------------------------------------------------
    //---------------------------------------------------------------
    //              virtual functions
    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public virtual void OnCS_LEAVE_ACK(CS_LEAVE_ACK vMSG)
    {
    }
    //---------------------------------------------------------------
    public virtual void OnCS_OBJACT_LIST_ACK(CS_OBJACT_LIST_ACK vMSG)
    {
    }
    //---------------------------------------------------------------
    public virtual void OnCS_RTDUEL_INVITE_ACK(CS_RTDUEL_INVITE_ACK vMSG)
    {
        // An exact type comparison, so a screen derived from TM_SquareUI does not show the invite.
        if( TM_UIBase.a_vCurrentUI != null && TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI) )
        {
            TM_SquareUI vUI  = TM_UIBase.a_vCurrentUI as TM_SquareUI;
            if(vUI == null)
                return;

            vUI.ShowRTDuelInviteMsg(vMSG);
        }
    }
    //---------------------------------------------------------------
    public virtual void OnCS_RTDUEL_ANSWER_ACK(CS_RTDUEL_ANSWER_ACK vMSG)
    {
        // Unlike the invite handler, this cast also accepts screens derived from TM_SquareUI. Any
        // other screen ignores the answer.
        TM_SquareUI vUI  = TM_UIBase.a_vCurrentUI as TM_SquareUI;
        if( vUI == null )
            return;

        vUI.CompleteRTDuel_ANSWER_MSG(vMSG.btResult);
    }
    //---------------------------------------------------------------
    public virtual void OnCS_KICKVOTESTART_ACK(CS_KICKVOTESTART_ACK vMSG)
    {
        // The kick-vote start is dropped unless a play screen with a game panel is current.
        TM_PlayUI vUI  = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if( (vUI == null) || (vUI.a_vGamePanel == null) )
            return;

        vUI.a_vGamePanel.StartKickVote(vMSG);
    }
    //---------------------------------------------------------------
    public virtual void OnCS_KICKVOTE_ACK(CS_KICKVOTE_ACK vMSG)
    {
        TM_PlayUI vUI  = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if( (vUI == null) || (vUI.a_vGamePanel == null) )
            return;

        if( vUI.a_vGamePanel.a_vKickVoteCtrl == null )
            return;

        // The vote control is hidden and reset before the result is handled, whichever way the
        // vote went.
        vUI.a_vGamePanel.a_vKickVoteCtrl.gameObject.SetActive(false);
        vUI.a_vGamePanel.a_vKickVoteCtrl.ResetUI();

        // A rejected vote shows a failure message about the target. A passed vote acts only when
        // the target is the local account; a passed vote against someone else changes nothing
        // further here.
        if( !vMSG.bAgree )
            vUI.a_vGamePanel.KickFailMessage(vMSG.lTarget);
        else
        {
            if( vMSG.lTarget == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO )
            {
                // The kick flag is set before the exit window opens, so the window and anything it
                // triggers can already see it.
                TM_ResMGR.a_inst.a_bKickState   = true;
                vUI.ShowExitResultWindow(true);
            }
        }
    }
    //---------------------------------------------------------------
    public virtual void OnCS_PVP_ACK(CS_PVP_ACK vMSG)
    {
        // Square screens get ArenaMatchingResult, and play screens get ArenaMatchResult through
        // TM_UIBaseMMO. Any other screen ignores the message.
        if( TM_UIBase.a_vCurrentUI == null )
            return;

        if( TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_SquareUI) )
        {
            TM_SquareUI vUI  = TM_UIBase.a_vCurrentUI as TM_SquareUI;
            if(vUI == null)
                return;

            vUI.ArenaMatchingResult(vMSG);
        }
        else if( TM_UIBase.a_vCurrentUI.GetType() == typeof(TM_PlayUI) )
        {
            // The handler returns quietly if the play screen is not a TM_UIBaseMMO.
            TM_UIBaseMMO vUI    = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;
            if(vUI == null)
                return;

            vUI.ArenaMatchResult(vMSG);
        }
    }
    //---------------------------------------------------------------
    public virtual void OnCS_DEFEND_ACK(CS_DEFEND_ACK vMSG)
    {
    }
    //---------------------------------------------------------------
    public virtual void OnCS_MAINTAIN_ACK(CS_MAINTAIN_ACK vMSG)
    {
        // Passed to any current screen, with this session as the sender.
        if(TM_UIBase.a_vCurrentUI != null)
            TM_UIBase.a_vCurrentUI.OnCS_MAINTAIN_ACK(this, vMSG);
    }
    //---------------------------------------------------------------
    public virtual void OnCS_GAMEROOMLIST_ACK(CS_GAMEROOMLIST_ACK vMSG)
    {
        if(TM_UIBase.a_vCurrentUI != null)
            TM_UIBase.a_vCurrentUI.OnCS_GAMEROOMLIST_ACK(this, vMSG);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_OBJACTION(TM_NetOBJType eObjTYPE, long lObjID, object vCC)
    {
        // Nothing is sent here. The action is queued on the current screen. With no screen,
        // MakeObjAction is never called, so the object's sequence number does not advance.
        if(TM_UIBase.a_vCurrentUI != null)
            TM_UIBase.a_vCurrentUI.AddCS_OBJACTION(MakeObjAction(eObjTYPE, lObjID, vCC));
    }
    //---------------------------------------------------------------
    public virtual void SendCS_BROADCASTING(long lTargetID, object vCC)
    {
        CS_BROADCASTING vMSG    = new CS_BROADCASTING(vCC);
        // A target is set only for positive ids. Zero or a negative id leaves the message without
        // a target.
        if( lTargetID > 0L )
            vMSG.SetTarget(lTargetID);

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_LEAVE_REQ()
    {
        CS_LEAVE_REQ    vMSG    = new CS_LEAVE_REQ();
        // Uses the group id recorded at the last login, which is 0 after a close or before any
        // login.
        vMSG.nGroupID   = m_iPrevGroupID;
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_LOGIN_REQ(long lSeqNo)
    {
        // Name and user id come from the global account data, so that data must be loaded before
        // login.
        TM_AccountCtrl  vActCtrl= TM_GlobalChartMGR.a_inst.a_vAccountCtrl;

        CS_LOGIN_REQ    vMSG    = new CS_LOGIN_REQ();

        vMSG.strName        = vActCtrl.a_strNickName;
        vMSG.lUserID        = vActCtrl.a_lSerialNO;
        vMSG.nGroupID       = m_iGroupID;
        vMSG.nMapID         = m_iMapID;
        vMSG.eType          = m_eType;
        vMSG.nCSVersion     = 548;
        vMSG.lSeqNo         = lSeqNo;

        // Defaults to 0. It becomes the plunder guild id when the guild screen is current, or when
        // the play screen is in a plunder stage.
        int nTerriGuildID = 0;
        if( TM_UIBase.a_vCurrentUI as TM_GuildUI != null )
            nTerriGuildID   = (int)vActCtrl.a_lPlunderGuildID;

        if( TM_UIBase.a_vCurrentUI as TM_PlayUI != null )
        {
            if( (TM_UIBase.a_vCurrentUI as TM_PlayUI).a_eStageType == TM_StageType.plunder )
                nTerriGuildID   = (int)vActCtrl.a_lPlunderGuildID;
        }

        vMSG.nTerriGuildID  = nTerriGuildID;

        // True only for a game-room session while the play screen is current and reports the game
        // as started; every other case sends false.
        if( m_eType == GROUP_TYPE.GAME_ROOM )
            vMSG.bGameStarted   = TM_UIBase.a_vCurrentUI as TM_PlayUI != null ? (TM_UIBase.a_vCurrentUI as TM_PlayUI).a_bGameStarted : false;
        else
            vMSG.bGameStarted   = false;
        
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_OBJACT_LIST_REQ()
    {
    }
    //---------------------------------------------------------------
    public virtual void SendCS_CHAT_REQ(GROUP_TYPE eType, string strChat, SHOW_TYPE eShowType, byte btGuild)
    {
        CS_CHAT_REQ     vMSG    = new CS_CHAT_REQ();
        vMSG.eType              = eType;
        vMSG.eShowType          = eShowType;
        vMSG.strChat            = strChat;
        vMSG.btGuild            = btGuild;

        // The unit id is filled only when the current screen is a TM_UIBaseMMO. Otherwise the
        // message keeps its default.
        TM_UIBaseMMO    vUI     = TM_UIBase.a_vCurrentUI as TM_UIBaseMMO;

        if( vUI != null )
            vMSG.lUnitID        = vUI.a_vMainChar.a_lUnitID;

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_PVP_REQ(int nMapID, long lTargetID, int iArenaSerialNo)
    {
        CS_PVP_REQ     vMSG    = new CS_PVP_REQ();
        vMSG.nMapID            = nMapID;
        vMSG.lTargetID         = lTargetID;
        vMSG.iArenaSerialNo    = iArenaSerialNo; 
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_CHANGEGROUP_REQ(int nGroupID, int nMapID, long lTargetID)
    {
        CS_CHANGEGROUP_REQ     vMSG    = new CS_CHANGEGROUP_REQ();
        vMSG.nGroup            = nGroupID;
        vMSG.nMapID            = nMapID;
        vMSG.lTargetID         = lTargetID;
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_GUILD_REQ(byte btAction, long lTarget, int iValue, string strName)
    {
        CS_GUILD_REQ     vMSG   = new CS_GUILD_REQ();
        vMSG.btAction   = btAction;
        vMSG.lTarget    = lTarget;
        vMSG.iValue     = iValue;
        vMSG.strName    = strName;

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_RTDUEL_INVITE_REQ(long lTargetID)
    {
        CS_RTDUEL_INVITE_REQ     vMSG   = new CS_RTDUEL_INVITE_REQ();
        vMSG.lTargetID                  = lTargetID;

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_RTDUEL_ANSWER_REQ(byte btResult, long lTargetID, int iMapID)
    {
        CS_RTDUEL_ANSWER_REQ    vMSG   = new CS_RTDUEL_ANSWER_REQ();
        vMSG.btResult                  = btResult;
        vMSG.lInvitorID                = lTargetID;
        vMSG.nMapID                    = iMapID;

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_KICKVOTESTART_REQ(long lTargetID)
    {
        CS_KICKVOTESTART_REQ    vMSG    = new CS_KICKVOTESTART_REQ();
        vMSG.lTargetID                  = lTargetID;

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_KICKVOTE_REQ(bool bAgree)
    {
        CS_KICKVOTE_REQ         vMSG    = new CS_KICKVOTE_REQ();
        vMSG.bAgree                     = bAgree;

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_TERRITORYEND_REQ(int nGroupID, int nTerriGuildID, 
                                                long lAttacker, long lDefender,
                                                byte btTerritoryID)
    {
        CS_TERRITORYEND_REQ     vMSG    = new CS_TERRITORYEND_REQ();
        vMSG.nGroupID                   = nGroupID;
        vMSG.nTerriGuildID              = nTerriGuildID;
        vMSG.lAttacker                  = lAttacker;
        vMSG.lDefender                  = lDefender;
        vMSG.btTerritoryID              = btTerritoryID;

        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_WHISPER_REQ(long lTarget, string strText)
    {
        CS_WHISPER_REQ     vMSG    = new CS_WHISPER_REQ();
        vMSG.lTarget               = lTarget;
        vMSG.strText               = strText;
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_WHISPERDEL_REQ(long lTarget)
    {
        CS_WHISPERDEL_REQ     vMSG    = new CS_WHISPERDEL_REQ();
        vMSG.lTarget                  = lTarget;
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_BADGIRL_REQ()
    {
        CS_BADGIRL_REQ     vMSG    = new CS_BADGIRL_REQ();
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SendCS_GUILDBATTLEINFO_REQ()
    {
        CS_GUILDBATTLEINFO_REQ     vMSG    = new CS_GUILDBATTLEINFO_REQ();
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public virtual void SetConnectionInfo(string strIP, int iPort)
    {
        // An empty address or a port of 0 or less is ignored, and the last valid endpoint is kept.
        if(string.IsNullOrEmpty(strIP) || iPort <= 0)
            return;

        m_strIP     = strIP;
        m_iPort     = iPort;
    }
    //---------------------------------------------------------------
    public virtual void TryConnect()
    {
        // Prevents a repeat connect until OnClose clears the flag.
        if(m_bConnect)
            return;

        Connect();
    }
    //---------------------------------------------------------------
    public virtual void Connect()
    {
        // The flags are set after the base connect call returns, so the session counts as
        // connected even before the socket reports success. Login is sent later, from OnConnect.
        Connect(m_strIP, m_iPort);
        m_bConnect  = true;
        m_bReady    = false;
    }
    //---------------------------------------------------------------
    public virtual void OnConnect(long lSeqNo)
    {
        // Login is sent only once the socket reports a connection, and lSeqNo is passed through as
        // received.
        SendCS_LOGIN_REQ(lSeqNo);
    }
    //---------------------------------------------------------------
    public virtual SOCK_ERROR OnClose()
    {
        // The error comes from the socket before any local state is reset.
        SOCK_ERROR eError   = GetSockError();

        if(m_bCloseForPauseAPP)
        {
			// Example: with the pause flag set, RECV_ZERO becomes CLOSE_APP_PAUSE, but any other
			// error is kept. The flag is cleared in both cases, so it affects only one close.
			if(eError == SOCK_ERROR.RECV_ZERO)
                eError                  = SOCK_ERROR.CLOSE_APP_PAUSE;

            m_bCloseForPauseAPP = false;
        }

        // State is reset before Disconnected and before the screen is notified, so a reconnect
        // started from the screen passes the TryConnect guard.
        m_iPrevGroupID  = 0;
        m_bConnect      = false;
        m_bReady        = false;
        Disconnected();

        // Only game-room sessions tell the current screen about a close. Chat and guild closes
        // just return the error.
        if(TM_UIBase.a_vCurrentUI != null && a_eType == GROUP_TYPE.GAME_ROOM)
            TM_UIBase.a_vCurrentUI.OnSessionClose(this, eError);

        return eError;
    }
    //---------------------------------------------------------------
    public virtual void OnLogin(int iGroupID, byte btTEAM)
    {
        // The previous group id is updated in every case except a game-room session while
        // TM_GuildUI is current. In that case a later leave request still names the earlier group.
        if(m_eType != GROUP_TYPE.GAME_ROOM ||
           TM_UIBase.a_vCurrentUI == null ||
           TM_UIBase.a_vCurrentUI.GetType() != typeof(TM_GuildUI) )
        {
            m_iPrevGroupID      = iGroupID;
        }

        a_iGroupID          = iGroupID;
        m_bReady            = true;
        m_btTeam            = btTEAM;
        // A successful login clears the delay counter.
        m_iDelayConnect     = 0;

        if(TM_UIBase.a_vCurrentUI != null && a_eType == GROUP_TYPE.GAME_ROOM)
            TM_UIBase.a_vCurrentUI.OnSessionLogin(this);
    }
    //---------------------------------------------------------------
    public virtual void OnLoginError(int nError)
    {
        if(TM_UIBase.a_vCurrentUI != null)
        {
            // Duplicate-user and closed-plunder errors reach the screen for any session type,
            // while a game-room session passes on every error code. ShutDown runs in every case,
            // even with no screen.
            if(nError == (int)LOGIN_ERROR.DUPLICATED_USER
                || nError == (int)LOGIN_ERROR.PLUNDER_CLOSED
                || a_eType == GROUP_TYPE.GAME_ROOM)
                TM_UIBase.a_vCurrentUI.OnSessionLoginError(nError);
        }

        ShutDown(true);
    }
    //---------------------------------------------------------------
    public virtual bool IsReady()
    {
        return m_bReady;
    }
    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public virtual CS_OBJACTION MakeObjAction(TM_NetOBJType eObjTYPE, long lObjID, object vCC)
    {
        CS_OBJACTION    vEvt    = new CS_OBJACTION(vCC);
        // Sequence numbers are kept per object type and id. Example: a stored value of 4 gives 5,
        // which is stored back and stamped on the message, so each call advances it by one.
        int             iNetSEQ = TM_NetworkCtrl.GetNetSEQ(eObjTYPE, lObjID) + 1;
        TM_NetworkCtrl.ResetNetSEQ(eObjTYPE, lObjID, iNetSEQ);

        vEvt.SetObj( (byte)eObjTYPE, lObjID, iNetSEQ );
        return vEvt;
    }
}

//-----------------------------------------------------------------------------
public class TM_GameSession : TM_Session
{
    //---------------------------------------------------------------
    public override void OnCS_LEAVE_ACK(CS_LEAVE_ACK vMSG)
    {
        // The base handler is empty. The leave acknowledgement reaches the screen only through
        // this game-room override.
        base.OnCS_LEAVE_ACK(vMSG);

        if(TM_UIBase.a_vCurrentUI != null)
            TM_UIBase.a_vCurrentUI.OnCS_LEAVE_ACK(this, vMSG);
    }
    //---------------------------------------------------------------
    public override void OnCS_OBJACT_LIST_ACK(CS_OBJACT_LIST_ACK vMSG)
    {
        base.OnCS_OBJACT_LIST_ACK(vMSG);

        if(TM_UIBase.a_vCurrentUI != null)
            TM_UIBase.a_vCurrentUI.OnCS_OBJACT_LIST_ACK(this, vMSG);
    }
    //---------------------------------------------------------------
    public override void OnCS_DEFEND_ACK(CS_DEFEND_ACK vMSG)
    {
        base.OnCS_DEFEND_ACK(vMSG);

        if(TM_UIBase.a_vCurrentUI != null)
            TM_UIBase.a_vCurrentUI.OnCS_DEFEND_ACK(this, vMSG);
    }
    //---------------------------------------------------------------
    public override void SendCS_OBJACT_LIST_REQ()
    {
        // Only game-room sessions send this request, because the base version does nothing.
        CS_OBJACT_LIST_REQ      vMSG    = new CS_OBJACT_LIST_REQ();
        vMSG.Send(this);
    }
    //---------------------------------------------------------------
    public override void Connect()
    {
        // When networking is disabled, Connect does nothing and m_bConnect stays false.
        if(!TM_UIBase.a_bCanUseNET)
            return;

        base.Connect();
    }
    //---------------------------------------------------------------
    public override bool IsReady()
    {
        // With networking disabled the session always reports ready, so readiness checks pass
        // without any connection.
        return TM_UIBase.a_bCanUseNET ? base.IsReady() : true;
    }
}

//-----------------------------------------------------------------------------
public class TM_ChatSession : TM_Session
{
}

//-----------------------------------------------------------------------------
public class TM_GuildSession : TM_ChatSession
{
    //---------------------------------------------------------------
    public override void Connect()
    {
        // A guild session with no group id never connects, and IsReady reports true for it.
        if(m_iGroupID == 0)
            return;

        base.Connect();
    }
    //---------------------------------------------------------------
    public override bool IsReady()
    {
        return m_iGroupID == 0 ? true : base.IsReady();
    }
}
//--------------------------------------------------------------------
public class TM_SkillTarget<T> where T:TM_AnimatableUnit
{
    //---------------------------------------------------------------
    protected T                 m_vTarget;
    /// <summary>
    /// Starts at the lowest finite float, so any priority assigned later compares as greater or
    /// equal.
    /// </summary>
    protected float             m_fPriority = float.MinValue;
    //---------------------------------------------------------------
    public float                a_fPriority { get { return m_fPriority; } set { m_fPriority = value; } }
    /// <summary>
    /// The target unit held with the priority above.
    /// </summary>
    public T                    a_vTarget   { get { return m_vTarget; } set { m_vTarget = value; } }
    //---------------------------------------------------------------
}
