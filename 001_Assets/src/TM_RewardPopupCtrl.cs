/*
 * Fills a reward popup with an icon, a name and an amount, or with a buff icon and a percentage.
 * Letter rewards are converted to mission reward types and then shown through ResetMissionReward,
 * which picks one of two icon slots. Buff rewards use a separate icon array indexed by buff type.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Reward Popup Ctrl")]
public class TM_RewardPopupCtrl : TM_SimpleComp
{
	[SerializeField] protected UISprite[] m_vRewardIcon;
	[SerializeField] protected UILabel[] m_vLabels;
	[SerializeField] protected UISprite[] m_vBuffIcon;
	[SerializeField] protected GameObject[] m_vScaleGroup;

	public void ResetMissionReward(string strIcon, string strName, int iCount, TM_MissionRewardType eType)
	{
		// Mystery keys use icon slot 1 and every other reward uses slot 0; the loop below hides
		// the unused slot.
		int index = (eType == TM_MissionRewardType.mysterykey) ? 1 : 0;

        m_vRewardIcon[index].spriteName = strIcon;
		m_vRewardIcon[index].MakePixelPerfect();
		// m_vScaleGroup is indexed by the reward type's integer value, so it needs an entry for
		// each type that can arrive here.
		m_vRewardIcon[index].transform.localScale = m_vScaleGroup[(int)eType].transform.localScale;
		ResetWealth(m_vLabels[1], iCount);
		m_vLabels[0].text = strName;

		for(int i = 0; i < 2; ++ i)
		{
			if(null != m_vRewardIcon[i])
			{
				m_vRewardIcon[i].gameObject.SetActive(i == index ? true : false);
			}
		}
	}

	public void ResetLetterReward(string strIcon, string strName, int iCount, TM_ResourceType eType)
	{
		// Resource types not matched below fall back to gold.
		TM_MissionRewardType eResetType = TM_MissionRewardType.gold;

		switch(eType)
		{
		case TM_ResourceType.gold:				eResetType = TM_MissionRewardType.gold;			break;
		case TM_ResourceType.item:				eResetType = TM_MissionRewardType.item;			break;
		case TM_ResourceType.adv_point:			eResetType = TM_MissionRewardType.advpoint;		break;
		case TM_ResourceType.hp_potion: 		eResetType = TM_MissionRewardType.potion;		break;
		case TM_ResourceType.suppress_boost:	eResetType = TM_MissionRewardType.suppress;		break;
		case TM_ResourceType.exp_boost:         eResetType = TM_MissionRewardType.expboost;     break;
		case TM_ResourceType.gold_boost:        eResetType = TM_MissionRewardType.goldboost;    break;
		case TM_ResourceType.item_boost:        eResetType = TM_MissionRewardType.itemboost;    break;
		case TM_ResourceType.fame:              eResetType = TM_MissionRewardType.famepoint;    break;
		case TM_ResourceType.mysterybox_key:    eResetType = TM_MissionRewardType.mysterykey;   break;
		}

		ResetMissionReward(strIcon, strName, iCount, eResetType);
	}

	public void ResetBuffIconReward(TM_BuffType eBuffType, TM_ShopData vDATA)
	{
		// Only icon slot 0 is hidden here; the matching buff icon is shown in its place.
		m_vRewardIcon[0].gameObject.SetActive(false);

		switch(eBuffType)
		{
		case TM_BuffType.SubjugateGoldUp:
		case TM_BuffType.DamageUp:
			
			// Without shop data the popup destroys its own game object and stops.
			if(null == vDATA)
			{
				TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);
				return;
			}

			m_vBuffIcon[(int)eBuffType].gameObject.SetActive(true);
			// The buff value is cast to int, so 15.7 is shown as 15.
			ResetFormatKEY(m_vLabels[0], vDATA.a_strName, (int)vDATA.a_fBuffValue);
			ResetFormatKEY(m_vLabels[1], "text_key_ui_format_val_rate", (int)vDATA.a_fBuffValue);

			break;

		case TM_BuffType.SubjugateGoldDown:
			
			m_vBuffIcon[(int)eBuffType].gameObject.SetActive(true);
			// The debuff rate is negated for display, e.g. a rate of 20 is passed as -20.
			int iValue = (int)TM_FormulaData.GetAfterEffectDebuffValue(TM_AfterEffectDebuffParamType.AED_ReductionRate);
			ResetFormatKEY(m_vLabels[0], "text_key_ui_format_debuff_gold", -iValue);
			ResetFormatKEY(m_vLabels[1], "text_key_ui_format_val_rate", -iValue);

			break;
		}
	}
}
