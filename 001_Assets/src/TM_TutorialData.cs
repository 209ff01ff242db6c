/*
 * Holds one tutorial step row read from JSON, plus a static table grouping steps by tutorial type.
 * EntryTutorialGroup sets each step's save flag from its type and appends the step to that type's
 * list. ClearTutorialGroup empties the table. Entries are appended without any duplicate check, so
 * entering the same rows twice lists them twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class TM_TutorialData : TM_ChartData
{
	protected static Dictionary<TM_TutorialTYPE, List<TM_TutorialData>>
		m_dicTutorial = new Dictionary<TM_TutorialTYPE, List<TM_TutorialData>>();

	public static Dictionary<TM_TutorialTYPE, List<TM_TutorialData>>
		a_dicTutorial { get { return m_dicTutorial; } }

    /// <summary>
    /// Load does not read this; it is set through a_USE.
    /// </summary>
    protected bool m_bUSE = false;        
    protected bool m_bUseSave = true;       
    protected string m_strGroupName = string.Empty;   
    protected int m_iGroupID = 0;        
    protected int m_iMsgID = 0;          
    protected int m_iTargetNpcID = 0;          
    /// <summary>
    /// Load falls back to 0 rather than Count when btTutorialType is missing.
    /// </summary>
    protected TM_TutorialTYPE m_eTutorialType = TM_TutorialTYPE.Count;
    protected TM_TutorialTYPE m_eRequiredT = TM_TutorialTYPE.None;

    public int a_iMsgID { get { return m_iMsgID; } }
    public int a_iTargetNpcID { get { return m_iTargetNpcID; } }

    public TM_TutorialTYPE a_eRequiredT { get { return m_eRequiredT; } }
	
    public bool a_USE { get { return m_bUSE; } set { m_bUSE = value; } }
    public bool a_UseSave { get { return m_bUseSave; } set { m_bUseSave = value; } }

    public string a_strGroupName { get { return m_strGroupName; } }    

    public TM_TutorialTYPE a_eTutorialType { get { return m_eTutorialType; } }

    public TM_TutorialData() : base()
    {
    }

	
    public override void Load(SimpleJSON.JSONNode vNode)
    {
        base.Load(vNode);

        m_iMsgID = TM_JSONCtrl.GetINT(vNode, "iMsgID", (int)0);
        m_iTargetNpcID = TM_JSONCtrl.GetINT(vNode, "iTargetNpcID", (int)0);

        m_strGroupName = TM_JSONCtrl.Get(vNode, "strGroupName");

        m_eRequiredT = (TM_TutorialTYPE)TM_JSONCtrl.GetBYTE(vNode, "btRequiredT", (byte)TM_TutorialTYPE.None);
        m_eTutorialType = (TM_TutorialTYPE)TM_JSONCtrl.GetBYTE(vNode, "btTutorialType", (byte)0);
    }

    public static void ClearTutorialGroup()
    {
        m_dicTutorial.Clear();
    }

    public static void EntryTutorialGroup(TM_TutorialData vDATA)
    {
        // GotoLobby steps get a_UseSave false and every other type gets true, overwriting whatever
        // was set before entry.
        switch (vDATA.a_eTutorialType)
        {
            case TM_TutorialTYPE.GotoLobby: vDATA.a_UseSave = false; break;
            default: vDATA.a_UseSave = true;  break;
        }

        if (m_dicTutorial.ContainsKey(vDATA.a_eTutorialType))
        {
            //NULL체크
            if (m_dicTutorial[vDATA.a_eTutorialType] == null)
                m_dicTutorial[vDATA.a_eTutorialType] = new List<TM_TutorialData>();
            
            m_dicTutorial[vDATA.a_eTutorialType].Add(vDATA);
        }
        else
        {
            m_dicTutorial.Add(vDATA.a_eTutorialType, new List<TM_TutorialData>());
            m_dicTutorial[vDATA.a_eTutorialType].Add(vDATA);
        }
    }
}
