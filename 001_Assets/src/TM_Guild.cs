/*
 * Turns server JSON nodes into guild-related data holders: full guild details, list and ranking
 * entries, the player's own membership, members, skills, territory occupation and ranking, plunder
 * results, and notices. Every class keeps its JSON field names as private constants, and its
 * FromJSON reads each field through the typed TM_JSONCtrl getters, casting bytes or ints to enums.
 * List, ranking and territory-ranking entries derive from TM_GuildListBase; their overrides run
 * the base reader first so guild number, symbol, honor and name are filled before the extra
 * fields. Member records take experience and class from a separately attached TM_GuildCharInfo
 * rather than from their own JSON.
 */
using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// Holds one guild's full record. FromJSON overwrites the parsed fields in place, so one instance
/// can be refreshed repeatedly. The skill array is never read from JSON and must be assigned
/// through a_vSKILLs.
/// </summary>
[Serializable()]
public class TM_Guild
{
    ////////////////////////////////////////////////////////////////
    // 메시지

	// Server Data

	protected TM_GuildType m_eGuildType;
	protected int m_iHonor;
	protected byte m_btSkillPoint;
	protected int m_iSymbolID;
	protected int m_iGuildRecruitRegion;
	protected TM_GuildRecruitType m_eGuildRecruitType;
	protected byte m_btGuildRecruitLevel;
	protected string m_strDescription;
	protected int m_iRefreshTime;

	// 길드스킬
	protected TM_GuildSkill[] m_vSKILLs;

	////////////////////////////////////////////////////////////////
	// 상수
	public const int iTargetTerritoryCount = 2;

	/// <summary>
	/// Each key must match the server's JSON field name exactly, including inner spaces such as
	/// "Recruit Type" and letter case; a mismatch is not reported here and simply yields whatever
	/// the getter returns for an absent key.
	/// </summary>
	private const string m_strNameKEY = "Name";
	private const string m_strTypeKEY = "Type";
	private const string m_strHONORKEY = "Honor";
	private const string m_strSPKEY = "SkillPoint";
	private const string m_strSymbolKEY = "Symbol";
	private const string m_strRecruitRegionKEY = "Region";
	private const string m_strRecruitTypeKEY = "Recruit Type";
	private const string m_strRecruitLevelKEY = "Recruit Level";
	private const string m_strDescriptionKEY = "Description";
	private const string m_strUpdateTimeKEY = "Update Time";
	private const string m_strCreateTimeKEY = "Create Time";
	/// <summary>
	/// Used as a prefix only: ParseTargetTerritory appends "1" and "2" to form the keys "Terri1"
	/// and "Terri2".
	/// </summary>
	private const string m_strTargetTerriKEY = "Terri";

	////////////////////////////////////////////////////////////////
	// 변수
	protected string m_strGuildName = string.Empty;
	/// <summary>
	/// Both dates start at DateTime.MaxValue and keep it until FromJSON runs. A guild that was
	/// never loaded therefore sorts after any real date in comparisons.
	/// </summary>
	protected DateTime m_dtUpdate = DateTime.MaxValue;
	protected DateTime m_dtCreate = DateTime.MaxValue;

	//1, 2쟁취영토
	protected int[] m_iTargetTerritory = new int[iTargetTerritoryCount];

	////////////////////////////////////////////////////////////////
	// Get/Set
	public string		a_strGuildName { get{return m_strGuildName;} }
	public TM_GuildType		a_eGuildType { get{return m_eGuildType;} }
	public int		a_iHonor { get{return m_iHonor;} }
	public byte		a_btSkillPoint { get{return m_btSkillPoint;} set{m_btSkillPoint=value;} }
	public int		a_iSymbolID { get{return m_iSymbolID;} }
	public int		a_iGuildRecruitRegion { get{return m_iGuildRecruitRegion;} set{m_iGuildRecruitRegion=value;} }
	public TM_GuildRecruitType	a_eGuildRecruitType { get{return m_eGuildRecruitType;} set{m_eGuildRecruitType=value;} }
	public byte		a_btGuildRecruitLevel { get{return m_btGuildRecruitLevel;} set{m_btGuildRecruitLevel=value;} }
	public string		a_strDescription { get{return m_strDescription;} set{m_strDescription=value;} }
	public DateTime		a_dtUpdate { get{return m_dtUpdate;} }
	public DateTime		a_dtCreate { get{return m_dtCreate;} }
	public int		a_iRefreshTime { get{return m_iRefreshTime;} }
	/// <summary>
	/// Returns the array itself rather than a copy, so a caller writing an element changes this
	/// guild's stored territories.
	/// </summary>
	public int[] a_iTargetTerritory { get { return m_iTargetTerritory; } }

	/// <summary>
	/// Filled by the caller, not by FromJSON. It may be null until assigned.
	/// </summary>
	public TM_GuildSkill[]		a_vSKILLs { get{return m_vSKILLs;} set{m_vSKILLs=value;} }

	/// <summary>
	/// A null node returns at once and leaves every earlier value, including the name and the
	/// target territories, untouched. Type, honor, skill point and the recruit fields pass an
	/// explicit default of 0, while symbol and region use the getter overload without one. The
	/// target territories are parsed last through the same node.
	/// </summary>
	public virtual void FromJSON( JSONNode vDATA )
	{
		if( vDATA == null ) return;

		m_strGuildName = TM_JSONCtrl.Get(vDATA, m_strNameKEY);
		// The byte is cast straight to the enum. An unknown server value still becomes an enum
		// value, with no error and no matching named member.
		m_eGuildType			=(TM_GuildType)TM_JSONCtrl.GetBYTE(vDATA, m_strTypeKEY, 0);
		m_iHonor				= TM_JSONCtrl.GetINT(vDATA, m_strHONORKEY, 0);
		m_btSkillPoint			= TM_JSONCtrl.GetBYTE(vDATA, m_strSPKEY, 0);
		m_iSymbolID				= TM_JSONCtrl.GetINT(vDATA, m_strSymbolKEY );
		m_iGuildRecruitRegion	= TM_JSONCtrl.GetINT(vDATA, m_strRecruitRegionKEY );
		m_eGuildRecruitType		= (TM_GuildRecruitType)TM_JSONCtrl.GetBYTE(vDATA, m_strRecruitTypeKEY, 0);
		m_btGuildRecruitLevel	= TM_JSONCtrl.GetBYTE(vDATA, m_strRecruitLevelKEY, 0);
		m_strDescription		= TM_JSONCtrl.Get(vDATA, m_strDescriptionKEY);
		m_dtUpdate				= TM_JSONCtrl.GetDateTime(vDATA, m_strUpdateTimeKEY, true);
		m_dtCreate				= TM_JSONCtrl.GetDateTime(vDATA, m_strCreateTimeKEY, true);

		ParseTargetTerritory( vDATA );
	}

	/// <summary>
	/// Public so a caller can refresh only the two target territories from a node that carries just
	/// those keys. It has its own null guard because it can be called outside FromJSON.
	/// </summary>
	public void ParseTargetTerritory( JSONNode vDATA )
	{
		if( vDATA == null ) return;

		// Writes slots 0 and 1 by fixed index, so this reader and iTargetTerritoryCount must
		// change together. A missing key stores 0; for example, a node holding only Terri1 = 7
		// leaves the array as {7, 0}.
		m_iTargetTerritory[0] = TM_JSONCtrl.GetINT(vDATA, m_strTargetTerriKEY + "1", 0 );
		m_iTargetTerritory[1] = TM_JSONCtrl.GetINT(vDATA, m_strTargetTerriKEY + "2", 0 );
	}
}

/// <summary>
/// Identity fields shared by guild list, ranking and territory-ranking entries. Derived classes
/// extend FromJSON and call this version for the four common keys.
/// </summary>
[Serializable()]
public class TM_GuildListBase
{
	private int m_iGuildNo;
	private int m_iGuildHonor;

	////////////////////////////////////////////////////////////////
	// 상수
	private const string m_strGuildNoKEY	="Guild No";
	private const string m_strSymbolKEY		="Symbol";
	private const string m_strGuildHonorKEY	="Honor";
	private const string m_strGuildNameKEY	="Name";

	////////////////////////////////////////////////////////////////
	// 로컬데이터
	private int m_iSymbolID = -1;
	private string m_strGuildName = string.Empty;


	////////////////////////////////////////////////////////////////
	// Get/Set
	public int a_iGuildNo		{get{return m_iGuildNo;}set{m_iGuildNo = value;}}
	public int a_iSymbolID		{get{return m_iSymbolID;}set{m_iSymbolID = value;}}
	public int a_iGuildHonor	{get{return m_iGuildHonor;}set{m_iGuildHonor = value;}}
	public string a_strGuildName{get{return m_strGuildName;}set{m_strGuildName = value;}}

	/// <summary>
	/// Reads guild number, symbol, honor and name with no key defaults. Overrides call this first
	/// and then add their own fields from the same node.
	/// </summary>
	public virtual void FromJSON( JSONNode vDATA )
	{
		m_iGuildNo		= TM_JSONCtrl.GetINT( vDATA, m_strGuildNoKEY );
		m_iSymbolID		= TM_JSONCtrl.GetINT( vDATA, m_strSymbolKEY );
		m_iGuildHonor	= TM_JSONCtrl.GetINT( vDATA, m_strGuildHonorKEY );
		m_strGuildName	= TM_JSONCtrl.Get( vDATA, m_strGuildNameKEY );
	}
}

/// <summary>
/// A guild as shown in a list. Besides the base identity, it carries the type, recruit settings,
/// description, dates and member count.
/// </summary>
[Serializable()]
public class TM_GuildListDATA : TM_GuildListBase
{
    ////////////////////////////////////////////////////////////////
    // 메시지
	// 길드관련 메시지중 리스트로 확인되는 대한 길드 데이터
	protected TM_GuildType m_eGuildType;

	protected int m_iGuildRecruitRegion;
	protected TM_GuildRecruitType m_eGuildRecruitType;
	protected byte m_btGuildRecruitLevel;
	protected string m_strDescription;
	protected int m_iMemberCount;

	/// <summary>
	/// Public and not touched by FromJSON; whoever builds the list sets it to choose how the entry
	/// is shown.
	/// </summary>
	public TM_GuildListItemType m_eGuildListItemType;

    ////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strTypeKEY				="Type";
	private const string m_strRecruitRegionKEY		="Region";
	private const string m_strRecruitTypeKEY		="Recruit Type";
	private const string m_strRecruitLevelKEY		="Recruit Level";
	private const string m_strDescriptionKEY		="Description";
	private const string m_strUpdateTimeKEY			="Update Time";
	private const string m_strCreateTimeKEY			="Create Time";
	private const string m_strMemberCountKEY		="Member Count";

    ////////////////////////////////////////////////////////////////
    // 로컬 데이터
	protected DateTime m_dtUpdate = DateTime.MaxValue;
	protected DateTime m_dtCreate = DateTime.MaxValue;


    ////////////////////////////////////////////////////////////////
    // Get/Set
	public int a_iMemberCount {get{return m_iMemberCount;} }
	public TM_GuildType a_eGuildType {get{return m_eGuildType;} }
	public int		a_iGuildRecruitRegion {get{return m_iGuildRecruitRegion;} }
	public TM_GuildRecruitType	a_eGuildRecruitType {get{return m_eGuildRecruitType;} }
	public byte		a_btGuildRecruitLevel {get{return m_btGuildRecruitLevel;} }
	public string	a_strDescription {get{return m_strDescription;} }
	public DateTime	a_dtUpdate {get{return m_dtUpdate;} }
	public DateTime	a_dtCreate {get{return m_dtCreate;} }

    ////////////////////////////////////////////////////////////////
    // Operator
	public override void FromJSON( JSONNode vDATA )
	{
		// Runs first so the shared identity fields are in place before the list-specific ones
		// below.
		base.FromJSON( vDATA );

		// These getters are called without the explicit 0 defaults that TM_Guild.FromJSON passes
		// for the same keys.
		m_eGuildType = (TM_GuildType)TM_JSONCtrl.GetBYTE( vDATA, m_strTypeKEY );
		m_iGuildRecruitRegion	= TM_JSONCtrl.GetINT( vDATA, m_strRecruitRegionKEY );
		m_eGuildRecruitType		= (TM_GuildRecruitType)TM_JSONCtrl.GetBYTE( vDATA, m_strRecruitTypeKEY );
		m_btGuildRecruitLevel	= TM_JSONCtrl.GetBYTE( vDATA, m_strRecruitLevelKEY );
		m_strDescription		= TM_JSONCtrl.Get( vDATA, m_strDescriptionKEY );
		// Same keys and flag as in TM_Guild, so both classes read update and create times the same
		// way.
		m_dtUpdate				= TM_JSONCtrl.GetDateTime( vDATA, m_strUpdateTimeKEY, true );
		m_dtCreate				= TM_JSONCtrl.GetDateTime( vDATA, m_strCreateTimeKEY, true );

		// The member count is read last. It comes from "Member Count", a key TM_Guild does not
		// read.
		m_iMemberCount	= TM_JSONCtrl.GetINT( vDATA, m_strMemberCountKEY );
	}
}

//-- 유저가 속한 길드 정보
[Serializable()]
public class TM_GuildPersonalInfomation
{
	////////////////////////////////////////////////////////////////
    // 메시지
	protected int m_iGuildNo;
	/// <summary>
	/// Position is settable from outside, so the client can change the player's rank locally
	/// without a new server message.
	/// </summary>
	protected TM_GuildMemberPositionType m_ePosition;
	protected int m_iDeletedSecond;
	protected int m_iStateUpdateTime;

	////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strGuildNOKEY		="GuildNo";
	private const string m_strMyGradeKEY		="My Grade";
	private const string m_strDeletedSecondKEY	="My DeletedSecond";
	private const string m_strWarStateKEY		="NowBattle";
	private const string m_strStateUpdateTimeKEY="NextSecond";
    ////////////////////////////////////////////////////////////////
    // 함수

    public TM_GuildPersonalInfomation()
    {
    }

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public TM_GuildMemberPositionType	a_ePosition{get{return m_ePosition;} set{m_ePosition=value;}}
	public int		a_iGuildNo{get{return m_iGuildNo;}}
	public int		a_iDeletedSecond { get{return m_iDeletedSecond;}}
	public int		a_iStateUpdateTime {get{return m_iStateUpdateTime;}}

	public virtual void FromJSON( JSONNode vDATA )
	{
		// A null node leaves the previous guild number, position and deleted-second value
		// unchanged.
		if( vDATA == null ) return;

		// Three fields are read: guild number, position from "My Grade", and deleted seconds.
		m_iGuildNo	= TM_JSONCtrl.GetINT( vDATA, m_strGuildNOKEY );
		m_ePosition	= (TM_GuildMemberPositionType)TM_JSONCtrl.GetBYTE( vDATA, m_strMyGradeKEY );
		m_iDeletedSecond		= TM_JSONCtrl.GetINT( vDATA, m_strDeletedSecondKEY );
	}
}

/// <summary>
/// One guild member as listed by the server. Experience and class are not in this JSON; they come
/// from a TM_GuildCharInfo attached through a_vCharInfo.
/// </summary>
[Serializable]
public class TM_GuildMember
{
	////////////////////////////////////////////////////////////////
    // 멤버
    protected long m_lMemberID;
    protected string m_strMemberName;
    protected TM_GuildMemberPositionType m_eMemeberPosition; //계급
    protected int m_iHonor;
    protected byte m_btGameDB;
    protected int m_iLoginTime;
    protected int m_iJoinTime;

    /// <summary>
    /// Stays null until a caller assigns it. The exp and class getters fall back to zero while it
    /// is missing.
    /// </summary>
    protected TM_GuildCharInfo m_vCharInfo;

	////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strMemberIDKEY	="Member ID";
	private const string m_strMemberNameKEY	="Name";
	private const string m_strGradeKEY		="Grade";
	private const string m_strHonorKEY		="Honor";
	private const string m_strGameDBKEY		="Game DB";
	private const string m_strLoginTimeKEY	="Login Date";
	private const string m_strJoinTimeKEY	="Join Date";

	public TM_GuildMember() {}

	////////////////////////////////////////////////////////////////
    // Get/Set
	public long		a_lMemberID { get{return m_lMemberID;} set{m_lMemberID = value;} }
	public string	a_strMemberName { get{return m_strMemberName;} set{m_strMemberName = value;} }
	public TM_GuildMemberPositionType		a_eMemberPosition { get{return m_eMemeberPosition;} set{m_eMemeberPosition = value;} }
	public int		a_iHonor { get{return m_iHonor;} set{m_iHonor = value;} }
	public byte		a_btGameDB { get{return m_btGameDB;} set{m_btGameDB = value;} }
	public int		a_iLoginTime { get{return m_iLoginTime;} set{m_iLoginTime = value;} }
	public int		a_iJoinTime { get{return m_iJoinTime;} set{m_iJoinTime = value;} }
	/// <summary>
	/// Returns 0 while no character info is attached, so a zero value can mean either no data yet
	/// or a real zero.
	/// </summary>
	public long		a_lExp { get{return m_vCharInfo == null ? 0 : m_vCharInfo.a_lExp;} }
	/// <summary>
	/// Without character info, 0 is cast to TM_ClassType, giving the enum's zero value.
	/// </summary>
	public TM_ClassType a_eClassID { get{return m_vCharInfo == null ? 0 : m_vCharInfo.a_eClassType;} }

	/// <summary>
	/// Set-only. Readers reach the attached object only through a_lExp and a_eClassID.
	/// </summary>
	public TM_GuildCharInfo a_vCharInfo { set{m_vCharInfo = value;} }


    ////////////////////////////////////////////////////////////////
    // Operator

	public virtual void FromJSON( JSONNode vDATA )
	{
		// A null node returns and leaves earlier values. The attached character info is never
		// cleared by this method.
		if( vDATA == null ) return;

		m_lMemberID		= TM_JSONCtrl.GetLONG( vDATA, m_strMemberIDKEY );
		m_strMemberName	= TM_JSONCtrl.Get( vDATA, m_strMemberNameKEY );
		// The member's rank is stored under the server key "Grade" and cast from a byte.
		m_eMemeberPosition		= (TM_GuildMemberPositionType)TM_JSONCtrl.GetBYTE( vDATA, m_strGradeKEY );
		m_iHonor		= TM_JSONCtrl.GetINT( vDATA, m_strHonorKEY );
		m_btGameDB		= TM_JSONCtrl.GetBYTE( vDATA, m_strGameDBKEY );
		m_iLoginTime	= TM_JSONCtrl.GetINT( vDATA, m_strLoginTimeKEY );
		m_iJoinTime		= TM_JSONCtrl.GetINT( vDATA, m_strJoinTimeKEY );
	}
}

/// <summary>
/// A guild skill's kind and level for a guild number. The level can come straight from the server
/// or be recomputed from honor by CalcSkillLevel.
/// </summary>
[Serializable()]
public class TM_GuildSkill
{
    ////////////////////////////////////////////////////////////////
    // 메시지
	protected TM_GuildSkillKind	m_eSkillKind;
	protected byte m_btLevel;
	protected int m_iGuildNo;

    ////////////////////////////////////////////////////////////////
	// 상수
	private const string m_strGuildNoKEY		= "GuildID";
	private const string m_strSKillIDKEY		= "SkillID";
	private const string m_strSKillLevelKEY		= "Level";

    ////////////////////////////////////////////////////////////////
    // 함수
    public TM_GuildSkill()
	{
	}

	////////////////////////////////////////////////////////////////
	// Operator

	public void CalcSkillLevel(int iHonor)
	{
		// Looks the skill kind up in the chart data. The chart must already hold an entry for
		// m_eSkillKind before this runs, so call it after FromJSON and after chart data has been
		// loaded.
		TM_GuildSkillType skillType = TM_GuildChartDataMgr.m_dicGuildSkillDATA[m_eSkillKind].a_eSkillType;
		// Only Automatic skills are recalculated. Every other skill type keeps the level last read
		// from JSON or set through a_btLevel.
		switch(skillType)
		{
			case TM_GuildSkillType.Automatic:
				{
					// The grade from GetGrade is narrowed to a byte, so a grade above 255 keeps
					// only its low eight bits; a grade of 3 is stored as level 3.
					m_btLevel = (byte)TM_GuildChartDataMgr.GetGrade(iHonor);
				}
				break;
		}
	}

	public virtual void FromJSON( JSONNode vDATA )	
	{
		if(null == vDATA)	return;

		m_iGuildNo			= TM_JSONCtrl.GetINT( vDATA, m_strGuildNoKEY );
		// The skill ID is read as an int and cast to the skill-kind enum; the level, by contrast,
		// is read as a byte.
		m_eSkillKind			= (TM_GuildSkillKind)TM_JSONCtrl.GetINT( vDATA, m_strSKillIDKEY );
		m_btLevel			= TM_JSONCtrl.GetBYTE( vDATA, m_strSKillLevelKEY );
	}

	////////////////////////////////////////////////////////////////
    // Get/Set
	public int		a_iGuildNo{get{return m_iGuildNo;}}
	public TM_GuildSkillKind	a_eSkillKind{get{return m_eSkillKind;}}
	public byte		a_btLevel{get{return m_btLevel;} set{m_btLevel = value;}}
}

/// <summary>
/// Character data matched to a member by member ID and attached to TM_GuildMember or
/// TM_GuildTerriRankMemberData to supply their exp and class.
/// </summary>
[Serializable()]
public class TM_GuildCharInfo
{
	////////////////////////////////////////////////////////////////
    // 멤버
	protected long m_lMemberID;
	protected long m_lExp;
	protected TM_ClassType m_eClassType;

	////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strMemberIDKEY =		"Member ID";
	private const string m_strExpKEY =		"Exp";
	private const string m_strClassIDKEY =	"Class ID";

	////////////////////////////////////////////////////////////////
    // 함수
	public TM_GuildCharInfo() {}

	////////////////////////////////////////////////////////////////
    // Get/Set
	public long		a_lMemberID { get{return m_lMemberID;} set{m_lMemberID = value;} }
	public long		a_lExp { get{return m_lExp;} set{m_lExp = value;} }
	public TM_ClassType a_eClassType { get{return m_eClassType;} set{m_eClassType = value;} }

    ////////////////////////////////////////////////////////////////
    // Operator

	public virtual void FromJSON( JSONNode vDATA )
	{
		if( vDATA == null ) return;

		m_lMemberID		= TM_JSONCtrl.GetLONG( vDATA, m_strMemberIDKEY );
		m_lExp			= TM_JSONCtrl.GetLONG( vDATA, m_strExpKEY );
		// Writes through the a_eClassType setter rather than the field; the effect is the same
		// because the setter only stores the value.
		a_eClassType	= (TM_ClassType)TM_JSONCtrl.GetBYTE( vDATA, m_strClassIDKEY );
	}
}

/// <summary>
/// A guild ranking entry. It adds rank, recruit type and level, and member count to the base
/// identity.
/// </summary>
[Serializable()]
public class TM_GuildRankingDATA : TM_GuildListBase
{
    ////////////////////////////////////////////////////////////////
    // 메시지
	protected int m_iRank;
	// server 데이터. local 에서는 사용하지않음
	byte m_btRecruitType;
	int m_iRecruitLevel;

	int m_iMemberCount;	//현재 맴버 수

    ////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strRankIDKEY				= "Rank";
	private const string m_strGuildRecruitTypeKEY		= "Recruit Type";
	private const string m_strGuildRecruitLevelKEY		= "Recruit Level";

	private const string m_strMemberCountKEY		= "Member Count";

    ////////////////////////////////////////////////////////////////
    // 함수
    public TM_GuildRankingDATA()
    {
    }

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public int	a_iRank {get{return m_iRank;} set{m_iRank=value;}}
	public byte	a_btRecruitType {get{return m_btRecruitType;} set{m_btRecruitType=value;}}
	public int	a_iRecruitLevel {get{return m_iRecruitLevel;} set{m_iRecruitLevel=value;}}
	public int	a_iMemberCount {get{return m_iMemberCount;} set{m_iMemberCount=value;}}

    ////////////////////////////////////////////////////////////////
    // Operator

	public override void FromJSON( JSONNode vDATA )
	{
		// Checked before the base call, so a null node changes neither base nor derived fields.
		if(null == vDATA)	return;

		base.FromJSON (vDATA);

		m_iRank						= TM_JSONCtrl.GetINT( vDATA, m_strRankIDKEY );
		m_btRecruitType				= TM_JSONCtrl.GetBYTE( vDATA, m_strGuildRecruitTypeKEY );
		// The recruit level is read as an int here, while TM_GuildListDATA reads the same "Recruit
		// Level" key as a byte.
		m_iRecruitLevel				= TM_JSONCtrl.GetINT( vDATA, m_strGuildRecruitLevelKEY );
		m_iMemberCount				= TM_JSONCtrl.GetINT( vDATA, m_strMemberCountKEY );
	}

}

/// <summary>
/// A player entry with ID, name, game DB and login time from JSON. Exp and class are settable
/// because FromJSON does not read them.
/// </summary>
[Serializable()]
public class TM_GuildUserDATA
{
	////////////////////////////////////////////////////////////////
    // 멤버
	protected long m_lUserNo;
	protected string m_strUserName = string.Empty;
	protected byte m_btGameDB;
	protected int m_iLoginTime;

	protected long m_lExp;
	protected TM_ClassType m_eClassType;

	////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strUserNoKEY			="User ID";
	private const string m_strUserNameKEY		="User Name";
	private const string m_strGameDBKEY			="Game DB";
	private const string m_strLoginTimeKEY		="Login Date";

    ////////////////////////////////////////////////////////////////
    // 함수
    public TM_GuildUserDATA()
    {
    }

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public long		a_lUserNo {get{return m_lUserNo;} }
	public string	a_strUserName {get{return m_strUserName;} }
	public byte		a_btGameDB {get{return m_btGameDB;} }
	public int		a_iLoginTime {get{return m_iLoginTime;} }
	public long		a_lExp {get{return m_lExp;} set{m_lExp=value;}}
	public TM_ClassType a_eClassType {get{return m_eClassType;} set{m_eClassType=value;}}

    ////////////////////////////////////////////////////////////////
    // Operator

	public virtual void FromJSON( JSONNode vDATA )
	{
		// Only four keys are read. Any exp or class set earlier survives a later FromJSON call.
		m_lUserNo		= TM_JSONCtrl.GetLONG( vDATA, m_strUserNoKEY );
		m_strUserName	= TM_JSONCtrl.Get( vDATA, m_strUserNameKEY );
		m_btGameDB		= TM_JSONCtrl.GetBYTE( vDATA, m_strGameDBKEY );
		m_iLoginTime	= TM_JSONCtrl.GetINT( vDATA, m_strLoginTimeKEY );
	}
}

/// <summary>
/// Which guild holds a territory and with how many points. It uses its own keys ("GuildNo",
/// "GuildName", "GuildSymbol"), not the spaced ones of TM_GuildListBase, which is why it does not
/// derive from that class.
/// </summary>
[Serializable()]
public class TM_GuildTerritoryOccupyDATA
{
	////////////////////////////////////////////////////////////////
    // 멤버
	protected byte m_btTerritoryID;

	protected int m_iGuildNo;
	protected string m_strGuildName = string.Empty;
	protected int m_iSymbol;
	protected int m_iTerriPoint;	//영토포인트


    ////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strTerritoryIDKEY	="Territory";
	private const string m_strGuildNoKEY		="GuildNo";

	private const string m_strGuildNameKEY		="GuildName";
	private const string m_strGuildSymbolKEY	="GuildSymbol";
	private const string m_strTerriPointKEY		="Point";


    ////////////////////////////////////////////////////////////////
    // 함수
    public TM_GuildTerritoryOccupyDATA()
    {
    }

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public byte		a_btTerritoryID {get{return m_btTerritoryID;} set{m_btTerritoryID=value;}}

	public int		a_iGuildNo {get{return m_iGuildNo;} }
	public string	a_strGuildName {get{return m_strGuildName;} }
	public int		a_iSymbol {get{return m_iSymbol;} }
	public int		a_iTerriPoint {get{return m_iTerriPoint;} }

    ////////////////////////////////////////////////////////////////
    // Operator

	public void FromJSON( JSONNode vDATA )
	{
		// The territory ID is read as a byte, so IDs fit in 0 to 255. The ID is also settable for
		// entries built locally.
		m_btTerritoryID		= TM_JSONCtrl.GetBYTE( vDATA, m_strTerritoryIDKEY );

		m_iGuildNo			= TM_JSONCtrl.GetINT( vDATA, m_strGuildNoKEY );
		m_strGuildName		= TM_JSONCtrl.Get( vDATA, m_strGuildNameKEY );
		m_iSymbol		= TM_JSONCtrl.GetINT( vDATA, m_strGuildSymbolKEY );
		m_iTerriPoint		= TM_JSONCtrl.GetINT( vDATA, m_strTerriPointKEY );
	}

}

/// <summary>
/// A guild's place in the territory ranking. It adds rank and territory points to the base
/// identity.
/// </summary>
[Serializable()]
public class TM_GuildTerritoryRankingDATA : TM_GuildListBase
{
	protected int m_iRank;
	protected int m_iTerriPoint;

	////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strRankIDKEY				= "Rank";
	private const string m_strPointKEY		="Point";

    ////////////////////////////////////////////////////////////////
    // 함수
    public TM_GuildTerritoryRankingDATA()
    {
    }

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public int	a_iRank {get{return m_iRank;} }
	public int	a_iTerriPoint {get{return m_iTerriPoint;} }

    ////////////////////////////////////////////////////////////////
    // Operator

	public override void FromJSON( JSONNode vDATA )
	{
		// Guarding before the base call keeps a null node from touching any field.
		if(null == vDATA)	return;

		base.FromJSON(vDATA);

		m_iRank				= TM_JSONCtrl.GetINT( vDATA, m_strRankIDKEY );
		// Territory points come from "Point", the same key name TM_GuildTerritoryOccupyDATA uses.
		m_iTerriPoint		= TM_JSONCtrl.GetINT( vDATA, m_strPointKEY );
	}
}

/// <summary>
/// A member's line in a territory ranking. Like TM_GuildMember, its exp and class come from
/// separately attached character info.
/// </summary>
[Serializable()]
public class TM_GuildTerriRankMemberData
{

    ////////////////////////////////////////////////////////////////
    // 멤버
	protected int m_iRank;
	protected long m_lAccNo;

	protected string m_strNickName = string.Empty;
	protected byte m_btGameDB;
	protected int m_iTerriPoint;
	protected int m_iLoginTime;
	protected int m_iHonor;
	protected TM_GuildMemberPositionType	m_ePosition;

	protected TM_GuildCharInfo m_vCharInfo;

	private const string m_strRankKEY				="Rank";
	private const string m_strAccNokKEY				="AccNo";
	private const string m_strNickNameKEY			="Name";
	private const string m_strGameDBKEY				="Game DB";
	private const string m_strTerriPointKEY			="Point";
	private const string m_strLoginTimeKEY			="Login Date";
	private const string m_strPositionKEY			="Grade";
	private const string m_strHonorKEY				="Honor";

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public int		a_iRank {get{return m_iRank;} }
	public long		a_lAccNo {get{return m_lAccNo;} }
	public string	a_strNickName {get{return m_strNickName;} }
	public byte		a_btGameDB {get{return m_btGameDB;} }
	public int		a_iTerriPoint {get{return m_iTerriPoint;} }
	public int		a_iLoginTime {get{return m_iLoginTime;} }
	public int		a_iHonor {get{return m_iHonor;} }
	public TM_GuildMemberPositionType	a_eMemberPosition {get{return m_ePosition;} }

	/// <summary>
	/// Both getters return zero values until a_vCharInfo has been assigned.
	/// </summary>
	public long		a_lExp { get{return m_vCharInfo == null ? 0 : m_vCharInfo.a_lExp;} }
	public TM_ClassType a_eClassID { get{return m_vCharInfo == null ? 0 : m_vCharInfo.a_eClassType;} }

	public TM_GuildCharInfo a_vCharInfo { set{m_vCharInfo = value;} }

	public virtual void FromJSON( JSONNode vDATA )
	{
		// The account number comes from "AccNo" and the nickname from "Name". The attached
		// character info is left unchanged.
		m_iRank				= TM_JSONCtrl.GetINT( vDATA, m_strRankKEY );
		m_lAccNo 			= TM_JSONCtrl.GetLONG( vDATA, m_strAccNokKEY );
		m_strNickName		= TM_JSONCtrl.Get( vDATA, m_strNickNameKEY );
		m_btGameDB			= TM_JSONCtrl.GetBYTE( vDATA, m_strGameDBKEY );
		m_iTerriPoint		= TM_JSONCtrl.GetINT( vDATA, m_strTerriPointKEY );
		m_iLoginTime		= TM_JSONCtrl.GetINT( vDATA, m_strLoginTimeKEY );
		m_iHonor			= TM_JSONCtrl.GetINT( vDATA, m_strHonorKEY );
		m_ePosition			= (TM_GuildMemberPositionType)TM_JSONCtrl.GetBYTE( vDATA, m_strPositionKEY );
	}

}

/// <summary>
/// One guild's result in a territory plunder.
/// </summary>
[Serializable()]
public class TM_GuildTerriPlunderResultData
{
	protected int m_iGuildNo;
	protected string m_strGuildName = string.Empty;
	protected int m_iSymbolID;

	/// <summary>
	/// The result starts at the Count member until FromJSON stores the server's value.
	/// </summary>
	protected TM_GuildTerriPlunderResultType m_eResult = TM_GuildTerriPlunderResultType.Count;
	protected int m_iPoint;

	// 쟁취영토 OR 빼앗긴영토
	public TM_GuildTerriPlunderType m_eType = TM_GuildTerriPlunderType.Count;

	////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strGuildNoKEY	="GuildNo";
	private const string m_strGuildNameKEY	="GuildName";
	private const string m_strSymbolKEY		="GuildSymbol";
	private const string m_strResultKEY		="Result";
	private const string m_strPointKEY		="Point";

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public int			a_iGuildNo {get{return m_iGuildNo;} }
	public string		a_strGuildName {get{return m_strGuildName;} }
	public int			a_iSymbolID {get{return m_iSymbolID;} }
	public TM_GuildTerriPlunderResultType	a_eResult {get{return m_eResult;} }
	public int			a_iPoint {get{return m_iPoint;} }

	/// <summary>
	/// Fills guild, symbol, result and point. The public m_eType is not read here and keeps its
	/// Count default until the caller sets it.
	/// </summary>
	public virtual void FromJSON( JSONNode vDATA )
	{
		m_iGuildNo			= TM_JSONCtrl.GetINT( vDATA, m_strGuildNoKEY );
		m_strGuildName			= TM_JSONCtrl.Get( vDATA, m_strGuildNameKEY );
		m_iSymbolID				= TM_JSONCtrl.GetINT( vDATA, m_strSymbolKEY );
		m_eResult				= (TM_GuildTerriPlunderResultType)TM_JSONCtrl.GetBYTE( vDATA, m_strResultKEY );
		m_iPoint			= TM_JSONCtrl.GetINT( vDATA, m_strPointKEY );
	}
}

/// <summary>
/// A guild notice post. Text fields arrive URL-escaped and are decoded while parsing.
/// </summary>
[Serializable()]
public class TM_GuildNotice
{
	////////////////////////////////////////////////////////////////
    // 멤버
	protected string m_strWriterName;
	protected long m_lAccNo;	//작성자 전역유저번호
	protected int m_iSeqNo;
	protected string m_strBody;
	protected string m_strTitle;
	protected int m_iWriteSecond;	//작성날짜
	/// <summary>
	/// Starts as Normal but is overwritten from "Type" whenever a non-null node is parsed.
	/// </summary>
	protected TM_GuildNoticeType m_eType = TM_GuildNoticeType.Normal;

    ////////////////////////////////////////////////////////////////
    // 상수
	private const string m_strSeqNoKEY  	="SeqNo";
	private const string m_strAccNoKEY		="AccountNo";
	private const string m_strWriterNameKEY	="NickName";
	private const string m_strNoticeTypeKEY	="Type";
	private const string m_strTitleKEY		="Title";
	private const string m_strNoticeKEY			="Text";
	private const string m_strWriteTimeKEY	="Second";

	public TM_GuildNotice() {}

    ////////////////////////////////////////////////////////////////
    // Get/Set
	public string	a_strBody { get{return m_strBody;} set{m_strBody=value;} }
	public string	a_strTitle { get{return m_strTitle;} set{m_strTitle=value;} }
	public string	a_strWriterName { get{return m_strWriterName;} set{m_strWriterName=value;} }
	public long		a_lAccNo { get{return m_lAccNo;} set{m_lAccNo=value;} }
	public int		a_iSeqNo { get{return m_iSeqNo;} set{m_iSeqNo=value;} }
	public int		a_iWriteSecond { get{return m_iWriteSecond;} set{m_iWriteSecond=value;} }
	public TM_GuildNoticeType	a_eType { get{return m_eType;} set{m_eType=value;} }

    ////////////////////////////////////////////////////////////////
    // 함수

	public virtual void FromJSON( JSONNode vDATA )
	{
		// A null node keeps the previous notice content.
		if( vDATA == null ) return;

		m_iSeqNo		= TM_JSONCtrl.GetINT( vDATA, m_strSeqNoKEY );
		m_lAccNo		= TM_JSONCtrl.GetLONG( vDATA, m_strAccNoKEY );
		// The writer name is URL-decoded but not newline-converted, unlike the title and body.
		m_strWriterName	= WWW.UnEscapeURL(TM_JSONCtrl.Get( vDATA, m_strWriterNameKEY ));
		m_eType			= (TM_GuildNoticeType)TM_JSONCtrl.GetBYTE( vDATA, m_strNoticeTypeKEY );
		// Decoding happens before the replace, so both a literal backslash-n and an escaped "%5Cn"
		// become a real line break. For example "Hi%20all\\nBye" ends as "Hi all", then a newline,
		// then "Bye".
		m_strTitle		= WWW.UnEscapeURL(TM_JSONCtrl.Get( vDATA, m_strTitleKEY )).Replace( "\\n", "\n" );
		m_strBody		= WWW.UnEscapeURL(TM_JSONCtrl.Get( vDATA, m_strNoticeKEY )).Replace( "\\n", "\n" );
		m_iWriteSecond	= TM_JSONCtrl.GetINT( vDATA, m_strWriteTimeKEY );
	}
}
