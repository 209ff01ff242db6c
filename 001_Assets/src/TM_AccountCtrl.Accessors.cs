using UnityEngine;
using System.Collections.Generic;

#if ! UNITY_EDITOR
#if UNITY_IOS
using UnityEngine.iOS;
#endif
#endif

public partial class TM_AccountCtrl : TM_SimpleComp
{
    protected enum STEP
    {
        API_LOGIN,
        API_LOAD_NICKNAME,
        API_SAVE_NICKNAME,
        API_LOAD_ACCOUNT,
        API_CHANGE_DEVICE,
        API_LOAD_DATA,
        API_BEGIN_SAVE,
        API_STEAL_DEVICE_FOR_BS,
        API_SAVE_ACCOUNT,
        API_SAVE_RESOURCEs,
        API_SAVE_CHARs,
        API_SAVE_ITEMs,
        API_SAVE_STAGEs,
        API_SAVE_SKILLs,
        API_COMMIT_SAVE,
        API_COMMIT_UPDATE_MISSION,
        API_STEAL_DEVICE_FOR_CS,
        API_RELOAD_DATA,
        API_BEGIN_UPDATE,
        API_STEAL_DEVICE_FOR_BU,
        API_ITEM_GROW,
        API_ITEM_MIX,
        API_ITEM_ADVANCE,
        API_ITEM_TRANS,
        API_ITEM_REINFORCE,
        API_ITEM_SELL,
        API_ITEM_EQUIP,
        API_MISSIONS_UPDATE,
        API_MISSION_GETREWARD,
        API_SKILL_EQUIP,
        API_SKILL_LEARN,
        API_SKILL_STATUP,
        API_LOAD_SHOP,
        API_SHOP_PURCHASE,
        API_CHARACTER_SELECT,
        API_STAGE_START,
        API_STAGE_RESULT,

        API_PVE_STAGE_START,
        API_PVE_STAGE_RESULT,

        API_STAGE_RESULT_ITEM,
        API_STAGE_RESULT_ITEM_COMMIT,
        API_LOAD_FRIEND_GAME,
        API_LOAD_FRIEND_INVITE,
        API_FRIENDINVITE_GAME,
        API_FRIEND,
        API_FRIENDFIND,
        API_FRIENDCHARLIST,
        API_FRIENDDETAILINFO,
        API_FRIENDRAID,
        API_INVEN_LEVELUP,
        API_ARENA_LOAD_CHARBASE,
        API_ARENA_LOAD_CHARPOWERINFO,
        API_1VS1ARENA_INFO,
        API_1VS1ARENA_CHECK_FEE,
        API_1VS1ARENA_START_PAYMENT,
        API_1VS1ARENA_WAITING,
        API_1VS1ARENA_BOT,
        API_1VS1ARENA_CANCEL,
        API_1VS1ARENA_RESULT,
        API_1VS1ARENA_WIN_MAINTAIN,
        API_LOAD_MAIL,
        API_BOT_RIVIVAL,
        API_CHARACTER_REVIVAL,
        API_MAIL_GETREWARD,
        API_SHOP_PURCHASE_PLATFORM,
        API_LOAD_BANNER,
        API_LOAD_BUTTON_IMG,
        API_USE_ODIN,
        API_CHANGE_ACCID,
        API_RANKING_CHARACTER,
        API_RANKING_EQUIPMENT,
        API_ITEM_LOCK,
        API_GUILD_LOAD,
        API_GUILD_RECOMMEND,
        API_GUILD_SEARCH,
        API_GUILD_LOAD_INVITE,
        API_GUILD_SAVE_INVITE,
        API_GUILD_CREATE,
        API_GUILD_LOAD_MEMBER,
        API_GUILD_SAVE_MEMBER,
        API_GUILD_LOAD_CHARINFO,
        API_GUILD_LOAD_RANK,
        API_GUILD_LOAD_ASK,
        API_GUILD_LOAD_USERINFO,
        API_GUILD_LOAD_INVITE_FRIEND,
        API_GUILD_LOAD_INVITE_FRIENDINFO,
        API_GUILD_LOAD_REQUESTUSERINFO,
        API_GUILD_LOAD_TERRITORYINFO,
        API_GUILD_LOAD_TERRITORYRANK,
        API_GUILD_LOAD_TERRIMEMBERRANK,
        API_GUILD_LOAD_PLUNDERRESULT,
        API_GUILD_SAVE_INFORMATION,
        API_GUILD_TERRITORY_JOIN,
        API_GUILD_TERRITORY_RESULT,
        API_SAVE_STAGERESOURCE,
        API_GUILD_PLUNDER_START,
        API_GUILD_PLUNDER_RESULT,
        API_GUILD_LOAD_SKILL,
        API_LOAD_SENDGOLD_TARGETS,
        API_LOAD_SENDGOLD_TARGET_INFO,
        API_LOAD_SENDGOLD_TARGET_SEARCH,
        API_LOAD_BUFF,
        API_SAVE_BUFF,
        API_SEND_GOLD,
        API_LOAD_CHAT_GROUP,
        API_LOAD_CHAT_MESSAGE,
        API_LOAD_ARENA_CHAMPION,
        API_LOAD_ARENA_CHAMPION_INFO,
        API_ITEM_INFO,
        API_SAVE_SCULPTURE_BUFF,
        API_MYSTERY_LOAD_REWARD,
        API_GUILD_SAVE_RECOMMANDTERRITORY,
        API_DELETE_ACCOUNT,
        API_SAVE_GUILD_NOTICE,
        API_LOAD_GUILD_NOTICE,

        API_CHEMI_PACKAGE,

        Wait,
        Next,
        Completed,

        Count
    }

    private static string m_strDataPath = TM_ResMGR.a_strDataPath + "/Data.zemi";

    protected static TM_GuildWarState m_eWarState = TM_GuildWarState.Nothing;

    public float []   a_fPartyShareRate { get { return m_fPartyShareRate; } }

    public bool a_bDBSync { get { return m_bDBSync; } set { m_bDBSync = value; } }


    public TM_CharacterDB GetCharDB(byte btSelect) { return m_vCHARs[btSelect]; }
    public string         a_strGameDB   { get { return m_strGameDB; } }
    public TM_Guild       a_vGuild      { get { return m_vGuild; } set { m_vGuild = value; }}


    public TM_GuildPersonalInfomation    a_vGuildPersonalInfo { 
        get { return ( m_vGuildPersonalInfo == null ? null : m_vGuildPersonalInfo ); } 
    }

    public List<TM_GuildMember> a_vGuildMembers { get { return m_vGuildMembers; } }
    public TM_GuildMember a_vMyGuildMember      { get { return GetGuildMember(m_lSerialNO); } }

    public TM_GuildMember GetGuildMember( long lSerialNo )
    {
        foreach( var vGM in m_vGuildMembers )
            if( vGM.a_lMemberID == lSerialNo )
                return vGM;

        return null;
    }


    public byte a_btSlotIndex     { get { return m_btSlotIndex; } }

    public static TM_GuildWarState a_eWarState { get { return m_eWarState; } set { m_eWarState = value; } }

    public int a_iTerritoryWeeklyTime { get { return m_iTerritoryWeeklyTime; } }

    // 길드 영지 점령전에서 선택된 영지
    public byte a_btSelectedTerritoryID { get { return m_btSelectedTerritoryID; } set { m_btSelectedTerritoryID = value;  } }

    // 길드 약탈 상대.
    public long a_lPlunderGuildID { get { return m_lPlunderGuildID; } set { m_lPlunderGuildID = value; } }

    public int a_iLevelupMail { get { return m_iLevelupMail; } set { m_iLevelupMail = value; } }
}
