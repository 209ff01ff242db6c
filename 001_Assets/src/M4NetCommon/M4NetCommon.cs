using UnityEngine;
using System;
using System.Collections.Generic;
using M4NetLib;

namespace M4NetCommon
{
	// ========================================================================
	public class CC_ENTER													// 진입
	{
		public CC_UNIT_DATA				m_vDATA;							// 유닛 데이터
		public byte						m_btTEAM;							// 아레나 팀

		public long						m_lUnitID;							// 유닛 식별자
		public int						m_iClassID;							// 계급 아이디

		public bool						m_bReply;							// 내용 회신 여부
		public bool						m_bAuto;							// 자동 조종
		public int						m_iGuildSymbolID;					// 길드 엠블럼 식별자
		public string					m_strGuildName;						// 길드 이름
		public string					m_strNickName;						// 닉네임
		public int						m_iKillCount;						// 죽인 횟수
		public int						m_iDeathCount;						// 죽은 횟수
		public long						m_lDamage;							// 입힌 피해량
		public bool						m_isDead;							// 사망

		public List<CC_CHAR_TRIGGER>	m_vTRIGGERs = new List<CC_CHAR_TRIGGER>();	// 발동한 트리거 목록
		public List<CC_CHAR_ACTION>		m_vACTIONs = new List<CC_CHAR_ACTION>();	// 발동한 액션 목록

		public List<CC_SKILL>			m_vSKILLs = new List<CC_SKILL>();	// 착용 스킬 목록
		public List<CC_ITEM>			m_vITEMs = new List<CC_ITEM>();		// 착용 장비 목록

		/// <summary>
		/// A null vDATA is replaced with a fresh CC_UNIT_DATA, so m_vDATA is never null right after
		/// construction. CC_CHAR_UNIT and CC_UNIT keep the same rule.
		/// </summary>
		public CC_ENTER(CC_UNIT_DATA vDATA) { m_vDATA = (vDATA == null) ? new CC_UNIT_DATA() : vDATA; }
		/// <summary>
		/// The public parameterless constructor is what Activator.CreateInstance needs when a
		/// wrapper rebuilds a sub-object from its id.
		/// </summary>
		public CC_ENTER() { m_vDATA = new CC_UNIT_DATA(); }
	}
	// ------------------------------------------------------------------------
	public class CC_JOYCMD													// 유닛 조작
	{
		public int						m_iLocalDIR;						// 현재 로컬 방향
		public float					m_fCenterDIR;						// 조이스틱 방향
		public float					m_fCamDIR;							// 카메라 방향
		public float					m_fPosX;							// 유닛 위치 X
		public float					m_fPosY;							// 유닛 위치 Y
		public float					m_fPosZ;							// 유닛 위치 Z

		public int						m_iMoveDIR = -1;					// 이동 방향
		public byte						m_btCenterTYPE;						// 대상 종류
		public byte						m_btUnitTYPE;						// 조종 유닛 종류
		public byte						m_btCamTYPE;						// 카메라 종류
		public long						m_lCenterID;						// 대상 식별자
		public long						m_lUnitID;							// 조종 유닛 식별자

		public List<bool>				m_vCMDs = new List<bool>();			// 커맨드 목록
	}
	// ------------------------------------------------------------------------
	public class CC_RUN_TO													// 유닛 이동
	{
		public byte						m_btUnitType;						// 이동 유닛 종류
		public byte						m_btGoalType;						// 대상 종류

		public long						m_lUnitID;							// 이동 유닛 식별자
		public long						m_lGoalID;							// 대상 식별자

		public float					m_fPosX;							// 유닛 위치 X
		public float					m_fPosY;							// 유닛 위치 Y
		public float					m_fPosZ;							// 유닛 위치 Z
	}
	// ------------------------------------------------------------------------
	public class CC_ITEM													// 아이템
	{
		public int						m_iItemID;							// 아이템 식별자
		public int						m_iTranscendence;					// 초월 단계
		public int						m_iReinforce;						// 강화 단계
		public int						m_iUpgrade;							// 승급 단계

		public byte						m_btGrade;							// 등급

		public List<int>				m_iOption = new List<int>();		// 옵션 값 목록
		public List<float>				m_fOptionRate = new List<float>();	// 옵션 비율 목록
	}
	// ------------------------------------------------------------------------
	public class CC_SKILL													// 스킬
	{
		public int						m_iSkillID;							// 스킬 식별자
		public bool						m_bEquip;							// 활성화 여부

		public List<int>				m_vLevels = new List<int>();		// 강화 단계 목록
	}
	// ------------------------------------------------------------------------
	public class CC_OBJACTION												// 객체 동작
	{
		/// <summary>
		/// CC_TRIGGER, CC_ACTION and CC_UNIT all inherit this flag.
		/// </summary>
		public bool						m_bDeleted;							// 삭제 여부
	}
	// ------------------------------------------------------------------------
	public class CC_CHAR_TRIGGER											// 캐릭터 트리거
	{
		public CC_TRIGGER				m_vTrigger;							// 트리거
		public int						m_iTriggerID;						// 트리거 식별자
		public long						m_lUnitID;							// 유닛 식별자

		/// <summary>
		/// A null trigger is replaced with a fresh CC_TRIGGER, so m_vTrigger is never null right
		/// after construction.
		/// </summary>
		public CC_CHAR_TRIGGER(CC_TRIGGER vTrigger) { m_vTrigger = (vTrigger == null) ? new CC_TRIGGER() : vTrigger; }
		public CC_CHAR_TRIGGER() { m_vTrigger = new CC_TRIGGER(); }
	}

	public class CC_TRIGGER : CC_OBJACTION									// 트리거
	{
		public List<int>				m_vCounts = new List<int>();		// 횟수 목록
	}
	// ------------------------------------------------------------------------
	public class CC_CHAR_ACTION												// 캐릭터 액션
	{
		public CC_ACTION				m_vAction;							// 액션
		public int						m_iActionID;						// 액션 식별자
		public long						m_lUnitID;							// 유닛 식별자

		/// <summary>
		/// A null action is replaced with a fresh CC_ACTION, so m_vAction is never null right after
		/// construction.
		/// </summary>
		public CC_CHAR_ACTION(CC_ACTION vAction) { m_vAction = (vAction == null) ? new CC_ACTION() : vAction; }
		public CC_CHAR_ACTION() { m_vAction = new CC_ACTION(); }
	}

	public class CC_ACTION : CC_OBJACTION									// 액션
	{
		public byte						m_btNetHostTYPE;					// 호스트 종류
		public long						m_lNetHostID;						// 호스트 식별자
		public int						m_iSEED;							// 난수 종자
	}

	public class CC_CHAR_UNIT												// 캐릭터 유닛
	{
		public CC_UNIT_DATA				m_vDATA;							// 유닛 데이터
		public long						m_lUnitID;							// 유닛 식별자
		public bool						m_bAuto;							// 자동 조종

		public CC_CHAR_UNIT(CC_UNIT_DATA vDATA, long lUnitID, bool bAuto) { m_vDATA = (vDATA == null) ? new CC_UNIT_DATA() : vDATA; m_lUnitID = lUnitID; m_bAuto = bAuto; }
		public CC_CHAR_UNIT() { m_vDATA = new CC_UNIT_DATA(); }
	}

	public class CC_UNIT : CC_OBJACTION										// 유닛
	{
		public CC_UNIT_DATA				m_vDATA;							// 유닛 데이터
		public float					m_fBaseX;							// 기점 X
		public float					m_fBaseY;							// 기점 Y
		public float					m_fBaseZ;							// 기점 Z
		public float					m_fSpawnDELAY;						// 소환 지연 시간
		public int 						m_iSpawnID;							// 소환 식별자

		public CC_UNIT(CC_UNIT_DATA vDATA) { m_vDATA = (vDATA == null) ? new CC_UNIT_DATA() : vDATA; }
		public CC_UNIT() { m_vDATA = new CC_UNIT_DATA(); }
	}

	public class CC_UNIT_DATA												// 유닛 데이터
	{
		public float					m_fPosX;							// 위치 X
		public float					m_fPosY;							// 위치 Y
		public float					m_fPosZ;							// 위치 Z

		public float					m_fRotX;							// 회전 X
		public float					m_fRotY;							// 회전 Y
		public float					m_fRotZ;							// 회전 Z

		public long						m_lEXP;								// EXP
		public int						m_iHP;								// HP
		public int						m_iAI;								// AI

		public byte						m_btTargetTYPE;						// 대상 종류
		public long						m_lTargetID;						// 대상 식별자

		public int						m_iSKILL;							// 스킬

		public int						m_iSEED;							// 난수 종자

		public int						m_iRevival;							// 부활 효과
		public float					m_fOverforceRate;					// 오버포스 게이지 비율
		public float					m_fRevivalRemain;					// 부활 효과 남은 시간
		public long						m_lHostID;							// 유닛 식별자
	}

	public class CC_FIXLOCATION												// 진영위치 잡기
	{
		public long						m_lUnitID;							// 유닛 식별자(소유)
		public float					m_fBasePosX;						// 기점 X
		public float					m_fBasePosY;						// 기점 Y
		public float					m_fBasePosZ;						// 기점 Z
	}
	// ------------------------------------------------------------------------
	public class CC_ARENAGIVEUP												// 아레나 포기
	{
		public long						m_lUnitID;							// 식별자
	}
	// ------------------------------------------------------------------------
	public class CC_BATTLEFIELDINFO											// 전장 정보
	{
		public int						m_iTeamBlueKill;					// 팀 대결 블루 처치 수
		public int						m_iTeamRedKill;						// 팀 대결 레드 처치 수

		public int						m_iBlueKill;						// 블루 팀 처치 수
		public int						m_iRedKill;							// 레드 팀 처치 수
	}
	// ========================================================================
	public class CS_LOGIN_REQ												// 입장
	{
		public GROUP_TYPE				eType;								// 난입 타입
		public long						lUserID;							// character_no_
		public string					strName;							// character_name_
		public int						nGroupID;							// MapID
		public int						nMapID;
		public bool						bGameStarted;						// 게임이 이미 시작했는 지
		public int						nTerriGuildID;						// 길드 ID
		public int						nCSVersion;							// 클라이언트 버전
		public long						lSeqNo;								// 패킷 Seq (패킷이 Queue로 들어가 있을 떄, 취소된 것들 무시하기 위한 용도로 사용)

		/// <summary>
		/// The protocol number comes from this class's own name parsed as a CS_PROTOCOL member, so
		/// the class name and the enum member must match exactly. Renaming either makes Enum.Parse
		/// throw ArgumentException at send time. Every plain Send in this file follows the same
		/// rule.
		/// </summary>
		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_LOGIN_ACK												//아레나 매치 타입은 LOGIN_ACK 후에 PVP_REQ 를 통해 진행
	{
		public int						nResult;							//결과(-1:FULL 0:SUCCESS else:FAIL)
		public long						lUserID;							//호스트 캐릭터 ID
		public int						nGroupID;							//마을 ID
		public byte						btTeam;								// 팀 번호
		public long						lSeqNo;								// LOGIN_REQ에서 패킷 Seq가 다르면 이 패킷은 무시하도록 클라에서 처리해주어야 함

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_CHANGEGROUP_REQ											// 마을 → 필드 / 필드 → 마을
	{
		public int						nGroup;								//그룹 ID
		public int						nMapID;								//결투장 ID
		public long						lTargetID;							// 파티원 초청에서 자신의 ID가 들어가는 값
		public bool						IsInvite;							// 파티원 초청에서 자신의 집으로 가는 것이면 true, 거꾸로면 false

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_CHANGEGROUP_ACK											// 마을 → 필드 / 필드 → 마을
	{
		public int						nGroup;								//그룹 ID
		public string					strIP;								//IP Address
		public int						nPort;								//TCP Port
		public byte						btTeam;								//팀번호
		public int						nMapID;								//결투장 ID
		public GROUP_TYPE				eType;								//난입 타입
		/// <summary>
		/// The default of 0 means a freshly built reply reports success unless a failure code is
		/// assigned.
		/// </summary>
		public byte						btResult = 0;						// 0 : 성공, 1: 해당 마을에 아무도 없을 떄, 2 : 난입할 그룹이 없을 떄 (몬스터 다 잡혔을 떄), 3 : 인원초과, 4: 초대가 거절됨
		public long						lTargetID;							// 파티원 초청에서 초대간 사람의 ID가 들어가는 값
		public long						lSeqNo;								// 파티원 초청 패킷 취소를 위한 Seq No
		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_CHAT_REQ												// 채팅
	{
		public GROUP_TYPE				eType;								//채팅 타입(Town, Field, Arena)
		public string					strChat;							//채팅 내용(한글-인코딩 필요)
		public SHOW_TYPE				eShowType;							//show 타입(전체 사용 가능/공지 사용 가능)
		public long						lUnitID;							// 유닛 식별자
		public byte						btGuild;							// 길드원 전용 채팅

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_CHAT_ACK												// 채팅
	{
		public GROUP_TYPE				eType;								//채팅 타입(Town, Field, Arena)
		public SHOW_TYPE				eShowType;							//show 타입(전체 사용 가능/공지 사용 가능)
		public string					strName;							//character_name_
		public string					strChat;							//채팅 내용(한글-인코딩 필요)
		public long						lUnitID;							// 유닛 식별자

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_LEAVE_REQ												// 요청 - 강퇴
	{
		public int						nGroupID;							//강퇴당한 유저의 그룹ID

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_LEAVE_ACK												// 응답 - 강퇴
	{
		public long						lUserID;							// character_no_
		public string					strName;							// character_name_

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_BROADCASTING											// 이벤트 중계
	{
		CPacket							sendPk;
		public object					sub;

		/// <summary>
		/// Built this way there is no packet, so Send takes the plain path and SetTarget has no
		/// effect. The same holds for the short-id constructor.
		/// </summary>
		public CS_BROADCASTING() { sub = new CC_NONE(); }
		public CS_BROADCASTING(object cc_sub)
		{
			// The outer id is this wrapper's name looked up in CS_PROTOCOL. The packet is created
			// before SetSubData is called on it.
			sendPk = new CPacket((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name));
			sub = cc_sub;
			// The inner id is the sub-object's type name looked up in CC_PROTOCOL. A null cc_sub
			// throws NullReferenceException here, and a type with no matching member makes
			// Enum.Parse throw.
			sendPk.SetSubData((short)(CC_PROTOCOL)Enum.Parse(typeof(CC_PROTOCOL), cc_sub.GetType().Name));
		}
		public CS_BROADCASTING(short subid)
		{
			// This constructor rebuilds a sub-object from its id. Enum.GetName returns null for an
			// id with no CC_PROTOCOL member, and that case falls back to CC_NONE.
			string strName = Enum.GetName(typeof(CC_PROTOCOL), subid);
			// The member name must also be a type in the M4NetCommon namespace with a public
			// parameterless constructor. Type.GetType with a name that is not assembly-qualified
			// only searches the calling assembly and the core library. A null result makes
			// Activator.CreateInstance throw ArgumentNullException.
			if(!string.IsNullOrEmpty(strName))	sub = Activator.CreateInstance(Type.GetType("M4NetCommon." + strName));
			else								sub = new CC_NONE();
		}
		public void						SetTarget(object target)
		{
			// Only an instance built from a sub-object has a packet. Otherwise the target is
			// dropped without any error.
			if(sendPk != null) { sendPk.WritePreData(target); }
		}
		public void						Send(CSessionHost s)
		{
			// With no prebuilt packet the message goes out under its own protocol id only. No sub
			// id or pre-data from the sub-object constructor is involved.
			if(sendPk == null) s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
			else s.Send(sendPk, this);
		}
	}
	// ------------------------------------------------------------------------
	public class CS_OBJACTION												// 객체 동작 뿌려주기
	{
		CPacket							sendPk;
		public object					sub;

		/// <summary>
		/// All three constructors follow the same rules as those of CS_BROADCASTING.
		/// </summary>
		public CS_OBJACTION() { sub = new CC_NONE(); }
		public CS_OBJACTION(object cc_sub)
		{
			sendPk = new CPacket((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name));
			sub = cc_sub;
			sendPk.SetSubData((short)(CC_PROTOCOL)Enum.Parse(typeof(CC_PROTOCOL), cc_sub.GetType().Name));
		}
		public CS_OBJACTION(short subid)
		{
			string strName = Enum.GetName(typeof(CC_PROTOCOL), subid);
			if(!string.IsNullOrEmpty(strName))	sub = Activator.CreateInstance(Type.GetType("M4NetCommon." + strName));
			else								sub = new CC_NONE();
		}
		public void						SetObj(byte btObjType, long lObjID, int nSeq)
		{
			if(sendPk != null)
			{
				// The order here is byte, long, int. GetObj reads the values back by position, so
				// this order and these exact types must stay in step with it.
				sendPk.WritePreData(btObjType);
				sendPk.WritePreData(lObjID);
				sendPk.WritePreData(nSeq);
			}
		}
		public static void				GetObj(CPacket p, out byte btObjType, out long lObjID, out int nSeq)
		{
			List<object> vList = p.ReadPreData();
			// Any list that does not hold exactly three entries yields all zeros. Callers cannot
			// tell that apart from a real type 0, id 0 and sequence 0.
			if(vList == null || vList.Count != 3)
			{
				btObjType = 0;
				lObjID = 0;
				nSeq = 0;
				return;
			}

			// These casts unbox, so the elements must come back as exactly byte, long and int. Any
			// other boxed type throws InvalidCastException.
			btObjType = (byte)vList[0];
			lObjID = (long)vList[1];
			nSeq = (int)vList[2];
		}
		public void						Send(CSessionHost s)
		{
			if(sendPk == null) s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
			else s.Send(sendPk, this);
		}
		public CPacket					Make()
		{
			if(sendPk != null)
			{
				// SetSize comes after Write so it sees the body just written. For instances not
				// built from a sub-object nothing is written and null is returned.
				sendPk.Write(this);
				sendPk.SetSize();
			}
			return sendPk;
		}
	}
	// ------------------------------------------------------------------------
	public class CS_PLAYKEY 												//플레이 키 이벤트
	{
		CPacket							sendPk;
		public object					sub;

		/// <summary>
		/// All three constructors follow the same rules as those of CS_BROADCASTING.
		/// </summary>
		public CS_PLAYKEY() { sub = new CC_NONE(); }
		public CS_PLAYKEY(object cc_sub)
		{
			sendPk = new CPacket((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name));
			sub = cc_sub;
			sendPk.SetSubData((short)(CC_PROTOCOL)Enum.Parse(typeof(CC_PROTOCOL), cc_sub.GetType().Name));
		}
		public CS_PLAYKEY(short subid)
		{
			string strName = Enum.GetName(typeof(CC_PROTOCOL), subid);
			if(!string.IsNullOrEmpty(strName))	sub = Activator.CreateInstance(Type.GetType("M4NetCommon." + strName));
			else								sub = new CC_NONE();
		}
		public void						SetKey(int nKey, PLAYKEY_ACTION eAction)
		{
			if(sendPk != null)
			{
				// The key is written first, then the action. GetKey reads them back by position in
				// that order.
				sendPk.WritePreData(nKey);
				sendPk.WritePreData(eAction);
			}
		}
		public static void				GetKey(CPacket p, out int nKey, out PLAYKEY_ACTION eAction)
		{
			List<object> vList = p.ReadPreData();
			// A list that does not hold exactly two entries gives key 0 and PLAYKEY_ACTION.NONE.
			if(vList == null || vList.Count != 2)
			{
				nKey = 0;
				eAction = PLAYKEY_ACTION.NONE;
				return;
			}

			nKey = (int)vList[0];
			// Unboxing to the enum succeeds only if the stored value is a PLAYKEY_ACTION or a
			// boxed value of its underlying integer type.
			eAction = (PLAYKEY_ACTION)vList[1];
		}
		public void						Send(CSessionHost s)
		{
			if(sendPk == null) s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
			else s.Send(sendPk, this);
		}
	}
	// ------------------------------------------------------------------------
	public class CS_HEARTBEAT_ACK											// 하트비트
	{
		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_OBJACT_LIST_REQ											// 객체 재전송 요청
	{
		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_OBJACT_LIST_ACK											// 객체 재전송 응답, CC_UNIT, CC_ACTION, CC_TRIGGER 이벤트 발생
	{
		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_PVP_REQ													// PVP 진입 요청
	{
		public long						lTargetID;							// 상대방 ID
		public int						nMapID;								// 아레나 MapID
		public int						iArenaSerialNo;						// 아레나 진입 랜덤으로 생성된 일련번호

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_PVP_ACK													// PVP 진입 요청에 대한 응답
	{
		public byte						btResult;							// 0 = 진입가능, 1 = 아레나 MapID 오류, 2 = 인원 초과
		public int						iArenaSerialNo;						// 아레나 진입 랜덤으로 생성된 일련번호

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_DEFEND_REQ
	{
		public byte						m_btAction;							// 피해 효과 갱신 명령

		public byte						m_btAttackTYPE;						// 공격자 종류
		public long						m_lAttackHost;						// 공격자 식별자

		public byte						m_btTargetTYPE;						// 공격 대상 종류
		public long						m_lTargetID;						// 공격 대상 식별자

		public int						m_iDamage;							// 실제 공격 피해량

		public bool						m_bDie;								// 사망했는지 여부

		public List<int>				m_vDT = new List<int>();			// 발동시킨 피해 효과 식별자 목록
		public List<int>				m_vDV = new List<int>();			// 발동시킨 피해 값 목록

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_DEFEND_ACK
	{
		public byte						m_bAction;							// 피해 효과 갱신 명령

		public byte						m_btAttackTYPE;						// 공격자 종류
		public long						m_lAttackHost;						// 공격자 식별자

		public byte						m_btTargetTYPE;						// 공격 대상 종류
		public long						m_lTargetID;						// 공격 대상 식별자

		public int						m_iDamage;							// 실제 공격 피해량

		public bool						m_bDie;								// 사망했는지 여부

		public List<int>				m_vDT = new List<int>();			// 발동시킨 피해 효과 식별자 목록
		public List<int>				m_vDV = new List<int>();			// 발동시킨 피해 값 목록

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_FRIENDINVITE_REQ										// 요청 - 친구 초대
	{
		public long						lTargetID;							// 친구 ID
		public int						nGroupID;							//그룹ID
		public int						nMapID;								//맵ID

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_FRIENDINVITE_ACK										// 응답 - 친구 초대
	{
		public string					strName;							//친구 이름
		public int						nGroupID;							//그룹ID
		public int						nMapID;								//맵ID
		public long						lFriendID;

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_MAINTAIN_ACK											// 연결 유지
	{
		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_SAVESTAGERESOURCE_REQ									// 스테이지 결과 자원 저장 요청
	{
		public int						nGameDB;							//서버ID
		public long						lCharNo;							//character_no_
		public int						nIndex;								//트랜잭션 식별자(결과 통보)
		public long						lGold;								//골드
		public long						lExp;								//경험치
		public long						lPotion;							//HP포션 개수
		public byte						btEnd;								// 스테이지 종료 플래그
		public int						nStageID;							// 스테이지ID

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_SAVESTAGERESOURCE_ACK									// 스테이지 결과 자원 저장 결과
	{
		public int						nResult;							// 0 : 성공, 그 외는 실패
		public int						nIndex;								//트랜잭션 식별자
		public long						lExp;
		public long						lGold;

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_SAVESTAGEITEM_REQ										// 스테이지 결과 아이템 저장 요청
	{
		public int						iGameDB;							//서버ID
		public long						lCharNo;							//character_no_
		public int						nIndex;								//트랜잭션 식별자(결과 통보)
		public int						iItemID;							//아이템ID
		public long						lExp;								//경험치획득양
		public byte						btGrade;							//아이템 등급
		public byte						btLevel;							//레벨
		public byte						btTranscend;						//초월 레벨
		public byte						btReinforce;						//강화 레벨
		public byte						btLocked;							//잠금
		public byte						btGearSet0;							//0 장착 여부
		public byte						btGearSet1;							//1 장착 여부
		public byte						btGearSet2;							//2 장착 여부
		/// <summary>
		/// This request has room for only three option value and rate pairs, while CC_ITEM holds
		/// them as lists of any length.
		/// </summary>
		public int						iOption1;							// 옵션 값 1
		public int						iOption2;							// 옵션 값 2
		public int						iOption3;							// 옵션 값 3
		public float					fOptionRate1;						// 옵션 비율 1
		public float					fOptionRate2;						// 옵션 비율 2
		public float					fOptionRate3;						// 옵션 비율 3

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_SAVESTAGEITEM_ACK										// 스테이지 결과 아이템 저장 결과
	{
		public int						nResult;							//0 : 성공, 그 외 실패
		public int						nIndex;								//트랜잭션 식별자(결과 통보)
		public long						lGUID;								//글로벌 유니크 식별자

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_GAMEROOMLIST_REQ										// 게임 룸정보 요청, 마을로 이동 시 던전 진행 여부 확인
	{
		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_GAMEROOMLIST_ACK										// 게임 룸정보 응답, CC_SPAWN, CC_ENABLE
	{
		public int						iMapID;								// 던전 MapID
		public List<int>				lstGroup = new List<int>();			// 그룹 ID 목록
		public List<int>				lstTeam1 = new List<int>();			// 추정 전투력 목록(파랑팀 통치력)
		public List<int>				lstTeam2 = new List<int>();			// 붉은팀 통치력
		public List<bool>				lstCanEnter = new List<bool>();

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_EVENT_ACK												// 이벤트 진행 요청
	{
		public int						iID;								// 이벤트 식별자
		public byte						btType;								// 타입
		public byte						btTarget;							// 대상
		public int						iValue;								// 효과값
		public bool						bEnable;							// 활성화 여부
		public double					dDuration;							// 남은 지속 시간

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}

	/// <summary>
	/// Each list carries one field of CS_EVENT_ACK. There is no list for bEnable.
	/// </summary>
	public class CS_ENABLEEVENT_ACK											// 이벤트 진행 응답
	{
		public List<int>				iID = new List<int>();				// 이벤트 식별자
		public List<byte>				btType = new List<byte>();			// 타입
		public List<byte>				btTarget = new List<byte>();		// 대상
		public List<int>				iValue = new List<int>();			// 효과 값
		public List<double>				dDuration = new List<double>();		// 남은 지속 시간

		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_GUILD_REQ												// 길드
	{
		public byte						btAction;							// 명령
		public long						lTarget;							// 대상 식별자
		public int						iValue;								// 값
		public string					strName;							// 이름

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}

	public class CS_GUILD_ACK												// 길드
	{
		public byte						btAction;							// 명령
		public long						lTarget;							// 대상 식별자
		public int						iValue;								// 값
		public string					strName;							// 이름

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_TERRITORY_ACK											// 영지전 관련 서버 서비스 오픈 기간
	{
		public byte						btBattle;							// 서버 서비스 오픈 기간 (0 : 실시간 대전까지, 1 : 본서버 접속만, 2 : 개인 접속 허용)
		public TimeSpan					tStart;								// 서버 서비스 오픈 시간(시/분/초)
		public TimeSpan					tEnd;								// 서버 서비스 차단 시간(시/분/초)
		public byte						btTheEnd;							// 영지전 종료를 의미하는 것 (1/Start 2/End)
		public void						Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_RTDUEL_INVITE_REQ										// 실시간 대전 요청
	{
		public long						lTargetID;							// 친구 ID

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_RTDUEL_INVITE_ACK										// 실시간 대전 초대
	{
		public long						lInvitorID;							// 초대자 ID

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_RTDUEL_ANSWER_REQ										// 실시간 대전 수락 / 거절
	{
		public byte						btResult;							// 결과(0 : SUCCESS, 1 : FAIL)
		public long						lInvitorID;							// 초대자 ID
		public int						nMapID;								// 입장할 MapID

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_RTDUEL_ANSWER_ACK										// 실시간 대전 수락 / 거절 응답
	{
		public byte						btResult;							// 결과(0 : SUCCESS, 1 : FAIL)

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_KICKVOTESTART_REQ										// 강퇴 투표 시작
	{
		public long						lTargetID;							// 강퇴 대상자의 Unit ID

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_KICKVOTESTART_ACK										// 강퇴 투표 시작 결과
	{
		public byte						btResult;							// 0(성공) / 1(던전장이 아님)
		public long						lTargetID;							// 강퇴 대상자의 Unit ID

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_KICKVOTE_REQ											// 강퇴 투표
	{
		public bool						bAgree;								// true = 찬성 / false = 반대

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_KICKVOTE_ACK											// 강퇴 투표 결과
	{
		public bool						bAgree;								// true = 찬성 / false = 반대
		public long						lTarget;							// 강퇴 대상 Unit ID

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_TERRITORYEND_REQ										// 아레나 영지전 결과
	{
		public int						nGroupID;							// 영지 Map ID
		public int						nTerriGuildID;
		public long						lAttacker;
		public long						lDefender;
		public byte						btTerritoryID;						// 영지ID

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	public class CS_TERRITORYEND_ACK										// 아레나 영지전 결과 응답
	{
		public int						nGroupID;							// 영지 Map ID
		public int						nTerriGuildID;
		public long						lAttacker;
		public long						lDefender;

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
	public class CS_WHISPER_REQ												// 귓속말 요청
	{
		public long						lTarget;							// 대상자
		public string					strText;							// 내용

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}

	public class CS_WHISPER_ACK												// 귓속말 응답
	{
		public long						lSender;							// 보낸 사람
		public string					strSenderName;						// 보낸 사람 이름
		public string					strText;							// 내용

		public void Send(CSessionHost s) { s.Send((short)(CS_PROTOCOL)Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this); }
	}
	// ------------------------------------------------------------------------
}
