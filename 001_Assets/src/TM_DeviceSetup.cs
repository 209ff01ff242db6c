/*
 * Binds the device option panel to the volume and toggle values stored on TM_ResMGR. Reset loads
 * the stored values into the controls. Each Change handler writes its slider's value back and
 * refreshes the label, while Increase and Decrease move a slider through the inherited step
 * helpers.
 */
using System;
using UnityEngine;

[Serializable]
public class TM_DeviceSetup : TM_OptionAttribute
{
	[SerializeField]
	protected UISlider m_BGMSlider;

	[SerializeField]
	protected UILabel m_BGMLabel;

	[SerializeField]
	protected UISlider m_SoundSlider;

	[SerializeField]
	protected UILabel m_SoundLabel;

	[SerializeField]
	protected UIToggle m_Vibration;

	[SerializeField]
	protected UIToggle m_AutoExpeditionVibration;

	[SerializeField]
	protected UIToggle m_ScreenAutoOff;

	public override void Reset()
	{
		SetSliderValueByStep(TM_ResMGR.a_inst.a_BackGroundMusicVolume, m_BGMSlider);
		// Writing the slider's value back after setting it by step keeps the stored volume equal
		// to a value the slider can show, so slider, label and storage agree.
		TM_ResMGR.a_inst.a_BackGroundMusicVolume = GetSliderValue(m_BGMSlider);
		m_BGMLabel.text = TM_ResMGR.a_inst.a_BackGroundMusicVolume.ToString();
		SetSliderValueByStep(TM_ResMGR.a_inst.a_EffectVolume, m_SoundSlider);
		TM_ResMGR.a_inst.a_EffectVolume = GetSliderValue(m_SoundSlider);
		m_SoundLabel.text = TM_ResMGR.a_inst.a_EffectVolume.ToString();
		// Flags are stored as ints, and any non-zero value checks the toggle.
		m_Vibration.Set(TM_ResMGR.a_inst.a_Vibration == 0 ? false : true);
		m_AutoExpeditionVibration.Set(TM_ResMGR.a_inst.a_AutoExpeditionVibration == 0 ? false : true);
		m_ScreenAutoOff.Set(TM_ResMGR.a_inst.a_AutoCloseScreen == 0 ? false : true);
	}

	public void ChangeVibration()
	{
		TM_ResMGR.a_inst.a_Vibration = (m_Vibration.value ? 1 : 0);
	}

	public void ChangeAutoExpeditionVibration()
	{
		TM_ResMGR.a_inst.a_AutoExpeditionVibration = (m_AutoExpeditionVibration.value ? 1 : 0);
	}

	public void ChangeScreenAutoOFF()
	{
		TM_ResMGR.a_inst.a_AutoCloseScreen = (m_ScreenAutoOff.value ? 1 : 0);
		// -1 is SleepTimeout.NeverSleep and -2 is SleepTimeout.SystemSetting, so with auto-off
		// disabled the screen never dims, and with it enabled the system timeout applies.
		Screen.sleepTimeout = ((TM_ResMGR.a_inst.a_AutoCloseScreen == 0) ? (-1) : (-2));
	}

	public void BackGroundMusicDecrease()
	{
		Decrease(m_BGMSlider);
	}

	public void BackGroundMusicChange()
	{
		TM_ResMGR.a_inst.a_BackGroundMusicVolume = GetSliderValue(m_BGMSlider);
		m_BGMLabel.text = TM_ResMGR.a_inst.a_BackGroundMusicVolume.ToString();
	}

	public void BackGroundMusicIncrease()
	{
		Increase(m_BGMSlider);
	}

	public void SoundDecrease()
	{
		Decrease(m_SoundSlider);
	}

	public void SoundChange()
	{
		TM_ResMGR.a_inst.a_EffectVolume = GetSliderValue(m_SoundSlider);
		m_SoundLabel.text = TM_ResMGR.a_inst.a_EffectVolume.ToString();
	}

	public void SoundIncrease()
	{
		Increase(m_SoundSlider);
	}
}
