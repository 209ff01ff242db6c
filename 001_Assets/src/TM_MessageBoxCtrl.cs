/*
 * Controls a pausing message box: a message label, one of several button groups, NPC portraits, a
 * do-not-see-again check and a duel countdown label. ResetMessageBox shows the group for a
 * TM_MBType, then hands that type's trigger and localize arrays to ResetButtonTriggers and
 * ResetButtonKEYs, which bind caller delegates and label keys to buttons by index. OnExcute runs a
 * button's click delegates on demand. The remaining public methods adjust single parts of the box
 * after it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

using M4NetLib;

[AddComponentMenu("TMComponent/MessageBox Ctrl")]
class TM_MessageBoxCtrl : TM_PauseCtrl
{
    [SerializeField]
    protected UIEventTrigger[] m_vThreeButtonTriggers = null;
    [SerializeField]
    protected UIEventTrigger[] m_vTwoButtonTriggers = null;
    [SerializeField]
    protected UIEventTrigger[] m_vOneButtonTriggers = null;

    [SerializeField]
    protected UILocalize[] m_vThreeButtonKEYs = null;
    [SerializeField]
    protected UILocalize[] m_vTwoButtonKEYs = null;
    [SerializeField]
    protected UILocalize[] m_vOneButtonKEYs = null;

    /// <summary>
    /// Button group objects indexed by (int)TM_MBType; GetButtonGROUP returns null for types past
    /// the end.
    /// </summary>
    [SerializeField]
    protected GameObject[] m_vButtonGroup = null;


    [SerializeField]
    protected UILabel m_vMessageLabel = null;
    [SerializeField]
    protected UISprite[] m_vNpcKinds = null;

    [SerializeField]
    protected GameObject m_vDoNotSeeAgain = null;
    [SerializeField]
    protected GameObject m_vCheck = null;

    [SerializeField]
    protected GameObject m_vBoardSprite = null;

    [SerializeField]
    protected GameObject m_vOneButtonChild = null;
    
    
    // RTDuelStart Time
    [SerializeField]
    protected UILabel m_vRTDuelTimeLabel = null;


    public GameObject a_vDoNotSeeAgain
    {
        get { return m_vDoNotSeeAgain; }
        set { m_vDoNotSeeAgain = value; }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void ResetMessageBox(TM_MBType eType, string strMSG, string[] vKEYs, EventDelegate[][] vDelegates)
    {
        // Only the requested group is activated here; groups that are already active are not
        // hidden.
        GameObject vGroupObj = this.GetButtonGROUP(eType);
        UIEventTrigger[] vBtnTriggers = null;
        UILocalize[] vBtnKEYs = null;

        if (m_vMessageLabel != null)
        {
            m_vMessageLabel.text = strMSG;
        }

        if (vGroupObj != null)
        {
            vGroupObj.SetActive(true);
        }

        switch (eType)
        {
            case TM_MBType.ThreeButton:
                vBtnTriggers = m_vThreeButtonTriggers;
                vBtnKEYs = m_vThreeButtonKEYs;
                break;

            case TM_MBType.TwoButton:
                vBtnTriggers = m_vTwoButtonTriggers;
                vBtnKEYs = m_vTwoButtonKEYs;
                break;

            case TM_MBType.OneButton:
                vBtnTriggers = m_vOneButtonTriggers;
                vBtnKEYs = m_vOneButtonKEYs;
                break;

            // NoneButton leaves both arrays null, so the two reset calls return at once and no
            // button is bound.
            case TM_MBType.NoneButton:
                break;
        }

        this.ResetButtonTriggers(vBtnTriggers, vDelegates);
        this.ResetButtonKEYs(vBtnKEYs, vKEYs);
    }

    protected void ResetButtonTriggers(UIEventTrigger[] vButtonTriggers, EventDelegate[][] vDelegates)
    {
        // Trigger i receives every non-null delegate in vDelegates[i], and pairing stops at the
        // shorter array: 2 triggers with 3 delegate arrays bind only the first two. Delegates are
        // added to onClick without clearing it, so reusing the box with new delegates keeps the
        // earlier ones as well.
        if (vButtonTriggers == null || vDelegates == null) return;

        int iMax = vButtonTriggers.Length > vDelegates.Length ? vDelegates.Length : vButtonTriggers.Length;
        for (int i = 0; i < iMax; ++i)
        {
            if (vButtonTriggers[i] != null && vDelegates[i] != null)
            {
                for (int j = 0; j < vDelegates[i].Length; ++j)
                {
                    if (vDelegates[i][j] != null)
                    {
                        vButtonTriggers[i].onClick.Add(vDelegates[i][j]);
                    }
                }
            }
        }
    }

    public void OnExcute(GameObject vButton)
    {
        if (vButton == null) return;

        UIEventTrigger vTrigger = vButton.GetComponent<UIEventTrigger>();
        if (vTrigger == null || vTrigger.onClick == null) return;

        // Each non-null onClick delegate on the button's trigger runs in list order; nothing runs
        // if the object has no UIEventTrigger.
        for (int i = 0; i < vTrigger.onClick.Count; ++i)
        {
            if (vTrigger.onClick[i] != null)
            {
                vTrigger.onClick[i].Execute();
            }
        }
    }

    protected void ResetButtonKEYs(UILocalize[] vButtonKEYs, string[] vKEYs)
    {
        if (vButtonKEYs == null || vKEYs == null) return;

        // Keys map to buttons by index and are bounded by the shorter array, as with the triggers.
        int iMax = vButtonKEYs.Length > vKEYs.Length ? vKEYs.Length : vButtonKEYs.Length;
        for (int i = 0; i < iMax; ++i)
        {
            ResetLocalizeKEY(vButtonKEYs[i], vKEYs[i]);
        }
    }
    public virtual GameObject GetButtonGROUP(TM_MBType eType)
    {
        return m_vButtonGroup != null && (int)eType < m_vButtonGroup.Length ? m_vButtonGroup[(int)eType] : null;
    }

    public void SetNPC(int iIndex)
    {
        // An out-of-range index leaves all portraits as they were; otherwise only the portrait at
        // iIndex stays active.
        if (iIndex < 0 || iIndex >= m_vNpcKinds.Length) return;
        for(int i = 0; i < m_vNpcKinds.Length; ++i)
        {
            m_vNpcKinds[i].gameObject.SetActive((i == iIndex) ? true : false);
        }
    }

    public void SetArenaDoNotSeeAgain()
    {
        // Flips the check mark, stores the new state in the arena do-not-see-again setting and
        // saves the local config right away so the choice persists.
        m_vCheck.SetActive(!m_vCheck.activeSelf);
        TM_ResMGR.a_inst.a_bArenaDoNotSeeAgain = m_vCheck.activeSelf;
        TM_ResMGR.a_inst.SaveLocalConfig(TM_ResMGR.a_iBundleVersion);
    }


    public void OutLineMessage()
    {
        // Raises the board by 50 units for each entry in the mail result resources, so 3 entries
        // move it up 150. The shift is relative, so each call adds to the previous one.
        m_vBoardSprite.transform.localPosition = new Vector3(m_vBoardSprite.transform.localPosition.x,
            m_vBoardSprite.transform.localPosition.y + TM_MailMGR.a_inst.a_dicResultResources.Count * 50.0f, m_vBoardSprite.transform.localPosition.z);
    }

    public void ActiveOneButton(bool bActive)
    {
        m_vOneButtonChild.SetActive(bActive);
    }


    public void UpdateRTDuelTimeLabel(int iTime)
    {
        // The label is shown on the first update and receives the seconds text on every call.
        if(!m_vRTDuelTimeLabel.gameObject.activeSelf)
        {
            m_vRTDuelTimeLabel.gameObject.SetActive(true);
        }

        ResetFormatKEY(m_vRTDuelTimeLabel, "text_key_seconds", (int)iTime);
    }
}
