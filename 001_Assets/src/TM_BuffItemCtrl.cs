/// <summary>
/// Represents one buff icon in the buff grid. ResetCTRL sets its type and remaining seconds and
/// picks its sprite; for the gold-down debuff it also spawns or updates a separate countdown popup
/// under the current UI's game UI root. Update counts the seconds down each frame and mirrors them
/// to that popup, and when they run out it starts the account controller's DoAPI_LOAD_BUFF
/// coroutine. OnBuffDetailInfo fills the shared reward info panel, and DoTryRemove destroys the
/// popup so the owner can delete the icon without leaving the popup behind.
/// </summary>
[UnityEngine.AddComponentMenu("TMComponent/Buff Item Ctrl")]
public class TM_BuffItemCtrl : TM_Component {
    /*========================================================================*/
    protected enum TM_IconAtlas {
        Basic = 0,
        Skill,
    }

    /*------------------------------------------------------------------------*/
    [UnityEngine.SerializeField] protected UISprite m_vBuffIcon;
    /// <summary>
    /// Indexed by TM_IconAtlas: element 0 supplies the Basic atlas and element 1 the Skill atlas,
    /// and ResetIcon reads both.
    /// </summary>
    [UnityEngine.SerializeField] protected UISprite[] m_vIconAtlas;

    // 버프관련
    protected UnityEngine.GameObject    m_vGoldDebuffDisplay;
    protected TM_GoldDebuffCtrl         m_vGoldDebuffDisplayCTRL;
    protected float                     m_fBuffRemainTime;
    protected TM_BuffType               m_eBuffType = TM_BuffType.None;

    public TM_BuffType a_eBuffType { get { return m_eBuffType; } }
    public TM_GoldDebuffCtrl a_vGoldDebuffDisplayCTRL { get { return m_vGoldDebuffDisplayCTRL; } }
    /*========================================================================*/

    protected override void Update() {
        base.Update();

        if (m_fBuffRemainTime <= 0f)
            return;

        m_fBuffRemainTime -= UnityEngine.Time.deltaTime;
        if (m_vGoldDebuffDisplayCTRL)
            m_vGoldDebuffDisplayCTRL.a_fDebuffRemainTime = m_fBuffRemainTime;
        
        // The coroutine starts only on the frame the time crosses zero. With 0.05 left and a
        // deltaTime of 0.1, the time becomes -0.05 and the call is made; later frames return at
        // the check above.
        if (m_fBuffRemainTime <= 0f)
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_BUFF(null));
    }

    public void ResetCTRL(TM_BuffType eBuffType, float fRemainSec) {
        m_eBuffType = eBuffType;
        m_fBuffRemainTime = fRemainSec;
        switch (m_eBuffType) {
            case TM_BuffType.SubjugateGoldDown: {
                // An existing popup is reused, so repeated updates for the gold-down debuff do not
                // stack a second display.
                if (m_vGoldDebuffDisplayCTRL != null) {
                    m_vGoldDebuffDisplayCTRL.a_fDebuffRemainTime = fRemainSec;
                } else {
                    // The popup is created only when the current UI is a TM_UIBaseEx, because its
                    // game UI root becomes the parent; otherwise the display stays null.
                    TM_UIBaseEx eTempUi = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
                    m_vGoldDebuffDisplay = eTempUi == null ? null :
                         TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_gold_debuff_display", eTempUi.a_vGameUIs.transform);
                    m_vGoldDebuffDisplayCTRL = m_vGoldDebuffDisplay == null ? null : m_vGoldDebuffDisplay.GetComponent<TM_GoldDebuffCtrl>();
                    // A spawned object without a TM_GoldDebuffCtrl is destroyed rather than kept
                    // as a display that could not be updated.
                    if (m_vGoldDebuffDisplayCTRL == null && m_vGoldDebuffDisplay != null)
                        TM_UIBase.a_vCurrentUI.DestroyUI(m_vGoldDebuffDisplay);
                }
            }
            break;
        }

        ResetIcon();
    }

    private void ResetIcon() {
        switch (m_eBuffType) {
            case TM_BuffType.SubjugateGoldUp: {
                m_vBuffIcon.atlas = m_vIconAtlas[(int)TM_IconAtlas.Basic].atlas;
                m_vBuffIcon.spriteName = "gold_buff";
            }
            break;
            case TM_BuffType.SubjugateGoldDown: {
                m_vBuffIcon.atlas = m_vIconAtlas[(int)TM_IconAtlas.Basic].atlas;
                m_vBuffIcon.spriteName = "gold_buff_down";
            }
            break;
            case TM_BuffType.DamageUp: {
                m_vBuffIcon.atlas = m_vIconAtlas[(int)TM_IconAtlas.Skill].atlas;
                m_vBuffIcon.spriteName = "passiv_A_05";
            }
            break;
            // Any other type removes this item's own GameObject, so calling ResetCTRL with
            // TM_BuffType.None deletes the icon.
            default: { TM_UIBase.a_vCurrentUI.DestroyUI(base.gameObject); } return;
        }
    }

    public void OnBuffDetailInfo() {
        TM_UIBase.a_vCurrentUI.OpenRewardInfoCTRL();
        // If the panel could not be opened, there is nothing to fill.
        if(TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL == null)
            return;

        switch (m_eBuffType) {
            case TM_BuffType.SubjugateGoldUp: {
                    // Uses the first package entry in group 6001 whose goods type is
                    // subjugate_boost_gold. If none matches, the opened panel is left unfilled.
                    System.Collections.Generic.List<TM_ShopBase> dicShopDatas = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package];
                    for (int i = 0; i < dicShopDatas.Count; ++i) {
                        if (dicShopDatas[i].a_vShopData.a_iGroupID == 6001) {
                            if (dicShopDatas[i].a_vShopData.a_eGoodsType != TM_ShopGoodsType.subjugate_boost_gold)
                                continue;

                            TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL.ResetBuffIconReward(m_eBuffType, dicShopDatas[i].a_vShopData);
                            break;
                        }
                    }
                }
                break;
            case TM_BuffType.SubjugateGoldDown: {
                    // The gold-down debuff is shown from its type alone, without shop data.
                    TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL.ResetBuffIconReward(m_eBuffType, null);
                }
                break;
            case TM_BuffType.DamageUp: {
                // Same lookup as the gold-up case, but in the archive_mail tab for group 400001
                // and goods type demagebuff.
                System.Collections.Generic.List<TM_ShopBase> dicShopDatas = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.archive_mail];
                for (int i = 0; i < dicShopDatas.Count; ++i) {
                    if (dicShopDatas[i].a_vShopData.a_iGroupID == 400001) {
                        if (dicShopDatas[i].a_vShopData.a_eGoodsType != TM_ShopGoodsType.demagebuff)
                            continue;

                        TM_UIBase.a_vCurrentUI.a_vRewardInfoCTRL.ResetBuffIconReward(m_eBuffType, dicShopDatas[i].a_vShopData);

                        break;
                    }
                }
            }
            break;
            // Types with no detail view close the panel that was just opened.
            default: { TM_UIBase.a_vCurrentUI.OnCloseRewardInfoCTRL(); } return;
        }
    }

    /// <summary>
    /// Only the popup is destroyed here; the icon's own GameObject is left to the caller.
    /// </summary>
    public void DoTryRemove() {
        if (m_vGoldDebuffDisplay) {
            TM_UIBase.a_vCurrentUI.DestroyUI(m_vGoldDebuffDisplay);
            m_vGoldDebuffDisplay = null;
        }
    }
}
