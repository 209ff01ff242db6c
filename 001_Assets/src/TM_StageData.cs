/*
 * Holds one stage chart row and the references it links to. Load reads the columns: start pose,
 * three time limits, rewards, drops, stage links, camera, potion and revival settings, NPC text
 * and three boss IDs. Most reads fall back to the field's current value, so initialisers such as
 * the spawn anim ID of 100 survive a missing column. ArrangeData runs after the ItemGroup and
 * Stage charts are loaded and resolves the drop group and the required, previous and next stages
 * by ID. EntryBotData and EntryBattleFieldData attach related rows from outside, and CalcResult
 * grades a time against the three limits.
 */
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

public class TM_StageData : TM_ChartData
{
    protected string m_strScenePath;
    protected string m_strChartPath;
    protected string m_strNameKey;
    protected string m_strStageImageNameKey;

    /// <summary>
    /// Load passes this field as its own default, so 100 remains when iSpawnAnim is absent.
    /// </summary>
    protected int m_iSpawnAnimID = 100;
    protected bool m_bUseNET = false;
    protected long m_lGoldinfo = 0;
    protected long m_lEXPinfo = 0;
    protected long m_lGold = 0;
    protected long m_lEXP = 0;
    protected long m_lUseAdventurePoint = 0;
    protected float m_fRevivalRemainSec = 0;
    protected int m_iRevivalCost = 0;
    protected int m_iSpawnBlend = 0;
    protected int m_iCamCenterUNIT = 0;
    protected int m_iDropGroupID = 0;
    protected int m_iDropMAX = 0;
    protected int m_iDropGradeMIN = 0;
    protected int m_iDropGradeMAX = 0;
    protected int m_iGambleGroup = 0;
    protected int m_iAddRewardID = 0;
    protected int m_iRequiredID = 0;
    protected int m_iPrevID = 0;
    protected int m_iNextID = 0;
    protected int m_iLevelREV = 0;
    /// <summary>
    /// Stays 1 when iCoreLevel is absent, since Load uses the current value as default.
    /// </summary>
    protected int m_iCoreLevel = 1;
    protected int m_iChapter = 0;
    protected int m_iMission = 0;
    /// <summary>
    /// Three thresholds read from fTime0 to fTime2. CalcResult indexes them by (int)TM_StageResult.
    /// </summary>
    protected float[] m_vTimeLimit = new float[3]; 
    /// <summary>
    /// Stays 1.0 when fRewardRate is absent.
    /// </summary>
    protected float m_fRewardRate = 1.0f;
    protected Vector3 m_vStartPOS = Vector3.zero;
    protected Vector3 m_vStartROT = Vector3.zero; 
    protected float m_fCenterDIR = 0;
    protected float m_fCamPitch = 0;
    protected float m_fCamDIR = 0;
    protected byte m_btServiceablePotion = 0;
    protected float m_fRechargePotionTime = 0;
    protected byte m_btRevivalLimitCount = 0;
    protected int m_iNpcCount = 0;

    protected TM_Difficulty m_eDifficulty;
    protected TM_StageType m_eType;
    protected TM_StageCamType m_eCamType;

    protected string m_strNPCTalkKey = string.Empty;
    protected string m_strNPCSprite = string.Empty;
    protected string m_strTabIcon = string.Empty;
    /// <summary>
    /// Load reads iMsgNPCIndex with default 0, not the field, so a missing column replaces this 255
    /// with 0.
    /// </summary>
    protected int m_iMsgNPCSprite = 255;
    protected string m_strMsgText = string.Empty;
    protected string m_strGainMaxGrade = string.Empty;

    /// <summary>
    /// Load appends three entries on every call and never clears the list. A missing boss column
    /// adds 0 instead of being skipped, and a second Load on the same object leaves six entries.
    /// </summary>
    protected List<int> m_vBossID = new List<int>(); 

    /// <summary>
    /// The drop group and the three stage links below stay null until ArrangeData runs.
    /// </summary>
    protected TM_ItemGroupData m_vDropGroup = null;
    protected TM_StageData m_vRequired = null;
    protected TM_StageData m_vPrev = null;
    protected TM_StageData m_vNext = null;
    /// <summary>
    /// Created on the first EntryBotData call, so a stage with no bots returns null here rather
    /// than an empty list.
    /// </summary>
    protected List<TM_StageBotData> m_vStageBotData = null;
    protected TM_BattleFieldData m_vStageBattleFieldData = null;

    public TM_StageData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        // Each component falls back to its current value, which is zero from the initialiser on
        // first load.
        m_vStartPOS.x = TM_JSONCtrl.GetFLOAT(vNode, "fStartX", m_vStartPOS.x);
        m_vStartPOS.y = TM_JSONCtrl.GetFLOAT(vNode, "fStartY", m_vStartPOS.y);
        m_vStartPOS.z = TM_JSONCtrl.GetFLOAT(vNode, "fStartZ", m_vStartPOS.z);
        m_vStartROT.x = TM_JSONCtrl.GetFLOAT(vNode, "fRotX", m_vStartROT.x);
        m_vStartROT.y = TM_JSONCtrl.GetFLOAT(vNode, "fRotY", m_vStartROT.y);
        m_vStartROT.z = TM_JSONCtrl.GetFLOAT(vNode, "fRotZ", m_vStartROT.z);
        for (int i = 0; i < m_vTimeLimit.Length; ++i)
            m_vTimeLimit[i] = TM_JSONCtrl.GetFLOAT(vNode, "fTime"+i, m_vTimeLimit[i]);
        m_lGoldinfo = TM_JSONCtrl.GetLONG(vNode, "lGoldinfo", m_lGoldinfo);
        m_lEXPinfo = TM_JSONCtrl.GetLONG(vNode, "lEXPinfo", m_lEXPinfo);
        m_lGold = TM_JSONCtrl.GetLONG(vNode, "lGold", m_lGold);
        m_lEXP = TM_JSONCtrl.GetLONG(vNode, "lEXP", m_lEXP);
        m_lUseAdventurePoint = TM_JSONCtrl.GetLONG(vNode, "lUseAdventurePoint", m_lUseAdventurePoint);
        m_iSpawnAnimID = TM_JSONCtrl.GetINT(vNode, "iSpawnAnim", m_iSpawnAnimID);
        m_iSpawnBlend = TM_JSONCtrl.GetINT(vNode, "iSpawnBlend", m_iSpawnBlend);
        m_iRequiredID = TM_JSONCtrl.GetINT(vNode, "iRequiredID", m_iRequiredID);
        m_iPrevID = TM_JSONCtrl.GetINT(vNode, "iPrevID", m_iPrevID);
        m_iNextID = TM_JSONCtrl.GetINT(vNode, "iNextID", m_iNextID);
        m_iLevelREV = TM_JSONCtrl.GetINT(vNode, "iLevelREV", m_iLevelREV);
        m_iCoreLevel = TM_JSONCtrl.GetINT(vNode, "iCoreLevel", m_iCoreLevel);
        m_iCamCenterUNIT = TM_JSONCtrl.GetINT(vNode, "iCamCenter", m_iCamCenterUNIT);
        m_iDropGroupID = TM_JSONCtrl.GetINT(vNode, "iDropGroup", m_iDropGroupID);
        m_iDropMAX = TM_JSONCtrl.GetINT(vNode, "iDropMAX", m_iDropMAX);
        m_iDropGradeMIN = TM_JSONCtrl.GetINT(vNode, "iDropGradeMIN", m_iDropGradeMIN);
        m_iDropGradeMAX = TM_JSONCtrl.GetINT(vNode, "iDropGradeMAX", m_iDropGradeMAX);
        m_iGambleGroup = TM_JSONCtrl.GetINT(vNode, "iGambleGroup", m_iGambleGroup);
        m_iAddRewardID = TM_JSONCtrl.GetINT(vNode, "iAddRewardID", m_iAddRewardID);
        m_iChapter = TM_JSONCtrl.GetINT(vNode, "iChapter", m_iChapter);
        m_iMission = TM_JSONCtrl.GetINT(vNode, "iMission", m_iMission);
        // The current enum value passes through a byte as the default, so these enums can only
        // round-trip values 0 to 255.
        m_eDifficulty = (TM_Difficulty)TM_JSONCtrl.GetBYTE(vNode, "btDifficulty", (byte)m_eDifficulty);
        m_eType = (TM_StageType)TM_JSONCtrl.GetBYTE(vNode, "btType", (byte)m_eType);
        m_eCamType = (TM_StageCamType)TM_JSONCtrl.GetBYTE(vNode, "btCamType", (byte)m_eCamType);
        // Any non-zero btUseNET sets a_bUseNET true. A missing column gives false whatever the
        // earlier value was.
        m_bUseNET = TM_JSONCtrl.GetBYTE(vNode, "btUseNET", 0) > 0 ? true : false;
        m_fRevivalRemainSec = TM_JSONCtrl.GetFLOAT(vNode, "fRevivalRemainSec", m_fRevivalRemainSec);
        m_iRevivalCost = TM_JSONCtrl.GetINT(vNode, "iRevivalCost", m_iRevivalCost);
        // These string reads pass no default, so each field takes whatever TM_JSONCtrl.Get returns
        // for a missing key.
        m_strScenePath = TM_JSONCtrl.Get(vNode, "strScenePath");
        m_strChartPath = TM_JSONCtrl.Get(vNode, "strChartPath");
        m_strNameKey = TM_JSONCtrl.Get(vNode, "strNameKey");
        m_strStageImageNameKey = TM_JSONCtrl.Get(vNode, "strStageImageNameKey");
        m_fRewardRate = TM_JSONCtrl.GetFLOAT(vNode, "fRewardRate", m_fRewardRate);
        m_fCenterDIR = TM_JSONCtrl.GetFLOAT(vNode, "fCenterDIR", m_fCenterDIR);
        m_fCamPitch = TM_JSONCtrl.GetFLOAT(vNode, "fCamPitch", m_fCamPitch);
        m_fCamDIR = TM_JSONCtrl.GetFLOAT(vNode, "fCamDIR", m_fCamDIR);
        m_btServiceablePotion = TM_JSONCtrl.GetBYTE(vNode, "btPotion", m_btServiceablePotion);
        m_fRechargePotionTime = TM_JSONCtrl.GetFLOAT(vNode, "fPotionTime", m_fRechargePotionTime);
        m_btRevivalLimitCount = TM_JSONCtrl.GetBYTE(vNode, "btRevival", m_btRevivalLimitCount);
        m_iNpcCount = TM_JSONCtrl.GetINT(vNode, "iNpcCount", m_iNpcCount);

        // Like the paths above, these reads pass no default, so the string.Empty initialisers are
        // replaced by whatever Get returns.
        m_strNPCTalkKey = TM_JSONCtrl.Get(vNode, "strNpcTalkkey");
        m_strNPCSprite = TM_JSONCtrl.Get(vNode, "strNpcSprite");
        m_strTabIcon = TM_JSONCtrl.Get(vNode, "strTabIcon");
        m_iMsgNPCSprite = TM_JSONCtrl.GetINT(vNode, "iMsgNPCIndex",0);
        m_strMsgText = TM_JSONCtrl.Get(vNode, "strMsgText");
        m_strGainMaxGrade = TM_JSONCtrl.Get(vNode, "strGainMaxGrade");
        // Keys are iBossID1 to iBossID3, one-based, unlike the zero-based fTime keys.
        for(int i = 0; i < 3; ++i ) 
            m_vBossID.Add(TM_JSONCtrl.GetINT(vNode, "iBossID" + (i + 1).ToString() , 0));
    }

    public virtual void ArrangeData()
    {
        // Looks up the IDs read in Load in the global charts, so the ItemGroup and Stage charts
        // must be filled first. Calling it again refreshes all four references.
        m_vDropGroup = TM_GlobalChartMGR.a_inst.GetData<TM_ItemGroupData>(TM_ChartType.ItemGroup, m_iDropGroupID);
        m_vRequired = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, m_iRequiredID);
        m_vPrev = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, m_iPrevID);
        m_vNext = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, m_iNextID);
    }

    public virtual TM_StageResult CalcResult(long lTime)
    {
        // Returns the first grade whose limit is above lTime. With limits {60, 90, 120}, a time of
        // 75 fails slot 0 and passes slot 1, so it returns the grade one step after Perfect. A
        // time at or above all three limits falls through to NotBad.
        for (TM_StageResult result = TM_StageResult.Perfect; (int)result < 3; ++result)
        {
            if (lTime < m_vTimeLimit[(int)result])
                return result;
        }

        return TM_StageResult.NotBad; 
    }


    public void EntryBotData(TM_StageBotData vBotData)
    {
        // A null row is ignored and nothing is created.
        if (vBotData == null) return;

        if (m_vStageBotData == null) m_vStageBotData = new List<TM_StageBotData>();
        // Rows are kept in the order they are attached. Nothing checks for duplicates.
        m_vStageBotData.Add(vBotData);

    }

    public void EntryBattleFieldData(TM_BattleFieldData vData)
    {
        if (vData == null) return;

        // Each non-null call replaces any earlier battle-field row, so the last one passed is
        // kept. A null argument leaves the current value alone.
        if (m_vStageBattleFieldData == null) m_vStageBattleFieldData = new TM_BattleFieldData();
        m_vStageBattleFieldData = vData;
    }

    public string a_strScenePath { get { return m_strScenePath; } }
    public string a_strChartPath { get { return m_strChartPath; } }
    public string a_strNameKey { get { return m_strNameKey; } }
    public string a_strStageImageNameKey { get { return m_strStageImageNameKey; } }

    public int a_iSpawnAnimID { get { return m_iSpawnAnimID; } }
    public int a_iSpawnBlend { get { return m_iSpawnBlend; } }

    /// <summary>
    /// Returns the stored array itself, so a caller writing into it changes this stage's thresholds
    /// and CalcResult's outcome.
    /// </summary>
    public float[] a_vTimeLimit { get { return m_vTimeLimit; } }
    public bool a_bUseNET { get { return m_bUseNET; } }
    public long a_lGold { get { return m_lGold; } }
    public long a_lEXP { get { return m_lEXP; } }
    public long a_lGoldinfo { get { return m_lGoldinfo; } }
    public long a_lEXPinfo { get { return m_lEXPinfo; } }
    public long a_lUseAdventurePoint { get { return m_lUseAdventurePoint; } }
    public int a_iCamCenterUNIT { get { return m_iCamCenterUNIT; } }

    public int a_iLevelREV { get { return m_iLevelREV; } }

    public int a_iDropMAX { get { return m_iDropMAX; } }
    public int a_iDropGradeMIN { get { return m_iDropGradeMIN; } }
    public int a_iDropGradeMAX { get { return m_iDropGradeMAX; } }
    public int a_iGambleGroup { get { return m_iGambleGroup; } }

    public int a_iAddRewardID { get { return m_iAddRewardID; } }

    public int a_iChapter { get { return m_iChapter; } }
    public int a_iMission { get { return m_iMission; } }
    public int a_iCoreLevel { get { return m_iCoreLevel; } }

    public float a_fRevivalRemainSec { get { return m_fRevivalRemainSec; } }
    public int a_iRevivalCost { get { return m_iRevivalCost; } }

    /// <summary>
    /// Null until ArrangeData has run.
    /// </summary>
    public TM_ItemGroupData a_vDropGroup { get { return m_vDropGroup; } }

    public TM_StageCamType a_eCamType { get { return m_eCamType; } }
    public TM_Difficulty a_eDifficulty { get { return m_eDifficulty; } }

    /// <summary>
    /// These links are null until ArrangeData has run.
    /// </summary>
    public TM_StageData a_vRequired { get { return m_vRequired; } }
    public TM_StageData a_vPrev { get { return m_vPrev; } }
    public TM_StageData a_vNext { get { return m_vNext; } }

    public TM_StageType a_eType { get { return m_eType; } }
    public Vector3 a_vStartPOS { get { return m_vStartPOS; } }
    public Vector3 a_vStartROT { get { return m_vStartROT; } }

    public float a_fRewardRate { get { return m_fRewardRate; } }
    public float a_fCenterDIR { get { return m_fCenterDIR; } }
    public float a_fCamPitch { get { return m_fCamPitch; } }
    public float a_fCamDIR { get { return m_fCamDIR; } }
    public byte a_btServiceablePotion { get { return m_btServiceablePotion; } }
    public float a_fRechargePotionTime { get { return m_fRechargePotionTime; } }
    public byte a_btRevivalLimitCount { get { return m_btRevivalLimitCount; } }
    public int a_iNpcCount { get { return m_iNpcCount; } }

    public string a_strNPCTalkKey { get { return m_strNPCTalkKey; } }
    public string a_strNPCSprite { get { return m_strNPCSprite; } }
    public string a_strTabIcon { get { return m_strTabIcon; } }
    public int a_iMsgNPCSprite { get { return m_iMsgNPCSprite; } }
    public string a_strMsgText { get { return m_strMsgText; } }
    public string a_strGainMaxGrade { get { return m_strGainMaxGrade; } }

    /// <summary>
    /// Returns the stored list itself, holding three entries per Load call.
    /// </summary>
    public List<int> a_vBossID { get { return m_vBossID; } }

    /// <summary>
    /// Null until the first EntryBotData call with a non-null row.
    /// </summary>
    public List<TM_StageBotData> a_vStageBotData { get { return m_vStageBotData; } }

    /// <summary>
    /// Null until EntryBattleFieldData receives a non-null row.
    /// </summary>
    public TM_BattleFieldData a_vStageBattleFieldData { get { return m_vStageBattleFieldData; } }

}
