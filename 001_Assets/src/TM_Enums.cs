/// <summary>
/// Declares the game's named integer constants, one enum per set of choices, covering elements,
/// equipment, guilds, friends, shops, missions, stages, skills, stats and UI states. Many enums
/// have a count or Count member one past their last regular value, so it can size an array or end a
/// loop over the values below it. Several enums put none at 255 to keep it outside that range. Some
/// give two names the same value; Enum.ToString on such a value may return either name, and a
/// switch cannot list both as separate case labels. Gaps such as 100 or 200 split some enums into
/// groups that their count members do not cover.
/// </summary>
public enum TM_Element
{
    tm_fire = 0,
    tm_ice = 1,
    tm_thunder = 2,
    tm_poison = 3,
    tm_dark = 4,
    /// <summary>
    /// tm_count is one past tm_dark (4 + 1 = 5), so an array indexed by element has exactly one
    /// slot for each of tm_fire to tm_dark.
    /// </summary>
    tm_count = 5,
}

/// <summary>
/// Uses the same five numbers as TM_Element, so a cast between the two keeps the element, e.g.
/// (TM_Element)TM_ElementType.Poison is tm_poison (3); None at 255 has no counterpart there.
/// </summary>
public enum TM_ElementType
{
    Fire = 0,
    Ice = 1,
    Thunder = 2,
    Poison = 3,
    Dark = 4,
    Count = 5,
    None = 255,
}

/// <summary>
/// Numbers the ten parts from weapon 0 to ring 9; weapon to shoes share their numbers with
/// TM_MeshPart, and all ten share theirs with TM_ItemKind, so casts between these enums keep the
/// part.
/// </summary>
public enum TM_EquipPart
{
    weapon = 0,
    armor = 1,
    helmet = 2,
    shoulder = 3,
    cape = 4,
    gauntlet = 5,
    shoes = 6,
    amulet = 7,
    earring = 8,
    ring = 9,
    /// <summary>
    /// count and max are aliases for 10, one past ring (9), so either works as the exclusive upper
    /// bound, and none (255) stays outside it.
    /// </summary>
    count = 10,
    max = 10,
    none = 255,
}

public enum TM_EquipType
{
    none = 0,
    anotherslot = 1,
    currentslot = 2,
}

/// <summary>
/// Starts at 1, so default(TM_EventType) is 0 and matches no named member; the free boosts take 1
/// to 3 and the hottime entries 101 to 104 and 110.
/// </summary>
public enum TM_EventType
{
    goldboost_free = 1,
    expboost_free = 2,
    itemboost_free = 3,
    hottime_goldboost = 101,
    hottime_expboost = 102,
    hottime_itemboost = 103,
    hottime_itemgraderate = 104,
    /// <summary>
    /// This jumps from 104 to 110, so the hottime values are not contiguous and cannot be walked by
    /// adding one.
    /// </summary>
    hottime_advancestone = 110,
}

public enum TM_EventUIType
{
    none = 0,
    itemlist = 1,
    detailinfo = 2,
    growlist = 3,
    itemmix = 4,
    transcend = 5,
    sell_all = 6,
    count = 7,
}

public enum TM_ExplanatinTYPE
{
    Suppression = 0,
    Battlefield = 1,
    Raid = 2,
    Kaya = 3,
    Daily = 4,
    Arena = 5,
    Guild = 6,
    Count = 7,
}

public enum TM_FeedbackFlag
{
    DontTry = 0,
    AfterWards = 1,
    Complete = 2,
}

public enum TM_FieldDataSendType
{
    KILL = 0,
    DEATH = 1,
    DAMAGE = 2,
    REVIVALREMAIN = 3,
}

public enum TM_FieldType
{
    subjugate = 0,
    battlefield = 1,
}

public enum TM_FriendButtonType
{
    FRIENDSHIP_POINT = 0,
    FRIEND_INFO = 1,
    FRIEND_DELETE = 2,
    FRIEND_ACCEPT = 3,
    FRIEND_NEGATIVE = 4,
    FRIEND_ADD = 5,
    FRIEND_CANCEL = 6,
    FRIEND_COUNT = 7,
}

public enum TM_FriendListRequestType
{
    basic = 0,
    sns = 1,
    req = 2,
    ack = 3,
    count = 4,
}

public enum TM_FriendListSortType
{
    date = 0,
    name = 1,
    level = 2,
    count = 3,
}

public enum TM_FriendMenuType
{
    MENU_INVITE_FRIEND_LEFT_ACCEPT = 0,
    MENU_INVITE_FRIEND_LEFT_REQ = 1,
    MENU_INVITE_FRIEND_RIGHT = 2,
    MENU_FRIEND = 3,
    MENU_SENDGOLD = 4,
    MENU_WHISPER = 5,
    MENU_COUNT = 6,
}

public enum TM_FriendScreenTabType
{
    tm_invite_sns_friend = 0,
    tm_sns_friend = 1,
    tm_invite_game_friend = 2,
    tm_game_friend = 3,
    count = 4,
}

public enum TM_GearSetType
{
    set_0 = 0,
    set_1 = 1,
    set_2 = 2,
    count = 3,
    /// <summary>
    /// count and Count are two case-sensitive names for 3, one past set_2, so either bounds the
    /// three sets.
    /// </summary>
    Count = 3,
    none = 255,
}

public enum TM_GripType
{
    Throw = 0,
    Mount = 1,
    Count = 2,
    none = 255,
}

public enum TM_GuildAuthorityType
{
    AccpetOrRefuse = 0,
    Position = 1,
    Ban = 2,
    Setting = 3,
    Count = 4,
}

/// <summary>
/// None takes 0, so the eleven settings run from 1 to 11 and Count (12) is one past the last
/// setting, not the number of settings.
/// </summary>
public enum TM_GuildBasicType
{
    None = 0,
    MaxinumMember = 1,
    CreatePrice = 2,
    TryJoinRequireStage = 3,
    TryCreateRequireStage = 4,
    AfterSecedeCoolTime = 5,
    GuildNameMinLen = 6,
    GuildNameMaxlen = 7,
    GuildSkillResetPrice = 8,
    GuildDescriptionMaxLen = 9,
    ChangeInfoPerDayNumberOfTimes = 10,
    GuildBasicSkillPoint = 11,
    Count = 12,
}

public enum TM_GuildCSAction
{
    join = 0,
    secede = 1,
    position = 2,
    level = 3,
    skillreset = 4,
    skillup = 5,
    KickOut = 6,
    Attack = 7,
}

/// <summary>
/// Search and Create use 0 and 1 while the other frames start at 100, so a test such as value &gt;=
/// Management separates the two groups; InnerFrameNone sits at 255.
/// </summary>
public enum TM_GuildInnerFrameKind
{
    Search = 0,
    Create = 1,
    Management = 100,
    Notice = 101,
    Battle = 102,
    Ranking = 103,
    InnerFrameNone = 255,
}

public enum TM_GuildListItemType
{
    Basic = 0,
    Invite = 1,
    RequestCancel = 2,
    GuildRanking = 3,
    TerriRanking = 4,
    TerriRankingState = 5,
    Count = 6,
}

/// <summary>
/// Positions are spaced 100 apart up to owner at 255, so numeric comparison orders them member &lt;
/// elder &lt; subowner &lt; owner, and the gaps leave room for further values between them.
/// </summary>
public enum TM_GuildMemberPositionType
{
    member = 0,
    elder = 100,
    subowner = 200,
    owner = 255,
}

public enum TM_GuildMethodType
{
    None = 0,
    plunder = 1,
    mission = 2,
    territory = 3,
    Count = 4,
}

public enum TM_GuildNoticeAction
{
    Entry = 0,
    Remove = 1,
}

public enum TM_GuildNoticeType
{
    Notice = 0,
    Normal = 1,
}

public enum TM_GuildPlayerListItemType
{
    Request_mgr = 0,
    Invite = 1,
    Count = 2,
}

public enum TM_GuildRankObjType
{
    enter_btn = 0,
    enter_label = 1,
    gauge_bar = 2,
    percentage_label = 3,
    mark_title = 4,
    guild_grade_value = 5,
    mark = 6,
    frame = 7,
    guild_point_label = 8,
    guild_name_label = 9,
    join = 10,
    not_join = 11,
    rank_set = 12,
    my_honor = 13,
    member_count_label = 14,
    count = 15,
}

public enum TM_GuildRecruitCondition
{
    Recruit_Region = 0,
    Recruit_Type = 1,
    Recruit_Level = 2,
    Count = 3,
}

public enum TM_GuildRecruitType
{
    freedom = 0,
    request = 1,
    invite = 2,
    count = 3,
}

/// <summary>
/// Starts at 1, so Count (5) is one past AccessoryBuff (4) although only four kinds exist; an array
/// indexed directly by kind needs five slots with slot 0 unused.
/// </summary>
public enum TM_GuildSkillKind
{
    WeaponBuff = 1,
    SubWeaponBuff = 2,
    ArmorBuff = 3,
    AccessoryBuff = 4,
    Count = 5,
}

public enum TM_GuildSkillType
{
    Automatic = 0,
    Manual = 1,
    Count = 2,
}

public enum TM_GuildSymbolPartType
{
    Mark = 0,
    Mark_color = 1,
    Frame = 2,
    Frame_color = 3,
    Count = 4,
}

public enum TM_GuildTerriPlunderResultType
{
    Fail = 0,
    Success = 1,
    Count = 2,
}

public enum TM_GuildTerriPlunderType
{
    Defense = 0,
    Offense = 1,
    Count = 2,
}

/// <summary>
/// As in TM_GuildBasicType, None takes 0, the thirteen settings fill 1 to 13, and Count (14) is one
/// past TopGuildOccupyTime.
/// </summary>
public enum TM_GuildTerritoryBasicType
{
    None = 0,
    OneWaveClearPoint = 1,
    WaveStep = 2,
    PartyLimit = 3,
    InviteCooltime = 4,
    RevivalCost = 5,
    ObjectDestroyPoint = 6,
    ContributionCutline = 7,
    ObjectDestroyContributionPoint = 8,
    TeamEntryLimit = 9,
    WeeklyRankCalculateTime = 10,
    UnRankingCutline = 11,
    UnRankingReward = 12,
    TopGuildOccupyTime = 13,
    Count = 14,
}

public enum TM_GuildType
{
    beginner = 0,
    normal = 1,
    count = 2,
}

public enum TM_GuildWarState
{
    Nothing = 0,
    Territory = 1,
    Plunder = 2,
}

public enum TM_HallOfHonorMainCetegoryType
{
    accumulate = 0,
    continuing = 1,
    count = 2,
}

public enum TM_HitResult
{
    Hit = 0,
    Miss = 1,
    Pass = 2,
    Count = 3,
}

/// <summary>
/// Gear icons come in blocks of seven for the berserker, assassin and warlock prefixes, starting at
/// 0, 7 and 14, in the same order as TM_MeshPart, so block start plus mesh part gives the icon,
/// e.g. assassin shoes is 7 + 6 = 13; amulet, earring and ring follow at 21 to 23.
/// </summary>
public enum TM_IconType
{
    berserker_weapon = 0,
    berserker_armor = 1,
    berserker_helmet = 2,
    berserker_shoulder = 3,
    berserker_cape = 4,
    berserker_gauntlet = 5,
    berserker_shoes = 6,
    assassin_weapon = 7,
    assassin_armor = 8,
    assassin_helmet = 9,
    assassin_shoulder = 10,
    assassin_cape = 11,
    assassin_gauntlet = 12,
    assassin_shoes = 13,
    warlock_weapon = 14,
    warlock_armor = 15,
    warlock_helmet = 16,
    warlock_shoulder = 17,
    warlock_cape = 18,
    warlock_gauntlet = 19,
    warlock_shoes = 20,
    amulet = 21,
    earring = 22,
    ring = 23,
    count = 24,
    none = 255,
}

public enum TM_InventoryIconType
{
    big = 0,
    small = 1,
    count = 2,
}

public enum TM_InviteState
{
    playerlist = 0,
    friendlist = 1,
    count = 2,
}

/// <summary>
/// Numbers rise in the listed grade order, so a comparison such as grade &gt;= legend selects
/// legend, mythology and imperishability; TM_ItemConstant sets m_eRARE_ITEM_GRADE to legend.
/// </summary>
public enum TM_ItemGradeType
{
    normal = 0,
    advanced = 1,
    rare = 2,
    hero = 3,
    ancient = 4,
    legend = 5,
    mythology = 6,
    imperishability = 7,
    count = 8,
    none = 255,
}

/// <summary>
/// Matches TM_EquipPart name for name from weapon (0) to count (10) and none (255), but has no max
/// alias.
/// </summary>
public enum TM_ItemKind
{
    weapon = 0,
    armor = 1,
    helmet = 2,
    shoulder = 3,
    cape = 4,
    gauntlet = 5,
    shoes = 6,
    amulet = 7,
    earring = 8,
    ring = 9,
    count = 10,
    none = 255,
}

public enum TM_ItemState
{
    Alive = 0,
    Death = 1,
    Empty = 2,
}

public enum TM_ItemTabType
{
    weapon = 0,
    sub_weapon = 1,
    armor = 2,
    accessory = 3,
    skin = 4,
    count = 5,
}

public enum TM_ItemType
{
    gear = 0,
    expendable = 1,
    SKILL = 2,
    count = 3,
    none = 255,
}

public enum TM_JoinokInnerFrame
{
    Infomation = 0,
    Territory = 1,
    Ranking = 2,
    Notice = 3,
    Count = 4,
}

public enum TM_JoyCMD
{
    Attack = 0,
    Skill1 = 1,
    Skill2 = 2,
    Skill3 = 3,
    Skill4 = 4,
    Craze = 5,
    Dodge = 6,
    Count = 7,
    None = 255,
}

/// <summary>
/// TM_ShopPriceType daykey to terrikey are these values plus 5, and TM_ResourceType daily_key to
/// Territory_key are these values plus 303, e.g. Raid 2 lines up with raidkey 7 and raid_key 305.
/// </summary>
public enum TM_KeyType
{
    Daliy = 0,
    Arena = 1,
    Raid = 2,
    Kaya = 3,
    Territory = 4,
    Count = 5,
}

public enum TM_KickVoteLabelType
{
    title = 0,
    timer = 1,
    count = 2,
}

/// <summary>
/// Linkedskill_BEGIN and Linkedskill_END bracket a half-open range, 0 up to but not including 3,
/// with count duplicating END, so a loop from BEGIN while below END visits Takedown, Airborne and
/// Stun.
/// </summary>
public enum TM_LinkedSkillSLOT
{
    Linkedskill_BEGIN = 0,
    Linkedskill_Takedown = 0,
    Linkedskill_Airborne = 1,
    Linkedskill_Stun = 2,
    Linkedskill_END = 3,
    count = 3,
    none = 255,
}

public enum TM_ListType
{
    Friend = 0,
    Guild = 1,
}

public enum TM_Listlocation
{
    left = 0,
    right = 1,
}

public enum TM_MBType
{
    OneButton = 0,
    TwoButton = 1,
    ThreeButton = 2,
    NoneButton = 3,
    Count = 4,
}

public enum TM_MailPreviewMsgType
{
    None = 0,
    Event = 1,
    Package = 2,
    Complex = 3,
}

/// <summary>
/// Mail kinds run 0 to 4 and the four exchange fee kinds 100 to 103; no count member bounds either
/// group.
/// </summary>
public enum TM_MailType
{
    coupon = 0,
    event_mail = 1,
    archive = 2,
    letter = 3,
    present = 4,
    Exchange_FeeCollect = 100,
    Exchange_FeePayment = 101,
    Exchange_Return_FeeCollect = 102,
    Exchange_Return_FeePayment = 103,
}

public enum TM_MakeFriendTabType
{
    tm_accept = 0,
    tm_req = 1,
}

public enum TM_MaterialItemType
{
    advancement = 0,
    count = 1,
}

public enum TM_MaterialType
{
    all = 0,
    mineral = 1,
    boost = 2,
    etc1 = 3,
    etc2 = 4,
    count = 5,
}

/// <summary>
/// Values run 0 to 22 with no count member, and None sits at 255.
/// </summary>
public enum TM_MenuStyle
{
    Inventory = 0,
    Skill = 1,
    Shop = 2,
    StageSelect = 3,
    StagePrepare = 4,
    Lobby = 5,
    Book = 6,
    UserInfo = 7,
    Friend = 8,
    FriendInfoClose = 9,
    DaliyDungeonPrepare = 10,
    KayaPrepare = 11,
    RaidDungeonPrepare = 12,
    RaidDungeonClose = 13,
    ArenaPrepare = 14,
    ArenaUserDetialInfo = 15,
    SubjugatePrepare = 16,
    BattlefieldPrepare = 17,
    Guild = 18,
    GuildUserInfo = 19,
    RankingInfoPrepare = 20,
    RankingInfoClose = 21,
    ChemiPackage = 22,
    None = 255,
}

public enum TM_MeshPart
{
    weapon = 0,
    armor = 1,
    helmet = 2,
    shoulder = 3,
    cape = 4,
    gauntlet = 5,
    shoes = 6,
    count = 7,
    none = 255,
}

public enum TM_MineralType
{
    /// <summary>
    /// The first five entries follow TM_Element's order, so firehalcon to darkhalcon share numbers
    /// with tm_fire to tm_dark, e.g. poisonhalcon and tm_poison are both 3.
    /// </summary>
    firehalcon = 0,
    icehalcon = 1,
    thunderhalcon = 2,
    poisonhalcon = 3,
    darkhalcon = 4,
    magicstone = 5,
    orichalcon = 6,
    mithril = 7,
    thorium = 8,
    count = 9,
}

public enum TM_MissionCategoryType
{
    adventure = 0,
    daydungeon = 1,
    arena = 2,
    suppresion = 3,
    warzone = 4,
    kaya = 5,
    raid = 6,
    satan = 7,
    earn_gold = 8,
    earn_halcon = 9,
    earn_gear = 10,
    grow_gear = 11,
    social = 12,
    shop = 13,
    grow_char = 14,
    mission = 15,
    guild = 16,
    count = 17,
}

/// <summary>
/// The conditions are 60 consecutive values from 0 to 59, so count (60) is both one past stage_type
/// and the number of conditions.
/// </summary>
public enum TM_MissionConditionType
{
    adv_complete = 0,
    boss_kill = 1,
    mon_kill = 2,
    firststage_complete = 3,
    chapter_complete = 4,
    earn_star = 5,
    daydungeon_complete = 6,
    arena_try = 7,
    arena_winstreak = 8,
    suppresion_try = 9,
    warzone_try = 10,
    guildarena_try = 11,
    guildarena_winstreak = 12,
    kaya_try = 13,
    kaya_complete = 14,
    raid_try = 15,
    satan_try = 16,
    earn_gold = 17,
    earn_halcon = 18,
    earn_gear = 19,
    earn_weapon = 20,
    earn_subweapon = 21,
    earn_armor = 22,
    earn_accessory = 23,
    earn_skin = 24,
    gear_levelup = 25,
    gear_mix = 26,
    gear_advanced = 27,
    gear_transcend = 28,
    gear_mixadv = 29,
    gamefriend_reg = 30,
    friend_connect = 31,
    friend_graduate = 32,
    account_reg = 33,
    guild_join = 34,
    guild_attend = 35,
    friendshippoint_gift = 36,
    earn_friendshippoint = 37,
    friend_invite = 38,
    gacha_normal = 39,
    gacha_cash = 40,
    gacha_try = 41,
    char_levelup = 42,
    dailymission_complete = 43,
    weeklymission_complete = 44,
    condition_chapter = 45,
    condition_stage = 46,
    condition_itemgrade = 47,
    condition_class = 48,
    adv_try = 49,
    challenge_complete = 50,
    armor_lv = 51,
    weapon_lv = 52,
    accessory_lv = 53,
    daydungeon_try = 54,
    kaya_floor = 55,
    arena_win = 56,
    dominion_win = 57,
    guildarena_win = 58,
    stage_type = 59,
    count = 60,
}

public enum TM_MissionRewardType
{
    gold = 0,
    cash = 1,
    advpoint = 2,
    potion = 3,
    suppress = 4,
    item = 5,
    halcon = 6,
    expboost = 7,
    goldboost = 8,
    itemboost = 9,
    famepoint = 10,
    halcon_random = 11,
    mysterykey = 12,
    count = 13,
}

public enum TM_MissionType
{
    daily = 0,
    weekly = 1,
    monthly = 2,
    loop = 3,
    advloop = 4,
    challenge = 5,
    attend = 6,
    count = 7,
}

public enum TM_MysteryBoxLabelType
{
    Key = 0,
    Odin = 1,
    Price = 2,
    Count = 3,
}

public enum TM_MysteryBoxPriceType
{
    Key = 0,
    Odin = 1,
    Count = 2,
}

/// <summary>
/// FakeCount and Real are both 3, one past Fake3, and PosCount and Final are both 4, one past Real;
/// Count (5) is one past Final, so an array sized by Count has a slot for each of Fake1, Fake2,
/// Fake3, Real and Final.
/// </summary>
public enum TM_MysteryBoxResultType
{
    Fake1 = 0,
    Fake2 = 1,
    Fake3 = 2,
    FakeCount = 3,
    Real = 3,
    PosCount = 4,
    Final = 4,
    Count = 5,
}

public enum TM_NetOBJType
{
    None = 0,
    MainUI = 1,
    Unit = 2,
    Char = 3,
    Trigger = 4,
    Action = 5,
    Count = 6,
}

public enum TM_NotifyType
{
    Join = 0,
    Quit = 1,
    Update = 2,
}

public enum TM_NpcPrepareMenu
{
    Subjugate = 0,
    Battlefield = 1,
    Dayli = 2,
    Kaya = 3,
    Raid = 4,
    Arena = 5,
    Territory = 6,
    Guild = 7,
    Count = 8,
}

public enum TM_OverforceType
{
    Basic = 0,
    Real = 1,
}

/// <summary>
/// Passive_BEGIN aliases the attack section at 0 and Passive_END aliases count at 3, so a loop from
/// BEGIN while below END covers the three sections.
/// </summary>
public enum TM_PassiveSection
{
    Passive_BEGIN = 0,
    Passive_AttackSection = 0,
    Passive_DefenseSection = 1,
    Passive_AssistantSection = 2,
    Passive_END = 3,
    count = 3,
    none = 255,
}

public enum TM_PlunderDirectionType
{
    left = 0,
    right = 1,
}

public enum TM_PlunderMgrTabType
{
    select = 0,
    ing = 1,
}

public enum TM_PlunderRankingActiveColorType
{
    Nothing = 0,
    Attack = 1,
    Count = 2,
}

public enum TM_PlunderRankingLabelType
{
    Ranking = 0,
    Guild_Level = 1,
    Guild_Name = 2,
    Member = 3,
    Territory_point = 4,
    Insert_count = 5,
    Area_name = 6,
    Count = 7,
}

public enum TM_PlunderRankingSpriteType
{
    Mark = 0,
    Frame = 1,
    Insert_enable = 2,
    BackGround = 3,
    Insert_Icon = 4,
    Insert_disable = 5,
    Insert_MyGuild = 6,
    Count = 7,
}

public enum TM_PositionType
{
    world = 0,
    local = 1,
    count = 2,
}

public enum TM_PushDIR
{
    None = 0,
    Attacker = 1,
    Defender = 2,
    Radiate = 3,
    Count = 4,
}

public enum TM_RaidRewardKindType
{
    weapon = 0,
    armor = 1,
    subweapon = 2,
    accessories = 3,
    count = 4,
}

public enum TM_RaidRewardType
{
    General = 0,
    Additional = 1,
    None = 255,
}

public enum TM_RaidSlotInfo
{
    slot1 = 0,
    slot2 = 1,
    slot3 = 2,
    count = 3,
}

public enum TM_RaidStageDifficulty
{
    very_easy = 0,
    easy = 1,
    normal = 2,
    hard = 3,
    very_hard = 4,
    count = 5,
}

public enum TM_Raid_Player
{
    tm_host_player = 0,
    tm_bot1 = 1,
    tm_bot2 = 2,
    count = 3,
}

public enum TM_RankStateType
{
    Char = 0,
    Item = 1,
    Guild = 2,
    Count = 3,
}

/// <summary>
/// none and count are both 3, so none lies at the same value as the exclusive bound of alliance,
/// enemy and all, not at 255 as in many other enums here.
/// </summary>
public enum TM_RelationType
{
    alliance = 0,
    enemy = 1,
    all = 2,
    none = 3,
    count = 3,
}

public enum TM_ResourceKind
{
    wealth = 0,
    mineral = 1,
    boost = 2,
    key = 3,
    etc = 4,
    count = 5,
}

/// <summary>
/// Values are grouped by hundreds: 0 to 4, 101 to 109, 201 to 204, 301 to 307, 401 and 501. Integer
/// division by 100 gives the group, e.g. 305 / 100 = 3 for raid_key, and count (502) is one past
/// the highest value, not the number of members.
/// </summary>
public enum TM_ResourceType
{
    /// <summary>
    /// item and cash are aliases for 0, which is also default(TM_ResourceType), so an unset field
    /// of this type compares equal to both.
    /// </summary>
    item = 0,
    cash = 0,
    gold = 1,
    odin = 2,
    friendship = 3,
    fame = 4,
    /// <summary>
    /// The nine entries from 101 to 109 follow TM_MineralType's order, so subtracting 101 gives the
    /// mineral, e.g. mithril_ingot 108 - 101 = 7 = mithril.
    /// </summary>
    fire_halcon = 101,
    ice_halcon = 102,
    thunder_halcon = 103,
    poison_halcon = 104,
    dark_halcon = 105,
    magicstone = 106,
    ori_ingot = 107,
    mithril_ingot = 108,
    thorium_ingot = 109,
    gold_boost = 201,
    exp_boost = 202,
    item_boost = 203,
    suppress_boost = 204,
    adv_point = 301,
    supp_point = 302,
    daily_key = 303,
    arena_key = 304,
    raid_key = 305,
    kaya_key = 306,
    Territory_key = 307,
    hp_potion = 401,
    mysterybox_key = 501,
    count = 502,
}

public enum TM_RewardIconType
{
    shop_type = 0,
    interface_type = 1,
    count = 2,
}

public enum TM_RewardLabelType
{
    name = 0,
    value = 1,
    count = 2,
}

public enum TM_RewardType
{
    Shop = 0,
    Mission = 1,
    Raid = 2,
    Mail = 3,
    Count = 4,
}

/// <summary>
/// End (3) is one past SG_Max, the same role that count plays in other enums.
/// </summary>
public enum TM_SendGoldParamType
{
    SG_Min = 0,
    SG_Fee = 1,
    SG_Max = 2,
    End = 3,
}

public enum TM_SendInnerFrame
{
    Setting = 0,
    Select = 1,
}

public enum TM_SendResourceType
{
    Resource = 0,
    Item = 1,
    All = 255,
}

/// <summary>
/// UpgradeStone_fire to UpgradeStone_dark follow TM_Element's order from 7 to 11, so subtracting 7
/// gives the element, e.g. UpgradeStone_poison 10 - 7 = 3 = tm_poison.
/// </summary>
public enum TM_ShopGoodsType
{
    item = 0,
    advpoint = 1,
    supp_boost = 2,
    gold_boost = 3,
    exp_boost = 4,
    item_boost = 5,
    gold = 6,
    UpgradeStone_fire = 7,
    UpgradeStone_ice = 8,
    UpgradeStone_thunder = 9,
    UpgradeStone_poison = 10,
    UpgradeStone_dark = 11,
    potion = 12,
    ArenaPoint = 13,
    FamePoint = 14,
    odin = 15,
    random_halcon = 16,
    subjugate_boost_gold = 17,
    subjugate_boost_exp = 18,
    battlefield_boost_gold = 19,
    battlefield_boost_exp = 20,
    territory_point = 21,
    contribution_point = 22,
    penalty = 23,
    demagebuff = 24,
    bonus_odin = 25,
    mysterybox = 26,
    count = 27,
}

/// <summary>
/// count is 256, one past none (255) and not one past terrikey (9), so an array sized by count has
/// 256 slots with none as its last index.
/// </summary>
public enum TM_ShopPriceType
{
    gold = 0,
    odin = 1,
    cash = 2,
    friendshippoint = 3,
    honorpoint = 4,
    daykey = 5,
    arenakey = 6,
    raidkey = 7,
    kayakey = 8,
    terrikey = 9,
    none = 255,
    count = 256,
}

public enum TM_ShopResultItemType
{
    One = 0,
    Ten = 1,
    Count = 2,
    None = 255,
}

public enum TM_ShopTabType
{
    gear = 0,
    upgrade_stone = 1,
    advpoint = 2,
    suppboost = 3,
    boost = 4,
    package = 5,
    jewel = 6,
    /// <summary>
    /// count (7) bounds only gear to jewel; daily_dungeon to plunder (100 to 105) and archive_mail
    /// and chemi_package (200, 201) lie beyond it, so an array sized by count cannot be indexed by
    /// those values.
    /// </summary>
    count = 7,
    daily_dungeon = 100,
    Arena = 101,
    raid = 102,
    kaya = 103,
    territory = 104,
    plunder = 105,
    archive_mail = 200,
    chemi_package = 201,
}

public enum TM_SideForceType
{
    None = 0,
    OneDIR = 1,
    TwoDIR = 2,
    Count = 3,
}

/// <summary>
/// TakeDown, AirBorne and Stun share numbers 1 to 3 with TM_SkillSLOT; the linked groups are
/// TM_LinkedSkillSLOT plus 4 (Airborne 1 + 4 = 5); the passive groups are TM_PassiveSection plus 11
/// (Defense 1 + 11 = 12). ITEMSKILL sits at 10, and 7 to 9 are unnamed.
/// </summary>
public enum TM_SkillGroup
{
    Basic = 0,
    TakeDown = 1,
    AirBorne = 2,
    Stun = 3,
    Linked_TakeDown = 4,
    Linked_AirBorne = 5,
    Linked_Stun = 6,
    ITEMSKILL = 10,
    Passive_Attack = 11,
    Passive_Defense = 12,
    Passive_Assistant = 13,
    None = 255,
}

public enum TM_SkillIconType
{
    Skill_0 = 0,
    Skill_1 = 1,
    Skill_2 = 2,
    Skill_3 = 3,
    Skill_4 = 4,
    count = 5,
    none = 255,
}

public enum TM_SkillMsgType
{
    ActiveSkillMsg = 0,
    LinkedSkillMsg = 1,
    PassiveSkillMsg = 2,
    Count = 3,
}

/// <summary>
/// basic_attack at 0 lies before skill_start, so a loop from skill_start while below skill_end
/// covers the TakeDown, AirBorne and Stun slots only; weapon_skill shares 4 with skill_end and so
/// falls just past that range, while count (5) covers all five slots.
/// </summary>
public enum TM_SkillSLOT
{
    basic_attack = 0,
    skill_start = 1,
    skill_TakeDown = 1,
    skill_AirBorne = 2,
    skill_Stun = 3,
    skill_end = 4,
    weapon_skill = 4,
    count = 5,
    none = 255,
}

public enum TM_SkillStateType
{
    before = 0,
    after = 1,
    count = 2,
}

/// <summary>
/// Ready is 0, so default(TM_SkillStatus) is Ready, not None (1).
/// </summary>
public enum TM_SkillStatus
{
    Ready = 0,
    None = 1,
    NoHost = 2,
    NoTarget = 3,
    NotReady = 4,
    TooClose = 5,
    TooFar = 6,
    Waiting = 7,
    Count = 8,
}

public enum TM_SkillType
{
    passive = 0,
    active = 1,
    item = 2,
    series = 3,
    count = 4,
    none = 255,
}

public enum TM_SpawnType
{
    Fixed = 0,
    Turret = 1,
    Moveable = 2,
    Count = 3,
}

public enum TM_StageBossType
{
    boss_1 = 0,
    boss_2 = 1,
    boss_3 = 2,
    count = 3,
}

public enum TM_StageCamType
{
    Default = 0,
    Free = 1,
    Centered = 2,
    Count = 3,
}

public enum TM_StageLevel
{
    tm_easy = 0,
    tm_normal = 1,
    tm_difficult = 2,
    count = 3,
}

/// <summary>
/// Count (3) bounds only Perfect, Good and NotBad, which share numbers with eTimePerStar; Failed,
/// Pause and None sit at 100 and above, outside it.
/// </summary>
public enum TM_StageResult
{
    Perfect = 0,
    Good = 1,
    NotBad = 2,
    Count = 3,
    Failed = 100,
    Pause = 200,
    None = 201,
}

public enum TM_StageType
{
    mission = 0,
    subjugate = 1,
    battlefield = 2,
    daily = 3,
    kaya = 4,
    raid = 5,
    arena = 6,
    territory = 7,
    plunder = 8,
    duel = 9,
    realtimeduel = 10,
    count = 11,
}

public enum TM_StatType
{
    AP = 0,
    DP = 1,
    HP = 2,
    AL = 3,
    DL = 4,
    AS = 5,
    CriticalAL = 6,
    CriticalDL = 7,
    MS = 8,
    /// <summary>
    /// BasicCount (9) bounds AP through MS, the first nine stats, and shares 9 with CriticalAP, so
    /// an array sized by BasicCount ends just before CriticalAP.
    /// </summary>
    BasicCount = 9,
    CriticalAP = 9,
    CriticalDP = 10,
    ElementAP = 11,
    ExtraAP = 12,
    PierceAP = 13,
    BloodAP = 14,
    ElementDP = 15,
    ExtraDP = 16,
    PierceDP = 17,
    BloodDP = 18,
    Recover = 19,
    ExtraHP = 20,
    ExtraMS = 21,
    ExtraAS = 22,
    SS = 23,
    SkillAP = 24,
    SkillDP = 25,
    ReflectAP = 26,
    ReflectDP = 27,
    KnockDownAP = 28,
    DisorderAP = 29,
    StunAP = 30,
    KnockDownDP = 31,
    DisorderDP = 32,
    StunDP = 33,
    pvpAP = 34,
    pvpDP = 35,
    pveAP = 36,
    pveDP = 37,
    /// <summary>
    /// Count (38) bounds AP through pveDP; LC and every entry after it start at 100 and lie beyond
    /// Count, ending with None at 255.
    /// </summary>
    Count = 38,
    LC = 100,
    RewardRate = 101,
    HR = 102,
    CriticalHR = 103,
    DI = 104,
    CriticalDI = 105,
    ElementDI = 106,
    PierceDI = 107,
    BloodDI = 108,
    ReflectDI = 109,
    DropExpI = 110,
    DropGoldI = 111,
    RewardExpI = 112,
    RewardGoldI = 113,
    DB = 114,
    CriticalDB = 115,
    ElementDB = 116,
    PierceDB = 117,
    BloodDB = 118,
    ReflectDB = 119,
    DropExpB = 120,
    DropGoldB = 121,
    RewardExpB = 122,
    RewardGoldB = 123,
    OptionRateLimit = 124,
    OptionPerforRate = 125,
    OverForceMinimumDB = 126,
    InvenFirstLevel = 127,
    KeyChargingTime = 128,
    ArenaData = 129,
    SubjugateDifficultyByRate = 130,
    BattlefieldDifficultyByRate = 131,
    StageRewardSpeed = 132,
    RTDuelInviteREQTime = 133,
    SendGoldInfo = 134,
    AftereffectInfo = 135,
    ImmotalTime = 136,
    ConsecutivelyExplorationWaittingTime = 137,
    None = 255,
}

public enum TM_StatusType
{
    grade = 0,
    level = 1,
    upgrade = 2,
    count = 3,
}

public enum TM_SubHideType
{
    main = 0,
    sub = 1,
    count = 2,
}

/// <summary>
/// None takes 0, so the seven tables fill 1 to 7 and Count (8) is one past Mission, not the number
/// of tables.
/// </summary>
public enum TM_TableType
{
    None = 0,
    Account = 1,
    Resource = 2,
    Character = 3,
    Inventory = 4,
    Stage = 5,
    Skill = 6,
    Mission = 7,
    Count = 8,
}

/// <summary>
/// none is 2, directly after Red, rather than 255.
/// </summary>
public enum TM_TeamType
{
    Blue = 0,
    Red = 1,
    none = 2,
}

public enum TM_TotalRankBasicLabel
{
    Rank = 0,
    Level = 1,
    NickName = 2,
}

public enum TM_TotalRankMainCategory
{
    Character = 0,
    Equipment = 1,
    Guild = 2,
    Count = 3,
}

public enum TM_TrapType
{
    none = 0,
    act = 1,
    unit = 2,
    Tutorial = 3,
    count = 4,
}

public enum TM_TriggerType
{
    none = 0,
    collision = 1,
    timer = 2,
    attack = 3,
    detect = 4,
    status = 5,
    hp = 6,
    spawn = 7,
    die = 8,
    wiped = 9,
    lost = 10,
    item = 11,
    action = 12,
    usingskill = 13,
    endskill = 14,
    leave = 15,
    endpvp = 16,
    count = 17,
}

/// <summary>
/// Matches TM_UnitType number for number: None 0, Main at Scene's 1, Char 2 and Count 3, while
/// TM_NetOBJType puts Char at 3.
/// </summary>
public enum TM_TriggerUnitType
{
    None = 0,
    Main = 1,
    Char = 2,
    Count = 3,
}

public enum TM_TutorialStageType
{
    Tutorial_move = 0,
    Tutorial_attack = 1,
    Tutorial_useskill = 2,
    count = 3,
}

public enum TM_TutorialTYPE
{
    JoinStage = 0,
    PrepareStage = 1,
    StageClear1_5 = 2,
    PrepareReinforce = 3,
    StartReinforce = 4,
    StageClear1_7 = 5,
    PrepareSkillup = 6,
    StartSkillup = 7,
    StageClear1_12 = 8,
    GotoNPC_Suppression = 9,
    Prepare_Suppression = 10,
    StageClear2_3 = 11,
    GotoNPC_Daily = 12,
    Prepare_Daily = 13,
    StageClear3_5 = 14,
    GotoNPC_Raid = 15,
    Prepare_Raid = 16,
    StageClear3_12 = 17,
    GotoNPC_Arena = 18,
    Prepare_Arena = 19,
    StageClear5_12 = 20,
    GotoNPC_Battlefield = 21,
    Prepare_Battlefield = 22,
    StageBasic1_1 = 23,
    StageClear2_12 = 24,
    GotoNPC_Guild = 25,
    Prepare_Guild = 26,
    /// <summary>
    /// Count (27) is one past Prepare_Guild (26); GotoLobby at 254 and None at 255 sit outside it.
    /// </summary>
    Count = 27,
    GotoLobby = 254,
    None = 255,
}

public enum TM_TutorialTypePad
{
    JoyStickSet = 0,
    JoyButtonSet = 1,
}

public enum TM_UnitType
{
    None = 0,
    Scene = 1,
    Char = 2,
    Count = 3,
}

public enum TM_UseCostType
{
    Gold = 0,
    Odin = 1,
}

public enum TM_UseOption
{
    GameSetting = 0,
    LanguageSetting = 1,
    GeneralSettinge = 2,
    AllUse = 3,
    Count = 4,
}

public enum TM_WebDownloadType
{
    banner = 0,
    package = 1,
    button_img = 2,
    localization = 101,
    /// <summary>
    /// count is 102, one past localization (101), so the range it bounds also spans the unnamed
    /// numbers 3 to 100.
    /// </summary>
    count = 102,
}

public enum TM_WeeklyRewardType
{
    Gold = 0,
    Odin = 1,
    Fame = 2,
    /// <summary>
    /// None is 3, directly after Fame, rather than 255.
    /// </summary>
    None = 3,
}

public enum eTimePerStar
{
    perfect = 0,
    good = 1,
    notbad = 2,
}
