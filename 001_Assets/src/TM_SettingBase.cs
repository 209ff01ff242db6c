/*
 * Settings screen component that forwards UI events to four setup parts. Game options (graphics
 * quality, auto-potion sliders, game sound, helmet, controller, duel invites) go to m_vGameSetup.
 * Music, sound, vibration and screen-off go to m_vDeviceSetup, language goes to m_vLanguageSetup,
 * and customer-center and coupon links go to m_vGeneralCheckup. Most m_vGameSetup forwards are
 * skipped when it is unassigned, but GraphicQualityApply and every device, language and general
 * forward call straight through. Coupon registration is handed a callback that reloads the mail
 * list.
 */
using UnityEngine;

public class TM_SettingBase : TM_Component
{
    [SerializeField] protected TM_GameSetup      m_vGameSetup;
    [SerializeField] protected TM_DeviceSetup    m_vDeviceSetup;
    [SerializeField] protected TM_LanguageSetup  m_vLanguageSetup;
    [SerializeField] protected TM_GeneralCheck   m_vGeneralCheckup;

    #region UNITY
    protected override void Awake()
    {
        // base.Awake runs first, so the TM_Component setup is done before the game setup is asked
        // to show its option.
        base.Awake();

        if ( m_vGameSetup != null )
        {
            m_vGameSetup.ShowNaverCafeOption();
        }
    }
    #endregion

    #region FUNC
    protected void GraphicQualityDecrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.GraphicQualityDecrease();
    }

    protected void GraphicQualityChange()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.GraphicQualityChange();
    }

    protected void GraphicQualityIncrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.GraphicQualityIncrease();
    }

    public void GraphicQualityApply( Collider2D vCloseCollider )
    {
        // m_vGameSetup must be assigned before this is called.
        m_vGameSetup.GraphicQualityApply();

        // Turns the given close collider off and straight back on in the same call, so it ends
        // enabled; a null collider is skipped.
        if ( vCloseCollider )
        {
            vCloseCollider.enabled = false;
            vCloseCollider.enabled = true;
        }
    }

    public void SuppressionAutoUsePotionChange()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.SuppressionAutoUsePotionChange();
    }

    public void BattleFieldAutoUsePotionChange()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.BattleFieldAutoUsePotionChange();
    }

    public void SuppressionAutoUsePotionIncrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.SuppressionAutoUsePotionIncrease();
    }

    public void SuppressionAutoUsePotionDecrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.SuppressionAutoUsePotionDecrease();
    }

    public void BattleFieldAutoUsePotionIncrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.BattleFieldAutoUsePotionIncrease();
    }

    /// <summary>
    /// Forwards to BattleFieldAutoUsePotionDecrease on the game setup.
    /// </summary>
    public void BattleFieldAutoPotionDecrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.BattleFieldAutoUsePotionDecrease();
    }

    protected void HelmetHide()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.HelmetHide();
    }

    public void Controller()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.Controller();
    }

    public void RealTimeDuelInvite()
    {
        if ( m_vGameSetup != null )
        {
            m_vGameSetup.RealTimeDuelInvite();
        }
    }

    public void ShowNaverCafeApp()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.ControlNaverCafeApp();
    }

    /// <summary>
    /// Goes to the current UI rather than to any setup part.
    /// </summary>
    public void IsYetReady()
    {
        TM_UIBase.a_vCurrentUI.IsYetReady();
    }

    public void GameSoundChange()
    {
        // GameSoundChange maps to GameSoundCange on the game setup.
        if ( m_vGameSetup != null )
            m_vGameSetup.GameSoundCange();
    }

    public void GameSoundIncrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.GameSoundIncrease();
    }

    public void GameSoundDecrease()
    {
        if ( m_vGameSetup != null )
            m_vGameSetup.GameSoundDecrease();
    }

    /// <summary>
    /// This and the following device forwards have no null check, so m_vDeviceSetup must be
    /// assigned in the inspector.
    /// </summary>
    protected void BgmDecrease()
    {
        m_vDeviceSetup.BackGroundMusicDecrease();
    }

    protected void BgmChange()
    {
        m_vDeviceSetup.BackGroundMusicChange();
    }

    protected void BgmIncrease()
    {
        m_vDeviceSetup.BackGroundMusicIncrease();
    }

    protected void SoundDecrease()
    {
        m_vDeviceSetup.SoundDecrease();
    }

    protected void SoundChange()
    {
        m_vDeviceSetup.SoundChange();
    }

    protected void SoundIncrease()
    {
        m_vDeviceSetup.SoundIncrease();
    }

    protected void ChangeVibration()
    {
        m_vDeviceSetup.ChangeVibration();
    }

    protected void ChangeAutoExpeditionVibration()
    {
        m_vDeviceSetup.ChangeAutoExpeditionVibration();
    }

    protected void ChangeScreenAutoOFF()
    {
        m_vDeviceSetup.ChangeScreenAutoOFF();
    }

    protected void ChangeLanguage()
    {
        // m_vLanguageSetup must be assigned.
        m_vLanguageSetup.ChangeLanguage();
    }

    public void CustomerCenterLink( TM_UrlCtrl vCTRL )
    {
        // m_vGeneralCheckup must be assigned for this and for CouponRegist.
        m_vGeneralCheckup.CustomerCenterLink( vCTRL );
    }

    public void CouponRegist( TM_UrlCtrl vCTRL )
    {
        // RefreshMail is bound by its method name string, so renaming it breaks the coupon
        // callback.
        m_vGeneralCheckup.CouponRegist( vCTRL, new EventDelegate[]{ CreateEventDelegate( this, "RefreshMail" ) } );
    }

    protected void RefreshMail()
    {
        // Passes null for the mail API's delegate argument, and the coroutine is started on this
        // component.
        StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_MAIL( null ) );
    }
    #endregion
}
