/*
 * Runs a mystery box sequence in the order its public methods expect. BeginBOX resets the display,
 * checks inventory space and the key or Odin price, and starts the DoAPI_MYSTERY_LOAD_REWARD
 * coroutine. ResetRESULTs lays the returned entries onto item slots and sets the Ready step.
 * StartBOX fires the start delegates, DoNEXT drops one fake per call until three orders are used,
 * and DoFINAL reveals the real reward. OnFinishBOX then returns the step to None so CanClose
 * allows closing. m_vRandomPOSs is the shared map from reveal order to slot: entries 0 to 2 place
 * fakes, entry 3 places the real reward, and slot 4 holds a copy of the real reward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[AddComponentMenu("TMComponent/Mystery Box Ctrl")]
public class TM_MysteryBoxCtrl : TM_SimpleComp
{
	////////////////////////////////

	[SerializeField]
	protected UIPlayTween[]		m_vFinalTweenCtrls = null;
	[SerializeField]
	protected UIPlayTween[]		m_vFakeTweenCtrls = null;

	[SerializeField]
	protected EventDelegate[]	m_vOnFinishFAKE = null;
	[SerializeField]
	protected EventDelegate[]	m_vOnStartBOX = null;
	[SerializeField]
	protected EventDelegate[]	m_vOnInitUI = null;

	[SerializeField]
	protected Transform[]		m_vItemPOSs = null;

	[SerializeField]
	protected GameObject[]		m_vPriceIcon = null;

	[SerializeField]
	protected GameObject		m_vHitItemOBJ = null;
	[SerializeField]
	protected GameObject		m_vItemOBJ = null;
	[SerializeField]
	protected GameObject		m_vHitFinalOBJ = null;
	[SerializeField]
	protected GameObject		m_vFinalOBJ = null;

	[SerializeField]
	protected GameObject		m_vHitFinalFX = null;

	[SerializeField]
	protected UILabel[]			m_vLabels = null;

	[SerializeField]
	protected UIPlaySound		m_vFinalSND = null;
	[SerializeField]
	protected UIPlaySound		m_vFakeSND = null;

	/// <summary>
	/// Delay table in seconds, indexed through m_vRandomDELAYs; an out-of-range index means no
	/// delay.
	/// </summary>
	[SerializeField]
	protected float[]			m_vFakeDELAYs = null;

	/// <summary>
	/// None means idle or finished, Init is set by InitBOX before results arrive, and Ready is set
	/// once ResetRESULTs has laid out the reward.
	/// </summary>
	protected enum STEP
	{
		None,
		Init,
		Ready,
	}

	protected STEP			m_eSTEP = STEP.None;
	protected int			m_iFakeIndex = 0;

	protected TM_ItemBase	m_vHitITEM = null;
	protected int			m_iHitCount = 0;

	/// <summary>
	/// Five slots each. Slots 0 to 3 sit under the first four m_vItemPOSs transforms, and slot 4
	/// sits under the fifth for the final reveal; the hit array holds the highlighted versions.
	/// </summary>
	protected TM_ItemCtrl[]	m_vHitItemCtrl = new TM_ItemCtrl[5];
	protected TM_ItemCtrl[]	m_vItemCtrl = new TM_ItemCtrl[5];

	/// <summary>
	/// PickPOSs refills both on each InitBOX; index 3 of m_vRandomPOSs belongs to the real reward.
	/// </summary>
	protected int[]			m_vRandomDELAYs = new int[4];
	protected int[]			m_vRandomPOSs = new int[4];

	/// <summary>
	/// count is the no-resource-hit sentinel that CheckHitMSG tests for.
	/// </summary>
	protected TM_ResourceType	m_eHitRES = TM_ResourceType.count;
	
	/// <summary>
	/// Set by StartBOX so that CloseBOX reports mission progress only after a box was started.
	/// </summary>
	protected bool			m_bMissionUpdate = false;

////////////////////////////////

	protected override void		Awake()
	{
		base.Awake();

		if (m_vItemPOSs != null)
		{
			// Instantiates a normal and a hit copy under at most four positions. Fewer positions
			// leave the later slots null, which the loops over the slot arrays check for.
			int		iCount = 4 < m_vItemPOSs.Length ? 4 : m_vItemPOSs.Length;

			for (int i = 0; i < iCount; i++)
			{
				if (m_vItemPOSs[i] != null)
				{
					if (m_vHitItemOBJ != null)
					{
						GameObject		vOBJ = (GameObject)Instantiate(m_vHitItemOBJ, m_vItemPOSs[i], false);
						if (vOBJ != null)
						{
							m_vHitItemCtrl[i] = vOBJ.GetComponent<TM_ItemCtrl>();
						}
					}

					if (m_vItemOBJ != null)
					{
						GameObject		vOBJ = (GameObject)Instantiate(m_vItemOBJ, m_vItemPOSs[i], false);
						if (vOBJ != null)
						{
							m_vItemCtrl[i] = vOBJ.GetComponent<TM_ItemCtrl>();
						}
					}
				}
			}

			int		iFinalIndex = 4;
			// The final-reveal prefabs exist only when a fifth position is assigned.
			if (iFinalIndex < m_vItemPOSs.Length && m_vItemPOSs[iFinalIndex] != null)
			{
				if (m_vHitFinalOBJ != null)
				{
					GameObject		vOBJ = (GameObject)Instantiate(m_vHitFinalOBJ, m_vItemPOSs[iFinalIndex], false);
					if (vOBJ != null)
					{
						m_vHitItemCtrl[iFinalIndex] = vOBJ.GetComponent<TM_ItemCtrl>();
					}
				}
				if (m_vFinalOBJ != null)
				{
					GameObject		vOBJ = (GameObject)Instantiate(m_vFinalOBJ, m_vItemPOSs[iFinalIndex], false);
					if (vOBJ != null)
					{
						m_vItemCtrl[iFinalIndex] = vOBJ.GetComponent<TM_ItemCtrl>();
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears all slots and hit state before a new box, then picks the price type: the key price
	/// whenever at least one key is held, otherwise Odin.
	/// </summary>
	private TM_MysteryBoxPriceType		InitBOX()
	{
		ExecDelegates(m_vOnInitUI);
	
		PickPOSs();

		if (m_vHitItemCtrl != null)
		{
			for (int i = 0; i < m_vHitItemCtrl.Length; i++)
			{
				if (m_vHitItemCtrl[i] != null)
				{
					m_vHitItemCtrl[i].gameObject.SetActive(false);
				}
			}
		}
		if (m_vItemCtrl != null)
		{
			for (int i = 0; i < m_vItemCtrl.Length; i++)
			{
				if (m_vItemCtrl[i] != null)
				{
					m_vItemCtrl[i].gameObject.SetActive(false);
				}
			}
		}

		if (m_vHitFinalFX != null)
		{
			m_vHitFinalFX.SetActive(false);
		}

		m_eHitRES = TM_ResourceType.count;
		m_vHitITEM = null;
		m_iHitCount = 0;

		m_eSTEP = STEP.Init;
		return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.mysterybox_key) > 0
				? TM_MysteryBoxPriceType.Key : TM_MysteryBoxPriceType.Odin;
	}
	
	/// <summary>
	/// Uses the same key-first rule as InitBOX and shows only the price icon whose index matches
	/// the chosen type. The price comes from the same shop entries that BeginBOX requests.
	/// </summary>
	private void	ResetPriceLabel()
	{
		TM_SquareUI		vSqureUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
		if (vSqureUI != null)
		{
			vSqureUI.ResetMysteryBoxLabel();
		}

		int		iHaveKey = (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.mysterybox_key);
		TM_MysteryBoxPriceType		ePriceType = iHaveKey > 0 ? TM_MysteryBoxPriceType.Key : TM_MysteryBoxPriceType.Odin;

		if (m_vPriceIcon != null)
		{
			for (TM_MysteryBoxPriceType i = TM_MysteryBoxPriceType.Key; i < TM_MysteryBoxPriceType.Count; i++)
			{
				if ((int)i < m_vPriceIcon.Length && m_vPriceIcon[(int)i] != null)
				{
					m_vPriceIcon[(int)i].SetActive(ePriceType == i ? true : false);
				}
			}
		}

		ResetWealth(GetLabel(TM_MysteryBoxLabelType.Odin), TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin));
		ResetWealth(GetLabel(TM_MysteryBoxLabelType.Key), iHaveKey);

		switch (ePriceType)
		{
		case TM_MysteryBoxPriceType.Key:
			{
				TM_ShopData		vShopData = TM_ShopMGR.a_inst.GetShopData( 301001 );
				if (vShopData != null)
				{
					ResetFormatKEY(GetLabel(TM_MysteryBoxLabelType.Price), "text_key_ui_format_magnification_val", vShopData.a_iPriceValue);
				}
			}
			break;
		case TM_MysteryBoxPriceType.Odin:
			{
				TM_ShopData		vShopData = TM_ShopMGR.a_inst.GetShopData( 301002 );
				if (vShopData != null)
				{
					ResetFormatKEY(GetLabel(TM_MysteryBoxLabelType.Price), "text_key_ui_format_magnification_val", vShopData.a_iPriceValue);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Values of one million or more are divided by 1000 with integer truncation and shown with the
	/// unit format; for example, 1,234,567 becomes 1234.
	/// </summary>
	protected override void	ResetWealth(UILabel vLabel, long iValue)
	{
		if (iValue < 1000000)
		{
			base.ResetWealth(vLabel, iValue);
		}
		else
		{
			ResetFormatKEY(vLabel, "text_key_format_damge_unit", iValue / 1000);
		}
	}

	private void		CheckHitMSG()
	{
		if (m_vHitITEM != null)
		{
			TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Item, M4NetCommon.SHOW_KIND.Grade, M4NetCommon.SHOW_ACTION_TYPE.MysteryBox, (int)m_vHitITEM.a_eGrade, m_vHitITEM);
		}

		// Resource hits are reported only when ResetRESULTs recorded a resource type below the
		// count sentinel.
		if (m_eHitRES < TM_ResourceType.count)
		{
			TM_ChatCtrl.CheckShowoff(M4NetCommon.SHOW_TYPE.Resource, M4NetCommon.SHOW_KIND.Level, M4NetCommon.SHOW_ACTION_TYPE.MysteryBox, (int)m_eHitRES, m_iHitCount);
		}
	}

////////////////////////////////

	public void			StartBOX()
	{
		ExecDelegates(m_vOnStartBOX);
		m_bMissionUpdate = true;
	}

	public bool			CanStart()
	{
		switch (m_eSTEP)
		{
		case STEP.Ready:
			return true;
		}

		return false;
	}

	public bool			CanClose()
	{
		switch (m_eSTEP)
		{
		case STEP.None:
			return true;
		}

		return false;
	}

	/// <summary>
	/// Both arrays come from TM_Util.Pick with the same weights, whose fifth entry is zero, and
	/// their values index fake tweens, delays and item slots. Resetting m_iFakeIndex restarts
	/// DoNEXT's fake sequence.
	/// </summary>
	private void		PickPOSs()
	{
		int[]		vPobabilities = new int[5]{ 1, 1, 1, 1, 0 };
		m_vRandomDELAYs = TM_Util.Pick(vPobabilities, 4);

		m_vRandomPOSs = TM_Util.Pick(vPobabilities, 4);
		m_iFakeIndex = 0;
	}

	/// <summary>
	/// The sound and tween start only after the delay, so staggered fakes land at different times.
	/// </summary>
	private IEnumerator		DropFake(UIPlayTween vTween, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		
		if (m_vFakeSND != null)
		{
			m_vFakeSND.Play();
		}

		if (vTween != null)
		{
			vTween.Play(true);
		}
	}

	/// <summary>
	/// Each call starts at most one fake drop and returns. Fake orders whose tween is missing are
	/// skipped within the same call, and once all three orders are used, later calls run the
	/// finish-fake delegates instead.
	/// </summary>
	public void		DoNEXT()
	{
		while (m_iFakeIndex < 3)
		{
			if (m_vFakeTweenCtrls != null && m_vRandomPOSs[m_iFakeIndex] < m_vFakeTweenCtrls.Length
				&& m_vFakeTweenCtrls[m_vRandomPOSs[m_iFakeIndex]] != null)
			{
				StartCoroutine( DropFake(m_vFakeTweenCtrls[m_vRandomPOSs[m_iFakeIndex]],
					m_vFakeDELAYs != null && m_vRandomDELAYs[m_iFakeIndex] < m_vFakeDELAYs.Length
						? m_vFakeDELAYs[m_vRandomDELAYs[m_iFakeIndex]] : 0));
				m_iFakeIndex++;
				return;
			}

			m_iFakeIndex++;
		}

		ExecDelegates(m_vOnFinishFAKE);
	}

	/// <summary>
	/// Refreshes balances and runs the show-off checks before the reveal. If no final tween exists
	/// at the real reward's slot, the box finishes at once so the step still returns to None.
	/// </summary>
	public void		DoFINAL()
	{
		ResetPriceLabel();
		CheckHitMSG();

		if (m_vFinalSND != null)
		{
			m_vFinalSND.Play();
		}

		int		iFinalIndex = 3;
		if (m_vFinalTweenCtrls != null && m_vRandomPOSs[iFinalIndex] < m_vFinalTweenCtrls.Length
			&& m_vFinalTweenCtrls[m_vRandomPOSs[iFinalIndex]] != null)
		{
			m_vFinalTweenCtrls[m_vRandomPOSs[iFinalIndex]].Play(true);
		}
		else
		{
			OnFinishBOX();
		}
	}

	/// <summary>
	/// Each entry picks the hit or normal slot array by its HIT flag and its slot by reveal order.
	/// Fakes take orders 0, 1 and 2 as they appear, the real reward takes order 3, and the order
	/// maps through m_vRandomPOSs. For example, with m_vRandomPOSs {2,0,3,1}, the first fake lands
	/// in slot 2 and the real reward in slot 1.
	/// </summary>
	public void		ResetRESULTs(SimpleJSON.JSONNode vDATA)
	{
		if (vDATA == null || m_vHitItemCtrl == null || m_vItemCtrl == null || m_vRandomPOSs == null)
			return;

		int			iFakeCount = 0;
		int			iFinalSlot = 4;

		for (int i = 0; i < vDATA.Count; i++)
		{
			bool	bHit = (int)TM_JSONCtrl.GetBYTE(vDATA[i], "HIT", 0) == 1 ? true : false;
			TM_ItemCtrl[]	vITEMs = bHit ? m_vHitItemCtrl : m_vItemCtrl;

			bool	bFake = (int)TM_JSONCtrl.GetBYTE(vDATA[i], "Fake", 0) == 1 ? true : false;
			int		iPos = bFake ? iFakeCount++ : 3;
			if (iPos < m_vRandomPOSs.Length)
			{
				iPos = m_vRandomPOSs[iPos];
				if (iPos < vITEMs.Length && vITEMs[iPos] != null)
				{
					byte	eRES = TM_JSONCtrl.GetBYTE(vDATA[i], "Type", 0);
					int		iCount = TM_JSONCtrl.GetINT(vDATA[i], "Count", 0);
					int		iID = TM_JSONCtrl.GetINT(vDATA[i], "ID", 0);

					// Only a real hit turns on the final effect and records the hit count.
					if (bHit && !bFake)
					{
						if (m_vHitFinalFX != null)
						{
							m_vHitFinalFX.SetActive(true);
						}

						m_iHitCount = iCount;
					}

					vITEMs[iPos].gameObject.SetActive(true);
					switch ((TM_SendResourceType)eRES)
					{
					case TM_SendResourceType.Resource:
						{
							vITEMs[iPos].ResetRecourceItem( (TM_ResourceType)iID, iCount, false );

							// Real rewards are also copied to slot 4 for the final reveal, and a
							// hit remembers the resource type for CheckHitMSG.
							if (!bFake)
							{
								if (iFinalSlot < vITEMs.Length && vITEMs[iFinalSlot] != null)
								{
									vITEMs[iFinalSlot].ResetRecourceItem( (TM_ResourceType)iID, iCount, false );
									vITEMs[iFinalSlot].gameObject.SetActive(true);
								}

								if (bHit)
								{
									m_eHitRES = (TM_ResourceType)iID;
								}
							}
						}
						break;
					case TM_SendResourceType.Item:
						{
							TM_ItemData		vItemData = TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, iID);
							if (vItemData != null)
							{
								TM_GearItem	vItem = TM_ItemBase.CreateItem<TM_GearItem>(vItemData);
								if (vItem != null)
								{
									// Up to three options are read. A zero or missing ID skips
									// that option, and each option is keyed by its stat type.
									int[]	vOptionKEYs = new int[3]{ TM_JSONCtrl.GetINT(vDATA[i], "OptionID0", 0), TM_JSONCtrl.GetINT(vDATA[i], "OptionID1", 0), TM_JSONCtrl.GetINT(vDATA[i], "OptionID2", 0) };
									float[]	vOptionRates = new float[3]{ (float)TM_JSONCtrl.GetFLOAT(vDATA[i], "OptionRateID0", 0f), (float)TM_JSONCtrl.GetFLOAT(vDATA[i], "OptionRateID1", 0f), (float)TM_JSONCtrl.GetFLOAT(vDATA[i], "OptionRateID2", 0f) };

									for (int j = 0; j < vOptionKEYs.Length; j++)
									{
										if (vOptionKEYs[j] > 0)
										{
											TM_ItemOptionData		vOptionData = TM_GlobalChartMGR.a_inst.GetOption(vOptionKEYs[j]);

											if (vOptionData != null)
											{
												TM_ItemOptionBase	vItemOption = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(vOptionData, vItem.a_vItemData, vOptionRates[j]);
												if (vItemOption != null)
												{
													vItem.a_dicItemOptions.Add(vOptionData.a_eStatType, vItemOption);
												}
											}
										}
									}

									vItem.a_eGrade = (TM_ItemGradeType)TM_JSONCtrl.GetBYTE(vDATA[i], "Grade", 0);

									// Stats are recomputed after the options and grade are set and
									// before the icon is filled.
									vItem.UpdateSTATs();
									vITEMs[iPos].ResetITEM(vItem, TM_InventoryIconType.big);

									// Fakes are for display only. Just the real item gets its GUID
									// and is added to the character DB, missions and shift items,
									// and that add is skipped when no DB is found.
									if (!bFake)
									{
										TM_CharacterDB	vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
										vItem.a_lGUID = TM_JSONCtrl.GetLONG(vDATA[i], "GUID", 0);

										if (iFinalSlot < vITEMs.Length && vITEMs[iFinalSlot] != null)
										{
											vITEMs[iFinalSlot].gameObject.SetActive(true);
											vITEMs[iFinalSlot].ResetITEM(vItem, TM_InventoryIconType.big);
										}

										if (bHit)
										{
											m_vHitITEM = vItem;
										}

										if (vDB != null)
										{
											vDB.AddITEM(vItem, true);
											TM_MissionMGR.a_inst.AddMissionValue(vItem);
											TM_ShiftItemMGR.a_inst.AddShiftITEM(vItem);
										}
									}
								}
							}
						}
						break;
					}
				}
			}
		}

		// Ready is set even when entries were skipped, so CanStart turns true once any non-null
		// response is processed.
		m_eSTEP = STEP.Ready;
	}

	public void 	OnFinishBOX()
	{
		m_eSTEP = STEP.None;
	}

	/// <summary>
	/// InitBOX runs first, so the slots are cleared even when the price check fails and closes the
	/// box. The 3D camera is hidden only after the request has started, and CloseBOX turns it back
	/// on.
	/// </summary>
	public void		BeginBOX()
	{
		TM_MysteryBoxPriceType		ePriceType = InitBOX();

		if (!CheckPrice(ePriceType))
			return;

		TM_UIBase.a_vCurrentUI.StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MYSTERY_LOAD_REWARD(ePriceType == TM_MysteryBoxPriceType.Key
																													? 301001 : 301002) );
		
		TM_UIBaseEx		vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		if (vUI != null && vUI.a_vCamera3D != null)
		{
			vUI.a_vCamera3D.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each failure shows its message and closes the box before returning false. A missing DB
	/// counts as a full inventory, and a missing shop entry counts as too few resources.
	/// </summary>
	private bool	CheckPrice(TM_MysteryBoxPriceType ePriceType)
	{
		TM_CharacterDB	vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
		if (vDB == null || vDB.IsFullInventory())
		{
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.PopupFullInventory();
			CloseBOX();
			return false;
		}

		switch (ePriceType)
		{
		case TM_MysteryBoxPriceType.Key:
			{
				TM_ShopData		vShopData = TM_ShopMGR.a_inst.GetShopData( 301001 );
				if (vShopData == null || TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.mysterybox_key) < vShopData.a_iPriceValue)
				{
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,  Localization.Get("text_key_error_mysterybox_key_shortage"), new string[]{ "text_key_ui_ok" }, null, false);
					CloseBOX();
					return false;
				}
			}
			break;
		case TM_MysteryBoxPriceType.Odin:
			{
				TM_ShopData		vShopData = TM_ShopMGR.a_inst.GetShopData( 301002 );
				if (vShopData == null || TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.odin) < vShopData.a_iPriceValue)
				{
					TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton,  Localization.Get("text_key_ui_odin_shortage"), new string[]{ "text_key_ui_ok", "text_key_ui_cancel" },
						new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate(TM_UIBase.a_vCurrentUI, "OpenShopOdin") }, null }, true);
					CloseBOX();
					return false;
				}
			}
			break;
		}

		return true;
	}

	/// <summary>
	/// The current UI is read before this object is destroyed, and mission progress is sent only if
	/// StartBOX ran.
	/// </summary>
	public void		CloseBOX()
	{
		TM_UIBaseEx		vUI = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;

		TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);
		TM_ShiftItemMGR.a_inst.DoOpenShiftCtrl(null);

		if (vUI != null && vUI.a_vCamera3D != null)
		{
			vUI.a_vCamera3D.gameObject.SetActive(true);
		}

		if (m_bMissionUpdate)
		{
			TM_MissionMGR.a_inst.ProgressMission();
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_MISSIONS_UPDATE(null));
		}
	}

////////////////////////////////

	private UILabel	GetLabel(TM_MysteryBoxLabelType eType)
	{
		// Returns null when the array is missing or the label type has no slot.
		return m_vLabels != null && (int)eType < m_vLabels.Length ? m_vLabels[(int)eType] : null;
	}
}
