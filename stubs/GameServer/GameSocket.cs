// Stand-in for the game's server (not the real server): the socket server that TM_NetworkCtrl's sessions
// (GAME_ROOM, CHAT_CHANNEL, CHAT_GUILD) talk to, in M4NetLib packets (CPacket, the M4NetCommon message classes).
// A session logs in to a group (a town or dungeon room, a chat channel, a guild); chat, whispers and the events that
// a client broadcasts (its character entering, moving, acting) reach the other sessions of its group; the stage's
// objects' actions (triggers, actions, units) reach the whole group, the sender too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

using M4NetLib;
using M4NetCommon;

namespace TM_GameServer
{
	public partial class GameSocket : IDisposable
	{
		class Conn
		{
			public Socket		m_vSocket;
			public GROUP_TYPE	m_eType		= GROUP_TYPE.COUNT;		// COUNT: not logged in
			public long			m_lUserID;
			public string		m_strName	= string.Empty;
			public int			m_iGroupID;							// 0: in no group
			public int			m_iMapID;
			public byte			m_btTeam;
			public int			m_iTerriGuildID;					// a plunder's game room: the plundered guild
		}

		const int	m_iRoomCapacity		= 30;		// characters in one town room
		const int	m_iChannelCapacity	= 100;		// sessions in one chat channel
		const int	m_iDungeonGroupBase	= 10000;

		readonly GameState		m_vState;
		readonly TcpListener	m_vListener;
		readonly List<Conn>		m_vConns	= new List<Conn>();
		readonly int			m_iPort;
		int						m_iLastDungeon	= m_iDungeonGroupBase;
		bool					m_bStop;

		public GameSocket(GameState vState, int iPort)
		{
			m_vState = vState;
			m_iPort = iPort;
			m_vListener = new TcpListener(IPAddress.Loopback, iPort);
			m_vListener.Start();
			m_vState.a_onHotTime += SendHotTime;
			AcceptLoop();
		}

		public void Dispose()
		{
			m_bStop = true;
			m_vListener.Stop();
			lock (m_vConns)
			{
				foreach (Conn c in m_vConns) c.m_vSocket.Close();
				m_vConns.Clear();
			}
		}

		// the socket server goes down (its sessions end, no connection is taken) until it comes back up
		public void Down()
		{
			lock (m_vConns)
			{
				m_vListener.Stop();
				foreach (Conn c in m_vConns) c.m_vSocket.Shutdown(SocketShutdown.Both);
			}
		}

		public void Up()
		{
			m_vListener.Start();
			AcceptLoop();
		}

		// an operator's notice: to every chat session, as an announcement
		public void Announce(string strText)
		{
			lock (m_vConns)
				foreach (Conn m in m_vConns.Where(m => m.m_eType == GROUP_TYPE.CHAT_CHANNEL).ToList())
					Send(m, (short)CS_PROTOCOL.CS_CHAT_ACK, new CS_CHAT_ACK { eType = GROUP_TYPE.COUNT, eShowType = SHOW_TYPE.Announce, strChat = strText });
		}

		async void AcceptLoop()
		{
			while (!m_bStop)
			{
				Socket vSocket;
				try { vSocket = await m_vListener.AcceptSocketAsync().ConfigureAwait(false); }
				catch { return; }

				Conn c = new Conn { m_vSocket = vSocket };
				lock (m_vConns) m_vConns.Add(c);
				_ = Task.Run(() => ReceiveLoop(c));
			}
		}

		// the stream is cut into packets by M4NetLib's CSession
		async Task ReceiveLoop(Conn c)
		{
			try
			{
				await CSession.ReceivePackets(c.m_vSocket, () => new CPacket(), p => { lock (m_vConns) OnPacket(c, p); }).ConfigureAwait(false);
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
			catch (Exception e) { Console.WriteLine("[socket] " + e); }

			lock (m_vConns)
			{
				LeaveGroup(c);
				m_vConns.Remove(c);
				if (c.m_eType == GROUP_TYPE.GAME_ROOM) lock (m_vState) m_vState.Find(c.m_lUserID).m_dtLogout = DateTime.Now;
			}
			c.m_vSocket.Close();
		}

		void OnPacket(Conn c, CPacket p)
		{
			switch (p.GetID())
			{
				case (short)CS_PROTOCOL.CS_LOGIN_REQ:			Login(c, p.Read(new CS_LOGIN_REQ()));				break;
				case (short)CS_PROTOCOL.CS_LEAVE_REQ:			LeaveGroup(c);										break;
				case (short)CS_PROTOCOL.CS_CHANGEGROUP_REQ:		ChangeGroup(c, p.Read(new CS_CHANGEGROUP_REQ()));	break;
				case (short)CS_PROTOCOL.CS_GAMEROOMLIST_REQ:	RoomList(c);										break;
				case (short)CS_PROTOCOL.CS_CHAT_REQ:			Chat(c, p.Read(new CS_CHAT_REQ()));					break;
				case (short)CS_PROTOCOL.CS_WHISPER_REQ:			Whisper(c, p.Read(new CS_WHISPER_REQ()));			break;
				case (short)CS_PROTOCOL.CS_WHISPERDEL_REQ:		// CS_WHISPERDEL_REQ { long lTarget }
					lock (m_vState) m_vState.DeleteWhispers(c.m_lUserID, BitConverter.ToInt64(p.GetBuffer(), ByteHeader.OFFSET_DATA));
					break;
				case (short)CS_PROTOCOL.CS_BROADCASTING:		Broadcast(c, p);									break;
				case (short)CS_PROTOCOL.CS_GUILD_REQ:			Guild(c, p.Read(new CS_GUILD_REQ()));				break;
				case (short)CS_PROTOCOL.CS_TERRITORYEND_REQ:	TerritoryEnd(c, p.Read(new CS_TERRITORYEND_REQ()));	break;
				case (short)CS_PROTOCOL.CS_OBJACT_LIST_REQ:		// the objects' actions again: none are kept here
					Send(c, (short)CS_PROTOCOL.CS_OBJACT_LIST_ACK, new CS_OBJACT_LIST_ACK());
					break;
				case (short)CS_PROTOCOL.CS_DEFEND_REQ:			Defend(c, new List<CS_DEFEND_REQ> { p.Read(new CS_DEFEND_REQ()) }, false);	break;
				case (short)CS_PROTOCOL.CS_DEFENDLIST_REQ:		Defend(c, p.Read(new CS_DEFENDLIST_REQ()).lstDefend, true);			break;
				case (short)CS_PROTOCOL.CS_PVP_REQ:				Pvp(c, p.Read(new CS_PVP_REQ()));					break;
				case (short)CS_PROTOCOL.CS_RTDUEL_INVITE_REQ:	RTDuelInvite(c, p.Read(new CS_RTDUEL_INVITE_REQ()));	break;
				case (short)CS_PROTOCOL.CS_RTDUEL_ANSWER_REQ:	RTDuelAnswer(c, p.Read(new CS_RTDUEL_ANSWER_REQ()));	break;
				case (short)CS_PROTOCOL.CS_KICKVOTESTART_REQ:	KickVoteStart(c, p.Read(new CS_KICKVOTESTART_REQ()));	break;
				case (short)CS_PROTOCOL.CS_KICKVOTE_REQ:		KickVoteCast(c, p.Read(new CS_KICKVOTE_REQ()));		break;
				case (short)CS_PROTOCOL.CS_FRIENDINVITE_REQ:	FriendInvite(c, p.Read(new CS_FRIENDINVITE_REQ()));		break;
				case (short)CS_PROTOCOL.CS_FRIENDINSQUARE_REQ:	FriendInSquare(c, p.Read(new CS_FRIENDINSQUARE_REQ()));	break;
				case (short)CS_PROTOCOL.CS_GUILDBATTLEINFO_REQ:	BattleInfo(c);										break;
				case (short)CS_PROTOCOL.CS_OBJACTION:
				case (short)CS_PROTOCOL.CS_OBJACTIONLIST:		Relay(c, p, Members(c.m_eType, c.m_iGroupID));						break;
				case (short)CS_PROTOCOL.CS_PLAYKEY:				Relay(c, p, Members(c.m_eType, c.m_iGroupID).Where(m => m != c));	break;
				case (short)CS_PROTOCOL.CS_SHOWOFF:				// back to the whole channel (or the group) under the same number
					Relay(c, p, c.m_eType == GROUP_TYPE.CHAT_CHANNEL ? m_vConns.Where(m => m.m_eType == c.m_eType) : Members(c.m_eType, c.m_iGroupID));
					break;
				case (short)CS_PROTOCOL.CS_SAVESTAGERESOURCE_REQ:	SaveStageResource(c, p.Read(new CS_SAVESTAGERESOURCE_REQ()));	break;
				case (short)CS_PROTOCOL.CS_SAVESTAGEITEM_REQ:		SaveStageItem(c, p.Read(new CS_SAVESTAGEITEM_REQ()));			break;
				case (short)PacketID.Alive:						Send(c, (short)CS_PROTOCOL.CS_HEARTBEAT_ACK, new CS_HEARTBEAT_ACK());	break;
				default:
					Console.WriteLine("[socket] not served by this stand-in: packet " + p.GetID() + " from " + c.m_eType + " " + c.m_lUserID);
					break;
			}
		}

		List<Conn> Members(GROUP_TYPE eType, int iGroupID)
		{
			return m_vConns.Where(m => m.m_eType == eType && m.m_iGroupID == iGroupID && iGroupID != 0).ToList();
		}

		static void Send(Conn c, short sID, object vMSG)
		{
			CPacket p = new CPacket(sID);
			p.Write(vMSG);
			p.SetSize();
			Send(c, p);
		}

		static void Send(Conn c, CPacket p)
		{
			try { lock (c) c.m_vSocket.Send(p.GetBuffer(), 0, p.GetSize(), SocketFlags.None); }
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
		}

		static void Relay(Conn c, CPacket p, IEnumerable<Conn> vTo)
		{
			foreach (Conn m in vTo.ToList()) Send(m, p);
		}

		// ------------------------------------------------------------------ groups
		// a free town room for map 0, a new room for a dungeon map; a free chat channel
		int PickGroup(GROUP_TYPE eType, int iMapID)
		{
			if (eType == GROUP_TYPE.GAME_ROOM && iMapID != 0)
				return ++m_iLastDungeon;

			int iCapacity = eType == GROUP_TYPE.GAME_ROOM ? m_iRoomCapacity : m_iChannelCapacity;
			for (int iGroup = 1; ; ++iGroup)
			{
				List<Conn> vIn = Members(eType, iGroup);
				if (vIn.Count < iCapacity && vIn.All(m => m.m_iMapID == iMapID))
					return iGroup;
			}
		}

		void LeaveGroup(Conn c)
		{
			if (c.m_iGroupID == 0)
				return;

			int iGroup = c.m_iGroupID;
			c.m_iGroupID = 0;
			if (c.m_eType == GROUP_TYPE.GAME_ROOM)
			{
				foreach (Conn m in Members(GROUP_TYPE.GAME_ROOM, iGroup))
					Send(m, (short)CS_PROTOCOL.CS_LEAVE_ACK, new CS_LEAVE_ACK { lUserID = c.m_lUserID, strName = c.m_strName });
			}
		}

		// the character's account must exist; a second log-in of the same account and kind takes the session over
		void Login(Conn c, CS_LOGIN_REQ r)
		{
			if (Kicked(c, r))
				return;
			Account vAcc;
			lock (m_vState) vAcc = m_vState.Find(r.lUserID);
			if (vAcc == null || r.eType >= GROUP_TYPE.COUNT)
			{
				Send(c, (short)CS_PROTOCOL.CS_LOGIN_ACK, new CS_LOGIN_ACK { nResult = (int)CC_LOGIN_RESULT.no_user, lUserID = r.lUserID, lSeqNo = r.lSeqNo });
				return;
			}

			foreach (Conn vOld in m_vConns.Where(m => m != c && m.m_eType == r.eType && m.m_lUserID == r.lUserID).ToList())
			{
				LeaveGroup(vOld);
				vOld.m_eType = GROUP_TYPE.COUNT;
				vOld.m_vSocket.Close();
			}

			LeaveGroup(c);
			c.m_eType = r.eType;
			c.m_lUserID = r.lUserID;
			c.m_strName = vAcc.m_strNickName ?? r.strName ?? string.Empty;
			c.m_iMapID = r.nMapID;
			c.m_iTerriGuildID = r.nTerriGuildID;
			if (r.eType == GROUP_TYPE.GAME_ROOM) lock (m_vState) vAcc.m_dtLogout = DateTime.MinValue;

			int iGroup = r.eType == GROUP_TYPE.GAME_ROOM ? PlunderGroup(c, r.nGroupID) : r.nGroupID;
			if (r.eType != GROUP_TYPE.CHAT_GUILD && (iGroup <= 0 || Members(r.eType, iGroup).Any(m => m.m_iMapID != r.nMapID)))
				iGroup = PickGroup(r.eType, r.nMapID);
			c.m_iGroupID = iGroup;
			// a dungeon's login joins the team with fewer of the others in it; a plunder's the side of its paid entry (attack: team 1)
			List<Conn> vOthers = Members(r.eType, iGroup).Where(m => m.m_lUserID != c.m_lUserID).ToList();
			c.m_btTeam = (byte)(r.eType == GROUP_TYPE.GAME_ROOM && r.nMapID != 0 && vOthers.Count(m => m.m_btTeam == 0) > vOthers.Count(m => m.m_btTeam == 1) ? 1 : 0);
			if (r.eType == GROUP_TYPE.GAME_ROOM && GameApi.IsPlunderStage(r.nMapID) && m_dicPlunderAttack.TryGetValue(r.lUserID, out bool bAttack))
				c.m_btTeam = (byte)(bAttack ? 1 : 0);

			Send(c, (short)CS_PROTOCOL.CS_LOGIN_ACK, new CS_LOGIN_ACK { nResult = 0, lUserID = r.lUserID, nGroupID = iGroup, btTeam = c.m_btTeam, lSeqNo = r.lSeqNo });
			if (r.eType == GROUP_TYPE.GAME_ROOM) SendHotTimes(c);
			if (r.eType == GROUP_TYPE.CHAT_CHANNEL) SendWarState(c);
		}

		// to a target's room (party invite), to a given group, or to a free one; a game room logs in again at this server
		void ChangeGroup(Conn c, CS_CHANGEGROUP_REQ r)
		{
			CS_CHANGEGROUP_ACK a = new CS_CHANGEGROUP_ACK { eType = c.m_eType, lTargetID = r.lTargetID, nMapID = r.nMapID };
			if (r.lTargetID > 0)
			{
				Conn vTarget = m_vConns.FirstOrDefault(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_lUserID == r.lTargetID && m.m_iGroupID != 0);
				if (vTarget == null)
				{
					a.btResult = 1;
					Send(c, (short)CS_PROTOCOL.CS_CHANGEGROUP_ACK, a);
					return;
				}
				a.nGroup = vTarget.m_iGroupID;
				a.nMapID = vTarget.m_iMapID;
			}
			else
				a.nGroup = r.nGroup > 0 ? r.nGroup : PickGroup(c.m_eType, r.nMapID);

			// a full group is refused
			if (Members(c.m_eType, a.nGroup).Count(m => m != c) >= (c.m_eType == GROUP_TYPE.GAME_ROOM ? m_iRoomCapacity : m_iChannelCapacity))
			{
				a.btResult = 1;
				Send(c, (short)CS_PROTOCOL.CS_CHANGEGROUP_ACK, a);
				return;
			}

			if (c.m_eType == GROUP_TYPE.GAME_ROOM)
			{
				a.strIP = GameServer.m_strHost;
				a.nPort = m_iPort;
			}
			else
			{
				LeaveGroup(c);
				c.m_iGroupID = a.nGroup;
				c.m_iMapID = a.nMapID;
			}
			Send(c, (short)CS_PROTOCOL.CS_CHANGEGROUP_ACK, a);
		}

		// the rooms of the session's map up to one past the last taken (a free one to change to), their head counts and whether there is room left
		void RoomList(Conn c)
		{
			CS_GAMEROOMLIST_ACK a = new CS_GAMEROOMLIST_ACK { iMapID = c.m_iMapID };
			List<Conn> vRoomed = m_vConns.Where(m => m.m_eType == GROUP_TYPE.GAME_ROOM && m.m_iGroupID != 0 && m.m_iMapID == c.m_iMapID).ToList();
			for (int iGroup = 1; iGroup <= vRoomed.Select(m => m.m_iGroupID).DefaultIfEmpty(0).Max() + 1; ++iGroup)
			{
				int iCount = vRoomed.Count(m => m.m_iGroupID == iGroup);
				a.lstGroup.Add(iGroup);
				a.lstTeam1.Add(iCount);
				a.lstTeam2.Add(0);
				a.lstCanEnter.Add(iCount < m_iRoomCapacity);
			}
			Send(c, (short)CS_PROTOCOL.CS_GAMEROOMLIST_ACK, a);
		}

		// COUNT: every chat channel; guild chat: the guild; otherwise the sender's group (the sender sees it too)
		void Chat(Conn c, CS_CHAT_REQ r)
		{
			IEnumerable<Conn> vTo = r.btGuild != 0 ? Members(GROUP_TYPE.CHAT_GUILD, m_vConns.FirstOrDefault(g => g.m_eType == GROUP_TYPE.CHAT_GUILD && g.m_lUserID == c.m_lUserID)?.m_iGroupID ?? 0)
								  : r.eType == GROUP_TYPE.COUNT ? m_vConns.Where(m => m.m_eType == GROUP_TYPE.CHAT_CHANNEL)
								  : Members(c.m_eType, c.m_iGroupID);
			CS_CHAT_ACK a = new CS_CHAT_ACK { eType = r.eType, eShowType = r.eShowType, strName = c.m_strName, strChat = r.strChat, lUnitID = r.lUnitID };
			foreach (Conn m in vTo.ToList())
				Send(m, (short)CS_PROTOCOL.CS_CHAT_ACK, a);
		}

		// to the target's chat session and back to the sender; kept for the whisper rooms of the web API
		void Whisper(Conn c, CS_WHISPER_REQ r)
		{
			lock (m_vState) m_vState.AddWhisper(c.m_lUserID, r.lTarget, r.strText);
			CS_WHISPER_ACK a = new CS_WHISPER_ACK { lSender = c.m_lUserID, strSenderName = c.m_strName, strText = r.strText };
			foreach (Conn m in m_vConns.Where(m => m.m_eType == GROUP_TYPE.CHAT_CHANNEL && m.m_lUserID == r.lTarget).ToList())
				Send(m, (short)CS_PROTOCOL.CS_WHISPER_ACK, a);
			Send(c, (short)CS_PROTOCOL.CS_WHISPER_ACK, a);
		}

		// CS_BROADCASTING (sub = a CC_* event): to the others of the group, or only to the target its pre-data names;
		// a chat line (CC_CHAT), a run-to (CC_RUN_TO, which the sender's own unit runs on) and an arena give-up (which ends
		// the sender's fight too) go back to their sender too
		void Broadcast(Conn c, CPacket p)
		{
			long lTarget = 0;
			if (p.GetBuffer()[ByteHeader.OFFSET_PRE] == 1)
			{
				List<object> vPre = p.ReadPreData();
				if (vPre != null && vPre.Count == 1 && vPre[0] is long) lTarget = (long)vPre[0];
			}
			bool bEcho = p.GetSubData() == (short)CC_PROTOCOL.CC_CHAT || p.GetSubData() == (short)CC_PROTOCOL.CC_RUN_TO || p.GetSubData() == (short)CC_PROTOCOL.CC_ARENAGIVEUP;
			bEcho |= p.GetSubData() == (short)CC_PROTOCOL.CC_CHAR_UNIT;	// a character's data: its skill starts on the sender's own unit as it comes back
			Relay(c, p, Members(c.m_eType, c.m_iGroupID).Where(m => lTarget > 0 ? m.m_lUserID == lTarget : (bEcho || m != c)));
		}
	}
}
