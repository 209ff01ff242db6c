/*
 * Loads one chapter row's title keys and stage asset names. Each Load also widens the shared
 * static range a_iChapterMIN..a_iChapterMAX so it covers that row's ID.
 */
using UnityEngine;
using SimpleJSON;

public class TM_ChapterData : TM_ChartData
{
    protected string m_strSubTitleKey;
    protected string m_strTitleKey;
    protected string m_strStagesetPath;
    protected string m_strStageFxName;
    protected string m_strStageMaskName;

    /// <summary>
    /// Both bounds start at 1 and can only widen, so the range always includes 1. For example,
    /// chapter IDs 3 and 5 give MIN 1 and MAX 5.
    /// </summary>
    protected static int m_iChapterMIN = 1;
    protected static int m_iChapterMAX = 1;

    public TM_ChapterData()
    {

    }

    public override void Load(JSONNode vNode)
    {
        base.Load(vNode);

        m_strSubTitleKey = TM_JSONCtrl.Get(vNode, "strSubTitleKey");
        m_strTitleKey = TM_JSONCtrl.Get(vNode, "strTitleKey");
        m_strStagesetPath = TM_JSONCtrl.Get(vNode, "strStagesetPath");
        m_strStageFxName = TM_JSONCtrl.Get(vNode, "strStageFxName");
        m_strStageMaskName = TM_JSONCtrl.Get(vNode, "strStageMaskName");

        // m_iID is read only after base.Load has run. The statics outlive each instance, so a
        // second load never narrows the range.
        if (m_iChapterMIN > m_iID) m_iChapterMIN = m_iID;
        if (m_iChapterMAX < m_iID) m_iChapterMAX = m_iID;
    }

    static public int a_iChapterMIN { get { return m_iChapterMIN; } }
    static public int a_iChapterMAX { get { return m_iChapterMAX; } }

    public string a_strSubTitleKey { get { return m_strSubTitleKey; } }
    public string a_strTitleKey { get { return m_strTitleKey; } }
    public string a_strStagesetPath { get { return m_strStagesetPath; } }
    public string a_strStageFxName { get { return m_strStageFxName; } }
    public string a_strStageMaskName { get { return m_strStageMaskName; } }
}
