/*
 * Holds one bot's state in plain fields: gear and skill arrays, experience, class, nickname, world
 * position and rotation, relation, range, guild name and symbol, and an account number. One
 * constructor copies these from another TM_BOT through its a_ properties. Another takes each value
 * as an argument. After construction, all state is read and written through the matching a_
 * properties.
 */
using UnityEngine;

public class TM_BOT
{
    #region value of data
    /// <summary>
    /// Both arrays are held by reference. Neither constructor copies their contents, so a bot built
    /// from another shares the same item and skill arrays, and a change to an element shows in
    /// both.
    /// </summary>
    protected TM_GearItem[] m_vBotITEMs;
    protected TM_CharSkillBase[] m_vBOTSKILLs;

    protected long m_lBotExp;

    protected TM_ClassType m_eBotClassType;

    protected string m_strBotNickName = string.Empty;

    protected Vector3 m_vPosition = Vector3.zero;
    protected Vector3 m_vRotation = Vector3.zero;

    protected TM_RelationType m_eRelationType = TM_RelationType.none;
    protected float m_fRange;
    /// <summary>
    /// Set only through a_lAccNo. Neither constructor assigns it, so a copied bot or one built from
    /// arguments starts with 0 here.
    /// </summary>
    protected long m_lAccNo;
    
    protected string m_strGuildName = string.Empty;
    /// <summary>
    /// Starts at -1 for a bot made with the empty constructor; the other two constructors overwrite
    /// it.
    /// </summary>
    protected int m_iGuildSymbolID = -1;
    #endregion
    #region Base acc funcs
    public TM_BOT() { }
    /// <summary>
    /// Reads every value through the source's properties, so vTEMP must not be null. Position and
    /// rotation are Vector3 values and are copied. The strings and arrays refer to the same objects
    /// as the source's.
    /// </summary>
    public TM_BOT(TM_BOT vTEMP)
    {
        m_vBotITEMs = vTEMP.a_vBotITEMs;
        m_vBOTSKILLs = vTEMP.a_vBOTSKILLs;

        m_lBotExp = vTEMP.a_lBotExp;

        m_eBotClassType = vTEMP.a_eBotClassType;

        m_strBotNickName = vTEMP.a_strBotNickName;

        m_vPosition = vTEMP.a_vPosition;
        m_vRotation = vTEMP.a_vRotation;

        m_eRelationType = vTEMP.a_eRelationType;
        m_fRange = vTEMP.a_fRange;

        m_strGuildName = vTEMP.a_strGuildName;
        m_iGuildSymbolID = vTEMP.a_iGuildSymbolID;
    }
    public TM_BOT(TM_GearItem[] vITEMs, TM_CharSkillBase[] vSKILLs, long lExp, TM_ClassType eClassType, string strNicName, Vector3 vPos, Vector3 vRot,
                  TM_RelationType eRelationType, float fRange, string strGuildName, int iGuildSymbolID)
    {
        m_vBotITEMs = vITEMs;
        m_vBOTSKILLs = vSKILLs;

        m_lBotExp = lExp;

        m_eBotClassType = eClassType;

        m_strBotNickName = strNicName;

        m_vPosition = vPos;
        m_vRotation = vRot;

        m_eRelationType = eRelationType;
        m_fRange = fRange;

        m_strGuildName = strGuildName;
        m_iGuildSymbolID = iGuildSymbolID;
    }
    #endregion
    #region property of data
    public TM_GearItem[] a_vBotITEMs
    {
        get { return m_vBotITEMs; }
        set { m_vBotITEMs = value; }
    }
    public TM_CharSkillBase[] a_vBOTSKILLs
    {
        get { return m_vBOTSKILLs; }
        set { m_vBOTSKILLs = value; }
    }
    public long a_lBotExp
    {
        get { return m_lBotExp; }
        set { m_lBotExp = value; }
    }
    public TM_ClassType a_eBotClassType
    {
        get { return m_eBotClassType; }
        set { m_eBotClassType = value; }
    }
    public string a_strBotNickName
    {
        get { return m_strBotNickName; }
        set { m_strBotNickName = value; }
    }

    public Vector3 a_vPosition
    {
        get { return m_vPosition; }
        set { m_vPosition = value; }
    }
    public Vector3 a_vRotation
    {
        get { return m_vRotation; }
        set { m_vRotation = value; }
    }
    public TM_RelationType a_eRelationType
    {
        get { return m_eRelationType; }
        set { m_eRelationType = value; }
    }
    public float a_fRange
    {
        get { return m_fRange; }
        set { m_fRange = value; }
    }
    public string a_strGuildName
    {
        get { return m_strGuildName; }
        set { m_strGuildName = value; }
    }
    public int a_iGuildSymbolID
    {
        get { return m_iGuildSymbolID; }
        set { m_iGuildSymbolID = value; }
    }
    public long a_lAccNo
    {
        get { return m_lAccNo; }
        set { m_lAccNo = value; }
    }
    #endregion
}
