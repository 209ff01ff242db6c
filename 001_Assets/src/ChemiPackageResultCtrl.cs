/*
 * Plays a slot-machine style roll over the item category, group and set labels, then settles on
 * the gear passed to Init. Once ResetChangeRollingState sets the rolling flag, Update re-rolls the
 * labels and the parent atlas UI's selection at intervals that lengthen each step. When the delay
 * passes m_fMaxTime, ResetEnd shows the back object and stops the roll. ResetFinal then finds the
 * gear's entry in the item group data and writes its category, group and set into the parent UI.
 * Init must supply both the parent UI and the result gear first, since the rolling and final steps
 * read them.
 */
using UnityEngine;
                       using M4NetCommon;

[AddComponentMenu("TMComponent/Chemi Package Result Ctrl")]
public class TM_ChemiPackageResultCtrl : TM_Component
{
    /// <summary>
    /// Set only by ResetChangeRollingState and cleared only by ResetEnd.
    /// </summary>
    protected bool m_bRolling = false;

    protected float m_fTime = 0;
    /// <summary>
    /// Interval between rolls; Update increases it in place on each roll, so it also sets how
    /// quickly the roll slows down.
    /// </summary>
    [SerializeField]
    protected float m_fMaxDelay;
    /// <summary>
    /// Ceiling on the interval; once it is exceeded, rolling ends.
    /// </summary>
    [SerializeField]
    protected float m_fMaxTime;

    protected const int m_iMaxCategory = 5;
    protected const int m_iMaxSet = 2;

	private string[] m_vCategoryKey = {
		"text_key_item_category_01",
		"text_key_item_category_02",
		"text_key_item_category_03",
		"text_key_item_category_04"
	};

    protected string[] m_strGroupKey = {
		"text_key_item_group_01_01",
		"text_key_item_group_01_02",
		"text_key_item_group_01_03",
		"text_key_item_group_01_04",
		"text_key_item_group_01_05",
		"text_key_item_group_02_01",
		"text_key_item_group_02_02",
		"text_key_item_group_02_03",
		"text_key_item_group_02_04",
		"text_key_item_group_02_05",
		"text_key_item_group_03_01",
		"text_key_item_group_03_02",
		"text_key_item_group_03_03",
		"text_key_item_group_03_04",
		"text_key_item_group_03_05",
		"text_key_item_group_04_01",
		"text_key_item_group_04_02",
		"text_key_item_group_04_03",
		"text_key_item_group_04_04",
		"text_key_item_group_04_05"
	};

    protected string[] m_strSetKey = {
		"text_key_ui_item_elementkey_01",
		"text_key_ui_item_elementkey_02",
		"text_key_ui_item_elementkey_03",
		"text_key_ui_item_elementkey_04",
		"text_key_ui_item_elementkey_05",
		"text_key_ui_item_elementkey_06",
		"text_key_ui_item_elementkey_07",
		"text_key_ui_item_elementkey_08",
		"text_key_ui_item_elementkey_09",
		"text_key_ui_item_elementkey_10"
	};

    [SerializeField]
    protected GameObject m_vBack;

    [SerializeField]
    protected UILocalize[] m_vCategoryLabel;
    [SerializeField]
    protected UILocalize[] m_vGroupLabel;
    [SerializeField]
    protected UILocalize[] m_vSetLabel;

    protected TM_ItemAtlasUI m_vParentScene;
    protected TM_GearItem m_vResultGear;

    protected override void Update() 
    {
        base.Update();

        if(!m_bRolling)
            return;

        m_fTime += Time.deltaTime;

        if(m_fTime < m_fMaxDelay)
            return;

        // Each roll lengthens the next wait by one frame's time, e.g. at 60 fps a 0.1 s interval
        // grows by about 0.017 s per roll.
        m_fMaxDelay += Time.deltaTime;
        // The roll that crosses the limit still runs below, so the last labels are shown as the
        // back object appears.
        if(m_fMaxDelay > m_fMaxTime)
            ResetEnd();

        m_fTime = 0;

        RollingLocalize();
        RollingCharacter();
    }

    public void Init(TM_ItemAtlasUI vUI, TM_GearItem vGearItem)
    {
        // If either argument is null, the previous values stay in place.
        if (vUI == null || vGearItem == null)
            return;

        m_vParentScene = vUI;
        m_vResultGear = vGearItem;
    }

    protected void RollingLocalize()
    {
        var oCategoryRolling = ResetList(m_vCategoryKey.Length);        
        // Picked values are used as 1-based positions, hence the minus one when reading the key
        // arrays.
        int[] arrCategory = TM_Util.Pick(TM_Util.ListToArray(oCategoryRolling), m_vCategoryLabel.Length);
        for (int i = 0; i < m_vCategoryLabel.Length; ++i)
        {
            ResetLocalizeKEY(m_vCategoryLabel[i], m_vCategoryKey[arrCategory[i] - 1]);            
        }

        var oGroupRolling = ResetList(m_strGroupKey.Length);
        int[] arrGroup = TM_Util.Pick(TM_Util.ListToArray(oGroupRolling), m_vGroupLabel.Length);
        for (int i = 0; i < m_vGroupLabel.Length; ++i)
        {
            ResetLocalizeKEY(m_vGroupLabel[i], m_strGroupKey[arrGroup[i] - 1]);
        }

        var oSetRolling = ResetList(m_strSetKey.Length);
        int[] arrSet = TM_Util.Pick(TM_Util.ListToArray(oSetRolling), m_vSetLabel.Length);
        for (int i = 0; i < m_vSetLabel.Length; ++i)
        {
            ResetLocalizeKEY(m_vSetLabel[i], m_strSetKey[arrSet[i] - 1]);
        }
    }

    protected void RollingCharacter()
    {
        if (m_vParentScene == null)
            return;

        System.Random rand = new System.Random();
        // Upper bounds are exclusive: category 1 to 4, group 0 to 4, set 0 or 1.
        m_vParentScene.a_iCurrentSelectCategory = rand.Next(1, m_iMaxCategory);
        m_vParentScene.a_iCurrentSelectGroup = rand.Next(0, m_iMaxCategory);
        m_vParentScene.a_iCurrentSelectSet = rand.Next(0, m_iMaxSet);

        ResetChangeInfo();
    }

    protected System.Collections.Generic.List<int> ResetList(int iCount)
    {
        System.Collections.Generic.List<int> vResultList = new System.Collections.Generic.List<int>();
        // The loop runs to iCount inclusive, so the list holds iCount + 1 values starting at 0.
        for (int i = 0; i < iCount + 1; ++i)
        {
            vResultList.Add(i);
        }

        return vResultList;
    }

    protected void ResetEnd()
    {
        m_vBack.SetActive(true);
        m_bRolling = false;
    }

    public void ResetFinal()
    {
        if (m_vParentScene == null)
            return;

        // 최종 결과 설정
        for (int iCategory = 0; iCategory < TM_ItemGroupData.a_dicCategoryDATA.Count; ++iCategory)
        {
            var arrItemGroup = TM_ItemGroupData.a_dicCategoryDATA[iCategory];
            for (int i = 0; i < arrItemGroup.Count; ++i )
            {
                // A group entry matches when its id, class code and element equal the result
                // gear's set group, class code and element type.
                if (arrItemGroup[i].a_iID == m_vResultGear.a_vItemData.a_iSetGroup &&
                    arrItemGroup[i].a_iClassCode == m_vResultGear.a_vItemData.a_iClassCode &&
                    arrItemGroup[i].a_eElement == m_vResultGear.a_vItemData.a_eElementType)
                {
                    byte btSlotIndex = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex;
                    m_vParentScene.a_iCurrentSelectCategory = iCategory;
                    // The group list holds five entries per slot, so the slot's block is
                    // subtracted; e.g. slot 1 and index 7 give group 2.
                    m_vParentScene.a_iCurrentSelectGroup = i - (btSlotIndex * 5);   // 슬롯 인덱스 * 속성수(5)
                    m_vParentScene.a_iCurrentSelectSet = m_vResultGear.a_vItemData.a_btSetID;

                    ResetChangeInfo();      
                    m_vParentScene.ResetArrow(true);
                    m_vParentScene.ResetElementIcon(m_vResultGear.a_vItemData.a_eElementType);
                    // Stops at the first match; with no match, the parent selection keeps whatever
                    // the last roll left.
                    return;
                }
            }
        }        
    }

    /// <summary>
    /// Pushes the current selection through the parent's refresh methods in this fixed order, both
    /// after every roll and for the final result.
    /// </summary>
    protected void ResetChangeInfo()
    {
        m_vParentScene.ResetCategoryLocalize();
        m_vParentScene.ResetGroupInfo();
        m_vParentScene.ResetSetInfo();
        m_vParentScene.GetUseItem();
        m_vParentScene.EquipItem();
    }

    public void ResetChangeRollingState()
    {
        m_bRolling = true;
    }
}
