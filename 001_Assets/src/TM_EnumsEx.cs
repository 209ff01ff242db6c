//------------------------------------------------------------------
//파일명		:	TM_EnumsEx.cs
//기능			:	TM_Enums.cs 에 없는 게임 열거형
//				차트/서버 값과 비교되는 값은 번호를 고정한다
//------------------------------------------------------------------

// 차트 종류: TM_ChartMGR 는 (type - MIN) 으로 색인한다
// LocalStart ~ LocalEnd : 스테이지 차트(TM_GameMGR), GlobalStart ~ GlobalEnd : 전역 차트(TM_GlobalChartMGR)
public enum TM_ChartType
{
	/// <summary>
	/// Every value here is implicit, so inserting or reordering an entry shifts all the later chart
	/// indices. LocalEnd and GlobalStart are range markers, not charts.
	/// </summary>
	LocalStart = 0,			// TM_TRIGGER_CHART
	Action,
	Unit,
	UnitSkill,
	AI,
	Spawn,
	SpawnGroup,
	LocalEnd,

	GlobalStart,			// TM_CLASS_CHART
	Formula,
	Level,
	CoreLevel,
	InvenLevel,
	FX,
	RaidHelper,
	Item,
	ItemGrade,
	ItemExt,
	ItemOption,
	ItemGroup,
	ItemCategory,
	ItemChemi,
	ChemiGrade,
	ItemReinforce,
	Resource,
	Boost,
	Mission,
	MissionCondition,
	CharSkill,
	CharSkillLevel,
	Chapter,
	Stage,
	BotData,
	BattleFieldData,
	Message,
	Showoff,
	ArenaReward,
	GuildTerritoyReward,
	Tutorial,
	GuildBasic,
	GuildSymbolColor,
	GuildSymbolMark,
	GuildSymbolFrame,
	GuildRecruitRegion,
	GuildRecruitLevel,
	GuildRecruitType,
	GuildGrade,
	GuildPosition,
	GuildExpMethod,
	GuildTerritoryBasic,
	GuildTerritoryMap,
	GuildSkill,
	GuildTier,
	BannerGuide,
	ChemiPackage,
	GlobalEnd,
}

// 클래스 ID = 슬롯 + 1, 클래스 코드 = 1 << (ID-1)
public enum TM_ClassType
{
	None = 0,
	burster = 1,			// berserker
	saber = 2,				// assassin
	blade = 3,				// wizard
	count = 4,
}

public enum TM_AccountType
{
	device = 0,
	google = 1,
}

public enum TM_Difficulty
{
	easy = 0,
	normal = 1,
	hard = 2,
	count = 3,
}

public enum TM_BuffType
{
	None = 0,
	SubjugateGoldUp = 1,
	SubjugateGoldDown = 2,
	DamageUp = 3,
	BonusOdin = 4,
}

public enum TM_BuffState
{
	Entry = 0,
	Release = 1,
}

// TM_ResourceType 은 gold_boost(201) + 값, 부스트 차트 ID 는 gold=1, exp=2, item=3
public enum TM_BoostType
{
	Gold = 0,
	Exp = 1,
	Item = 2,
	max = 3,
	item = 3,
	none = 255,
}

public enum TM_AutoPlayType
{
	none = 0,
	useactive = 1,
	onlybasic = 2,
}

public enum TM_AtlasType
{
	basic = 0,
	package = 1,
}

public enum TM_AuthorityType
{
	Impossible = 0,
	Possible = 1,
}

public enum TM_ArenaLeagueType
{
	Bronze = 0,
	Silver = 1,
	Gold = 2,
	Diamond = 3,
	Platinum = 4,
	Legend = 5,
	Master = 6,
	/// <summary>
	/// 255 is the largest value that fits in a byte.
	/// </summary>
	None = 255,
}

public enum TM_ArenaRewardType
{
	Gold = 0,
	Odin = 1,
	None = 255,
}

public enum TM_ArenaRewardGradeType
{
	Bronze = 0,
	Silver = 1,
	Gold = 2,
	Diamond = 3,
	Platinum = 4,
	Legend = 5,
	Master = 6,
	Count = 7,
}

public enum TM_ArenaMatchType
{
	Win = 0,
	Draw = 1,
	Lose = 2,
	Count = 3,
}

public enum TM_AutoUpdateMsgType
{
	None = 0,
	General = 1,
	After_Completion_Progress = 2,
	After_5Sec_ForcedProgress = 3,
}

// TM_UnitBase 가 보내는 데미지 종류 번호 (CS_DEFEND_REQ), 속성 데미지는 element_fire + 속성
public enum TM_DamageType
{
	miss = 0,
	normal = 1,
	critical = 2,
	reflect = 4,
	basic_count = 5,
	element_fire = 6,
}

public enum TM_DetailInfoType
{
	item = 0,
	compare = 1,
}

public enum TM_DetailInfoUserActionType
{
	ArenaInvite = 0,
	AddFriend = 1,
	DuelPvp = 2,
	Max = 3,
}

public enum TM_CutsceneActorType
{
	none = 0,
	Character,
	CameraHandle,
	Camera,
	Unit,
	GamePanel,
	Joystick,
	Bot,
}

public enum TM_ChangeSpriteType
{
	none = 0,
	AutoIndexing,
	Random,
}

public enum TM_ChemiGradeLevel
{
	min = 0,
	max = 1,
}

public enum TM_CurrnetSceneMark
{
	Inven = 0,
	Skill = 1,
	Shop = 2,
	End = 3,
	None = 255,
}

public enum TM_AreaType
{
	None = 0,
	Fall = 1,
	Wall = 2,
}

public enum TM_BattleInfo
{
	tm_daydungeon = 0,
	tm_tower_of_kaya,
	tm_raid,
	tm_battlefield,
	tm_suppression,
}

public enum TM_BattleInfoList
{
	tm_Battleway = 0,
	tm_statbonus,
}

// 라벨 0,1: 팀 킬 수, 2,3: 팀 버프
public enum TM_BFTeamLabelType
{
	blue_kill = 0,
	red_kill,
	blue_buff,
	red_buff,
	count,
}

public enum TM_ActionType
{
	none = 0,
	damagerate,
	tutorial,
	cutscene,
	camera,
	sound,
	timer,
	reset,
	exit,
	unit,
	step,
	ui,
}

// 액션 파라미터 [0]
public enum TM_ActionUnitType
{
	remove = 0,
	spawn,
	changeAI,
	execSkill,
	autohunt,
	targetmove,
	count,
}

// spawn 액션 파라미터 [1]
public enum TM_ActionSpawnType
{
	normal = 0,
	wiped,
	count,
}

public enum TM_ActionResetType
{
	trigger = 0,
	action,
	count,
}

public enum TM_ActionCutSceneType
{
	spawn_special = 0,
	count,
}

public enum TM_MoveState
{
	RunChasePress = 2,
	CheckingOUT = 130,
	CheckingROOM = 140,
}

public enum E_ExploreButtonType
{
	Explore_Basic = 0,
	Explore_Continuing,
	count,
}

// TM_TutorialMGR 의 클리어 기록 색인
public enum StageClearType
{
	Step1_1 = 0,
	Step1_2 = 1,
	Step1_3 = 2,
	Step2_3 = 3,
	StepE_1 = 4,
	Step3_1 = 5,
	Step3_0 = 6,
	Step2_1 = 8,
}

public enum PurchaseType
{
	SHOP = 0,
	ATLAS = 1,
}

// 자바 플러그인 com.bramerex.travialib.GoogleIAP.ExecCMD 명령
public enum GOOGLE_IAP_CMD
{
	REQUEST_PRODUCT = 0,
	PURCHASE_ITEM = 1,
}

// 구글 결제 응답 코드
public enum GOOGLE_IAP_PURCHASE_RESULT
{
	PURCHASE_SUCCESS = 0,
}

public enum TM_SVR_ERROR
{
	Success = 0,
}

public enum TM_ResFriendEventType
{
	REQ = 0,
	ACCEPT = 1,
	NEGATIVE = 2,
}

// 가입 신청 처리: 0 거절, 2 초대, 3 수락 (TM_GuildPlayerListItemCtrl)
public enum TM_GuildInviteType
{
	Request = 1,
	Cancel = 4,
	Apply = 5,
}

// TM_Guild.a_vSKILLs 색인 (TM_GuildSkillKind - 1)
public enum TM_GuildSkillIndex
{
	cWeaponBuff = 0,
	cSubWeaponBuff,
	cArmorBuff,
	cAccessoryBuff,
	count,
}

// 클래스 기본 장비 (TM_MeshPart 순서)
public enum TM_GearType
{
	weapon = 0,
	armor,
	helmet,
	shoulder,
	cape,
	gauntlet,
	shoes,
	End,
}

// 장비 부위별 비율 (TM_EquipPart 순서)
public enum TM_RefinementType
{
	weapon = 0,
	armor,
	helmet,
	shoulder,
	cape,
	gauntlet,
	shoes,
	amulet,
	earring,
	ring,
	End,
}

public enum TM_SkillSlotType
{
	current = 0,
}

public enum TM_ChallengeArrow
{
	prev = 0,
	next = 1,
}

// 공식 차트(TM_FormulaData) 파라미터 색인
public enum TM_FormulaParamType
{
	BaseLevel = 0,
	BaseValue = 1,
}

public enum TM_ValueRangeType
{
	Min = 0,
	Max = 1,
	Unit = 2,
}

public enum TM_ValueBoundType
{
	UseLowLimit = 0,
	LowLimit = 1,
	UseUpLimit = 2,
	UpLimit = 3,
}

public enum TM_HitFormulaParamType
{
	ACoeff = 0,
	BAL = 1,
	Base = 2,
	Coeff = 3,
}

public enum TM_ImmotalFormulaParamType
{
	ImmotalTime = 0,
}

public enum TM_ConsecutivelyExplorationWaittingTimeFormulaParamType
{
	WaittingTime = 0,
}

public enum TM_ArenaData
{
	PlayOdinPrice = 0,
	MacthWaitTime = 1,
}

public enum TM_AfterEffectDebuffParamType
{
	AED_Time = 0,
	AED_ReductionRate = 1,
	End = 2,
}

// TM_CharacterDB.a_vStageITEMs 의 키 (소탕 회차), 일반 스테이지 보상은 0
public enum StageITEM_TYPE
{
	DROP_ITEM = 0,
}
