/*
 * Drives the panel for skills of the TakeDown group. It keeps the selected skill group in
 * m_vCurrSKILLGROUP and copies that group's learned state, level, explain text, cooldown and equip
 * flag into the panel's widgets. It also passes learn, equip and stat-up actions to the account
 * controller as coroutines. Selection handlers first move the slot controller, then store the
 * group, then call UpdateSKILL before UpdateDETAILINFO. The stat-up flow turns off
 * m_vStrengthenSTAT's collider while a synced request runs. Completion, failure and the cancel
 * button of the Odin confirmation turn it back on.
 */
using UnityEngine;


[AddComponentMenu("")]
public class TM_SkillComponent_Active : TM_SkillComponentBase
{
    /// <summary>
    /// Indexes into m_vLearningComponents. UpdateSKILL activates both entries, so the array must
    /// hold at least two elements.
    /// </summary>
    private const int  iLearningBefore = 0;
    private const int  iLearningAfter = 1;

    /// <summary>
    /// Each member's value is used as an index into m_vDetailInfo by GetDetailInfoPart, so the
    /// member order must match the label order in that array.
    /// </summary>
    protected enum TM_ActiveSkillDetailInfoPart
    {
        HitCount,
        CoolDown,
    }

    ///////////////////////////////////////////////////////////////////////////
    //	Property
    ///////////////////////////////////////////////////////////////////////////
	protected  TM_SkillGroupCtrl                    m_vCurrSKILLGROUP = null;
    protected  bool                                 m_IsLearning = false;
	
    [SerializeField]
    protected  UILocalize                           m_vDetailInfoBody = null;
	[SerializeField]
	protected  UILabel[]                            m_vDetailInfo = null;
	[SerializeField]
	protected  GameObject      m_vEquipCompoent                  = null;       // 장착
	[SerializeField]
    protected  UISprite                             m_vEquipState                     = null;                    // 장착
	[SerializeField]
    protected  TM_SkillSlotItemCtrl                 m_vSlotItemCtrl                   = null;
    [SerializeField]
    protected  GameObject[]                         m_vLearningComponents             = null;   

    [SerializeField]
    protected GameObject m_vPerformanceUSE = null;
	[SerializeField]
	protected GameObject m_vPerformanceNotUSE = null;

    [SerializeField]
    protected UILocalize m_vButtonLocalize = null;
    [SerializeField]
    protected GameObject m_vEquipCheck = null;
    [SerializeField]
    protected GameObject m_vExplainLabel = null;
    [SerializeField]
    protected GameObject m_vBeforeButton = null;
    [SerializeField]
    protected BoxCollider2D[] m_vStatCollider = null;
    [SerializeField]
    protected GameObject[] m_vLearnObject = null;
    /// <summary>
    /// UpdateSKILL gives these sprites the gray material while the skill is unlearned and sets
    /// their material back to null once it is learned.
    /// </summary>
    [SerializeField]
    protected UISprite[] m_vGraySprite = null;

    ///////////////////////////////////////////////////////////////////////////
    //	Interface
    ///////////////////////////////////////////////////////////////////////////
	public override void  InitSkillData( TM_TopMenuCtrl  vTopmenu  )
	{
		base.InitSkillData(vTopmenu);
		
		// Resets the slot controller for the TakeDown group with this component as owner. The
		// returned group becomes the selection directly, so no UI refresh runs here.
		m_vCurrSKILLGROUP =  m_vSlotItemCtrl.Reset(m_vMainChar, m_vStrengthenSTAT, this, TM_SkillGroup.TakeDown);
	}
	
	public override void  ResetComponent()
	{
		m_vPerformanceUSE.SetActive(true);
        m_vPerformanceNotUSE.SetActive(false);
	    // Clearing the selection makes OnSeletItem's same-item check fail, so the initial group is
	    // applied to the UI again even if it was already selected.
	    m_vCurrSKILLGROUP  =  null;
		int iIndexSelect = m_vSlotItemCtrl.a_iInitialSlotIndex;
		int iSkillCount  =  m_vSlotItemCtrl.a_vGetGroups.Length;
		// Only an in-range initial index is used. For example, with 3 groups an index of 3 or -1
		// takes the else branch, where both updates return at once because the selection is null.
		if (iSkillCount > iIndexSelect && iIndexSelect >= 0)
        {
			OnSeletItem( m_vSlotItemCtrl.a_vGetGroups[iIndexSelect] );
		} else {
			UpdateSKILL();
	        UpdateDETAILINFO();
		}
	}
	
	public  override  void  UpdateTotalLearning(TM_CanLearningMarkCtrl  vCanLearning)
	{
		base.UpdateTotalLearning(vCanLearning);
	}
	
	
	
	private  void  UpdateDETAILINFO()
	{
	    if (m_vCurrSKILLGROUP == null) {
		    return;
	    }
	    TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
	    if (cSkillContent == null) {
		    return;
	    }
		
        // The body text comes from the skill data's explain key, and the cooldown label gets
        // a_fReuseTime formatted into the cooldown key. GetDetailInfoPart returns null when the
        // label array is too short.
        this.ResetLocalizeKEY(m_vDetailInfoBody, cSkillContent.a_vCharSkillBase.a_vCharSkillData.a_strExplainKey);
        this.ResetFormatKEY(  this.GetDetailInfoPart(TM_ActiveSkillDetailInfoPart.CoolDown), "text_key_ui_skill_cooldown", 
						      cSkillContent.a_vCharSkillBase.a_vCharSkillData.a_fReuseTime);
	}
	
	
	private void  UpdateSKILL()
	{
        if (m_vCurrSKILLGROUP == null)
        {
            return;
        }
        // The learned flag is read from the skill base at the slot controller's current slot
        // index, so the caller must move the slot controller before this runs.
        bool bIsLearning = m_vCurrSKILLGROUP.a_vCharSkillBases[m_vSlotItemCtrl.a_SLOTINDEX].a_IsLearning;//Learn 여부

        m_vEquipCheck.SetActive(bIsLearning);   //장착/미장착 UI
        m_vExplainLabel.SetActive(!bIsLearning);    //스킬미장착 설명
        m_vBeforeButton.SetActive(!bIsLearning);

        //스탯수치 표시
        foreach (BoxCollider2D Collider in m_vStatCollider)
        {
            // Stat colliders are off for unlearned skills, so stat taps cannot reach the
            // OnSelectSTAT handlers.
            Collider.enabled = bIsLearning;
        }
        foreach (GameObject go in m_vLearnObject)
        {
            go.SetActive(bIsLearning);
        }
        foreach (UISprite s in m_vGraySprite)
        {
            if (!bIsLearning)
            {
                // The gray material is loaded again for every sprite on every refresh of an
                // unlearned skill.
                Material GrayFilter = TM_ResMGR.a_inst.Load<Material>("Prefabs/Atlas/UI/skill_gray");
                s.material = GrayFilter;
            }
            else
            {
                s.material = null;
            }
        }
		// The level comes from the first entry of a_iSkillLevel. When it equals the data's
		// maximum, the button shows the max-level text. Otherwise it shows the up text for a
		// learned skill and the learn text for an unlearned one.
		int   iLevel     = m_vCurrSKILLGROUP.a_vCharSkillBases[m_vSlotItemCtrl.a_SLOTINDEX].a_iSkillLevel[0];
		int   iMaxLevel  = m_vCurrSKILLGROUP.a_vCharSkillBases[m_vSlotItemCtrl.a_SLOTINDEX].a_vCharSkillData.getMaximumSkillLevel();
		
		if ( iMaxLevel == iLevel )
		{
	        this.ResetLocalizeKey(m_vButtonLocalize, "text_key_ui_max_level");
		} else {
	        this.ResetLocalizeKEY(m_vButtonLocalize, bIsLearning ? "text_key_ui_skill_up" : "text_key_ui_skill_learn");
		}
		
	    m_vEquipCompoent.SetActive(bIsLearning);  // learning
	    // Both learning panels are switched on whatever the learned state is.
	    m_vLearningComponents[iLearningBefore].SetActive(true);
	    m_vLearningComponents[iLearningAfter ].SetActive(true);
	}
	
    public  void OnSeletItem(TM_SkillGroupCtrl  vItem)
    {
        // Picking the group that is already selected does nothing.
        if ( m_vCurrSKILLGROUP == vItem )
        {
            return;
        }

		// Passes -1 as the slot argument, where the slot handlers pass 0 or 1.
		m_vSlotItemCtrl.OnSelectItemSlot(vItem, -1);

        m_vCurrSKILLGROUP =  vItem;

		this.UpdateSKILL();
		this.UpdateDETAILINFO();

		TM_SkillContent  cSkillContent  =  m_vCurrSKILLGROUP.GetContent();
		if ( cSkillContent != null )
		{
			// The equip indicator follows the content's a_EQUIPSTATE. With no content it keeps its
			// previous state.
			m_vEquipState.enabled = cSkillContent.a_EQUIPSTATE;
		}
    }

	public void OnSelectItemSlot1(TM_SkillGroupCtrl  vItem)
	{
		// Returns only when the same group is selected and slot 0 is already active. The same
		// group with slot 1 active still switches to slot 0.
		if (m_vCurrSKILLGROUP == vItem && m_vSlotItemCtrl.a_SLOTINDEX == 0)
		{
			return;
		}

		m_vSlotItemCtrl.OnSelectItemSlot(vItem, 0);

		m_vCurrSKILLGROUP = vItem;

		this.UpdateSKILL();
		this.UpdateDETAILINFO();

        TM_SkillContent cSkillContent = m_vCurrSKILLGROUP.GetContent();
        if (cSkillContent == null)
        {
            return;
        }

        m_vEquipState.enabled = cSkillContent.a_EQUIPSTATE;
	}

	public void OnSelectItemSlot2(TM_SkillGroupCtrl  vItem)
	{
		// Same as OnSelectItemSlot1, but for slot 1.
		if (m_vCurrSKILLGROUP == vItem && m_vSlotItemCtrl.a_SLOTINDEX == 1)
		{
			return;
		}

		m_vSlotItemCtrl.OnSelectItemSlot(vItem, 1);

		m_vCurrSKILLGROUP = vItem;

		this.UpdateSKILL();
		this.UpdateDETAILINFO();

        TM_SkillContent cSkillContent = m_vCurrSKILLGROUP.GetContent();
        if (cSkillContent == null)
        {
            return;
        }

        m_vEquipState.enabled = cSkillContent.a_EQUIPSTATE;
	}

	public void  OnSelectSTAT1()
	{
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}
		// Stat buttons 1 to 3 map to stat indexes 0 to 2 on the current content.
		cSkillContent.SelectSTAT(0);
	}

	public void  OnSelectSTAT2()
	{
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}
		cSkillContent.SelectSTAT(1);
	}

	public void  OnSelectSTAT3()
	{
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}
		cSkillContent.SelectSTAT(2);
	}
	
    public  void OnEQUIP()
    {
		// Ignored while the equip-state sprite reports isVisible. Otherwise the request asks for
		// the opposite of the sprite's enabled flag, so the API call toggles the equip state.
		if (this.m_vEquipState.isVisible == true)  return;
		
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}

		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_EQUIP(cSkillContent.a_vCharSkillBase, !m_vEquipState.enabled) );
    }
	
	public override void  OnAPI_SKILL_EQUIP_COMPLETE()
	{
		// The value returned by the switch call is replaced on the next line, so the indicator
		// ends up matching the skill base's a_IsEquip.
		m_vEquipState.enabled = m_vCurrSKILLGROUP.OnActiveEquipSwitch();

		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		m_vEquipState.enabled = cSkillContent.a_vCharSkillBase.a_IsEquip;
	}

    public void  OnGoldLearning()
    {
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}
		// The gold handler passes 0 as the second argument and OnOdinLearning passes 1. Both use
		// the same learn API.
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_LEARN(cSkillContent.a_vCharSkillBase, 0) );
    }
	
	public void  OnOdinLearning()
	{
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_LEARN(cSkillContent.a_vCharSkillBase, 1) );
	}
	
	public  override  void  OnAPI_SKILL_LEARN_COMPLETE()
	{
		base.OnAPI_SKILL_LEARN_COMPLETE();
		
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}
		
        // After a learn, the panel and slot are refreshed, and then the current stat index is
        // selected again so the stat view redraws for the same stat. The learning mark is
        // recomputed last.
        this.UpdateSKILL();
        this.UpdateDETAILINFO();
		cSkillContent.UpdateSLOT();
		cSkillContent.SelectSTAT( cSkillContent.a_IndexOfSTAT );
		
		this.UpdateTotalLearning(m_vTotalLearning);
	}

    public override void OnStrengthenSTATUseGold()
    {
	    // Ignored while this component's GameObject is inactive.
	    if (base.gameObject.activeSelf == false) {
		    return;
	    }

		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null) {
			return;
		}
		
		// The collider is turned off only for synced requests. OnAPI_SKILL_STATUP_COMPOLETE or
		// OnAPI_SKILL_UPDATE_FAILED turns it back on.
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.IsSyncAPI()) {
		    m_vStrengthenSTAT.a_Collider = false;
		}
		
		// The stat index is cast to byte. The third argument is 0 here and 1 in SendSkillUp.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_STATUP(cSkillContent.a_vCharSkillBase, (byte)cSkillContent.a_IndexOfSTAT, 0, false) );
    }

	public override void OnStrengthenSTATUseOdin()
	{
		if (base.gameObject.activeSelf == false) {
			return;
		}
		TM_SkillContent  cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null ) {
			return;
		}
		
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.IsSyncAPI() == false ) {
			return;
		}
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.IsSyncAPI() ) {
		    m_vStrengthenSTAT.a_Collider = false;
		}
		
		// Reads the current level of the selected stat to price the Odin cost shown in the
		// confirmation text.
		int iLevel = cSkillContent.a_vCharSkillBase.a_iSkillLevel[(int)((byte)cSkillContent.a_IndexOfSTAT)];

	    string  strMSGEXPORT = string.Format(Localization.Get("text_key_ui_format_skill_cost_odin"), cSkillContent.a_vCharSkillBase.a_vCharSkillData.getCostOdin(iLevel));
	    // Two-button box. OK calls SendSkillUp with the content and Cancel calls it with null.
	    // Both bind by the method name "SendSkillUp", so renaming that method breaks them.
	    TM_UIBase.a_vCurrentUI.MessageBox(
		    TM_MBType.TwoButton, 
		    strMSGEXPORT,
		    new string[] { "text_key_ui_ok"														    , "text_key_ui_cancel" }, 
		    new EventDelegate[][] { new EventDelegate[]{ this.CreateEventDelegate(this, "SendSkillUp", cSkillContent ) } , new EventDelegate[]{ this.CreateEventDelegate(this, "SendSkillUp", null          ) } },
		    true
		);
	}
	
    protected  void SendSkillUp(TM_SkillContent vContent)
    {
		// A null argument means the player cancelled, so the collider is restored and nothing is
		// sent.
		if ( vContent != null )
		{
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SKILL_STATUP(vContent.a_vCharSkillBase, (byte)vContent.a_IndexOfSTAT, 1, false) );
		} else {
	        m_vStrengthenSTAT.a_Collider = true;
		}		
    }
	
	public  override  void  OnAPI_SKILL_STATUP_COMPOLETE()
	{
        base.OnAPI_SKILL_STATUP_COMPOLETE();
		
		TM_SkillContent cSkillContent = m_vCurrSKILLGROUP.GetContent();
		if (cSkillContent == null)
		{
			return;
		}
        // The collider is restored only after the content check passes.
        m_vStrengthenSTAT.a_Collider = true;
		
		cSkillContent.StrengthenSTAT();
	}
	
	public override void OnAPI_SKILL_UPDATE_FAILED()
	{
		base.OnAPI_SKILL_UPDATE_FAILED();
		// Restores the collider so the player can try the stat-up again.
		m_vStrengthenSTAT.a_Collider = true;
	}
	
	
	///////////////////////////////////////////////////////////////////////////
	//	Helper
	///////////////////////////////////////////////////////////////////////////
	protected UILabel  GetDetailInfoPart( TM_ActiveSkillDetailInfoPart  eType )
	{
	    // Returns null when the array is missing or the enum value is past its end. For example,
	    // with a one-label array, CoolDown (1) gives null.
	    return ((m_vDetailInfo != null) && ((int)eType < m_vDetailInfo.Length)) ? m_vDetailInfo[(int)eType] : null;
	}	
}
