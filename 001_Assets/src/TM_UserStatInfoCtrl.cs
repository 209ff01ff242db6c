/*
 * Draws a character's stat sheet from a TM_CharacterDB. ResetStatInfoCtrl stores the DB, shows the
 * panel, resets the scroll view and grid, and then fills the chemistry section and the basic stat
 * list. The DB must be stored first because both fill steps read m_vUserDB. The chemistry section
 * places element and set entries onto one shared list of anchor transforms and sizes its line
 * sprites from how many anchors were used. The stat list drops zero stats and sizes its background
 * from the last row's position.
 */
using UnityEngine;
using System.Collections.Generic;

// 유저캐릭터 정보 컨트롤
[AddComponentMenu("TMComponent/User StatInfo Ctrl")]
public class TM_UserStatInfoCtrl : TM_SimpleComp 
{	
    protected TM_CharacterDB m_vUserDB;

    // inspector
    [SerializeField]
    protected TM_GameObjCtrl m_vGameObjCtrl;

	[SerializeField]
	protected UIScrollView m_vScrollView;
	[SerializeField]
	protected UIGrid m_vGrid;

	[SerializeField]	
	protected UILocalize[] m_vStatNames;
	[SerializeField]
	protected UILabel[] m_vStatValues;
	[SerializeField]
	protected UILabel[] m_vChemistryNames;
	[SerializeField]
	protected UILabel[] m_vChemistryValues;

	[SerializeField]
	protected UILabel m_vAverageRating;

	[SerializeField]
	protected UISprite m_vStatCenterLine;
	[SerializeField]
	protected UISprite m_vStatBG;
	[SerializeField]
	protected UISprite m_vStatBGDeco;

	[SerializeField]
	protected GameObject[] m_vChemiAPObject;
	[SerializeField]
	protected GameObject[] m_vChemiDPObject;
	[SerializeField]
	protected GameObject[] m_vChemiSetObject;

	[SerializeField]
	protected Transform[] m_vChemiLabelTransform;
	[SerializeField]
	protected UISprite[] m_vChemiLineSprite;

	[SerializeField]
	protected GameObject[] m_vChemiIcon;
	[SerializeField]
	protected GameObject m_vBaseStatObject;

	// method
	public TM_UserStatInfoCtrl()
	{ }

	public void ResetStatInfoCtrl(TM_CharacterDB vDB)
	{
		m_vUserDB = vDB;
		Enable();
        ResetScrollview();
		ResetChemiInfo();
		ResetStatInfo();
	}

	public void Enable()
	{
		m_vGameObjCtrl.Enable();
	}

	public void Close()
	{
		m_vGameObjCtrl.Disable();
	}

    protected void ResetScrollview()
    {
        m_vScrollView.ResetPosition();
        m_vGrid.Reposition();
    }

	protected void ResetChemiInfo()
	{
		// With fewer than 20 chemistry labels, the whole section is left untouched, including the
		// line sprites and the base stat object.
		if( m_vChemistryNames.Length < 20 )
		{
			return;
		}

		// iAP counts element rows and indexes the per-element objects. iDP counts the anchors in
		// m_vChemiLabelTransform already taken and carries on into the set-stat loop below.
		int iAP = 0;
		int iDP = 0;		
		for (int i=0; i<5; i++)
		{	
			// 속성별 공격력
			int iIndex = ( i * 2 );
            GetChemiNames(iIndex).gameObject.SetActive(true);
            GetChemiValues(iIndex).gameObject.SetActive(true);
            GetChemiNames(iIndex).text = Localization.Get(TM_ItemCtrl.GetElementTypeName((TM_ElementType)i)) + " " + Localization.Get("text_key_ui_inven_attack");
			GetChemiIcon(iIndex).transform.localPosition = new Vector3(GetChemiNames(iIndex).width + 20, GetChemiNames(iIndex).transform.localPosition.y, 0);

			int iValue = m_vUserDB.GetCharChemiElementSTAT(TM_StatType.ElementAP, (TM_ElementType)i);
			GetChemiValues( iIndex ).text = InsertComma( iValue.ToString() );

			// 속성별 방어력
			iIndex = ( i * 2 ) + 1;
            GetChemiNames(iIndex).gameObject.SetActive(true);
            GetChemiValues(iIndex).gameObject.SetActive(true);
            GetChemiNames(iIndex).text = Localization.Get(TM_ItemCtrl.GetElementTypeName((TM_ElementType)i)) + " " + Localization.Get("text_key_ui_inven_def");
			GetChemiIcon(iIndex).transform.localPosition = new Vector3(GetChemiNames(iIndex).width + 20, GetChemiNames(iIndex).transform.localPosition.y, 0);
			
			int iDPValue = m_vUserDB.GetCharChemiElementSTAT(TM_StatType.ElementDP, (TM_ElementType)i);
			GetChemiValues( iIndex ).text = InsertComma( iDPValue.ToString() );
			
			m_vChemiAPObject[iAP].SetActive( (iValue == 0) ? false : true );
			m_vChemiDPObject[iAP].SetActive( (iDPValue == 0) ? false : true );
			// An element with any non-zero value takes the next two anchors, one for its AP object
			// and one for its DP object; an element with both values zero takes none. Example: if
			// only elements 1 and 3 have values, element 1 uses anchors 0 and 1, element 3 uses
			// anchors 2 and 3, and iDP ends at 4.
			if( (iValue != 0) || (iDPValue != 0) )
			{
				m_vChemiAPObject[iAP].transform.localPosition = m_vChemiLabelTransform[iDP].transform.localPosition;
				iDP++;
				m_vChemiDPObject[iAP].transform.localPosition = m_vChemiLabelTransform[iDP].transform.localPosition;
				iDP++;
			}

			iAP++;
		}

		iAP = 0;
		List<int> vTYPENUM = new List<int>();
		List<int> vTYPEVAL = new List<int>();
		// Collects the set stats in a_dicChemiSetSTATs for stat codes 0 to 37, in ascending code
		// order, with codes and values kept in parallel lists.
		for (int i=0; i<38; i++)
		{
			if (m_vUserDB.a_dicChemiSetSTATs.ContainsKey((TM_StatType)i))
			{
				vTYPENUM.Add(i);
				vTYPEVAL.Add(m_vUserDB.a_dicChemiSetSTATs[(TM_StatType)i]);
			}
		}

		// Slot i from 10 on shows set entry i - 10 while such an entry exists; the remaining slots
		// are hidden. Each shown entry moves the next m_vChemiSetObject onto the next free anchor.
		for( int i = 10; i < m_vChemistryNames.Length; i++ )
        {
			int iTemp = i - 10;
            if(vTYPENUM.Count+10>i)
			{
                GetChemiNames(i).gameObject.SetActive(true);
                GetChemiValues(i).gameObject.SetActive(true);
                GetChemiNames(i).text = Localization.Get(TM_FormulaData.GetStatTypename((TM_StatType)vTYPENUM[iTemp]));
				GetChemiValues(i).text = InsertComma(vTYPEVAL[iTemp].ToString());
                m_vChemiSetObject[iAP].transform.localPosition = m_vChemiLabelTransform[iDP].transform.localPosition;
                iDP++;
                iAP++;
            }
            else
            {
                GetChemiNames(i).gameObject.SetActive(false);
                GetChemiValues(i).gameObject.SetActive(false);
            }
		}

		// iDP is rounded up to even because anchors form rows of two. Example: 5 used anchors
		// become 6, the line height is 70 + 3 * 35 = 175, the second line sits at y -185, and the
		// base stat object sits at -185 + 130 = -55.
		if( iDP % 2 == 1 )
		{
			iDP++;
		}
		m_vChemiLineSprite[0].height = 70 + (iDP / 2)*35;
		m_vChemiLineSprite[1].transform.localPosition = new Vector3( 0, -( m_vChemiLineSprite[0].height + 10 ), 0 );
		m_vBaseStatObject.transform.localPosition = new Vector3( 0, m_vChemiLineSprite[1].transform.localPosition.y + 130, 0 );
	}

	protected void ResetStatInfo()
	{
		if( m_vAverageRating )
		{
			// 종합등급색깔 반영
            string strRatingColor = TM_ResMGR.GetRatingColorHex((TM_ItemGradeType)m_vUserDB.a_vAverageRating.a_iRatingCode);
            string strRatingTitle = Localization.Get(m_vUserDB.a_vAverageRating.a_strRatingKEY);
            ResetFormatKEY(m_vAverageRating, "text_key_format_rating_level_incolor", new object[] { strRatingColor, strRatingTitle, m_vUserDB.a_vAverageRating.a_iRatingLevel });
		}

        for (int i = 0; i < m_vStatNames.Length; i++)
        {
            GetStatNames(i).gameObject.SetActive(false);
            GetStatValues(i).gameObject.SetActive(false);
        }

		// Only stat codes 0 to 37 are drawn, with zeros dropped. Stat i is written into row i -
		// iZeroCount, and a zero raises iZeroCount so the next stat overwrites that same row.
		// fLastY keeps the parent y of the last row written.
		int iZeroCount = 0;
		float fLastY = 0;
		for (int i=0; i<m_vStatNames.Length; i++ )
		{   
			if( i < 38 )
			{
                GetStatNames(i-iZeroCount).gameObject.SetActive(true);
                GetStatValues(i-iZeroCount).gameObject.SetActive(true);
				fLastY = GetStatNames(i-iZeroCount).transform.parent.localPosition.y;
				int iValue = m_vUserDB.GetSTAT( (TM_StatType)i );
				// A stored value of 1 is displayed as 0, but the zero test below reads the raw
				// value again, so such a stat keeps its row.
				if( iValue == 1 )
				{
					iValue = 0;
				}
				ResetLocalizeKEY(GetStatNames(i-iZeroCount), TM_FormulaData.GetStatTypename((TM_StatType)i) );
                GetStatValues(i-iZeroCount).text = InsertComma(iValue.ToString());

				if( m_vUserDB.GetSTAT((TM_StatType)i) == 0 )
				{
					iZeroCount++;
				}
			}
		}

		if( m_vStatCenterLine )
		{
			// When fLastY is negative this equals |fLastY| + 70. Example: fLastY of -200 gives
			// -200 + 400 + 70 = 270; the background then gets height 305 and the deco moves to y
			// -315.
			m_vStatCenterLine.GetComponent<UIWidget>().width = (int)fLastY + (int)Mathf.Abs( fLastY * 2f ) + 70;
		}
		if( m_vStatBG )
		{
			m_vStatBG.GetComponent<UIWidget>().height = (int)fLastY + (int)Mathf.Abs( fLastY * 2f ) + 105;
		}

		if( m_vStatBGDeco )
		{
			m_vStatBGDeco.transform.localPosition = new Vector3( m_vStatBGDeco.transform.localPosition.x, fLastY-115, m_vStatBGDeco.transform.localPosition.z );
		}
	}

	/// <summary>
	/// Returns null when the array is missing or the index is past its end; the getters are virtual
	/// so a subclass can supply other widgets.
	/// </summary>
	protected virtual UILocalize GetStatNames(int iIndex)
    {
        return (m_vStatNames != null && iIndex < m_vStatNames.Length) ? m_vStatNames[iIndex] : null;
    }

    protected virtual UILabel GetStatValues(int iIndex)
    {
        return (m_vStatValues != null && iIndex < m_vStatValues.Length) ? m_vStatValues[iIndex] : null;
    }

    protected virtual UILabel GetChemiNames(int iIndex)
    {
        return (m_vChemistryNames != null && iIndex < m_vChemistryNames.Length) ? m_vChemistryNames[iIndex] : null;
    }

    protected virtual UILabel GetChemiValues(int iIndex)
    {
        return (m_vChemistryValues != null && iIndex < m_vChemistryValues.Length) ? m_vChemistryValues[iIndex] : null;
    }

    protected virtual GameObject GetChemiIcon(int iIndex)
    {
        return (m_vChemiIcon != null && iIndex < m_vChemiIcon.Length) ? m_vChemiIcon[iIndex] : null;
    }
}
