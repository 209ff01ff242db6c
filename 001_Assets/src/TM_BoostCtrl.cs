/// <summary>
/// Drives one boost toggle on the stage-prepare screen: it shows the account's points for its boost
/// type, lets the player select or deselect it, and saves the selection as a 1/0 flag on TM_ResMGR.
/// ResetBoost has to run first, because it stores the TM_StagePrepareCtrl parent that Reserve needs
/// and refreshes the count, collider and icon alpha. OnBoostState reads the saved flag back to
/// restore a selection, and each toggle asks the parent to recompute its maximum info.
/// </summary>
[UnityEngine.AddComponentMenu("TMComponent/Boost Ctrl")]
public class TM_BoostCtrl : TM_Component {
    /*========================================================================*/
    [UnityEngine.SerializeField] protected UnityEngine.BoxCollider2D m_vBoostCollider;   // 부스트 Collider
    [UnityEngine.SerializeField] protected UISprite m_vBoostItem;           // 아이템 UI
    [UnityEngine.SerializeField] protected UnityEngine.GameObject m_vBoostSelectMark;   // 선택 표시
    [UnityEngine.SerializeField] protected UILabel m_vBoostQuantitys;       // 수량
    [UnityEngine.SerializeField] protected TM_BoostType m_vBoostType = TM_BoostType.none;      // TYPE

                                 protected TM_StagePrepareCtrl m_vParent;
    /// <summary>
    /// The selection exists only as whether the select mark is active; no separate field holds it.
    /// </summary>
    public bool a_isUse { get { return m_vBoostSelectMark.gameObject.activeSelf; } set { m_vBoostSelectMark.gameObject.SetActive(value); } }
    /// <summary>
    /// Points for the configured type. TM_BoostType.none, or any type not listed, yields 0, which
    /// ResetBoost treats as unavailable.
    /// </summary>
    protected int a_iResource {
        get {
            switch (m_vBoostType) {
                case TM_BoostType.Gold: return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iBoostGOLDPoint;
                case TM_BoostType.Exp: return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iBoostEXPPoint;
                case TM_BoostType.Item: return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iBoostITEMPoint;
            }

            return 0;
        }
    }
    /*------------------------------------------------------------------------*/

    protected override void Awake() {
        base.Awake();
    }

    protected override void Update() {
        base.Update();

        if (!this.a_isUse)
            return;
    }

    public void ResetBoost(TM_StagePrepareCtrl vParent) {
        m_vParent = vParent;

        // 아이템이 0개면 선택 해제
        if (this.a_isUse && this.a_iResource <= 0)
            this.Reserve();
        else this.ResetFormatKEY(
           m_vBoostQuantitys, "text_key_ui_format_val", a_iResource );

        // With 0 points the collider is switched off so the boost cannot be tapped, and the icon
        // is dimmed to half alpha; with 3 points it stays clickable at full alpha.
        m_vBoostCollider.enabled = this.a_iResource <= 0 ? false : true;
        m_vBoostItem.alpha = this.a_iResource <= 0 ? 0.5f : 1f;
    }

    public void Reserve() {
        // Does nothing until ResetBoost has supplied a parent. After that, each call flips the
        // selection, relabels the count and lets the parent recompute before the flag is saved.
        if (m_vParent == null)
            return;

        this.a_isUse = !this.a_isUse;
        m_vBoostSelectMark.SetActive(this.a_isUse ? true : false);

        this.ResetFormatKEY(
            m_vBoostQuantitys, "text_key_ui_format_val", a_iResource );

        m_vParent.ResetMaximumInfo();

        // The flag is saved last so that it matches the selection just shown.
        UpdateBoostUseState();
    }

    /// <summary>
    /// Needs both a saved flag of 1 and a positive resource count. Reserve then toggles, so the
    /// result depends on the current selection.
    /// </summary>
    public void OnBoostState() {
        switch (m_vBoostType) {
            case TM_BoostType.Gold: {
                    if (TM_ResMGR.a_inst.a_iUseGoldBoost == 1 && TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.gold_boost) > 0)
                        this.Reserve();
                }
                break;
            case TM_BoostType.Exp: {
                    if (TM_ResMGR.a_inst.a_iUseExpBoost == 1 && TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.exp_boost) > 0)
                        this.Reserve();
                }
                break;

            case TM_BoostType.Item: {
                    if (TM_ResMGR.a_inst.a_iUseItemBoost == 1 && TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.item_boost) > 0)
                        this.Reserve();
                }
                break;
        }
    }

    private void UpdateBoostUseState() {
        switch (m_vBoostType) {
            case TM_BoostType.Gold: { TM_ResMGR.a_inst.a_iUseGoldBoost = this.a_isUse ? 1 : 0; }
                break;
            case TM_BoostType.Exp: { TM_ResMGR.a_inst.a_iUseExpBoost = this.a_isUse ? 1 : 0; }
                break;
            case TM_BoostType.Item: { TM_ResMGR.a_inst.a_iUseItemBoost = this.a_isUse ? 1 : 0; }
                break;
        }
    }

    public void Release() {
        // Clears only the select mark; the TM_ResMGR flag and the parent are left unchanged.
        a_isUse = false;
    }
}
