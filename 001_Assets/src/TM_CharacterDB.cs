/*
 * Holds one player character's long-lived and per-stage state on top of TM_UnitBaseDB: total
 * experience and level, learned and slotted skills, several gear sets of equipped items, the
 * inventory, visited stages and running reward tallies. Stats come in three layers. GetCharSTAT
 * gives the unit's own value, m_vItemSTATs caches gear and chemi-set values per gear set (rebuilt
 * by UpdateItemSTATs), and m_vSkillSTATs caches passive skill values (rebuilt by
 * UpdateSkillSTATs). GetSTAT adds the three layers for the active gear set. Chemi bonuses come
 * from pairs of equipped parts that share an element and, for set bonuses, a set group; they must
 * be recounted before item stats are rebuilt, which UpdateItemSTATs does in a fixed order. Reward
 * methods add to per-stage counters that ResetSTAGE zeroes, and they pass experience through
 * AddCharEXP, which recomputes level and stats on level-up.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

////////////////////////////////////////////////////////////////////////////////
// class : TM_CharacterDB
//
// DB(data base) of character data.
////////////////////////////////////////////////////////////////////////////////
public class TM_CharacterDB : TM_UnitBaseDB
{
    #region Member Variables
    /// <summary>
    /// Key under which FromJSON reads and ToJSON writes the chapter ID.
    /// </summary>
    private const string m_strChapterKEY = "Chapter ID";	// 챕터 ID 필드

    /// <summary>
    /// Starts at 1; NormalizeChapterID clamps it into the chapter chart's min–max range whenever it
    /// is loaded or saved.
    /// </summary>
    protected int m_iChapterID = 1;        // 챕터 ID

    // Character Game Data
    protected long m_lEXP;                              // 경험치

    // Skills
    protected Dictionary<int, TM_CharSkillBase> m_dicSKILLs = new Dictionary<int, TM_CharSkillBase>();       // 보유 스킬하시계
    
    // Stage
    protected Dictionary<int, TM_StageDB> m_dicSTAGEs = new Dictionary<int, TM_StageDB>();                      // 거쳐간 STAGE 기록

    // Inventory
    protected TM_GearSetType m_eGearSetID;                                  // 현재 선택된 장비 세팅 ID
    /// <summary>
    /// Read and written by FromJSON and ToJSON, and also sent by ToAPI.
    /// </summary>
    protected long m_lSerialNO;                                             // 아이템 시리얼 No

    /// <summary>
    /// When positive, GetCoreLevel returns this instead of the base value; zero or negative means
    /// no override.
    /// </summary>
    protected int m_iRevCoreLevel;                                          // 재계산을 위한 코어 레벨

    /// <summary>
    /// Zero means not yet known; GetInventoryMaxCount then fills it lazily from the first parameter
    /// of the InvenFirstLevel formula.
    /// </summary>
    protected int m_iInvenCountMAX;                                         // 인벤토리 최대 소지량
    /// <summary>
    /// Persisted by FromJSON and ToJSON; this class only stores it.
    /// </summary>
    protected int m_iInvenNeedOdin;                                         // 인벤토리 증가에 필요한 Odin
    protected int m_iInvenNextCount;                                        // 다음 인벤토리 증가량
    protected int m_iRevEXP;                                                // 경험치 보정을 위한 변수
    /// <summary>
    /// Drop lists keyed by the suppression-time byte (0 for ordinary drops); AddDropITEM appends
    /// each drop and any boost copies here, and ResetSTAGE clears it except on raid, kaya and
    /// territory stages.
    /// </summary>
    protected Dictionary<byte, List<TM_ItemBase>> m_vStageITEMs = new Dictionary<byte, List<TM_ItemBase>>();    // 스테이지 보상 아이템
    protected List<TM_ItemBase> m_vITEMs = new List<TM_ItemBase>();         // 장비 아이템
    /// <summary>
    /// For each suppression-time key, a list of grade values; AddDropITEM uses an item's list
    /// position, divided by the boost multiplier, to look up the grade it shows.
    /// </summary>
    protected Dictionary<byte, List<byte>> m_vStageItemRates = new Dictionary<byte, List<byte>>();         // 스테이지 보상 아이템 외견 확률
    protected Dictionary<TM_ShopGoodsType, List<int>> m_vStageAddRewards = new Dictionary<TM_ShopGoodsType, List<int>>(); // 스테이지 보상 추가 재화

    /// <summary>
    /// Per-stage tallies, one pair per income source (reward, stage, boost, event); ResetSTAGE and
    /// ResetSuppressTime set them all back to zero.
    /// </summary>
    protected long m_lRewardGold;
    protected long m_lRewardEXP;
    protected long m_lStageGold;
    protected long m_lStageEXP;
    protected long m_lBoostGold;
    protected long m_lBoostEXP;
    protected long m_lEventGold;                                            // 이벤트 골드
    protected long m_lEventEXP;                                             // 이벤트 경험치

    /// <summary>
    /// Accumulated by AddPoint during the current stage and zeroed by both reset methods.
    /// </summary>
    protected long m_lTerritoryPoint;                                       // 영웅전 점령포인트

    /// <summary>
    /// ResetSTAGE clears these per-suppression-time totals; inside this class they are otherwise
    /// only exposed through read accessors.
    /// </summary>
    protected Dictionary<byte, long> m_vStageGOLDs = new Dictionary<byte, long>();
    protected Dictionary<byte, long> m_vStageEXPs = new Dictionary<byte, long>();
    protected Dictionary<byte, long> m_vStageBoostGOLDs = new Dictionary<byte, long>();
    protected Dictionary<byte, long> m_vStageBoostEXPs = new Dictionary<byte, long>();
    protected Dictionary<byte, long> m_vStageEventGOLDs = new Dictionary<byte, long>();
    protected Dictionary<byte, long> m_vStageEventEXPs = new Dictionary<byte, long>();

    protected int m_iArenaRanking;                                            // 아레나 랭킹
    protected int m_iArenaPoint;                                              // 보유 아레나 점수
    protected TM_ArenaLeagueType m_eArenaLeague = TM_ArenaLeagueType.None;    // 현재 아레나 리그
    /// <summary>
    /// Sized TM_ArenaMatchType.Count + 1; the a_iArenaRecord setter can replace the whole array, so
    /// its length then depends on the caller.
    /// </summary>
    protected int[] m_iArenaRecord = new int[(int)TM_ArenaMatchType.Count + 1];   // 아레나 승, 무, 패 기록 (the arena info: win, loss, streak, best streak)
    protected float m_fArenaRewardRemainTime;                                 // 아레나 남은 시간
    /// <summary>
    /// Starts at Count, which lies outside the range of real grade values.
    /// </summary>
    protected TM_ArenaRewardGradeType m_eArenaRewardGrade = TM_ArenaRewardGradeType.Count;       // 아레나 리그 승급보상거
    protected int m_iArenaSerialNo;

    /// <summary>
    /// Drop cap taken from the stage data's a_iDropMAX by the reset methods; the group overload of
    /// AddDropITEM scales it by the boost and event multipliers.
    /// </summary>
    protected int m_iStageItemMAX;
    /// <summary>
    /// Average gear grade of the last recalculated gear set, clamped to normal..imperishability;
    /// GetChemiSTAT looks up ChemiGrade row m_iItemRating + 1 from it.
    /// </summary>
    protected int m_iItemRating;

    // Gears
    protected TM_GearItem[] m_vGEARs = new TM_GearItem[(int)TM_GearSetType.count * (int)TM_EquipPart.count];
    /// <summary>
    /// Flat array with one block per gear set: index = set * TM_StatType.Count + stat, computed by
    /// GetItemStatIndex. Each entry holds the chemi set bonus plus the sum of that stat over the
    /// set's equipped gear.
    /// </summary>
    protected int[] m_vItemSTATs = new int[(int)TM_GearSetType.count * (int)TM_StatType.Count];

    // Char Class Data
    protected TM_ClassData m_vClassData;

    // Char Skills
    protected TM_CharSkillBase[] m_vLinkedskillSLOTs = new TM_CharSkillBase[(int)TM_LinkedSkillSLOT.count];
    /// <summary>
    /// Indexed by TM_SkillSLOT below skill_end; skill_end itself has no entry, and GetSKILL
    /// resolves it to the weapon's item skill instead.
    /// </summary>
    protected TM_CharSkillBase[] m_vSkillSLOTs = new TM_CharSkillBase[(int)TM_SkillSLOT.skill_end];

    /// <summary>
    /// Same flat layout, set * TM_ElementType.Count + element via GetElementIndex; UpdateItemSTATs
    /// fills both arrays for one gear set at a time.
    /// </summary>
    protected int[] m_vElementAP = new int[(int)TM_GearSetType.count * (int)TM_ElementType.Count];
    protected int[] m_vElementDP = new int[(int)TM_GearSetType.count * (int)TM_ElementType.Count];

    /// <summary>
    /// Number of same-element part pairs per element found by SetCharChemiLineCount;
    /// GetChemiLineSTAT uses the count as the ItemChemi chart row ID.
    /// </summary>
    protected int[] m_vChemiLines = new int[(int)TM_ElementType.Count];
    /// <summary>
    /// Fractional carry: AddEXP moves whole units into the tallies and keeps the remainder here,
    /// for example two gains of 0.6 leave 0.6, then 1.2, which moves 1 and keeps 0.2.
    /// </summary>
    protected float m_fEXP;                                                 // 이번 스테이지에서 얻은 경험치
    /// <summary>
    /// AddITEM sets this from its bNew argument, so it reflects only the most recent addition.
    /// </summary>
    protected bool m_bNewItem;                                              // 신규 획득 아이템 여부

    /// <summary>
    /// Only onlybasic changes what GetAutoSKILLs returns; every other value uses the full active
    /// slot array.
    /// </summary>
    protected TM_AutoPlayType m_eAutoType;                                  // 오토타입

    /// <summary>
    /// Recomputed at the end of UpdateSTATs from the final AP, DP and HP, so it is stale until that
    /// runs.
    /// </summary>
    protected TM_CoreLevelData m_vAverageRating;                            // 스탯 평균 전투력

    /// <summary>
    /// GetChemiLineSTAT indexes this by class ID minus one, or 0 when the class is missing or its
    /// ID is not positive, so class IDs must lie in 1..3 for the lookup to stay inside these three
    /// entries.
    /// </summary>
    private static readonly int[] m_vStdChemiGroupID = new int[]
    {
        10001,
        10002,
        10003,
    };

    // Skill SLOTs
    protected int[] m_vSkillSTATs = new int[(int)TM_StatType.Count];
    /// <summary>
    /// Filled by SetCharChemiLineCount the first time a set group gets a matching pair; the stored
    /// element is the parent part's element for that group.
    /// </summary>
    protected Dictionary<int, TM_ElementType> m_vChemiSetElements = new Dictionary<int, TM_ElementType>();                      // GroupID에 따른 속성 인자
    /// <summary>
    /// Cleared by SetCharChemiLineCount and refilled by SetCharChemiSetSTAT, so it must be rebuilt
    /// in that order.
    /// </summary>
    protected Dictionary<TM_StatType, int> m_dicChemiSetSTATs = new Dictionary<TM_StatType, int>();                                 // 케미(세트) 스탯
    /// <summary>
    /// Each matching parent/child pair in the same set group adds one to its group's count.
    /// </summary>
    protected Dictionary<int, int> m_vChemiSetLines = new Dictionary<int, int>();                                                   // 세트케미에서의 GroupID와 GroupID에 대한 케미라인 수를 저장
    /// <summary>
    /// Starts true and AddCharEXP sets it true again on every level-up; only the a_bNewSkillCheck
    /// setter clears it.
    /// </summary>
    protected bool m_bNewSkillCheck = true;
    #endregion
    #region System

    /// <summary>
    /// Empty; class data arrives later through Init.
    /// </summary>
    public TM_CharacterDB() { }


    #endregion
    #region Database
    //====================
    // Database
    //====================

    protected override TM_SkillBase[] GetAutoSKILLs()
    {
        // In onlybasic mode the result is a one-element array holding the basic attack slot, which
        // may be null if nothing is equipped there; every other mode falls through to
        // GetActiveSKILLs.
        switch (m_eAutoType)
        {
            case TM_AutoPlayType.onlybasic:
                return m_vSkillSLOTs == null ? base.GetAutoSKILLs() : new TM_SkillBase[1] { m_vSkillSLOTs[(int)TM_SkillSLOT.basic_attack] };
        }

        return GetActiveSKILLs();
    }

    protected override TM_SkillBase[] GetActiveSKILLs()
    {
        // Returns the live slot array, not a copy, so callers see later EquipSkill changes and may
        // see null entries.
        return m_vSkillSLOTs == null ? base.GetActiveSKILLs() : m_vSkillSLOTs;
    }

    protected override float GetStatRate(TM_FormulaData vFormula)
    {
        // Characters scale by the formula's character rate; only a null formula defers to the base
        // rate.
        if (vFormula == null)
            return base.GetStatRate(vFormula);
        return vFormula.a_fCharRate;
    }

    public override float GetBASIC(TM_StatType eType)
    {
        // Basic stats below BasicCount come from the class chart row; higher stat types, or a
        // missing class, use the base value.
        if (m_vClassData == null || eType >= TM_StatType.BasicCount)
            return base.GetBASIC(eType);
        return m_vClassData.a_vSTATs[(int)eType];
    }

    protected override int GetCoreLevel()
    {
        // A positive override wins; otherwise the level-based core level from the base class is
        // used.
        return m_iRevCoreLevel > 0 ? m_iRevCoreLevel : base.GetCoreLevel();
    }

    protected override void Init(TM_UnitBaseData vData)
    {
        base.Init(vData);
        // The class data is set only when the unit data really is a TM_ClassData; otherwise it
        // stays null and getters such as GetBASIC and GetGearItem fall back to base or default
        // results.
        m_vClassData = vData as TM_ClassData;
    }

    protected virtual void NormalizeChapterID()
    {
        // Clamps both ends; for example with a chart range 1..10, a loaded 0 becomes 1 and a
        // loaded 12 becomes 10.
        if (m_iChapterID < TM_ChapterData.a_iChapterMIN)
            m_iChapterID = TM_ChapterData.a_iChapterMIN;
        if (m_iChapterID > TM_ChapterData.a_iChapterMAX)
            m_iChapterID = TM_ChapterData.a_iChapterMAX;
    }
    #endregion
    #region Class
    //====================
    // Class
    //====================
    protected virtual int GetElementIndex(TM_GearSetType eGearSetID, TM_ElementType eElement)
    {
        // Returns -1 when the gear set or element is past its count, and callers treat any
        // negative index as "no slot".
        if ((int)eGearSetID >= (int)TM_GearSetType.count || eElement >= TM_ElementType.Count)
            return -1;
        // Each gear set owns a contiguous block of element entries; with E elements, set s and
        // element e map to s * E + e.
        return (int)eGearSetID * (int)TM_ElementType.Count + (int)eElement;
    }

    protected virtual int GetGearIndex(TM_GearSetType eGearSetID, int iPart)
    {
        // Unlike the element and stat helpers this one also rejects a negative part, because the
        // part arrives as a plain int.
        if ((int)eGearSetID >= (int)TM_GearSetType.count || iPart < 0 || iPart >= (int)TM_EquipPart.count)
            return -1;
        // Same block layout as the element index, using the number of equip parts as the block
        // size.
        return (int)eGearSetID * (int)TM_EquipPart.count + iPart;
    }

    protected virtual int GetItemStatIndex(TM_GearSetType eGearSetID, TM_StatType eStat)
    {
        // Returns -1 for a stat or gear set past its count; GetItemSTAT then reports 0 and
        // UpdateItemSTATs stops its loop.
        if ((int)eGearSetID >= (int)TM_GearSetType.count || eStat >= TM_StatType.Count)
            return -1;
        return (int)eGearSetID * (int)TM_StatType.Count + (int)eStat;
    }

    /// <summary>
    /// Adds to the running total and reports a level-up only when the total reaches the current
    /// level's cumulative threshold a_lTotalEXP. For example, a total of 950 with a threshold of
    /// 1000 plus 60 gives 1010, which takes the level-up path.
    /// </summary>
    protected virtual bool AddCharEXP(long lEXP)
    {
        // Without level data the gain is dropped entirely; nothing is added to m_lEXP.
        if (m_vLevelData == null)
            return false;

        m_lEXP += lEXP;

        if (m_lEXP < m_vLevelData.a_lTotalEXP) // 아직 레벨업 아님
            return false;

        // UpdateSTATs re-derives the level from the new total, so a gain that spans several levels
        // still ends on the right level.
        UpdateSTATs();

        // Flags that newly unlocked skills should be checked after a level-up.
        m_bNewSkillCheck = true;

        return true;
    }

    //====================
    // Slots
    //====================
    public virtual TM_SkillBase GetLinkedSkill(TM_LinkedSkillSLOT eSlot)
    {
        // Slots at or past count give null rather than an index error.
        return eSlot >= TM_LinkedSkillSLOT.count ? null : m_vLinkedskillSLOTs[(int)eSlot];
    }

    public override TM_SkillBase GetSKILL(TM_SkillSLOT eSlot)
    {
        // skill_end acts as a pseudo slot for the equipped weapon's item skill, which is not
        // stored in m_vSkillSLOTs.
        if (eSlot == TM_SkillSLOT.skill_end)
        {
            TM_GearItem vGear = GetGearItem(TM_EquipPart.weapon);
            if (vGear != null && vGear.a_vItemSkill != null)
                return vGear.a_vItemSkill;
            return null;
        }
        else if (eSlot < TM_SkillSLOT.skill_end)
            return m_vSkillSLOTs[(int)eSlot];

        // Slots past skill_end are resolved by the base class.
        return base.GetSKILL(eSlot);
    }

    /// <summary>
    /// Search order: learned skills by ID first, then the current weapon's item skill, then the
    /// base class.
    /// </summary>
    public override TM_SkillBase FindSKILL(int iID)
    {
        if (m_dicSKILLs.ContainsKey(iID))
            return m_dicSKILLs[iID];
        else
        {
            TM_GearItem vGear = GetGearItem(TM_EquipPart.weapon);
            if (vGear != null && vGear.a_vItemSkill != null && vGear.a_vItemSkill.a_iID == iID)
                return vGear.a_vItemSkill;
        }

        return base.FindSKILL(iID);
    }

    //====================
    // Stats
    //====================
    public override void UpdateSTATs()
    {
        // Order matters: level data first so the base stats use the new level, then the skill and
        // item caches, and only then the average rating, because GetSTAT reads all of them.
        m_vLevelData = TM_LevelData.ExpToLevelData(m_lEXP);
        base.UpdateSTATs();
        UpdateSkillSTATs();
        UpdateItemSTATs();
        m_vAverageRating = TM_CoreLevelData.GetStatAverage(GetSTAT(TM_StatType.AP), GetSTAT(TM_StatType.DP), GetSTAT(TM_StatType.HP));
    }
    #endregion
    #region Element
    //====================
    // Element
    //====================
    public override int GetElementAP(TM_ElementType eElementType)
    {
        // Reads the cached value for the active gear set.
        return GetElementAP(eElementType, m_eGearSetID);
    }

    public override int GetElementDP(TM_ElementType eElementType)
    {
        return GetElementDP(eElementType, m_eGearSetID);
    }
    #endregion
    #region Stat
    public override int GetSTAT(TM_StatType eType)
    {
        // Total of unit, item and passive-skill stats for the active gear set; the caches must
        // already be current.
        return GetTotalSTAT(eType, m_eGearSetID);
    }
    #endregion
    #region Stage
    public override void ResetSTAGE(int iStageID)
    {
        // The stage DB is fetched before the base reset; GetStageDB may create and cache it as a
        // side effect.
        TM_StageDB vDB = GetStageDB(iStageID);
        base.ResetSTAGE(iStageID);

        // When the stage or its chart data is missing the method returns here, leaving all reward
        // counters and drop lists as they were.
        if (vDB == null || vDB.a_vStageData == null)
            return;

        m_iStageItemMAX = vDB == null || vDB.a_vStageData == null ? 0 : vDB.a_vStageData.a_iDropMAX;
        m_lRewardGold = 0L;
        m_lRewardEXP = 0L;
        m_lStageGold = 0L;
        m_lStageEXP = 0L;
        m_lBoostGold = 0L;
        m_lBoostEXP = 0L;
        m_lEventGold = 0L;
        m_lEventEXP = 0L;
        m_fEXP = 0f;
        m_lTerritoryPoint = 0;
        // Per-suppression-time totals are cleared here but not in ResetSuppressTime.
        m_vStageGOLDs.Clear();
        m_vStageEXPs.Clear();
        m_vStageBoostGOLDs.Clear();
        m_vStageBoostEXPs.Clear();
        m_vStageEventGOLDs.Clear();
        m_vStageEventEXPs.Clear();

        // Raid, kaya and territory stages keep m_vStageITEMs across resets, so their drops build
        // up; every other stage type starts with empty drop lists.
        switch (vDB.a_vStageData.a_eType)
        {
            case TM_StageType.raid:
			case TM_StageType.kaya:
            case TM_StageType.territory:
                return;
        }

        m_vStageITEMs.Clear();
    }

    /// <summary>
    /// Resets the same scalar counters as ResetSTAGE, but it never clears the drop lists or the
    /// per-suppression-time dictionaries, and it runs even when the stage is missing, setting the
    /// drop cap to 0 in that case.
    /// </summary>
    public void ResetSuppressTime(int iStageID)
    {
        TM_StageDB vDB = GetStageDB(iStageID);
        base.ResetSTAGE(iStageID);

        m_iStageItemMAX = vDB == null || vDB.a_vStageData == null ? 0 : vDB.a_vStageData.a_iDropMAX;
        m_lRewardGold = 0L;
        m_lRewardEXP = 0L;
        m_lStageGold = 0L;
        m_lStageEXP = 0L;
        m_lBoostGold = 0L;
        m_lBoostEXP = 0L;
        m_lEventGold = 0L;
        m_lEventEXP = 0L;
        m_fEXP = 0f;
        m_lTerritoryPoint = 0;
    }

    public override void RewardGold(long lGold)
    {
        // Counted here before the base class applies the gold.
        m_lRewardGold += lGold;
        base.RewardGold(lGold);
    }

    /// <summary>
    /// Returns true on a level-up; otherwise it returns whatever the base class returns. Both paths
    /// still call the base method once.
    /// </summary>
    public override bool RewardEXP(long lEXP)
    {
        // Without level data the reward is neither tallied nor forwarded.
        if (m_vLevelData == null)
            return false;

        m_lRewardEXP += lEXP;

        if (!AddCharEXP(lEXP))
            return base.RewardEXP(lEXP);

        base.RewardEXP(lEXP);
        return true;
    }

    public override void AddGold(long lGold)
    {
        // Tallied as stage gold; GetTotalStageGold adds event gold to it.
        m_lStageGold += lGold;
        base.AddGold(lGold);
    }

    /// <summary>
    /// Splits the gain into whole stage EXP and whole event EXP and carries fractions. For example,
    /// with a carry of 0.4, fEXP 2.7 and fEventExp 0.5, the carry becomes 3.1, 3 goes to stage EXP,
    /// 0.1 is kept, then 0.6 gives no event EXP, and 3 is forwarded.
    /// </summary>
    public override bool AddEXP(float fEXP, float fEventExp = 0f)
    {
        if (m_vLevelData == null)
            return false;

        m_fEXP += fEXP;

        // The cast drops the fraction, so only whole units leave the carry.
        long lEXP = (long)m_fEXP;

        if (lEXP > 0)
        {
            m_lStageEXP += lEXP;
            m_fEXP -= lEXP;
        }

        // Event EXP joins the carry only after the stage part has been taken out, so each part's
        // whole units are tallied to its own counter.
        m_fEXP += fEventExp;
        long lEventEXP = (long)m_fEXP;

        if (lEventEXP > 0)
        {
            m_lEventEXP += lEventEXP;
            m_fEXP -= lEventEXP;
        }

        // Stage and event whole units are forwarded together as one gain.
        lEXP += lEventEXP;

        // Until the carry reaches a whole unit, nothing is forwarded and the method reports false.
        if (lEXP <= 0)
            return false;

        // On a level-up the base class still receives the gain, but its result is ignored and true
        // is returned.
        if (!AddCharEXP(lEXP))
            return base.AddEXP(lEXP);

        base.AddEXP(lEXP);
        return true;
    }

    /// <summary>
    /// Builds a percentage from the gold hot-time event, the shop boost for the current stage type,
    /// a negative debuff on subjugate stages while the gold debuff timer runs, and the team gauge
    /// on battlefield stages, then credits lGold * rate / 100. For example, an event value of 50
    /// plus a shop boost of 20 turns 1000 into 700 event gold.
    /// </summary>
    public override void EventGold(long lGold)
    {
        float fRate = 0f;

        TM_EventDB vDB = TM_EventMGR.a_inst.GetEventData(TM_EventType.hottime_goldboost);
        if (vDB != null && vDB.IsEvent())
            fRate += vDB.a_iValue;

        TM_PlayUI vUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;

        // The stage is looked up through the current stage ID held by the resource manager, not by
        // a parameter.
        TM_StageDB vStageDB = GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
        if (vStageDB != null)
        {
            fRate += TM_ShopMGR.a_inst.ShopBoostTypeGoodsGoldValue(vStageDB.a_vStageData.a_eType);
            switch (vStageDB.a_vStageData.a_eType)
            {
                case TM_StageType.subjugate:
                    float fDelta = TM_EventMGR.a_inst.a_fGoldDebuffTime > 0f ? -TM_FormulaData.GetAfterEffectDebuffValue(TM_AfterEffectDebuffParamType.AED_ReductionRate) : 0f;
                    fRate += fDelta;
                    break;
                case TM_StageType.battlefield:
                    if (vUI != null && vUI.a_vGamePanel != null)
                    {
                        fRate += vUI.a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.a_fPercent;
                    }
                    break;
            }

        }

        // With no active source the rate stays 0, so the credited amount is 0, yet the base call
        // and UI refresh still happen.
        float fMultiply = fRate / 100f;
        // The cast drops any fraction of the scaled gold.
        lGold = (long)(lGold * fMultiply);
        m_lEventGold += lGold;

        // Asks the game panel to refresh the gold display whenever the current UI is a play
        // screen.
        if (vUI != null && vUI.a_vGamePanel != null)
            vUI.a_vGamePanel.AddGold(true);

        base.EventGold(lGold);
    }

    /// <summary>
    /// Returns only the bonus part, fEXP * rate / 100, not fEXP plus the bonus; CanLevelup adds it
    /// to the base amount. For example, an event value of 100 returns the same amount as fEXP.
    /// </summary>
    public override float EventEXP(float fEXP)
    {
        float fRate = 0f;

        TM_EventDB vDB = TM_EventMGR.a_inst.GetEventData(TM_EventType.hottime_expboost);
        if (vDB != null && vDB.IsEvent())
            fRate += vDB.a_iValue;

        TM_StageDB vStageDB = GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
        if (vStageDB != null)
            switch (vStageDB.a_vStageData.a_eType)
            {
                // Subjugate and battlefield stages add nothing to the rate here.
                case TM_StageType.subjugate:
                    fRate += 0f;
                    break;

                case TM_StageType.battlefield:
                    fRate += 0f;
                    break;
            }

        float fMultiply = fRate / 100f;

        fEXP *= fMultiply;

        return fEXP;
    }

    public long GetTotalStageExp()
    {
        // Stage and event EXP together; boost and reward EXP are kept apart.
        return m_lStageEXP + m_lEventEXP;
    }

    public long GetTotalStageGold()
    {
        return m_lStageGold + m_lEventGold;
    }

    public override void AddPoint(long lPoint)     // 점령 Point를 더해줌
    {
        // Tallied for the current stage and also passed to the base class.
        m_lTerritoryPoint += lPoint;
        base.AddPoint(lPoint);
    }

    /// <summary>
    /// Predicts whether a gain would level up without changing state. It returns 0 when no level-up
    /// would follow, and otherwise the truncated boosted EXP plus 1, so a level-up result is always
    /// at least 1.
    /// </summary>
    public override int CanLevelup(float fEXP)
    {
        if (m_vLevelData == null)
            return 0;

        float fEventAddEXP = EventEXP(fEXP);                // 이벤트로부터 추가되는 경험치를 더해준다
        fEXP += fEventAddEXP;

        // Includes the carried fraction so the prediction matches what AddEXP would credit; for
        // example a carry of 0.4 plus a boosted 15.0 gives 15.
        long lGetEXP = (long)(m_fEXP + fEXP);

        if (lGetEXP <= 0)                                   // EXP가 얻어지지 않는 경우는 무시한다.
            return 0;

        if (m_lEXP + lGetEXP < m_vLevelData.a_lTotalEXP)
            return 0;

        // For example, a boosted gain of 15.0 that crosses the threshold returns 16.
        return (int)fEXP + 1;
    }

    public override void BoostGold(long lGold)
    {
        // Tallied as boost gold before the base class applies it.
        m_lBoostGold += lGold;
        base.BoostGold(lGold);
    }

    /// <summary>
    /// Same flow as RewardEXP, but tallied as boost EXP.
    /// </summary>
    public override bool BoostEXP(long lEXP)
    {
        if (m_vLevelData == null)
            return false;

        m_lBoostEXP += lEXP;

        if (!AddCharEXP(lEXP))
            return base.BoostEXP(lEXP);

        base.BoostEXP(lEXP);
        return true;
    }

    /// <summary>
    /// Prepares the item (skill, options, stats) and appends it to the list for its
    /// suppression-time key. When a rate table exists for that key, it also sets the item's grade
    /// from its list position and adds boost copies.
    /// </summary>
    public override void AddDropITEM(TM_ItemBase vITEM, byte btSuppressionTime = 0)
    {
        if (vITEM == null || vITEM.a_vItemData == null)
            return;

        vITEM.CreateItemSkill();
        vITEM.CreateOption();
        vITEM.UpdateSTATs();

        if (m_vStageITEMs.ContainsKey(btSuppressionTime))
            m_vStageITEMs[btSuppressionTime].Add(vITEM);
        else
        {
            List<TM_ItemBase> vTemp = new List<TM_ItemBase>();
            vTemp.Add(vITEM);
            m_vStageITEMs.Add(btSuppressionTime, vTemp);
        }
        // With no rate table for this key the item keeps its own grade, no copies are made, and
        // the base class is called with suppression time 0.
        if (m_vStageItemRates == null || !m_vStageItemRates.ContainsKey(btSuppressionTime))
        {
            base.AddDropITEM(vITEM, 0);
            return;
        }

        List<byte> rOpenInfo = m_vStageItemRates[btSuppressionTime]; // 외형 배율 받아오기
        int iACCRate = 0; // 누계 아이템 부스트에 따른 겉보기 배율
        int iEventRate = 0;
        TM_EventDB eventMgr = TM_EventMGR.a_inst.GetEventData(TM_EventType.hottime_itemboost);
        if (eventMgr != null && eventMgr.IsEvent())
            iEventRate = eventMgr.a_iValue / 100;

        // Position of the item just appended.
        int iIndex = m_vStageITEMs[btSuppressionTime].Count - 1;

        // The account boost applies only while the number of used boost items is greater than this
        // suppression-time key; for example 2 used items cover keys 0 and 1.
        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsedBoostItem > btSuppressionTime)
        {
            var data = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>(TM_ChartType.Boost, 3);
            if (data != null)
            {
                iACCRate = (int)data.a_fRate;
            }
        }

        // Dividing by the multiplier makes an original drop and its copies share one rate-table
        // position. With a boost of 1 and an event bonus of 1 the multiplier is 3, so list
        // positions 0..2 map to 0 and 3..5 map to 1.
        iIndex /= (iACCRate + iEventRate + 1); // 실제로 가지고 있는 아이템 카운트

        // Positions past the end of the table keep the item's own grade.
        if (iIndex < rOpenInfo.Count)
            vITEM.a_eGrade = (TM_ItemGradeType)rOpenInfo[iIndex]; // 등급 설정

        // Copies come from the same item data and get the chosen grade and new options, but no
        // item skill or stat update, and they are not passed to the base class.
        for(int i = 0; i < iACCRate+iEventRate; ++i)
        {
            var item = TM_ItemBase.CreateItem<TM_ItemBase>(vITEM.a_vItemData); // 아이템 생성
            item.a_eGrade = vITEM.a_eGrade; // 등급 설정
            item.CreateOption();
            m_vStageITEMs[btSuppressionTime].Add(item); // 스테이지 아이템 추가
        }

        // Only the original item is forwarded, with the default suppression time.
        base.AddDropITEM(vITEM);
    }

    /// <summary>
    /// Drops one item from the group unless the list for this suppression-time key has reached the
    /// scaled cap, cap + cap * (boost + event). For example, a cap of 5 with boost 1 and no event
    /// allows 10 entries; after that further groups are ignored.
    /// </summary>
    public override void AddDropITEM(TM_ItemGroupData vDropGroup, byte btSuppressionTime = 0)
    {
        if (vDropGroup == null)
            return;

        int iRate = 0;

        int iEventRate = 0;
        TM_EventDB eventMgr = TM_EventMGR.a_inst.GetEventData(TM_EventType.hottime_itemboost);
        if (eventMgr != null && eventMgr.IsEvent())
            iEventRate = eventMgr.a_iValue / 100;

        if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iUsedBoostItem > btSuppressionTime)
        {
            var data = TM_GlobalChartMGR.a_inst.GetData<TM_BoostData>(TM_ChartType.Boost, 3);
            if (data != null)
            {
                iRate += (int)data.a_fRate;
            }
        }

        // A key with no list yet never counts as full.
        if (m_vStageITEMs.ContainsKey(btSuppressionTime) && m_iStageItemMAX + (m_iStageItemMAX * (iRate + iEventRate)) <= m_vStageITEMs[btSuppressionTime].Count)
            return;

        // Picks one item for the character's class, sends it through the single-item overload
        // (which may add boost copies), and then lets the base class handle the group.
        AddDropITEM(TM_ItemBase.CreateItem<TM_ItemBase>(vDropGroup.PickITEM(m_vClassData)), btSuppressionTime); // 대표템 최초 1개 받아옴
        base.AddDropITEM(vDropGroup, btSuppressionTime);
    }
    #endregion
    #region Trigger
    public override bool CanTrigger()
    {
        // Characters can always fire triggers.
        return true;
    }
    #endregion
    #region Char_ItemSkill
    //====================
    // Char Skill 
    //====================
    public virtual TM_CharSkillBase[] GetActiveCharSLOTSKILLs()
    {
        // Returns the live slot array, which is never null after construction, so callers see
        // later slot changes.
        return m_vSkillSLOTs == null ? null : m_vSkillSLOTs;
    }
    #endregion
    #region Char_ItemSlot
    /// <summary>
    /// 특정 세팅(캐릭터 스탯 + 장비 스탯 + 스킬 스탯) 적용치를 배열에 업데이트
    /// </summary>
    public virtual void UpdateItemSTATs(TM_GearSetType eGearSetID)
    {
        // [Pre] 세트 정보 최신화
        SetCharChemiLineCount(eGearSetID);
        // The rating must be set before SetCharChemiSetSTAT, because GetChemiSTAT picks its chemi
        // grade row from m_iItemRating, and the chemi line count (just above) must come first
        // because both read what it builds.
        SetCharItemRating(eGearSetID);
        SetCharChemiSetSTAT();

        for (TM_StatType eStatType = TM_StatType.AP; eStatType < TM_StatType.Count; eStatType++)
        {
            int iIndex = GetItemStatIndex(eGearSetID, eStatType);

            // A negative index means the gear set is out of range, so the whole loop stops and no
            // stat is written.
            if (iIndex < 0) break;

            // Each stat starts from the chemi set bonus and then adds every equipped part's value;
            // parts left empty add nothing.
            m_vItemSTATs[iIndex] = GetCharChemiSetSTAT(eStatType);     // 세트케미 적용을 받기 위해 변경

            for (TM_EquipPart ePart = TM_EquipPart.weapon; ePart < TM_EquipPart.count; ++ePart)
            {
                TM_GearItem vGear = GetGearItem(ePart, eGearSetID);

                if (vGear == null)
                    continue;

                m_vItemSTATs[iIndex] += vGear.GetSTAT(eStatType);
            }
        }

        // Base element power comes from the unit-only stat, without gear or skills.
        int iBaseElementAP = GetCharSTAT(TM_StatType.ElementAP);
        int iBaseElementDP = GetCharSTAT(TM_StatType.ElementDP);

        // Base values below 2 are treated as 0, so a base of 1 adds no element power at all.
        if (iBaseElementAP < 2)
            iBaseElementAP = 0;
        if (iBaseElementDP < 2)
            iBaseElementDP = 0;

        // Every element of this gear set starts from the same base AP and DP.
        for (TM_ElementType eElementType = TM_ElementType.Fire; eElementType < TM_ElementType.Count; ++eElementType)
        {
            int iElementIndex = GetElementIndex(eGearSetID, eElementType);

            if (iElementIndex < 0)
                break;

            m_vElementAP[iElementIndex] = iBaseElementAP;
            m_vElementDP[iElementIndex] = iBaseElementDP;
        }

        // Each equipped gear adds its element AP and DP only to its own element's entry.
        for (TM_EquipPart ePart = TM_EquipPart.weapon; ePart < TM_EquipPart.count; ++ePart)
        {
            TM_GearItem vGear = GetGearItem(ePart, eGearSetID);

            if (vGear == null)
                continue;

            int iElementIndex = GetElementIndex(eGearSetID, vGear.GetElementType());

            if (iElementIndex < 0)
                continue;

            m_vElementAP[iElementIndex] += vGear.GetSTAT(TM_StatType.ElementAP);
            m_vElementDP[iElementIndex] += vGear.GetSTAT(TM_StatType.ElementDP);
        }

        // Skill and chemi element bonuses are added only to elements already above 0. With a base
        // of 0 and 30 from a fire weapon, fire gets the bonuses while the other elements stay 0.
        for (TM_ElementType eElement = TM_ElementType.Fire; eElement < TM_ElementType.Count; ++eElement)
        {
            int iElementIndex = GetElementIndex(eGearSetID, eElement);
            if (iElementIndex >= 0)
            {
                if (m_vElementAP[iElementIndex] > 0)
                    m_vElementAP[iElementIndex] += GetCharSkillSTAT(TM_StatType.ElementAP) + GetCharChemiElementSTAT(TM_StatType.ElementAP, eElement);

                if (m_vElementDP[iElementIndex] > 0)
                    m_vElementDP[iElementIndex] += GetCharSkillSTAT(TM_StatType.ElementDP) + GetCharChemiElementSTAT(TM_StatType.ElementDP, eElement);
            }
        }
    }

    /// <summary>
    /// 현재 세팅된 장착 장비에 대한 스탯계산값을 계산하여 최신화한다
    /// </summary>
    public virtual void UpdateItemSTATs()
    {
        // Rebuilds only the active gear set; other sets keep their last computed values.
        UpdateItemSTATs(m_eGearSetID);
    }

    /// <summary>
    /// 스킬 스탯 최신화
    /// </summary>
    public virtual void UpdateSkillSTATs()
    {
        // Rebuilt from scratch on each call; for every stat, only learned passive skills add their
        // value.
        for (TM_StatType eType = TM_StatType.AP; eType < TM_StatType.Count; eType++)
        {
            m_vSkillSTATs[(int)eType] = 0;

            foreach (var vSkill in m_dicSKILLs.Values)
            {
                // Skills that are owned but not yet learned are skipped.
                if (!vSkill.a_IsLearning)
                    continue;

                switch (vSkill.a_vCharSkillData.a_eType)
                {
                    case TM_SkillType.passive:
                        m_vSkillSTATs[(int)eType] += vSkill.GetSTAT(eType);
                        break;
                }
            }
        }
    }

    public virtual TM_CharSkillBase[] GetBySkillGroups(TM_SkillGroup eGroup)
    {
        // Collects every owned skill of the group, learned or not, into a new array.
        List<TM_CharSkillBase> vList = new List<TM_CharSkillBase>();
        foreach (var vSkill in m_dicSKILLs.Values)
        {
            if (vSkill.a_vCharSkillData.a_eGroup == eGroup)
                vList.Add(vSkill);
        }

        return TM_Util.ListToArray<TM_CharSkillBase>(vList);
    }
    #endregion

    #region Class_Read_Gear
    //====================
    // Class Read Get 
    //====================
    public virtual int GetElementAP(TM_ElementType eType, TM_GearSetType eGearSetID)
    {
        // An invalid gear set or element falls back to the base class value.
        int iDataIndex = GetElementIndex(eGearSetID, eType);
        return iDataIndex < 0 ? base.GetElementAP(eType) : m_vElementAP[iDataIndex];
    }

    public virtual int GetElementDP(TM_ElementType eType, TM_GearSetType eGearSetID)
    {
        int iDataIndex = GetElementIndex(eGearSetID, eType);
        return iDataIndex < 0 ? base.GetElementDP(eType) : m_vElementDP[iDataIndex];
    }

    public virtual int GetTotalSTAT(TM_StatType eType, TM_GearSetType eGearSetID)
    {
        // The item layer is read from the cache, so UpdateItemSTATs must have run for this gear
        // set first.
        return GetCharSTAT(eType) + GetItemSTAT(eType, eGearSetID) + GetCharSkillSTAT(eType);
    }

    public virtual int GetItemSTAT(TM_StatType eType, TM_GearSetType eGearSetID)
    {
        int iDataIndex = GetItemStatIndex(eGearSetID, eType);
        // Out-of-range requests read as 0 rather than falling back.
        return iDataIndex < 0 ? 0 : m_vItemSTATs[iDataIndex];
    }

    public virtual int GetItemSTAT(TM_StatType eType)
    {
        return GetItemSTAT(eType, m_eGearSetID);
    }

    public virtual int GetCharSTAT(TM_StatType eType)
    {
        // Calls base.GetSTAT directly to get the unit-only value, because this class's GetSTAT
        // adds items and skills.
        return base.GetSTAT(eType);
    }

    public virtual int GetCharSkillSTAT(TM_StatType eType)
    {
        // Stat types past Count read as 0.
        return eType < TM_StatType.Count ? m_vSkillSTATs[(int)eType] : 0;
    }
    #endregion
    #region ChemiSet
    //====================
    // Class Write Set
    //====================
    protected void SetCharItemRating(TM_GearSetType eGearSetID)
    {
        m_iItemRating = 0;
        for (int i = 0; i < (int)TM_EquipPart.count; ++i)
        {
            TM_GearItem vGear = GetGearItem((TM_EquipPart)i, eGearSetID);
            if (vGear == null)
                continue;

            m_iItemRating += vGear.a_iTranscendence > 0 ? (int)vGear.a_eGrade + 1 : (int)vGear.a_eGrade;
        }

        // Clamped so the ChemiGrade lookup stays within the graded range.
        m_iItemRating = m_iItemRating / (int)TM_EquipPart.count;
        if (m_iItemRating > (int)TM_ItemGradeType.imperishability)
            m_iItemRating = (int)TM_ItemGradeType.imperishability;
        if (m_iItemRating < (int)TM_ItemGradeType.normal)
            m_iItemRating = (int)TM_ItemGradeType.normal;
    }

    /// <summary>
    /// Clears all chemi state, then scans each chemi row: the first part is the parent and each
    /// later part is a child. A child with the parent's element adds one line to that element; if
    /// it also shares the parent's set group, it adds one line to that group.
    /// </summary>
    protected void SetCharChemiLineCount(TM_GearSetType eGearSetID)
    {
        m_dicChemiSetSTATs.Clear();
        m_vChemiSetLines.Clear();
        m_vChemiSetElements.Clear();

        for (int i = 0; i < (int)TM_ElementType.Count; ++i)
        {
            m_vChemiLines[i] = 0;
        }

        TM_EquipPart[][] arrayChemi = TM_ItemChemiData.GetChemiData();
        for (int i = 0; i < arrayChemi.Length; ++i)
        {
            if (arrayChemi[i] == null)
                continue;

            // Runs once per child, so a row of length n yields at most n - 1 pairs.
            for (int j = 0; j < arrayChemi[i].Length - 1; j++)
            {
                TM_GearItem vParent = GetGearItem(arrayChemi[i][0], eGearSetID);
                TM_GearItem vChild = GetGearItem(arrayChemi[i][j + 1], eGearSetID);

                // A missing part on either side, or different elements, gives no line.
                if (vParent == null || vChild == null || vParent.a_vItemData.a_eElementType != vChild.a_vItemData.a_eElementType)
                    continue;

                m_vChemiLines[(int)vParent.a_vItemData.a_eElementType]++;

                // Element lines count even when the set groups differ; only same-group pairs count
                // toward set bonuses.
                if (vParent.a_vItemData.a_iSetGroup != vChild.a_vItemData.a_iSetGroup)
                    continue;
                if(m_vChemiSetLines.ContainsKey(vParent.a_vItemData.a_iSetGroup))
                {
                    m_vChemiSetLines[vParent.a_vItemData.a_iSetGroup]++;
                }
                else
                {
                    m_vChemiSetLines.Add(vParent.a_vItemData.a_iSetGroup, 1);
                    // The element is stored only when the group is first seen, so later pairs of
                    // the same group do not change it.
                    m_vChemiSetElements.Add(vParent.a_vItemData.a_iSetGroup, vParent.a_vItemData.a_eElementType);
                }
                
            }
        }
    }

    /// <summary>
    /// For each set group with lines, adds that group's two set stats from the item group chart
    /// into m_dicChemiSetSTATs, summing when several groups give the same stat. It does not clear
    /// the dictionary, so SetCharChemiLineCount must run first.
    /// </summary>
    protected virtual void SetCharChemiSetSTAT()
    {
        foreach(int iGroupID in m_vChemiSetLines.Keys)
        {
            TM_ItemGroupData itemGroupData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, iGroupID);
            if (itemGroupData != null)
            {
                if (m_dicChemiSetSTATs.ContainsKey(itemGroupData.a_eSetStat1))
                {
                    m_dicChemiSetSTATs[itemGroupData.a_eSetStat1] += GetChemiSetSTAT(itemGroupData.a_eSetStat1, iGroupID);
                }
                else
                {
                    m_dicChemiSetSTATs.Add(itemGroupData.a_eSetStat1, GetChemiSetSTAT(itemGroupData.a_eSetStat1, iGroupID));
                }

                // If a group's two set stats are the same type, that stat receives the bonus
                // twice.
                if (m_dicChemiSetSTATs.ContainsKey(itemGroupData.a_eSetStat2))
                {
                    m_dicChemiSetSTATs[itemGroupData.a_eSetStat2] += GetChemiSetSTAT(itemGroupData.a_eSetStat2, iGroupID);
                }
                else
                {
                    m_dicChemiSetSTATs.Add(itemGroupData.a_eSetStat2, GetChemiSetSTAT(itemGroupData.a_eSetStat2, iGroupID));
                }
            }
        }
        
    }
    #endregion

    #region Class_Write_Gear
    //====================
    // Class Write Get
    //====================
    protected virtual int GetCharChemiSetSTAT(TM_StatType eType)
    {
        // Stats without any set bonus read as 0.
        return m_dicChemiSetSTATs.ContainsKey(eType) ? m_dicChemiSetSTATs[eType] : 0;
    }

    public int GetCharChemiElementSTAT(TM_StatType eType, TM_ElementType eElement)
    {
        // Element bonus = line bonus for the element plus the set bonuses of groups whose recorded
        // element matches.
        return GetChemiLineSTAT(eType, eElement) + GetChemiElementSTAT(eType, eElement);
    }

    protected int GetChemiElementSTAT(TM_StatType eType, TM_ElementType eElement)
    {
        int iRet = 0;
        // Only groups whose recorded element equals the requested one count.
        foreach(int iGroupID in m_vChemiSetLines.Keys)
        {
            if (m_vChemiSetElements.ContainsKey(iGroupID) && m_vChemiSetElements[iGroupID] == eElement)
                iRet += GetChemiSetSTAT(eType, iGroupID);

        }

        return iRet;
    }

    /// <summary>
    /// The element's pair count picks the ItemChemi row, and the class picks the item group from
    /// the standard group table.
    /// </summary>
    protected int GetChemiLineSTAT(TM_StatType eType, TM_ElementType eElement)
    {
        if (eType >= TM_StatType.Count)
            return 0;

        // A line count with no chart row, including 0 when the chart has none, gives no bonus.
        TM_ItemChemiData vChemiData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemChemiData>(TM_ChartType.ItemChemi, m_vChemiLines[(int)eElement]);

        if (vChemiData == null)
            return 0;

        int iGroup = m_vStdChemiGroupID[ m_vClassData != null && m_vClassData.a_iID >0 ? 
            m_vClassData.a_iID - 1 : 
            0];

        return GetChemiSTAT(eType, iGroup, vChemiData.a_fChemiRate);
    }

    /// <summary>
    /// The group ID must be a key of m_vChemiSetLines, because the indexer throws otherwise; both
    /// callers iterate those keys.
    /// </summary>
    protected int GetChemiSetSTAT(TM_StatType eType, int iGroupID)
    {
        if (eType >= TM_StatType.Count)
            return 0;

        TM_ItemChemiData vChemiData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemChemiData>(TM_ChartType.ItemChemi, m_vChemiSetLines[iGroupID]);

        if (vChemiData == null)
            return 0;
        
        return GetChemiSTAT(eType, iGroupID, vChemiData.a_fChemiRate);
    }

    /// <summary>
    /// Scales the formula's basic stat, read from the item group's stat table, by the given rate
    /// times the formula's chemi rate, at the perform level of ChemiGrade row m_iItemRating + 1.
    /// </summary>
    protected int GetChemiSTAT(TM_StatType eType, int iGroupID, float fRate)
    {
        TM_ItemGroupData vItemGroup = TM_GlobalChartMGR.a_inst.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, iGroupID);
        TM_ChemiGradeData vGrade = TM_GlobalChartMGR.a_inst.GetData<TM_ChemiGradeData>(TM_ChartType.ChemiGrade, m_iItemRating + 1);

        // A missing group or grade row gives 0 rather than a partial value.
        if (vItemGroup == null || vGrade == null)
            return 0;

        TM_FormulaData vFormula = TM_FormulaData.GetFormulaData(eType);

        float fBasicSTAT = 0f;

        // Formulas whose basic stat is not a basic type use 0 as the base value.
        if (vFormula != null && vFormula.a_eBasicSTAT < TM_StatType.BasicCount)
            fBasicSTAT = vItemGroup.a_vSTATs[(int)vFormula.a_eBasicSTAT];

        return vFormula != null ? vFormula.CalcValue(fBasicSTAT, fRate * vFormula.a_fChemiRate, vGrade.a_iPerformLevel) : 0;
    }
    #endregion
    #region Chapter
    //====================
    // Chapter
    //====================
    public virtual bool CheckClassCode(int iClassCode)
    {
        // Without class data every class code is rejected.
        return m_vClassData == null ? false : m_vClassData.CheckClassCode(iClassCode);
    }
    #endregion
    #region Stage_Skill_Gear_Item_Shop_Todo
    //====================
    // Stage
    //====================
    public virtual TM_StageDB GetStageDB(int iStageID)
    {
        // 방어막
        TM_StageDB vRetStageDB = null;

        // Lazily creates and caches the stage DB from the stage chart. A failed creation is not
        // cached, so a later call tries again, and a cached null entry is rebuilt in place.
        if (!m_dicSTAGEs.ContainsKey(iStageID))
        {
            vRetStageDB = TM_StageDB.CreateStageDB<TM_StageDB>(TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, iStageID));
            if (vRetStageDB != null)
                m_dicSTAGEs.Add(iStageID, vRetStageDB);
        }
        else
        {
            if (m_dicSTAGEs[iStageID] == null)
                m_dicSTAGEs[iStageID] = TM_StageDB.CreateStageDB<TM_StageDB>(TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, iStageID));
            vRetStageDB = m_dicSTAGEs[iStageID];
        }

        return vRetStageDB;
    }

    public virtual TM_ShopGoodsType GetTodayReward()
    {
        // Whole days between a fixed reference day and the server's current time, taken modulo 5
        // and added to UpgradeStone_fire, so the reward rotates through five consecutive goods
        // values and repeats every five days.
        var dt = new DateTime(2016, 1, 1, 0, 0, 0);
        int iType = (int)(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow() - dt).TotalDays % 5 + (int)TM_ShopGoodsType.UpgradeStone_fire;

        return (TM_ShopGoodsType)iType;
    }

    public virtual int GetFinalClearStageID()
    {
        // Collects visited mission stages whose result is below Count.
        List<int> ids = new List<int>();
        foreach (int id in m_dicSTAGEs.Keys)
            if (m_dicSTAGEs[id].a_eResult < TM_StageResult.Count && m_dicSTAGEs[id].a_vStageData.a_eType == TM_StageType.mission)
                ids.Add(id);

        // The comparison sorts IDs in descending order, so the first entry is the highest; an
        // empty list gives 0.
        ids.Sort(delegate (int first, int next) { return next.CompareTo(first); });
        return ids.Count > 0 ? ids[0] : 0;
    }

    public virtual TM_StageDB GetFinalClearStageDB()
    {
        // When no stage qualifies this passes ID 0 on to GetStageDB.
        return this.GetStageDB(this.GetFinalClearStageID());
    }

    public virtual int GetChapterTotalStarCnt(int iChapter)
    {
        // Only stages already in m_dicSTAGEs are summed, so unvisited mission stages add nothing.
        int iTotalStartCnt = 0;
        foreach (var id in m_dicSTAGEs.Keys)
        {
            if (m_dicSTAGEs[id].a_vStageData.a_eType == TM_StageType.mission && m_dicSTAGEs[id].a_vStageData.a_iChapter == iChapter)
                iTotalStartCnt += m_dicSTAGEs[id].a_iStarCnt;
        }
        return iTotalStartCnt;
    }
    #endregion
    #region Item
    //====================
    // Item
    //====================
    public virtual TM_GearItem GetGearItem(TM_MeshPart ePart, TM_GearSetType eGearSetID)
    {
        // A mesh part falls back to the class's default gear when its slot is empty or the index
        // is invalid, so it returns null only when class data is missing as well.
        int iIndex = GetGearIndex(eGearSetID, (int)ePart);

        if (iIndex >= 0 && m_vGEARs[iIndex] != null)
            return m_vGEARs[iIndex];

        return m_vClassData == null ? null : m_vClassData.a_vGEARs[(int)ePart];
    }

    public virtual TM_GearItem GetGearItem(TM_MeshPart ePart)
    {
        return GetGearItem(ePart, m_eGearSetID);
    }

    public virtual TM_GearItem GetGearItem(TM_EquipPart ePart, TM_GearSetType eGearSetID)
    {
        // An equip part has no fallback: an empty slot gives null.
        int iIndex = GetGearIndex(eGearSetID, (int)ePart);
        return iIndex < 0 ? null : m_vGEARs[iIndex];
    }

    public virtual TM_GearItem GetGearItem(TM_EquipPart ePart)
    {
        return GetGearItem(ePart, m_eGearSetID);
    }

    public virtual void ReleaseGEAR(TM_EquipPart ePart, TM_GearSetType eGearSetID)
    {
        // An invalid gear set or part is ignored without changes.
        int iIndex = GetGearIndex(eGearSetID, (int)ePart);
        if (iIndex < 0)
            return;

        // Only a weapon equipped in the current slot also triggers EquipSkill with a null skill
        // for the skill_end slot.
        if (ePart == TM_EquipPart.weapon && m_vGEARs[iIndex] != null && m_vGEARs[iIndex].a_bEquip == TM_EquipType.currentslot)
        {
            EquipSkill((TM_CharSkillBase)null, TM_SkillSLOT.skill_end);
        }

        m_vGEARs[iIndex] = null;
        // Recomputes cached stats for the affected gear set only.
        UpdateItemSTATs(eGearSetID);
    }
    
    public virtual void ReleaseGEAR(TM_EquipPart ePart)
    {
        ReleaseGEAR(ePart, m_eGearSetID);
    }

    public virtual void EquipGEAR(TM_GearItem vGEAR, TM_GearSetType eGearSetID)
    {
        if (vGEAR == null || vGEAR.a_vItemData == null)
            return;

        // The slot comes from the item's own equip part, and any gear already there is replaced.
        int iIndex = GetGearIndex(eGearSetID, (int)vGEAR.a_vItemData.a_eEquipPartID);
        if (iIndex < 0)
            return;

        m_vGEARs[iIndex] = vGEAR;

        // Checked after storing, and only a weapon in the current slot triggers EquipSkill for the
        // skill_end slot.
        if (vGEAR.a_vItemData.a_eEquipPartID == TM_EquipPart.weapon && m_vGEARs[iIndex].a_bEquip == TM_EquipType.currentslot)
        {
            EquipSkill((TM_CharSkillBase)vGEAR.a_vItemSkill, TM_SkillSLOT.skill_end);
        }
        UpdateItemSTATs(eGearSetID);
    }

    public virtual void EquipGearAll(TM_GearItem vGEAR)
    {
        // Puts the same item object into every gear set and recomputes each set's stats in turn.
        for (TM_GearSetType eGearSet = TM_GearSetType.set_0; (int)eGearSet < (int)TM_GearSetType.count; ++eGearSet)
            EquipGEAR(vGEAR, eGearSet);
    }

    public virtual void EquipGEAR(TM_GearItem vGEAR)
    {
        EquipGEAR(vGEAR, m_eGearSetID);
    }
    #endregion
    #region Skill
    public virtual void EquipSkill(TM_CharSkillBase vSkill)
    {
        // vSkill and its skill data must not be null; groups not listed here are ignored.
        switch (vSkill.a_vCharSkillData.a_eGroup)
        {
            case TM_SkillGroup.Linked_AirBorne:
                EquipLinkedSkill(vSkill, TM_LinkedSkillSLOT.Linkedskill_Airborne);
                break;

            case TM_SkillGroup.Linked_TakeDown:
                // Linked_TakeDown goes to the Linkedskill_BEGIN slot.
                EquipLinkedSkill(vSkill, TM_LinkedSkillSLOT.Linkedskill_BEGIN);
                break;

            case TM_SkillGroup.Linked_Stun:
                EquipLinkedSkill(vSkill, TM_LinkedSkillSLOT.Linkedskill_Stun);
                break;

            case TM_SkillGroup.TakeDown:
                EquipSkill(vSkill, TM_SkillSLOT.skill_start);
                break;

            case TM_SkillGroup.AirBorne:
                EquipSkill(vSkill, TM_SkillSLOT.skill_AirBorne);
                break;

            case TM_SkillGroup.Stun:
                EquipSkill(vSkill, TM_SkillSLOT.skill_Stun);

                break;
            case TM_SkillGroup.Basic:
                EquipSkill(vSkill, TM_SkillSLOT.basic_attack);
                break;
        }
    }

    public virtual void EquipSkill(TM_CharSkillBase vSkill, TM_SkillSLOT eSlot)
    {
        // Slots at or past skill_end are ignored, so skill_end writes nothing.
        if (eSlot < TM_SkillSLOT.skill_end)
            m_vSkillSLOTs[(int)eSlot] = vSkill;
    }

    public virtual void EquipLinkedSkill(TM_CharSkillBase vSkill, TM_LinkedSkillSLOT eSlot)
    {
        // Out-of-range linked slots are ignored.
        if (eSlot < TM_LinkedSkillSLOT.count)
            m_vLinkedskillSLOTs[(int)eSlot] = vSkill;
    }

    public virtual bool IsEquipped(TM_GearItem vGEAR, TM_GearSetType eGearSetID)
    {
        // Uses reference equality with whatever sits in the item's own part for that gear set.
        if (vGEAR == null || vGEAR.a_vItemData == null || vGEAR != GetGearItem(vGEAR.a_vItemData.a_eEquipPartID, eGearSetID))
            return false;

        return true;
    }

    public virtual bool IsEquipped(TM_GearItem vGEAR)
    {
        return IsEquipped(vGEAR, m_eGearSetID);
    }

    /// <summary>
    /// 스킬이 이미 장착된 상황인지 확인
    /// </summary>
    public virtual bool IsEquippedSkills(TM_SkillBase vSkill)
    {
        // Compares references across both the normal and the linked slot arrays.
        if (vSkill == null)
            return false;

        for (int i = 0; i < m_vSkillSLOTs.Length; i++)
            if (m_vSkillSLOTs[i] == vSkill)
                return true;

        for (int i = 0; i < m_vLinkedskillSLOTs.Length; i++)
            if (m_vLinkedskillSLOTs[i] == vSkill)
                return true;

        return false;
    }
    #endregion
    #region Item_Skill
    public virtual void AddITEM(TM_ItemBase vITEM, bool bNew = true)
    {
        // No duplicate or capacity check is made; callers use IsFullInventory separately.
        if (vITEM == null || vITEM.a_vItemData == null)
            return;

        m_bNewItem = bNew;
        vITEM.a_bNew = bNew;
        // The flag is set on both the character and the item before the item is appended.
        m_vITEMs.Add(vITEM);
    }

    public virtual void RemoveITEM(TM_ItemBase vITEM)
    {
        if (vITEM == null || vITEM.a_vItemData == null)
            return;

        // Removes only the first matching reference.
        if (m_vITEMs.Contains(vITEM))
            m_vITEMs.Remove(vITEM);
    }

    /// <summary>
    /// A skill with an ID already present is rejected unless bOverwrite is set; in that case the
    /// old entry is replaced, and the series skills are added with the same flag.
    /// </summary>
    public virtual bool AddSKILL(TM_CharSkillBase vSKILL, bool bOverwrite = false)
    {
        if (vSKILL == null || vSKILL.a_vCharSkillData == null)
            return false;

        // Overwrite 체크
        if (m_dicSKILLs.ContainsKey(vSKILL.a_iID))
        {
            if (bOverwrite)
                m_dicSKILLs.Remove(vSKILL.a_iID);
            else
                return false;
        }

        m_dicSKILLs.Add(vSKILL.a_iID, vSKILL);
        AddSeriesSKILLs(vSKILL, bOverwrite);
        return true;
    }

    //====================
    // Inventory
    //====================

    public virtual int GetInventoryMaxCount()
    {
        // Filled once from the formula; if its parameter list is empty the maximum stays 0, and
        // IsFullInventory then always reports full.
        if (m_iInvenCountMAX == 0)
        {
            var vFormula = TM_FormulaData.GetFormulaData(TM_StatType.InvenFirstLevel);
            if (vFormula.a_vParam.Length > 0)
                m_iInvenCountMAX = (int)vFormula.a_vParam[0];
        }
        return m_iInvenCountMAX;
    }

    public virtual bool IsFullInventory()
    {
        // True when the inventory is already at or over the maximum.
        return m_vITEMs.Count >= GetInventoryMaxCount();
    }

    public virtual bool IsFullInventory(int iItemCount)
    {
        // True when adding iItemCount would go past the maximum; with a maximum of 100 and 98
        // items, 2 fits and 3 does not.
        return m_vITEMs.Count + iItemCount > GetInventoryMaxCount();
    }

    /// <summary>
    /// Empties every gear set slot and the item list; cached stats are not recalculated and skills
    /// are untouched.
    /// </summary>
    public virtual void ClearInventory()
    {
        // 장착 목록 초기화
        for (int i = 0; i < m_vGEARs.Length; i++)
            m_vGEARs[i] = null;

        // 인벤토리 목록 초기화
        m_vITEMs.Clear();
    }

    public virtual void ClearCharSkill()
    {
        // 스킬 장착목록 초기화
        for (int i = 0; i < m_vSkillSLOTs.Length; i++)
            m_vSkillSLOTs[i] = null;
        // Linked slots are cleared as well as normal ones.
        for (int i = 0; i < m_vLinkedskillSLOTs.Length; i++)
            m_vLinkedskillSLOTs[i] = null;

        // 보유목록 초기화
        m_dicSERIES_SKILLs.Clear();
        // Series skills and owned skills are both cleared, so later AddSKILL calls start from an
        // empty set.
        m_dicSKILLs.Clear();
    }
    #endregion
    #region JSON
    //====================
    // JSON
    //====================
    private const string m_strGearSetKEY = "Gear SET";
    /// <summary>
    /// The daily, arena, raid and kaya key names are not read or written by the JSON methods in
    /// this class.
    /// </summary>
    private const string m_strExpKEY = "EXP";
    private const string m_strInvenMAXKEY = "Inven MAX";
    private const string m_strInvenOdinKEY = "Inven Need Odin";
    private const string m_strInvenNextCount = "Inven Next Count";
    private const string m_strDaliykeyKEY = "Daliy Key";
    private const string m_strArenakeyKEY = "Arena Key";
    private const string m_strRaidkeyKEY = "Raid Key";
    private const string m_strKayakeyKEY = "Kaya Key";

    /// <summary>
    /// Each read passes the field's current value as its fallback argument, and the chapter is
    /// clamped after loading.
    /// </summary>
    public virtual void FromJSON(JSONNode vDATA)
    {
        if (vDATA == null)
            return;

        m_lSerialNO = TM_JSONCtrl.GetLONG(vDATA, "Serial No", m_lSerialNO);
        m_lEXP = TM_JSONCtrl.GetLONG(vDATA, m_strExpKEY, m_lEXP);
        m_eGearSetID = (TM_GearSetType)TM_JSONCtrl.GetBYTE(vDATA, m_strGearSetKEY, (byte)m_eGearSetID);
        m_iChapterID = TM_JSONCtrl.GetINT(vDATA, m_strChapterKEY, m_iChapterID);
        m_iInvenCountMAX = TM_JSONCtrl.GetINT(vDATA, m_strInvenMAXKEY, m_iInvenCountMAX);
        m_iInvenNeedOdin = TM_JSONCtrl.GetINT(vDATA, m_strInvenOdinKEY, m_iInvenNeedOdin);
        m_iInvenNextCount = TM_JSONCtrl.GetINT(vDATA, m_strInvenNextCount, m_iInvenNextCount);
        NormalizeChapterID();
    }

    /// <summary>
    /// Returns null when class data is missing; otherwise it writes every value as a string under
    /// the same keys FromJSON reads, clamping the chapter first.
    /// </summary>
    public virtual JSONNode ToJSON()
    {
        if (m_vClassData == null)
            return null;

        JSONNode vRet = JSON.Parse("{}");

        NormalizeChapterID();
        TM_JSONCtrl.Set(vRet, "Serial No", m_lSerialNO.ToString());
        TM_JSONCtrl.Set(vRet, m_strExpKEY, m_lEXP.ToString());
        TM_JSONCtrl.Set(vRet, m_strGearSetKEY, ((byte)m_eGearSetID).ToString());
        TM_JSONCtrl.Set(vRet, m_strChapterKEY, m_iChapterID.ToString());
        TM_JSONCtrl.Set(vRet, m_strInvenMAXKEY, m_iInvenCountMAX.ToString());
        TM_JSONCtrl.Set(vRet, m_strInvenOdinKEY, m_iInvenNeedOdin.ToString());
        TM_JSONCtrl.Set(vRet, m_strInvenNextCount, m_iInvenNextCount.ToString());
        return vRet;
    }

    /// <summary>
    /// A smaller set than ToJSON, which adds the class ID and leaves out the inventory fields; it
    /// also returns null without class data.
    /// </summary>
    public virtual JSONNode ToAPI()
    {
        if (m_vClassData == null)
            return null;

        JSONNode vRet = JSON.Parse("{}");

        NormalizeChapterID();
        TM_JSONCtrl.SetString(vRet, "v5", m_lSerialNO.ToString());
        TM_JSONCtrl.SetString(vRet, "v6", m_vClassData.a_iID.ToString());
        TM_JSONCtrl.SetString(vRet, "v7", m_lEXP.ToString());
        TM_JSONCtrl.SetString(vRet, "v8", ((byte)m_eGearSetID).ToString());
        TM_JSONCtrl.SetString(vRet, "v9", m_iChapterID.ToString());
        return vRet;
    }
    #endregion
    #region Getter_Setter
    //====================
    // Getter & Setter
    //====================

    public override long a_lEXP
    {
        get { return m_lEXP; }
        // Setting the total does not update level data or stats; UpdateSTATs must follow.
        set { m_lEXP = value; }
    }

    public TM_GearSetType a_eGearSetID
    {
        get { return m_eGearSetID; }
        // Switching sets does not recalculate anything; the caches keep each set's last computed
        // values.
        set { m_eGearSetID = value; }
    }

    public long a_lSerialNO
    {
        get { return m_lSerialNO; }
        set { m_lSerialNO = value; }
    }

    public int a_iRevCoreLevel
    {
        get { return m_iRevCoreLevel; }
        set { m_iRevCoreLevel = value; }
    }

    public int a_iChapterID
    {
        get { return m_iChapterID; }
        // This setter skips the clamp; the value is clamped on the next FromJSON, ToJSON or ToAPI.
        set { m_iChapterID = value; }
    }

    public int a_iInvenCountMAX
    {
        get { return m_iInvenCountMAX; }
        set { m_iInvenCountMAX = value; }
    }

    public int a_iInvenNeedOdin
    {
        get { return m_iInvenNeedOdin; }
        set { m_iInvenNeedOdin = value; }
    }

    public int a_iInvenNextCount
    {
        get { return m_iInvenNextCount; }
        set { m_iInvenNextCount = value; }
    }

    public int a_iRevEXP
    {
        get { return m_iRevEXP; }
        set { m_iRevEXP = value; }
    }

    public Dictionary<int, TM_StageDB> a_dicSTAGEs
    {
        // Returns the live dictionary, so callers' changes affect this character.
        get { return m_dicSTAGEs; }
    }

    public Dictionary<byte, List<TM_ItemBase>> a_vStageITEMs
    {
        get { return m_vStageITEMs; }
    }

    /// <summary>
    /// The live inventory list; external changes bypass AddITEM's flag handling.
    /// </summary>
    public List<TM_ItemBase> a_vITEMs
    {
        get { return m_vITEMs; }
    }

    public Dictionary<byte, List<byte>> a_vStageItemRates
    {
        get { return m_vStageItemRates; }
    }

    public Dictionary<TM_ShopGoodsType, List<int>> a_vStageAddRewards
    {
        get { return m_vStageAddRewards; }
    }

    public Dictionary<byte, long> a_vStageGOLDs
    {
        get { return m_vStageGOLDs; }
    }

    public Dictionary<byte, long> a_vStageEXPs
    {
        get { return m_vStageEXPs; }
    }

    public Dictionary<byte, long> a_vStageBoostGOLDs
    {
        get { return m_vStageBoostGOLDs; }
    }

    public Dictionary<byte, long> a_vStageBoostEXPs
    {
        get { return m_vStageBoostEXPs; }
    }

    public Dictionary<byte, long> a_vStageEventGOLDs
    {
        get { return m_vStageEventGOLDs; }
    }

    public Dictionary<byte, long> a_vStageEventEXPs
    {
        get { return m_vStageEventEXPs; }
    }

    public TM_GearItem[] a_vGEARs
    {
        // The live flat gear array, laid out by GetGearIndex.
        get { return m_vGEARs; }
    }

    public TM_ClassData a_vClassData
    {
        get { return m_vClassData; }
    }

    public TM_CharSkillBase[] a_vLinkedskillSLOTs
    {
        get { return m_vLinkedskillSLOTs; }
    }

    public TM_CharSkillBase[] a_vSkillSLOTs
    {
        get { return m_vSkillSLOTs; }
    }

    public Dictionary<TM_StatType, int> a_dicChemiSetSTATs
    {
        get
        {
            return m_dicChemiSetSTATs;
        }
    }

    public Dictionary<int, TM_CharSkillBase> a_dicSKILLs
    {
        get { return m_dicSKILLs; }
    }

    public int a_iItemRating
    {
        get { return m_iItemRating; }
    }

    public long a_lRewardGold
    {
        get { return m_lRewardGold; }
    }

    public long a_lRewardEXP
    {
        get { return m_lRewardEXP; }
    }

    public long a_lStageGold
    {
        get { return m_lStageGold; }
    }

    public long a_lStageEXP
    {
        get { return m_lStageEXP; }
    }

    public long a_lBoostGold
    {
        get { return m_lBoostGold; }
    }

    public long a_lBoostEXP
    {
        get { return m_lBoostEXP; }
    }

    public long a_lEventGold
    {
        get { return m_lEventGold; }
    }

    public long a_lEventEXP
    {
        get { return m_lEventEXP; }
    }

    public override long a_lLevelEXP
    {
        // EXP inside the current level: total + level requirement - cumulative threshold. With a
        // threshold of 1000, a requirement of 400 and a total of 750, the result is 150.
        get { return m_vLevelData == null ? 0 : m_lEXP + m_vLevelData.a_lEXP - m_vLevelData.a_lTotalEXP; }
    }

    public long a_lTerritoryPoint
    {
        get { return m_lTerritoryPoint; }
    }

    public bool a_bNewItem
    {
        get { return m_bNewItem; }
        set { m_bNewItem = value; }
    }

    public TM_AutoPlayType a_eAutoType
    {
        get { return m_eAutoType; }
        set { m_eAutoType = value; }
    }

    public TM_ArenaLeagueType a_eArenaleague
    {
        get { return m_eArenaLeague; }
        set { m_eArenaLeague = value; }
    }

    public int a_iArenaRanking
    {
        get { return m_iArenaRanking; }
        set { m_iArenaRanking = value; }
    }

    public int[] a_iArenaRecord
    {
        get { return m_iArenaRecord; }
        // Replacing the array changes its length only if the caller's array differs in size.
        set { m_iArenaRecord = value; }
    }

    public int a_iArenaPoint
    {
        get { return m_iArenaPoint; }
        set { m_iArenaPoint = value; }
    }

    public TM_ArenaRewardGradeType a_eArenaRewardGrade
    {
        get { return m_eArenaRewardGrade; }
        set { m_eArenaRewardGrade = value; }
    }

    public float a_fArenaRewardRemainTime
    {
        get { return m_fArenaRewardRemainTime; }
        set { m_fArenaRewardRemainTime = value; }
    }

    public int a_iArenaSerialNo
    {
        get { return m_iArenaSerialNo; }
        set { m_iArenaSerialNo = value; }
    }

    public int[] a_vChemiLines
    {
        get { return m_vChemiLines; }
    }

    public bool a_bNewSkillCheck
    {
        get { return m_bNewSkillCheck; }
        // Only this setter clears the flag; AddCharEXP sets it again on the next level-up.
        set { m_bNewSkillCheck = value; }
    }

    public TM_CoreLevelData a_vAverageRating
    {
        // Null until UpdateSTATs has run at least once.
        get { return m_vAverageRating; }
    }
    #endregion
}
