using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/Result Guide Ctrl")]
public class TM_ResultGuideCtrl : TM_SimpleComp
{
	#region ✻ DEFINE:

	protected enum TM_GuideStateType
	{
		none	= 0,
		pause	= 3,
		clear	= 5,
	}

	#endregion

	#region ☆ FIELD:

	protected TM_ResultCtrl m_vResultCtrl;
	protected TM_StageData m_vStageData;
	protected int m_iIndex;

	[SerializeField] protected UILabel m_vLabel;
	[SerializeField] protected GameObject m_vMoveShopBtn;

	#endregion

	#region ☆ INTERFACE:

	public void ResetITEM(TM_ResultCtrl vResultCtrl, TM_StageData vStageData, bool bPause)
	{
		if(null == vResultCtrl || null == vStageData)
			return;

		m_vResultCtrl = vResultCtrl;
		m_vStageData = vStageData;

		TM_ChartDB vDB = TM_GlobalChartMGR.a_inst.GetDic<TM_ChartDB>
			(TM_ChartType.BannerGuide);

		Dictionary<int, TM_ChartData> vDIC = (null == vDB) ? (null) : (vDB.GetDIC());

		if(null == vDIC) return;

		List<TM_BannerGuideData> vDATAs = new List<TM_BannerGuideData>();

		foreach(TM_BannerGuideData vDATA in vDIC.Values)
		{
			if(null == vDATA) continue;

			if(vDATA.a_btEnable == 1 && vDATA.a_btStageType == (int)m_vStageData.a_eType)
			{
				vDATAs.Add(vDATA);
			}
		}

		switch(m_vStageData.a_eType)
		{
			case TM_StageType.subjugate:
			case TM_StageType.battlefield:
				bPause = false;
				break;
		}

		List<int> vBig = new List<int>(new int[]{1,2,3,4,5});

		List<int> vResult = GetFilterPackage();

		for(int i = 0; i < vResult.Count; ++i)
		{
			for(int j = 0; j < vDATAs.Count; ++j)
			{
				if(vResult[i] == vDATAs[j].a_iIndex)
				{
					if(j < vBig.Count)
						vBig[j] = 0;
					break;
				}
			}
		}

		int iResult = PickRandom(bPause, vBig);

		if(false == bPause && iResult >= 3)
		{
			iResult = PickRandom(bPause, vBig);
		}

		m_vMoveShopBtn.SetActive(iResult >= 3 ? true : false);

		if(vDATAs.Count > iResult)
		{
			m_vLabel.text = Localization.Get(vDATAs[iResult].a_strMessageKey);
			m_iIndex = vDATAs[iResult].a_iIndex;
		}
	}

	#endregion

	#region ☆ UTIL:

	protected List<int> GetFilterPackage()
	{
		List<int> vResult = new List<int>();
		List<TM_ShopBase> vSHOPs = new List<TM_ShopBase>();

		if(TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.package))
		{
			for(int i = 0; i < TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package].Count; ++i)
			{
				if(TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package][i].a_vShopData.a_bOnlyOnece)
				{
					vSHOPs.Add(TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package][i]);
				}
			}
		}

		for(int i = 0; i < vSHOPs.Count; ++i)
		{
            if (vSHOPs[i].a_dtEnableBuyTime != System.DateTime.MinValue
                || vSHOPs[i].a_dtPackageStartTime != System.DateTime.MinValue
                || vSHOPs[i].a_iDailyBuyCount != 0
                || vSHOPs[i].a_iPackageLevel != 0)
            {
                vResult.Add(vSHOPs[i].a_vShopData.a_iID);
            }
		}

		return vResult;
	}

	protected int PickRandom(bool bPause, List<int> vBig)
	{
		int[] iResult = TM_Util.Pick(bPause 
			? new int[]{1, 2, 3}
			: TM_Util.ListToArray<int>(vBig), 1);

		return iResult[0];
	}

	#endregion

	#region ☆ METHOD:

	public void OnClickShopBtn(TM_SceneLoader vSceneLoader)
	{
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_move_shop_msg"),
			new string[]{"text_key_ui_ok","text_key_ui_cancel"},
			new EventDelegate[][]
			{
				new EventDelegate[]{CreateEventDelegate(this, "MoveShop", vSceneLoader)},
				null
			}, false);
	}

	private void MoveShop(TM_SceneLoader vSceneLoader)
	{
		if(null == m_vResultCtrl || null == vSceneLoader)
			return;

		TM_ShopMGR.a_inst.a_iShopPakegeIndex = m_iIndex;
		TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.package;

		switch(m_vStageData.a_eType)
		{
			case TM_StageType.mission:
			case TM_StageType.daily:
			case TM_StageType.kaya:
			case TM_StageType.raid:
            case TM_StageType.territory:
            case TM_StageType.plunder:
                m_vResultCtrl.OnFinishStage(vSceneLoader);
				break;

			case TM_StageType.subjugate:
			case TM_StageType.battlefield:
				m_vResultCtrl.SaveCheckResource(vSceneLoader);
				break;

			case TM_StageType.arena:
			case TM_StageType.duel:
			case TM_StageType.realtimeduel:
				
				switch(TM_UIBase.a_vCurrentUI.a_eAutoUpdate)
				{
				case TM_AutoUpdateMsgType.After_Completion_Progress:
				case TM_AutoUpdateMsgType.After_5Sec_ForcedProgress:
					
					TM_ResMGR.a_inst.a_vNetworkCtrl.CloseAllSession();
					TM_ChattingMGR.a_inst.a_vChatLog.Clear();
					    
#if UNITY_IOS || UNITY_ANDROID
					GLink.sharedInstance().stopWidget();
#endif
					
					TM_ResMGR.a_inst.LoadScene("ui_scene_start",
						"ui_scene_load", null, Vector3.zero, Vector3.zero);
					break;
					
				case TM_AutoUpdateMsgType.General:
				case TM_AutoUpdateMsgType.None:
				default:
					vSceneLoader.LoadScene();
					break;
				}
				break;
		}
	}

	#endregion
}
