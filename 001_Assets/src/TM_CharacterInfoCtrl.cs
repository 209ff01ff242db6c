/*
 * Fills a character info panel's labels, bars and layout from a character record. The record is
 * the one last passed to ResetCharacterInfo(TM_CharacterDB), or the account's own character when
 * none was passed. ResetCharacterDetailInfo writes the headline values and then runs
 * ResetChemiInfo and ResetStatInfo in turn. ResetChemiInfo places the element and set-bonus rows
 * into shared layout slots and sizes the lines and base-stat block from how many slots it used.
 * ResetStatInfo lists the non-zero stats without gaps and sizes the background from the last row's
 * position.
 */
using System.Collections.Generic;


using UnityEngine;

[AddComponentMenu("TMComponent/CharacterInfo Ctrl")]
public class TM_CharacterInfoCtrl : TM_SimpleComp
{
    /// <summary>
    /// Character chosen by the caller; while null, a_vDB falls back to the account's own character.
    /// </summary>
    protected TM_CharacterDB		m_vSelectUserDB;

    [SerializeField]
	protected UILabel				m_vName;
    
	[SerializeField]
    protected UILabel				m_vLevel;
    
	[SerializeField]
	protected UIProgressBar			m_vEXP;           

	[SerializeField]
	protected UILabel				m_vEXPText;      

	[SerializeField]       
	protected UILabel				m_vAttack;       

	[SerializeField]       
	protected UILabel				m_vDefense;      

	[SerializeField]       
	protected UILabel				m_vHP;           

	[SerializeField]
	protected UIPanel				m_vPanel;

	[SerializeField]
	protected UILocalize			m_vItemRating;

	[SerializeField]
	protected UILocalize[]			m_vStatusNames;

	[SerializeField]
	protected UILabel[]				m_vStatusValues;

	/// <summary>
	/// Entries 0 to 9 hold the five elements' attack and defense rows, two per element; entries
	/// from 10 on hold set-bonus stats.
	/// </summary>
	[SerializeField]
	protected UILabel[] 			m_vChemiNames;

	[SerializeField]
	protected GameObject[]			m_vChemiIcon;

	[SerializeField]
	protected UILabel[]				m_vChemiValues;

	[SerializeField]
	protected UISprite				m_vStatCenterLine;

	[SerializeField]
	protected UISprite				m_vStatBG;

    [SerializeField]
	protected UISprite              m_vStatBGDeco;

    [SerializeField]
    protected UILabel				m_vAverageRating;        

	[SerializeField]
	protected GameObject[]			m_vChemiAPObject;

	[SerializeField]
	protected GameObject[]			m_vChemiDPObject;

	[SerializeField]
	protected GameObject[]			m_vChemiSetObject;

	/// <summary>
	/// Ordered position slots; ResetChemiInfo takes them one by one for every row it shows, so the
	/// count used also drives the line sprite height.
	/// </summary>
	[SerializeField]
	protected Transform[]			m_vChemiLabelTransform;

	[SerializeField]
	protected UISprite[]			m_vChemiLineSprite;

	[SerializeField]
	protected GameObject			m_vBaseStatObject;

    /// <summary>
    /// Each lookup yields null when its array is unassigned or the index is at or past its length;
    /// the virtual getters let a subclass supply other widgets.
    /// </summary>
    protected virtual UILocalize GetStatusNames(int iIndex)
    { return m_vStatusNames != null && iIndex < m_vStatusNames.Length  ? m_vStatusNames[iIndex] : null; }

    protected virtual UILabel GetStatusValues(int iIndex )
    { return m_vStatusValues != null && iIndex < m_vStatusValues.Length ? m_vStatusValues[iIndex] : null; }

    protected virtual UILabel GetChemiNames(int iIndex)
    { return m_vChemiNames != null && iIndex < m_vChemiNames.Length ? m_vChemiNames[iIndex] : null; }

    protected virtual UILabel GetChemiValues(int iIndex)
    { return m_vChemiValues != null && iIndex < m_vChemiValues.Length ? m_vChemiValues[iIndex] : null; }

    protected virtual GameObject GetChemiIcon(int iIndex)
    { return m_vChemiIcon != null && iIndex < m_vChemiIcon.Length ? m_vChemiIcon[iIndex] : null; }
	
	//===========================================================================
	public void ResetCharacterInfo()
	//===========================================================================
	{
		// m_vSelectUserDB is left as it is, so a character chosen earlier through the other
		// overload still drives the details shown here.
		ResetAccountInfo();
		ResetCharacterDetailInfo();
	}

	//===========================================================================
	public void ResetCharacterInfo(TM_CharacterDB vUserCharDB)
	//===========================================================================
	{
		m_vSelectUserDB = vUserCharDB;
		ResetCharacterDetailInfo();
	}

    //===========================================================================
    protected void ResetAccountInfo()
    //===========================================================================
    {
        TM_AccountCtrl vAccount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl;

        if (m_vName)
            m_vName.text = vAccount.a_strNickName;
    }

    //===========================================================================
    protected void ResetCharacterDetailInfo()
    //===========================================================================
    {
        // With no selected character and no account character, nothing is updated.
        if (a_vDB == null) return;

        if (m_vAverageRating)
        {
            string strRating = Localization.Get(a_vDB.a_vAverageRating.a_strRatingKEY);
            string strRatingHexColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)a_vDB.a_vAverageRating.a_iRatingCode);
            ResetFormatKEY(m_vAverageRating, "text_key_format_rating_level_incolor", strRatingHexColor, strRating, a_vDB.a_vAverageRating.a_iRatingLevel);
        }

        if (m_vLevel)
            m_vLevel.text = "Lv. " + a_vDB.a_iLevel;

        // Percent of the level filled, truncated by integer division: 250 of 1000 EXP gives 25, so
        // the bar reads 0.25. A max of 0 or less gives 0.
        long lLevelup = a_vDB.a_lMaxEXP > 0 ? a_vDB.a_lLevelEXP * 100 / a_vDB.a_lMaxEXP : 0;

        if (m_vEXP)
            m_vEXP.value = lLevelup / 100f;

        ResetFormatKEY(m_vEXPText, "text_key_ui_format_val_rate", lLevelup);

        if (m_vAttack)
            m_vAttack.text = InsertComma(a_vDB.GetSTAT(TM_StatType.AP)+"");

        if (m_vDefense)
			m_vDefense.text = InsertComma(a_vDB.GetSTAT(TM_StatType.DP)+"");

        if (m_vHP)
            m_vHP.text = InsertComma(a_vDB.GetSTAT(TM_StatType.HP) + "");

		if (m_vItemRating)
		{
			int iItemRating = a_vDB.a_iItemRating;
			// Grades below 8 use their own grade name; 8 and above share the transcend text key,
			// though the colour is still looked up for the raw value.
			ResetLocalizeKEY(m_vItemRating, (iItemRating < 8) ? 
				TM_ItemCtrl.GetGradeName((TM_ItemGradeType)iItemRating) : "text_key_ui_inven_smith_menu_transcend");
			m_vItemRating.GetComponent<UILabel>().color = TM_ItemCtrl.GetGradeColor((TM_ItemGradeType)iItemRating);
		}

		ResetChemiInfo();

		ResetStatInfo();
    }

	//===========================================================================
	protected void ResetChemiInfo()
	//===========================================================================
	{
		// The panel needs at least 20 chemistry name labels; with fewer, the whole chemistry
		// section and its layout are left untouched.
		if (m_vChemiNames.Length < 20) return;

		int iIndex = 0;
		int iActiveIndex = 0;

		for (int i=0; i<5; ++i)
		{
			int iLabelNumber = i * 2;

			GetChemiNames(iLabelNumber).gameObject.SetActive(true);
			GetChemiValues(iLabelNumber).gameObject.SetActive(true);

			GetChemiNames(iLabelNumber).text = Localization.Get(TM_ItemCtrl.GetElementTypeName((TM_ElementType)i)) + " " + Localization.Get("text_key_ui_inven_attack") ;
			// Puts the icon 20 units past the label's right edge, so a label 80 wide puts it at x
			// 100.
			GetChemiIcon(iLabelNumber).transform.localPosition = new Vector3(GetChemiNames(iLabelNumber).width + 20, GetChemiNames(iLabelNumber).transform.localPosition.y, 0f);

			int iSTAT = a_vDB.GetCharChemiElementSTAT(TM_StatType.ElementAP, (TM_ElementType)i);
			GetChemiValues(iLabelNumber).text = InsertComma(iSTAT + "");

			GetChemiNames(iLabelNumber).color = GetChemiValues(iLabelNumber).color = TM_ItemCtrl.GetElementTypeColor((TM_ElementType)i);

			iLabelNumber = i * 2 + 1;

			GetChemiNames(iLabelNumber).gameObject.SetActive(true);
			GetChemiValues(iLabelNumber).gameObject.SetActive(true);

			GetChemiNames(iLabelNumber).text = Localization.Get(TM_ItemCtrl.GetElementTypeName((TM_ElementType)i)) + " " + Localization.Get("text_key_ui_inven_def") ;
			GetChemiIcon(iLabelNumber).transform.localPosition = new Vector3(GetChemiNames(iLabelNumber).width + 20, GetChemiNames(iLabelNumber).transform.localPosition.y, 0f);

			int iDPSTAT = a_vDB.GetCharChemiElementSTAT(TM_StatType.ElementDP, (TM_ElementType)i);
			GetChemiValues(iLabelNumber).text = InsertComma(iDPSTAT+"");

			GetChemiNames(iLabelNumber).color = GetChemiValues(iLabelNumber).color = TM_ItemCtrl.GetElementTypeColor((TM_ElementType)i);

			// Each element's attack or defense group is shown only when that value is non-zero.
			m_vChemiAPObject[iIndex].SetActive(iSTAT == 0 ? false : true);
			m_vChemiDPObject[iIndex].SetActive(iDPSTAT == 0 ? false : true);

			// An element with either value non-zero claims two consecutive slots, attack first,
			// even if one of its groups is hidden.
			if (iSTAT != 0 || iDPSTAT != 0)
			{
				m_vChemiAPObject[iIndex].transform.localPosition = m_vChemiLabelTransform[iActiveIndex].transform.localPosition;
				++iActiveIndex;
				m_vChemiDPObject[iIndex].transform.localPosition = m_vChemiLabelTransform[iActiveIndex].transform.localPosition;
				++iActiveIndex;
			}

			++iIndex;
		}

		iIndex = 0;

		List<int> lST = new List<int>();
		List<int> lSTAT = new List<int>();

		// Gathers set bonuses for stat types 0 to 37 in ascending type order; lST and lSTAT stay
		// index-aligned.
		for (int i=0; i<38; ++i)
		{
			if (a_vDB.a_dicChemiSetSTATs.ContainsKey((TM_StatType)i))
			{
				lST.Add((int)i);
				lSTAT.Add(a_vDB.a_dicChemiSetSTATs[(TM_StatType)i]);
			}
		}

		for (int i=10; i<m_vChemiNames.Length; ++i)
		{
			int index = i - 10;
			// Labels from 10 on take set bonuses in order; labels past the number of bonuses are
			// hidden.
			if (lSTAT.Count + 10 > i) 
			{
				GetChemiNames(i).gameObject.SetActive(true);
				GetChemiValues(i).gameObject.SetActive(true);

				GetChemiNames(i).text = Localization.Get(TM_FormulaData.GetStatTypename((TM_StatType)lST[index]));
				GetChemiValues(i).text = InsertComma(lSTAT[index]+"");

				m_vChemiSetObject[iIndex].transform.localPosition = m_vChemiLabelTransform[iActiveIndex].transform.localPosition;

				++iActiveIndex;
				++iIndex;
			}
			else
			{
				GetChemiNames(i).gameObject.SetActive(false);
				GetChemiValues(i).gameObject.SetActive(false);
			}
		}

		// Rounds the used slot count up to even, since slots are laid out in pairs.
		if (iActiveIndex % 2 == 1)
			iActiveIndex++;

		// Height grows 35 per pair: 3 slots round to 4, giving 140, which puts the second line at
		// y -150 and the base stats at y -20.
		m_vChemiLineSprite[0].height = 70+(iActiveIndex/2)*35;
		m_vChemiLineSprite[1].transform.localPosition = new Vector3(0f, -(m_vChemiLineSprite[0].height + 10), 0f);
    
        m_vBaseStatObject.transform.localPosition = new Vector3(0f, m_vChemiLineSprite[1].transform.localPosition.y + 130f, 0f);
    }

	//===========================================================================
	protected void ResetStatInfo()
	//===========================================================================
	{
		// Hides every stat row first, so rows not rewritten below stay hidden.
		for(int i=0; i<m_vStatusNames.Length; ++i)
		{
			GetStatusNames(i).gameObject.SetActive(false);
			GetStatusValues(i).gameObject.SetActive(false);
		}

		int k = 0;
		float fDecoPos = 0f;
		for (int i = 0; i < m_vStatusNames.Length; ++i)
		{
			if (i < 38)
			{
				// k counts zero stats met so far; a zero stat is written to row i-k and then
				// overwritten by the next stat, so non-zero stats pack upward. With values 5, 0,
				// 7, row 0 shows 5 and row 1 ends up showing 7.
				GetStatusNames(i-k).gameObject.SetActive(true);
				GetStatusValues(i-k).gameObject.SetActive(true);

				// Keeps the y of the last written row's parent, used below to size the background.
				fDecoPos = GetStatusNames(i-k).transform.parent.localPosition.y;

                int iStat = a_vDB.GetSTAT((TM_StatType)i);
                // A raw value of 1 is shown as 0, yet it still keeps its row because the zero
                // check below reads the raw value.
                if (iStat == 1) iStat = 0;

				ResetLocalizeKEY(GetStatusNames(i-k), TM_FormulaData.GetStatTypename((TM_StatType)i));

				GetStatusValues(i - k).text = InsertComma(iStat+"");

				if (a_vDB.GetSTAT((TM_StatType)i) == 0)
				{
					k++;
				}
			}
		}

		// With the last row at y -200 the width is -200 + 400 + 70 = 270; the background below
		// gets -200 + 400 + 105 = 305.
		if (m_vStatCenterLine)
			m_vStatCenterLine.GetComponent<UIWidget>().width = (int)fDecoPos+(int)Mathf.Abs(fDecoPos*2f) + 70;
		
		if (m_vStatBG)
			m_vStatBG.GetComponent<UIWidget>().height = (int)fDecoPos + (int)Mathf.Abs(fDecoPos*2f) + 105;

		if (m_vStatBGDeco)
			m_vStatBGDeco.transform.localPosition = new Vector3(m_vStatBGDeco.transform.localPosition.x, fDecoPos - 115f, m_vStatBGDeco.transform.localPosition.z);
	}
    #region Properties
    /// <summary>
    /// Prefers the chosen character and otherwise reads the account's own.
    /// </summary>
    protected TM_CharacterDB a_vDB
    {
        get { return m_vSelectUserDB == null ? a_vBasicDB : m_vSelectUserDB; }
    }

    /// <summary>
    /// Read afresh from the global chart manager on every access.
    /// </summary>
    protected TM_CharacterDB a_vBasicDB
    { get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB(); } }

    #endregion Properties
}
