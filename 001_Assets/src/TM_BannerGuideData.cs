/*
 * Holds one banner guide chart row, read from a JSON node after the base TM_ChartData fields. It
 * keeps a message key, a shortcut flag, an index, a stage type and an enable flag, all exposed
 * read-only.
 */
using TYPE;
using SimpleJSON;
using UnityEngine;

public class TM_BannerGuideData : TM_ChartData
{
    /// <summary>
    /// The enable flag is read from the "btEnable2" column, not a column named "btEnable".
    /// </summary>
    private const string m_strEnable = "btEnable2";

    protected string m_strMessageKey = string.Empty;
    protected byte m_btUseShortCut;
    protected int m_iIndex;
    protected byte m_btEnable;
    protected byte m_btStageType;

    // public methods;
    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_strMessageKey = TM_JSONCtrl.Get(vNode, "strMessageKey");
        m_btUseShortCut = TM_JSONCtrl.GetBYTE(vNode, "btUseShortCut", 0);
        m_iIndex = TM_JSONCtrl.GetINT(vNode, "iIndex", 0);
        m_btStageType = TM_JSONCtrl.GetBYTE(vNode, "btStageType", 0);
        // A missing enable column yields 0.
        m_btEnable = TM_JSONCtrl.GetBYTE(vNode, m_strEnable, (byte)0);
    }

    // properties;
    public string a_strMessageKey { get { return m_strMessageKey; } }
    public byte a_btUseShortCut { get { return m_btUseShortCut; } }
    public int a_iIndex { get { return m_iIndex; } }
    public byte a_btEnable { get { return m_btEnable; } }
    public byte a_btStageType { get { return m_btStageType; } }
}
