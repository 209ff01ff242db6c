//------------------------------------------------------------------
//파일명		:	TM_Define.cs
//기능			:	namespace TYPE - 공통 정의 (아이템 한계, 판정 값, 데이터 구조 전용 열거형)
//------------------------------------------------------------------

namespace TYPE
{
	public static class TM_Define
	{
		public const bool OK = true;
		public const bool NO = false;
	}

	public static class TM_ItemDefine
	{
		/// <summary>
		/// Mirrors TM_ItemConstant.m_iMAX_GROWTH_SLOT, which must be a const for this to compile.
		/// </summary>
		public const int TM_MAX_GROW_LIST_COUNT = TM_ItemConstant.m_iMAX_GROWTH_SLOT;
		public const int TM_MAX_OPTION_COUNT = 3;
	}

	// 도우미 봇 장비 부위
	public enum TM_EquipPartKind
	{
		/// <summary>
		/// The order fixes part indices from 0, and count must stay last.
		/// </summary>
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
		count,
	}

	// 길드 직위 권한 (차트 btCanAcceptOrRefuse, btCanPositionChange, btCanMemberBan, btCanGuildSetting)
	public enum TM_GuildAuthorityContents
	{
		/// <summary>
		/// The order follows the chart flags listed above.
		/// </summary>
		Acception = 0,
		Appoint,
		Exile,
		Setting,
		Count,
	}
}

public static class AtlasKEY
{
	public const string e_strSampleOption = "?";
}

public static class TS_ConstValue
{
	public const int ZERO_VALUE = 0;
}
