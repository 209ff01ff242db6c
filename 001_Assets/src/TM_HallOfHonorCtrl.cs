/*
 * Drives a hall of honor screen with a main category, a sub category and a grid of ranking rows.
 * Two arrow buttons cycle the main category through its values, and the sub category is chosen by
 * index. Changing either category updates its localized title and calls DoRequestHallOfHonorList.
 * OnResponseHallOfHonorList destroys the old rows and rewinds the scroll view. At the end of that
 * frame it builds one TM_HallOfHonorItemCtrl row per data entry, passing each row the current main
 * category. ResetCTRL puts the screen back to the first main and sub category.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("TMComponent/Hall of Honor Ctrl")]
public class TM_HallOfHonorCtrl : TM_SimpleComp
{
    // hall of honor category
    protected enum TM_HallOfHonorSubCategoryType { best, burster, seber, blade, count };

    [SerializeField] protected GameObject[] m_vMainCategoryButtons = null;
    [SerializeField] protected UIPanel m_vPanel = null;
    [SerializeField] protected UIScrollView m_vScrollView = null;
    [SerializeField] protected UIGrid m_vGrid = null;

    [SerializeField] protected UILocalize m_vMainCategoryName = null;
    [SerializeField] protected UILocalize m_vSubCategoryName = null;
    [SerializeField] protected UILocalize m_vRankInfoByCategory = null;

    [SerializeField] protected TM_HallOfHonorMainCetegoryType m_eCurrMainCategory = TM_HallOfHonorMainCetegoryType.count;
    /// <summary>
    /// The sub category starts at count, which is outside the key array, so the first
    /// OnSubcategoryItemSelect call always counts as a change and sends a request.
    /// </summary>
    [SerializeField] protected TM_HallOfHonorSubCategoryType m_eCurrSubCategory = TM_HallOfHonorSubCategoryType.count;

    /// <summary>
    /// Indexed by the main category value, so it needs one entry for each value from accumulate to
    /// continuing.
    /// </summary>
    private string[] m_strMainCategoryKEYs = new string[2] { 
        "text_key_ui_hall_of_honor_category001",
        "text_key_ui_hall_of_honor_category002"
    };
        
    /// <summary>
    /// Indexed by the sub category index given to OnSubcategoryItemSelect; an index outside 0 to 3
    /// throws when its key is looked up.
    /// </summary>
    private string[] m_strSubCategotyClassKEYs = new string[4] { 
        "text_key_ui_ranking_item_category_11",
        "text_key_ui_ranking_item_category_12",
        "text_key_ui_ranking_item_category_13",
        "text_key_ui_ranking_item_category_14"
    };

	public void ResetCTRL()
	{
        // After ResetCTRL the main category is always accumulate, whatever it was before.
        m_eCurrMainCategory = TM_HallOfHonorMainCetegoryType.accumulate;
        this.ResetLocalizeKEY(m_vMainCategoryName, m_strMainCategoryKEYs[(int)m_eCurrMainCategory]);
        // Selects sub category 0 and sets its title, requesting the list only when a different sub
        // category was current.
        this.OnSubcategoryItemSelect(0);
        this.DoRequestHallOfHonorList();
	}

    private void DoRequestHallOfHonorList()
    {
    }

    /// <summary>
    /// A null response returns early and leaves the rows already shown in place.
    /// </summary>
    private void OnResponseHallOfHonorList(TM_HallOfHonorData[] vDATAs)
    {
        // check data
        if (null == vDATAs)
            return;

        // clear list
        ClearList();

        // reset list
        ResetList();
        // Repositions the now empty grid at once; EntryList repositions it again after adding the
        // new rows.
        m_vGrid.repositionNow = true;

        // entry new list
        StartCoroutine(EntryList(vDATAs));
    }

    public void DoMainCategoryChange(GameObject vButton)
    {
        // Needs exactly two buttons, where index 0 steps back and index 1 steps forward; any other
        // button leaves the category as it is but still refreshes the title and sends a request.
        if (null == vButton || null == m_vMainCategoryButtons || m_vMainCategoryButtons.Length != 2)
            return;

        if (m_vMainCategoryButtons[0] == vButton)
        {
            m_eCurrMainCategory--;
        }
        else if (m_vMainCategoryButtons[1] == vButton)
        {
            m_eCurrMainCategory++;
        }

        // Wraps both ways: stepping back below zero lands on continuing, and stepping past
        // continuing lands on accumulate.
        if(m_eCurrMainCategory < 0)
        {
            m_eCurrMainCategory = TM_HallOfHonorMainCetegoryType.continuing;
        }
        else if (m_eCurrMainCategory > TM_HallOfHonorMainCetegoryType.continuing)
        {
            m_eCurrMainCategory = TM_HallOfHonorMainCetegoryType.accumulate;
        }

        this.ResetLocalizeKEY(m_vMainCategoryName, m_strMainCategoryKEYs[(int)m_eCurrMainCategory]);
        this.DoRequestHallOfHonorList();
    }

    public void OnSubcategoryItemSelect(int iIndex)
    {
        TM_HallOfHonorSubCategoryType eTemp = (TM_HallOfHonorSubCategoryType)iIndex;
        // Reselecting the current sub category only refreshes its title and sends no new request.
        if (m_eCurrSubCategory == eTemp)
        {
            this.ResetLocalizeKEY(m_vSubCategoryName, m_strSubCategotyClassKEYs[(int)m_eCurrSubCategory]);
            return;
        }

        m_eCurrSubCategory = eTemp;
        this.ResetLocalizeKEY(m_vSubCategoryName, m_strSubCategotyClassKEYs[(int)m_eCurrSubCategory]);
        this.DoRequestHallOfHonorList();
    }

    private void ClearList()
    {
        foreach (Transform vChild in m_vGrid.GetChildList())
        {
            TM_UIBase.a_vCurrentUI.DestroyUI(vChild.gameObject);
        }
    }

    private void ResetList()
    {
        // Moves the scroll view and its panel clip back to the origin before NGUI's ResetPosition,
        // so a new list is shown from its start.
        m_vScrollView.transform.localPosition = new Vector3(0, 0, 0);
        m_vPanel.clipOffset = new Vector2(0, -0);
        m_vScrollView.ResetPosition();
    }

    private IEnumerator EntryList(TM_HallOfHonorData[] vDATAs)
    {
        // Rows are added only at the end of the frame in which the old rows were handed to
        // DestroyUI.
        yield return new WaitForEndOfFrame();

        foreach (TM_HallOfHonorData vDATA in vDATAs)
        {
            // A prefab that fails to load is skipped, and a row without the item component is
            // destroyed and skipped, so the grid can hold fewer rows than there are entries.
            GameObject vItemObjet = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_hall_of_honor", m_vGrid.transform);
            if (null == vItemObjet)
                continue;

            TM_HallOfHonorItemCtrl vItemCtrl = vItemObjet.GetComponent<TM_HallOfHonorItemCtrl>();
            if (null == vItemCtrl)
            {
                TM_UIBase.a_vCurrentUI.DestroyUI(vItemObjet);
                continue;
            }

            // Each row gets the main category so it can choose between its accumulate and
            // continuity captions.
            vItemCtrl.ResetCTRL(m_eCurrMainCategory, vDATA);
        }
        m_vGrid.repositionNow = true;
    }

}
