/*
 * Shows a character's profile. Begin poses the character model in a slot chosen by class, applies
 * gear and chemistry effects to it, and then fills the stat, equipment, short-info, guild-symbol
 * and chemistry sub-panels. End destroys the model and closes each sub-panel. Clicking an
 * equipment slot swaps the stat panel for an item detail panel. Awake copies the inspector colors
 * into static arrays, which the static color getters read.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/User Information Ctrl")]
public class TM_UserInformationCtrl : TM_SimpleComp
{
	const string kLayerName = "DefaultEX";

	protected long m_lBackUpID;
	protected bool m_isShow;
	protected TM_ClassType m_eClassType;
	protected TM_GearItem[] m_vEquipITEMs;
	protected TM_CharacterDB m_vUserCharacterDB;
	protected TM_CharacterCtrl m_vUserCharacterCtrl;
	protected TM_JoystickCtrl m_vJoystick;
	protected EventDelegate m_vCloseDelegate = null;

	[SerializeField]
	protected TM_UserStatInfoCtrl m_vUserStatInfoCtrl;
	[SerializeField]
	protected TM_UserItemEquipStateCtrl m_vUserItemEquipStateCtrl;
	[SerializeField]
	protected TM_UserItemInfoCtrl m_vUserItemInfoCtrl;
	[SerializeField]
	protected TM_UserShortInfoCtrl m_vUserShortInfoCtrl;
	[SerializeField]
	protected Transform[] m_vCharSLOTs;

	// 길드 심볼
	[SerializeField]
	protected GameObject m_vSymbolMGR;
	[SerializeField]
	protected UISprite[] m_vSymbol;
	[SerializeField]
	protected UILabel  m_vGuildName;

	// 화학 아이콘 표시
	[SerializeField]
	protected GameObject m_vChemiTitle;
	[SerializeField]
	protected GameObject[] m_vChemiIcon;
	[SerializeField]
	protected UILabel[] m_vChemiValue;
	[SerializeField]
	protected Transform[] m_vChemiTransform;

	[SerializeField]
	protected Color[] m_vRatingColor = new Color[8];
	/// <summary>
	/// These arrays are shared by all instances, and whichever instance ran Awake last supplies
	/// them. Before any Awake, the getters return fixed fallback colors.
	/// </summary>
	protected static Color[] m_vRColor = null;
	[SerializeField]
	protected Color[] m_vElementColor = new Color[5];
	protected static Color[] m_vEColor = null;

	protected override void Awake()
	{
		base.Awake();

		m_vRColor = m_vRatingColor;
		m_vEColor = m_vElementColor;
	}

	public static Color GetRatingColor(TM_ItemGradeType eType)
	{
		// Returns the fallback color when no table is set or the grade's integer value is past the
		// end of the table.
		return m_vRColor != null && (int)eType < m_vRColor.Length ? m_vRColor[(int)eType] : new Color(75.0f/255.0f, 127.0f/255.0f, 137.0f/255.0f);
	}

	public static Color GetElementColor(TM_ElementType eType)
	{
		return m_vEColor != null && (int)eType < m_vEColor.Length ? m_vEColor[(int)eType] : new Color(180.0f/255.0f, 0.0f/255.0f, 0.0f/255.0f, 150.0f/255.0f);
	}

	/// <summary>
	/// The fields are stored before the null check so that CheckClose can reach the close delegate.
	/// InitCharacter runs before the sub-panels reset because it equips the gear into the character
	/// data and recomputes the stats those panels read.
	/// </summary>
	public void Begin(TM_GearItem[] vEquipITEMs, TM_ClassType eTYPE, TM_CharacterDB vUserDB, TM_CharacterCtrl vUserCtrl, long lBackUpID, EventDelegate vCloseDelegate = null)
	{
		m_eClassType = eTYPE;
		m_vEquipITEMs = vEquipITEMs;
		m_vUserCharacterDB = vUserDB;
		m_vUserCharacterCtrl = vUserCtrl;
		m_vCloseDelegate = vCloseDelegate;
		m_lBackUpID = lBackUpID;

		if (m_vUserCharacterDB == null || m_vUserCharacterCtrl == null)
		{
			CheckClose();
			return;
		}
		InitCharacter();
		m_vUserStatInfoCtrl.ResetStatInfoCtrl(m_vUserCharacterDB);
		m_vUserItemEquipStateCtrl.ResetEquipStateCtrl(m_vUserCharacterDB);
		m_vUserShortInfoCtrl.ResetShortInfoCtrl(m_vUserCharacterDB, m_vUserCharacterCtrl);
		ResetSymbol(vUserCtrl.a_strGuildName, vUserCtrl.a_iGuildSymbolID);

		UpdateChemiIcon();
	}

	public void End()
	{
		// This must run before the character reference is cleared below, because ClearSLOTs needs
		// it to unregister and destroy the model.
		ClearSLOTs();
		m_vUserStatInfoCtrl.Close();
		m_vUserItemEquipStateCtrl.Close();
		m_vUserShortInfoCtrl.Close();
		m_vUserItemInfoCtrl.Close();

		m_vUserCharacterDB = null;
		m_vUserCharacterCtrl = null;

		m_vSymbolMGR.SetActive(false);
		m_vChemiTitle.SetActive(false);
		for (int i = 0; i < m_vChemiIcon.Length; i++)
			m_vChemiIcon[i].SetActive(false);
	}

	public void ResetSymbol(string strGuildName, int iGuildSymbol)
	{
		// A negative symbol ID or an empty guild name hides the whole symbol group.
		if (0 > iGuildSymbol || string.IsNullOrEmpty(strGuildName))
		{
			m_vSymbolMGR.SetActive(false);
			return;
		}

		ResetFormatKEY(m_vGuildName, "text_key_ui_format_val", strGuildName);

		m_vSymbolMGR.SetActive(true);

		// 바이트로 치환
		byte[] byteSymbol = System.BitConverter.GetBytes(iGuildSymbol);

		// Mark
		TM_GuildSymbolPartType eType = TM_GuildSymbolPartType.Mark;
		// Each symbol part reads one byte of the ID, split by BitConverter in the machine's byte
		// order; the part type's integer value picks the byte. On a little-endian device, ID 258
		// gives the bytes 2, 1, 0, 0. That byte then indexes the part's chart entry.
		TM_GuildSymbolMarkData mark = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][byteSymbol[(int)eType]] as TM_GuildSymbolMarkData;
		m_vSymbol[0].spriteName = mark.a_strMarkSpriteName;

		// Mark Color
		eType = TM_GuildSymbolPartType.Mark_color;
		TM_GuildSymbolColorData markColor = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][byteSymbol[(int)eType]] as TM_GuildSymbolColorData;
		m_vSymbol[0].color = markColor.a_vColor;

		// Frame
		eType = TM_GuildSymbolPartType.Frame;

		// The third byte falls back to entry 0 when it is not below the number of frame entries.
		if (byteSymbol[2] >= TM_GuildChartDataMgr.m_dicSymbolDATA[eType].Count)
		{
			byteSymbol[2] = 0;
		}

		TM_GuildSymbolFrameData frame = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][byteSymbol[(int)eType]] as TM_GuildSymbolFrameData;
		m_vSymbol[1].spriteName = frame.a_strFrameSpriteName;

		// Frame Color
		eType = TM_GuildSymbolPartType.Frame_color;
		TM_GuildSymbolColorData frameColor = TM_GuildChartDataMgr.m_dicSymbolDATA[eType][byteSymbol[(int)eType]] as TM_GuildSymbolColorData;
		m_vSymbol[1].color = frameColor.a_vColor;
	}

	//============================================================//
	//============================================================//

	public void OnUserItemInfo(GameObject vGO)
	{
		// GetPartsIndex returns count for an object that is not an equipment slot. That case and
		// an empty slot both leave the panels unchanged.
		TM_EquipPart ePartIndex = m_vUserItemEquipStateCtrl.GetPartsIndex(vGO);
		if (ePartIndex == TM_EquipPart.count)
			return;

		TM_GearItem vGEAR = m_vUserCharacterDB.GetGearItem(ePartIndex);
		if (vGEAR == null)
			return;

		// The stat panel and the item detail panel take turns being shown. OnUserItemInfoClose
		// reverses this swap.
		m_vUserStatInfoCtrl.Close();
		m_vUserItemInfoCtrl.ResetItemInfo(vGEAR);
	}

	public void OnUserItemInfoClose()
	{
		m_vUserItemInfoCtrl.Close();
		m_vUserStatInfoCtrl.Enable();
	}

	//============================================================//
	//============================================================//

	void CheckClose()
	{
		// When a close delegate is given, it runs instead of End.
		if (m_vCloseDelegate != null)
			m_vCloseDelegate.Execute();
		else
			End();
	}

	void InitCharacter()
	{
		{
			// NavMeshAgent를 비활성화
			var vCompponent = m_vUserCharacterCtrl.gameObject.GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();

			// Turning the agent off stops navigation from moving the model while it is posed in
			// the panel.
			if (vCompponent != null)
				vCompponent.enabled = false;
		}

		// Slots are indexed by the class value minus one, so class value 2 uses slot 1. Passing
		// false keeps the model's local transform relative to the slot. The particle scale is read
		// after reparenting, so lossyScale already includes the slot's scale.
		m_vUserCharacterCtrl.transform.SetParent(m_vCharSLOTs[(int)m_eClassType - 1], false);
		m_vUserCharacterCtrl.ResetParticleSCALEs(TM_Util.GetMAX(m_vUserCharacterCtrl.transform.lossyScale));

		// Gear Item
		foreach (TM_GearItem eGEAR in m_vEquipITEMs)
		{
			// The first pass puts the gear into the character data so that the chemistry reset and
			// the stat update see the full set. The second pass dresses the model, using the grade
			// returned by the chemistry reset.
			if (eGEAR != null)
			{
				m_vUserCharacterDB.EquipGEAR(eGEAR); // 캐릭터에 먼저 장착
				eGEAR.UpdateSTATs(); 
			}
		}

		TM_ItemGradeType iGradeType = m_vUserCharacterCtrl.ResetChemiFXs(m_vUserCharacterDB);
		m_vUserCharacterDB.UpdateSTATs();

		foreach (TM_GearItem eGEAR in m_vEquipITEMs)
		{
			if (eGEAR != null)
				m_vUserCharacterCtrl.EquipGear(eGEAR, iGradeType);
		}

		Changelayers(m_vUserCharacterCtrl.gameObject, kLayerName);
	}

	void ClearSLOTs()
	{
		TM_UIBaseEx vUIEx = TM_UIBase.a_vCurrentUI as TM_UIBaseEx;
		// Nothing is destroyed when the current UI is not a TM_UIBaseEx or no model is held, for
		// example after End has already run.
		if (vUIEx == null || m_vUserCharacterCtrl == null)
			return;

		vUIEx.UnRegUNIT(m_vUserCharacterCtrl.a_iID);
		Destroy(m_vUserCharacterCtrl.gameObject);
	}

	private void Changelayers(GameObject go, string name)
	{
		Changelayers(go , LayerMask.NameToLayer(name));
	}

	/// <summary>
	/// Recurses through every child transform, so nested meshes and effects get the layer too.
	/// </summary>
	private void Changelayers(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform trans in go.transform)
			Changelayers(trans.gameObject, layer);
	}

	//============================================================//
	//============================================================//

	// 캐릭터 회전하기.
	protected virtual void OnDrag(Vector2 vDelta)
	{
		// A rightward drag of 10 units turns the model by -10 degrees about its own vertical axis.
		// Vertical drag is ignored.
		if (m_vUserCharacterCtrl != null)
			m_vUserCharacterCtrl.transform.Rotate(0.0f, -vDelta.x, 0.0f);
	}

	void BattleRequest(TM_StageCtrl vStageCtrl)
	{
		// Bots are cleared before the checks, so an early return still leaves none behind.
		TM_ResMGR.a_inst.ClearBOTs();

		if (m_vUserCharacterDB == null || null == vStageCtrl)
			return;

		List<TM_CharSkillBase> vSkillList = new List<TM_CharSkillBase>();

		var vSkills = m_vUserCharacterDB.a_dicSKILLs.Values.GetEnumerator();
		// Basic skills are always taken. Active and linked skills are taken only when equipped,
		// and passive skills only when learned. Groups not listed are left out.
		while (vSkills.MoveNext())
		{
			switch (vSkills.Current.GetSkillGROUP())
			{
				// 기본 스킬  
				case TM_SkillGroup.Basic:							vSkillList.Add(vSkills.Current);			break;
					
					// 장착 스킬
				case TM_SkillGroup.TakeDown:							
				case TM_SkillGroup.AirBorne:
				case TM_SkillGroup.Stun:							if(vSkills.Current.a_IsEquip)	vSkillList.Add(vSkills.Current);			break;
					
					// 체이닝 스킬
				case TM_SkillGroup.Linked_TakeDown:
				case TM_SkillGroup.Linked_AirBorne:
				case TM_SkillGroup.Linked_Stun:						if(vSkills.Current.a_IsEquip)	vSkillList.Add(vSkills.Current);			break;
					
					// 패시브 스킬 
				case TM_SkillGroup.Passive_Attack:
				case TM_SkillGroup.Passive_Defense:
				case TM_SkillGroup.Passive_Assistant:				if(vSkills.Current.a_IsLearning)vSkillList.Add(vSkills.Current);			break;
			}
		}

		TM_StageDB vDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().GetStageDB(vStageCtrl.a_iStageID);
		if (vDB == null)
			return;
		TM_StageBotData[] vStageBots = TM_Util.ListToArray(vDB.a_vStageData.a_vStageBotData);
		if (vStageBots == null)
			return;

		// The enemy bot copies this character's gear, chosen skills, experience, class, name and
		// guild. It is placed at the position and rotation of the stage's second bot entry, and
		// the scene loads after it is added.
		TM_ResMGR.a_inst.AddBOT(m_vUserCharacterDB.a_vGEARs, TM_Util.ListToArray(vSkillList), m_vUserCharacterDB.a_lEXP , m_eClassType, m_vUserCharacterCtrl.a_strNickName, vStageBots[1].a_vPosition, vStageBots[1].a_vRotation, TM_RelationType.enemy, 12, m_vUserCharacterCtrl.a_strGuildName, m_vUserCharacterCtrl.a_iGuildSymbolID);
		vStageCtrl.LoadScene();
	}

	protected void UpdateChemiIcon()
	{
		if(m_vUserCharacterDB == null)
			return;

		// Icons keep their own index i, but iIndex counts only the shown icons, so visible icons
		// fill consecutive anchors. For lines {0, 5, 3}, icon 1 goes to anchor 0 and icon 2 to
		// anchor 1.
		int[] iLines = m_vUserCharacterDB.a_vChemiLines;

		int iIndex = 0;
		m_vChemiTitle.SetActive(false);
		for (int i = 0; i < iLines.Length; i++)
		{
			TM_ItemChemiData vCHEMI = TM_GlobalChartMGR.a_inst.GetData<TM_ItemChemiData>(TM_ChartType.ItemChemi, iLines[i]);
			if (vCHEMI == null)
			{
				m_vChemiIcon[i].SetActive(false);
				continue;
			}

			m_vChemiIcon[i].SetActive(iLines[i] == 0 ? false : true);

			if (iLines[i] == 0)
				continue;

			m_vChemiTitle.SetActive(true);

			m_vChemiIcon[i].transform.localPosition = m_vChemiTransform[iIndex].transform.localPosition;
			// The rate is shown as a percentage, so 0.25 is passed as 25.
			ResetFormatKEY(m_vChemiValue[i], "text_key_ui_format_val_rate", vCHEMI.a_fChemiRate * 100);

			iIndex++;
		}
	}

	#region [property]
	public TM_CharacterCtrl a_vUserCharacterCtrl
	{
		get { return m_vUserCharacterCtrl; }
	}

	public long a_lBackUpID
	{
		get { return m_lBackUpID; }
	}
	#endregion
}
