/*
 * Binds the game option panel to values on TM_ResMGR: graphics quality, two auto-potion
 * thresholds, helmet, duel invite and joystick flags, overall game volume and the cafe widget.
 * Reset pushes the stored values into the controls and writes back normalized ones. The other
 * handlers copy a control's value into TM_ResMGR, and some apply it at once through
 * QualitySettings, AudioListener, the play UI's joystick or the GLink widget. Graphics quality
 * takes two steps: GraphicQualityChange only previews a level and shows the apply button, and
 * GraphicQualityApply commits it.
 */
using System;
using UnityEngine;

[Serializable]
public class TM_GameSetup : TM_OptionAttribute
{
	[SerializeField]
	protected UISlider m_GraphicQualitySlider;

	[SerializeField]
	protected UILabel m_QualityLevel;

	[SerializeField]
	protected GameObject[] m_QualityApplys;

	[SerializeField]
	protected UISlider m_SuppressionAutoUsePotionSlider;

	[SerializeField]
	protected UILabel m_SuppressionAutoUsePotionLevel;

	[SerializeField]
	protected UISlider m_BattleFieldAutoUsePotionSlider;

	[SerializeField]
	protected UILabel m_BattleFieldAutoUsePotionLevel;

	[SerializeField]
	protected UIToggle m_HelmetHide;

	[SerializeField]
	protected UIToggle m_RealTimeDuelInvite;

	[SerializeField]
	protected UIToggle m_ControlFixed;

	[SerializeField]
	protected UISlider m_GameSoundSlider;

	[SerializeField]
	protected UILabel m_GameSoundVolume;

	[SerializeField]
	protected GameObject m_NaverCafeApp;

	[SerializeField]
	protected GameObject m_NaverCafeCheck;

	public override void Reset()
	{
		SetSliderValueByStep(TM_ResMGR.a_inst.a_GraphicQuality, m_GraphicQualitySlider);
		TM_ResMGR.a_inst.a_GraphicQuality = GetSliderValue(m_GraphicQualitySlider);
		QualitySettings.SetQualityLevel(TM_ResMGR.a_inst.a_GraphicQuality);
		// The label key is built from the Unity quality level's name, lowercased.
		m_QualityLevel.text = Localization.Get(GetGraphicQualityKEY(QualitySettings.names[TM_ResMGR.a_inst.a_GraphicQuality]));
		// Index 0 is the apply button, shown while a previewed level differs, and index 1 is shown
		// otherwise; after Reset the stored level is already applied.
		m_QualityApplys[0].SetActive(false);
		m_QualityApplys[1].SetActive(true);
		// Potion sliders map 0 to 1 onto 0 to 50 percent. A stored 30 gives slider 0.6, and 0.6 *
		// 100 / 2 rounds back to 30, so the stored value is normalized to what the slider holds.
		this.SetSliderValue((float)TM_ResMGR.a_inst.a_SubjugateAutoUsePotion / 100f * 2f, m_SuppressionAutoUsePotionSlider);
		TM_ResMGR.a_inst.a_SubjugateAutoUsePotion = (int)Math.Round(m_SuppressionAutoUsePotionSlider.value * 100f / 2f);
		m_SuppressionAutoUsePotionLevel.text = TM_ResMGR.a_inst.a_SubjugateAutoUsePotion + "%";
		this.SetSliderValue((float)TM_ResMGR.a_inst.a_BattleFieldAutoUsePotion / 100f * 2f, m_BattleFieldAutoUsePotionSlider);
		TM_ResMGR.a_inst.a_BattleFieldAutoUsePotion = (int)Math.Round(m_BattleFieldAutoUsePotionSlider.value * 100f / 2f);
		m_BattleFieldAutoUsePotionLevel.text = TM_ResMGR.a_inst.a_BattleFieldAutoUsePotion + "%";
		m_HelmetHide.Set(TM_ResMGR.a_inst.a_HelmetHide == 0 ? false : true);
		m_RealTimeDuelInvite.Set(TM_ResMGR.a_inst.a_bRealtimeDuelInvite);
		m_ControlFixed.Set(TM_ResMGR.a_inst.a_ControllerFixed);
		// The game volume slider maps 0 to 1 onto 0 to 100 percent.
		this.SetSliderValue((float)TM_ResMGR.a_inst.a_iGameSoundVolume / 100f, m_GameSoundSlider);
		m_GameSoundVolume.text = TM_ResMGR.a_inst.a_iGameSoundVolume + "%";
	}

	public void HelmetHide()
	{
		TM_ResMGR.a_inst.a_HelmetHide = (m_HelmetHide.value ? 1 : 0);
	}

	public void RealTimeDuelInvite()
	{
		TM_ResMGR.a_inst.a_bRealtimeDuelInvite = m_RealTimeDuelInvite.value;
	}

	public void Controller()
	{
		TM_ResMGR.a_inst.a_ControllerFixed = m_ControlFixed.value;
		TM_PlayUI playUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (null != playUI)
		{
			playUI.a_vJoystickCtrl.ResetStickFixed(TM_ResMGR.a_inst.a_ControllerFixed);
		}
	}

	public void ControlNaverCafeApp()
	{
		// Flips the 0/1 flag and saves it at once, then updates the check mark.
		TM_ResMGR.a_inst.a_iNaverCafeApp = ((TM_ResMGR.a_inst.a_iNaverCafeApp == 0) ? 1 : 0);
		TM_ResMGR.a_inst.SaveNaverCafeApp();
		m_NaverCafeCheck.SetActive(TM_ResMGR.a_inst.a_iNaverCafeApp != 0);
		// Widget visibility follows a_bUseCafeWidget rather than the flag just flipped, and the
		// widget is stopped when that property is false.
		GLink.sharedInstance().setShowWidgetWhenUnloadSDK(TM_ResMGR.a_inst.a_bUseCafeWidget);
		if (!TM_ResMGR.a_inst.a_bUseCafeWidget)
		{
			GLink.sharedInstance().stopWidget();
		}
	}

	public void GameSoundCange()
	{
		// The int cast truncates, so a slider at 0.555 stores 55, while AudioListener.volume takes
		// the raw slider value.
		TM_ResMGR.a_inst.a_iGameSoundVolume = (int)(m_GameSoundSlider.value * 100f);
		AudioListener.volume = m_GameSoundSlider.value;
		m_GameSoundVolume.text = TM_ResMGR.a_inst.a_iGameSoundVolume + "%";
	}

	public void GameSoundIncrease()
	{
		// Each press moves the slider by 0.01, one percent, clamped to the 0 to 1 range.
		m_GameSoundSlider.value = Mathf.Min(1f, m_GameSoundSlider.value + 0.01f);
		TM_ResMGR.a_inst.a_iGameSoundVolume = (int)(m_GameSoundSlider.value * 100f);
		AudioListener.volume = m_GameSoundSlider.value;
		m_GameSoundVolume.text = TM_ResMGR.a_inst.a_iGameSoundVolume + "%";
	}

	public void GameSoundDecrease()
	{
		m_GameSoundSlider.value = Mathf.Max(0f, m_GameSoundSlider.value - 0.01f);
		TM_ResMGR.a_inst.a_iGameSoundVolume = (int)(m_GameSoundSlider.value * 100f);
		AudioListener.volume = m_GameSoundSlider.value;
		m_GameSoundVolume.text = TM_ResMGR.a_inst.a_iGameSoundVolume + "%";
	}

	public void GraphicQualityDecrease()
	{
		Decrease(m_GraphicQualitySlider);
	}

	public void GraphicQualityChange()
	{
		int sliderValue = GetSliderValue(m_GraphicQualitySlider);
		m_QualityLevel.text = Localization.Get(GetGraphicQualityKEY(QualitySettings.names[sliderValue]));
		// The apply button appears only when the previewed level differs from the level
		// QualitySettings is running.
		bool needApply = sliderValue != QualitySettings.GetQualityLevel();
		m_QualityApplys[0].SetActive(needApply);
		m_QualityApplys[1].SetActive(!needApply);
	}

	public void GraphicQualityIncrease()
	{
		Increase(m_GraphicQualitySlider);
	}

	public void GraphicQualityApply()
	{
		m_QualityApplys[0].SetActive(false);
		m_QualityApplys[1].SetActive(true);
		TM_ResMGR.a_inst.a_GraphicQuality = GetSliderValue(m_GraphicQualitySlider);
		QualitySettings.SetQualityLevel(TM_ResMGR.a_inst.a_GraphicQuality);
	}

	public string GetGraphicQualityKEY(string strLevel)
	{
		return string.Format("text_key_ui_graphicquality_{0}", strLevel.ToLower());
	}

	public void SuppressionAutoUsePotionChange()
	{
		// Rounds the slider to a whole percent before halving, then truncates: a slider at 0.61
		// gives 61, then 30.5, which is stored as 30.
		int percent = (int)(Math.Round(m_SuppressionAutoUsePotionSlider.value * 100f) / 2.0);
		TM_ResMGR.a_inst.a_SubjugateAutoUsePotion = percent;
		TM_ResMGR.a_inst.SaveSuppressionAutoUsePotionValue(percent);
		m_SuppressionAutoUsePotionLevel.text = TM_ResMGR.a_inst.a_SubjugateAutoUsePotion + "%";
		NotifiyUsePotionPercent();
	}

	public void BattleFieldAutoUsePotionChange()
	{
		int percent = (int)(Math.Round(m_BattleFieldAutoUsePotionSlider.value * 100f) / 2.0);
		TM_ResMGR.a_inst.a_BattleFieldAutoUsePotion = percent;
		TM_ResMGR.a_inst.SaveBattleFieldAutoUsePotionValue(percent);
		m_BattleFieldAutoUsePotionLevel.text = TM_ResMGR.a_inst.a_BattleFieldAutoUsePotion + "%";
		NotifiyUsePotionPercent();
	}

	/// <summary>
	/// Refreshes the in-game potion label only when the current UI is the play UI and it has a game
	/// panel.
	/// </summary>
	private void NotifiyUsePotionPercent()
	{
		TM_PlayUI playUI = TM_UIBase.a_vCurrentUI as TM_PlayUI;
		if (null == playUI || null == playUI.a_vGamePanel)
		{
			return;
		}
		playUI.a_vGamePanel.UpdateAutoPotionPercentLabel();
	}

	/// <summary>
	/// The inherited step helper moves the slider; the Change call then stores, saves and shows the
	/// new value.
	/// </summary>
	public void SuppressionAutoUsePotionIncrease()
	{
		AutoPotionInCrease(m_SuppressionAutoUsePotionSlider);
		SuppressionAutoUsePotionChange();
	}

	public void SuppressionAutoUsePotionDecrease()
	{
		AutoPotionInDecrease(m_SuppressionAutoUsePotionSlider);
		SuppressionAutoUsePotionChange();
	}

	public void BattleFieldAutoUsePotionIncrease()
	{
		AutoPotionInCrease(m_BattleFieldAutoUsePotionSlider);
		BattleFieldAutoUsePotionChange();
	}

	public void BattleFieldAutoUsePotionDecrease()
	{
		AutoPotionInDecrease(m_BattleFieldAutoUsePotionSlider);
		BattleFieldAutoUsePotionChange();
	}

	public void ShowNaverCafeOption()
	{
		// The cafe option is hidden on low devices, and the check mark mirrors the stored flag.
		m_NaverCafeApp.SetActive(!TM_ResMGR.a_inst.a_bIsLowDevice);
		m_NaverCafeCheck.SetActive(TM_ResMGR.a_inst.a_iNaverCafeApp != 0);
	}
}
