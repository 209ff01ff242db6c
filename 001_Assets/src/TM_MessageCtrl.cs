/*
 * Runs a paged tutorial message panel. InitMessage looks up a message group in TM_MessageData,
 * builds one step per entry (spawning each entry's prefab under m_vPrefabParent) and shows the
 * first step. DoNext moves forward one step at a time. After the last step, DoNext saves the
 * message id when one was recorded, destroys the UI, calls MoveHand for the move tutorial and
 * fires the registered ending events. A group that is missing, empty, or has a config key with
 * a_iReuse of 1 destroys the UI at once instead.
 */
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("TMComponent/Message Ctrl")]
public class TM_MessageCtrl : TM_PauseCtrl
{
    #region ▣ Reset!
    /// <summary>
    /// Set through a_vJoyStickCtrl and used only at the end of DoNext for the move tutorial; null
    /// skips that call.
    /// </summary>
    protected TM_JoystickCtrl m_vJoyStickCtrl;

    /// <summary>
    /// Index of the step on screen; DoNext raises it until it reaches m_iExplantionTotalSTEP - 1.
    /// </summary>
    protected int m_iExplantionCurrentSTEP = 0;
    protected int m_iExplantionTotalSTEP = 0;

    [SerializeField]
    protected TM_GameObjCtrl m_vGameObjCtrl;

    [SerializeField]
    protected UILabel m_lblTitle;
    [SerializeField]
    protected UILabel m_lblExplanation;

    [SerializeField]
    protected GameObject[] m_vNPCs;
    [SerializeField]
    protected GameObject m_vPrefabParent;

    /// <summary>
    /// Steps are keyed by their position 0..n-1 in the group's list, and the other methods index it
    /// directly by that position.
    /// </summary>
    protected Dictionary<int, TM_TutorialStageSTEPs> m_vSTEPs = new Dictionary<int, TM_TutorialStageSTEPs>();

    /// <summary>
    /// The "count" default matches no real stage, so the move-tutorial branch in DoNext stays off
    /// until a_eTYPE is set.
    /// </summary>
    protected TM_TutorialStageType m_eType = TM_TutorialStageType.count;
    protected List<EventDelegate> m_vEndingEvents = new List<EventDelegate>();

    /// <summary>
    /// Id saved as seen when the sequence ends; at -1 nothing is saved.
    /// </summary>
    protected int m_iCurrentMessageID = -1;
    protected int m_iReuse = -1;

    #endregion ▣ Reset!

    #region ▣ Interface!
    public TM_TutorialStageType a_eTYPE
    {
        set { m_eType = value; }
    }

    public TM_JoystickCtrl a_vJoyStickCtrl
    {
        set { m_vJoyStickCtrl = value; }
    }
    #endregion ▣ Interface!

    #region ▣ Event Methods!

    public void InitMessage(int iMessageGroupID)
    {
        // When the group cannot be shown there is nothing to display, so the panel is torn down
        // rather than left empty.
        if (!ResetMessage(iMessageGroupID))
        {
            if (m_vGameObjCtrl)
            {
                m_vGameObjCtrl.DestroyUI();
            }
            return;
        }

        ResetTitle(m_vSTEPs[m_iExplantionCurrentSTEP].m_strTitle);
        ResetExplanationLabel(m_vSTEPs[m_iExplantionCurrentSTEP].m_strExplanation);
        ResetNPC(m_vSTEPs[m_iExplantionCurrentSTEP].m_iNpc);
        ResetExplanationObject(m_vSTEPs[m_iExplantionCurrentSTEP].m_vExplanationOBJ);
    }

    /// <summary>
    /// The three early returns leave the previous steps untouched. On success the steps are cleared
    /// and rebuilt, so a 3-entry group gives keys 0, 1, 2 and a total of 3.
    /// </summary>
    private bool ResetMessage(int iMessageID)
    {
        if (!TM_MessageData.a_dicMessageDATA.ContainsKey(iMessageID))
        {
            return false;
        }
        if (0 >= TM_MessageData.a_dicMessageDATA[iMessageID].Count)
        {
            return false;
        }

        if (!CheckReuse(iMessageID))
        {
            return false;
        }

        m_iExplantionTotalSTEP = 0;
        m_iExplantionCurrentSTEP = 0;
        m_vSTEPs.Clear();
        for (int i = 0; i < TM_MessageData.a_dicMessageDATA[iMessageID].Count; ++i)
        {
            TM_MessageData vData = TM_MessageData.a_dicMessageDATA[iMessageID][i];
            if (m_vSTEPs.ContainsKey(i))
            {
                continue;
            }
            
            // Each step's prefab is created once up front, hidden by the step constructor, and
            // shown later by ResetExplanationObject.
            GameObject vExplanation = TM_UIBase.a_vCurrentUI.AddDynamicUI(vData.a_strPrefab, m_vPrefabParent.transform, null);
            m_vSTEPs.Add(i, new TM_TutorialStageSTEPs(vData.a_strTitleKEY, vData.a_strExplanationKEY, vData.a_iNpcIndex, vExplanation));
        }
        m_iExplantionTotalSTEP = m_vSTEPs.Count;
        return true;        
    }


    /// <summary>
    /// The first entry's config key and reuse value decide for the whole group. No config key means
    /// show without recording an id, reuse 1 means skip, and anything else means show and remember
    /// the id for UpdateReuse.
    /// </summary>
    private bool CheckReuse(int iMessageID)
    {
        List<TM_MessageData> vDATA = TM_MessageData.a_dicMessageDATA[iMessageID];
        if (string.IsNullOrEmpty(vDATA[0].a_strConfigKEY))
        {
            return true;
        }
        else if (vDATA[0].a_iReuse == 1)
        {
            return false;
        }

        m_iCurrentMessageID = iMessageID;
        return true;
    }

    private void UpdateReuse()
    {
        if (0 > m_iCurrentMessageID)
        {
            return;
        }
        TM_ResMGR.a_inst.SaveMessageReuse(m_iCurrentMessageID);
    }

    private void ResetTitle(string strTitleKEY)
    {
        ResetFormatKEY(m_lblTitle, "text_key_ui_format_val", new object[] { Localization.Get(strTitleKEY) });
    }
    private void ResetExplanationLabel(string strExplanationKEY)
    {
        ResetFormatKEY(m_lblExplanation, "text_key_ui_format_val", new object[] { Localization.Get(strExplanationKEY) });
    }

    private void ResetExplanationObject(GameObject vObject)
    {
        // Every step object is hidden first so that only the current one stays visible.
        for (int i = 0; i < m_vSTEPs.Count; ++i)
        {
            if (m_vSTEPs[i].m_vExplanationOBJ)
            {
                m_vSTEPs[i].m_vExplanationOBJ.SetActive(false);
            }
        }

        if (vObject)
        {
            vObject.SetActive(true);
        }
    }

    public void DoNext()
    {
        // With 3 steps, calls at step 0 and step 1 advance to 1 and 2. The call at step 2 fails 2
        // < 2 and ends the sequence.
        if (m_iExplantionCurrentSTEP < m_iExplantionTotalSTEP - 1)
        {
            ++m_iExplantionCurrentSTEP;

            ResetTitle(m_vSTEPs[m_iExplantionCurrentSTEP].m_strTitle);
            ResetExplanationLabel(m_vSTEPs[m_iExplantionCurrentSTEP].m_strExplanation);
            ResetNPC(m_vSTEPs[m_iExplantionCurrentSTEP].m_iNpc);
            ResetExplanationObject(m_vSTEPs[m_iExplantionCurrentSTEP].m_vExplanationOBJ);

            return;
        }

        // Saving happens before the UI is destroyed and before the ending events run.
        UpdateReuse();
        m_vGameObjCtrl.DestroyUI();

        if (TM_TutorialStageType.Tutorial_move == m_eType && m_vJoyStickCtrl != null)
        {
            m_vJoyStickCtrl.MoveHand();
        }

        if (m_vEndingEvents != null && 0 < m_vEndingEvents.Count)
        {
            // The registered list is copied to an array and handed to the inherited ExecDelegates.
            ExecDelegates(TM_Util.ListToArray<EventDelegate>(m_vEndingEvents));
        }
    }

    private void ResetNPC(int iIndex)
    {
        // The index is clamped to 0..Length, not Length - 1. With 3 NPCs, -2 becomes 0 and shows
        // the first, while 3 or more becomes 3 and hides them all.
        iIndex = Mathf.Max(0, Mathf.Min(m_vNPCs.Length, iIndex));

        for (int i = 0; i < m_vNPCs.Length; ++i)
        {
            m_vNPCs[i].SetActive(i == iIndex ? true : false);
        }
    }

    public void EntryEndingEvents(EventDelegate[] vEndingEvents)
    {
        // Null or empty input keeps the previously registered events; any other input replaces
        // them.
        if (vEndingEvents == null || 0 >= vEndingEvents.Length)
        {
            return;
        }

        if (m_vEndingEvents == null)
        {
            m_vEndingEvents = new List<EventDelegate>();
        }
        m_vEndingEvents.Clear();
        m_vEndingEvents.AddRange(vEndingEvents);
    }
    #endregion ▣ Event Methods!
}

/// <summary>
/// The constructor localizes the keys at once, so a step holds display text. It also hides the step
/// object so nothing appears until the step is selected.
/// </summary>
public class TM_TutorialStageSTEPs
{
    public string m_strTitle = string.Empty;
    public string m_strExplanation;
    public int m_iNpc;
    public GameObject m_vExplanationOBJ;

    public TM_TutorialStageSTEPs(string strTitleKEY, string strExplanationKEY, int iNpc, GameObject vExplanation)
    {
        m_strTitle = Localization.Get(strTitleKEY);
        m_strExplanation = Localization.Get(strExplanationKEY);
        m_vExplanationOBJ = vExplanation;
        m_iNpc = iNpc;

        if(null != m_vExplanationOBJ)
        {
            m_vExplanationOBJ.SetActive(false);
        }
    }
}
