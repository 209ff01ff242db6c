/*
 * Drives the settings window by showing tab groups and attribute panels held in m_vGroups,
 * resetting the matching option setup, and answering tab clicks, account buttons and save.
 * InitializationSetting hides every group and then calls ResetSettingWindow, which records the
 * shown option in m_eUseOption. The tab handlers compare against that field, so a repeated click
 * on the open tab does nothing. Group indices follow SettingComponets: tabs sit at 0 to 2, and
 * each tab's attribute panel sits three slots later, at 3 to 5.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Setting Ctrl")]
public class TM_SettingCtrl : TM_SettingBase
{
	/// <summary>
	/// Indices into m_vGroups: a tab at index n pairs with its attribute panel at n + 3, the offset
	/// that ResetSettingWindow and AttributeChange add. Begin and End share values with the first
	/// and last members so the loops can run inclusively.
	/// </summary>
	protected enum SettingComponets
	{
		Tab_Begin,
		Tab_Gmae = 0,
		Tab_Language = 1,
		Tab_General = 2,
		Tab_End = 2,
		Attr_Begin = 3,
		Attr_Game = 3,
		Attr_Language = 4,
		Attr_General = 5,
		Attr_End = 5,
		Count = 6
	}

	[SerializeField]
	protected GameObject[] m_vGroups;

	private TM_UseOption m_eUseOption = TM_UseOption.AllUse;

	public void InitializationSetting(TM_UseOption eUse)
	{
		for (int i = 0; i < m_vGroups.Length; i++)
		{
			if (m_vGroups[i] != null)
			{
				m_vGroups[i].SetActive(false);
			}
		}
		ResetSettingWindow(eUse);
	}

	public void LeaveGame()
	{
		// The confirm button's handler is bound by method name, so renaming DeleteAccount breaks
		// this path; the null second entry leaves cancel with no handler.
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_confirm_leave_game"), new string[2] { "text_key_ui_continue", "text_key_ui_cancel" }, new EventDelegate[2][]
		{
			new EventDelegate[1] { CreateEventDelegate(this, "DeleteAccount", new object[0]) },
			null
		}, true);
	}

	public void Signout()
	{
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_logout_check"), new string[2] { "text_key_ui_continue", "text_key_ui_cancel" }, new EventDelegate[2][]
		{
			new EventDelegate[1] { CreateEventDelegate(this, "SignoutCheck", new object[0]) },
			null
		}, true);
	}

	private void DeleteAccount()
	{
		TM_GlobalChartMGR.a_inst.StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_DELETE_ACCOUNT());
	}

	private void SignoutCheck()
	{
		TM_AccountMGR.a_inst.SignoutFirebase();
	}

	public void Save()
	{
		TM_ResMGR.a_inst.SaveLocalConfig(TM_ResMGR.a_iBundleVersion);
	}

	public void OnCloseSetting()
	{
		TM_UIBase.a_vCurrentUI.OnCloseOptionSetting();
	}

	private void ResetSettingWindow(TM_UseOption eOption)
	{
		m_eUseOption = eOption;
		// The option's integer value is both the tab index and the index into setups. For example,
		// a value of 1 shows tab group 1 and attribute group 4, and resets setups[1], which is
		// m_vLanguageSetup.
		int tabIndex = (int)eOption;
		int attrIndex = tabIndex + 3;
		TM_OptionAttribute[] setups = new TM_OptionAttribute[4] { m_vGameSetup, m_vLanguageSetup, m_vGeneralCheckup, m_vDeviceSetup };
		switch (eOption)
		{
		// AllUse shows every tab, but only the first attribute panel (index 3), and resets only
		// the game setup.
		case TM_UseOption.AllUse:
			for (SettingComponets component = SettingComponets.Tab_Begin; component <= SettingComponets.Tab_End; component++)
			{
				m_vGroups[(int)component].SetActive(true);
			}
			m_vGroups[3].SetActive(true);
			m_vGameSetup.Reset();
			break;
		default:
			m_vGroups[tabIndex].SetActive(true);
			m_vGroups[tabIndex].GetComponent<TweenPosition>().enabled = true;
			m_vGroups[tabIndex].GetComponent<TweenPosition>().ResetToBeginning();
			m_vGroups[tabIndex].GetComponent<UIToggle>().Set(true);
			m_vGroups[attrIndex].SetActive(true);
			setups[tabIndex].Reset();
			break;
		}
	}

	/// <summary>
	/// Hides all three attribute panels, then shows the one paired with eUse.
	/// </summary>
	private void AttributeChange(TM_UseOption eUse = TM_UseOption.GameSetting)
	{
		for (SettingComponets component = SettingComponets.Attr_Begin; component <= SettingComponets.Attr_End; component++)
		{
			m_vGroups[(int)component].SetActive(false);
		}
		int groupIndex = (int)(eUse + 3);
		m_vGroups[groupIndex].SetActive(true);
	}

	public void OnGameSetupTab(Collider2D vCloseCollider)
	{
		// The collider is off during the change and is switched back on only when the tab actually
		// changed; if this tab is already current, it stays off.
		if ((bool)vCloseCollider)
		{
			vCloseCollider.enabled = false;
		}
		if (m_eUseOption != TM_UseOption.GameSetting)
		{
			m_eUseOption = TM_UseOption.GameSetting;
			AttributeChange();
			m_vGameSetup.Reset();
			if ((bool)vCloseCollider)
			{
				vCloseCollider.enabled = true;
			}
		}
	}

	public void OnDeviceSetupTab(Collider2D vCloseCollider)
	{
		if ((bool)vCloseCollider)
		{
			vCloseCollider.enabled = false;
			vCloseCollider.enabled = true;
		}
	}

	public void OnLanguageSetupTab(Collider2D vCloseCollider)
	{
		if ((bool)vCloseCollider)
		{
			vCloseCollider.enabled = false;
			vCloseCollider.enabled = true;
		}
		if (m_eUseOption != TM_UseOption.LanguageSetting)
		{
			m_eUseOption = TM_UseOption.LanguageSetting;
			AttributeChange(TM_UseOption.LanguageSetting);
			m_vLanguageSetup.Reset();
		}
	}

	public void OnGeneralSetupTab(Collider2D vCloseCollider)
	{
		if ((bool)vCloseCollider)
		{
			vCloseCollider.enabled = false;
		}
		if (m_eUseOption != TM_UseOption.GeneralSettinge)
		{
			m_eUseOption = TM_UseOption.GeneralSettinge;
			AttributeChange(TM_UseOption.GeneralSettinge);
			m_vGeneralCheckup.Reset();
			if ((bool)vCloseCollider)
			{
				vCloseCollider.enabled = true;
			}
		}
	}

	public void OnProcessReceipt()
	{
		// Receipts are reloaded only when a current UI exists.
		if (!(null == TM_UIBase.a_vCurrentUI))
		{
			TM_IAPPurchaseMGR.a_inst.LoadLocalReceipt(true);
		}
	}

	public void HideSelectTab(TM_UseOption eType)
	{
		// The option's integer value is used as the group index, so this hides a tab group (0 to
		// 2), not an attribute panel.
		m_vGroups[(int)eType].SetActive(false);
	}
}
