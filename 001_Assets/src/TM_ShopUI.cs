/*
 * Runs the shop screen: a tabbed item list, an auto-rotating strip of promotional banners, a strip
 * of package offers with page dots, and a fixed friend list. Awake records each scroll panel's
 * starting position and requests banner data, and its callback starts the LoadRemoteAssets
 * coroutine. That coroutine selects the opening tab, downloads or reads from disk the package and
 * banner images, and builds one page and one dot per image. It then lays out both strips and
 * applies any pending jump to a package. Update advances both strips on a timer, and the purchase
 * callback shows the result popup or message box for the active tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[AddComponentMenu("")]
internal class TM_ShopUI : TM_UIBase
{
    /// <summary>
    /// Each value is an index into m_vShopLabelKEY, read through GetShopLabelKEY.
    /// </summary>
    protected enum TM_ShopLabelLocalizeKEY
    {
        Title = 0,
    }

    // @{ [[ Referenced ]] ------------------------------
    [SerializeField]
    protected UILocalize[]          m_vShopLabelKEY = null;

    /// <summary>
    /// Indexed by TM_ShopTabType through GetTab, so the element order must follow the enum order.
    /// </summary>
    [SerializeField]
    protected GameObject[]          m_vTabList = null;

    /// <summary>
    /// Indexed by TM_ShopTabType through GetTabSelect. OnTabChanged finds the chosen tab by
    /// comparing the clicked object against these entries, so each entry must be a distinct object.
    /// </summary>
    [SerializeField]
    protected GameObject[]          m_vTabSelectList = null;

    [SerializeField]
    protected UIPanel               m_vListPanel = null;

    [SerializeField]
    protected UIGrid                m_vGrid = null;

    /// <summary>
    /// Seconds between automatic page advances in Update. The timer is zeroed after each advance
    /// and after each finished drag.
    /// </summary>
    [SerializeField]
    protected float                 m_fRefreshTime = 0.0f;

    /// <summary>
    /// Width of one page. Both the banner strip and the package strip use it to turn a clip offset
    /// into a page index and back.
    /// </summary>
    [SerializeField]
    protected int                   m_iBannerWidth = 0;

    [SerializeField]
    protected int                   m_iBannerHeight = 0;

    [SerializeField]
    protected int                   m_iPackageHeight = 0;

    [SerializeField]
    protected UIPanel               m_vBannerListPanel = null;

    [SerializeField]
    protected UIGrid                m_vBannerGrid = null;

    [SerializeField]
    protected UIPanel               m_vFriendListPanel = null;

    [SerializeField]
    protected UIGrid                m_vFriendGrid = null;

    [SerializeField]
    protected UIPanel               m_vPackageListPanel = null;

    [SerializeField]
    protected UIGrid                m_vPackageGrid = null;

    /// <summary>
    /// Template cloned once per loaded banner image into m_vBannerGrid. The clone must carry a
    /// UITexture to be kept.
    /// </summary>
    [SerializeField]
    protected UITexture             m_vBanner = null;

    /// <summary>
    /// Template for one banner page dot. Clones go under the same parent, and child 0 of each clone
    /// is the highlight toggled by ResetPointSetPos.
    /// </summary>
    [SerializeField]
    protected UISprite              m_vBannerPoint = null;

    /// <summary>
    /// Template cloned once per loaded package image into m_vPackageGrid. The clone needs both a
    /// UITexture and a TM_ShopItemCtrl to be kept.
    /// </summary>
    [SerializeField]
    protected UITexture             m_vPackage = null;

    [SerializeField]
    protected UISprite              m_vPackagePoint = null;

    [SerializeField]
    protected GameObject            m_vPlusClubMark = null;

    [SerializeField]
    protected GameObject            m_vPlusClubTabMark = null;

    [SerializeField]
    protected UILabel               m_vPlusClubTabTitle = null;
    // @}

    // @{ [[ Template Methods ]] ------------------------
    protected override void    Awake()
    {
        base.Awake();

        // Must run before any scrolling or list building, because every Reset*GridOffset restores
        // the panels to the values captured here.
        SetOriginPos();

        // The banner request runs as a coroutine. Once it finishes, OnLoadBannerComplete is looked
        // up and invoked by name, so renaming that method breaks the link.
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_BANNER(
            CreateEventDelegate(this, "OnLoadBannerComplete")));
    }

    protected override void    Start()
    {
        base.Start();

        if (m_vTopMenu != null)
        {
            m_vTopMenu.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Skill, m_bNewSkillCheck);
        }
    }

    protected override void    OnDestroy()
    {
        base.OnDestroy();

        // Every texture created by LoadRemoteAssets is recorded in m_vUITexture. It is destroyed
        // here with asset destruction allowed, because destroying the UI objects alone leaves
        // those textures loaded.
        if (m_vUITexture == null)
        {
            return;
        }

        foreach (UITexture vObj in m_vUITexture)
        {
            if (vObj != null && vObj.mainTexture != null)
            {
                DestroyImmediate(vObj.mainTexture, true);
                vObj.mainTexture = null;
            }
        }
        m_vUITexture.Clear();
    }

    /// <summary>
    /// Handles the Back button in priority order: the purchase result popup, then the first message
    /// box among the popups, then the mission, letter box or archive windows, and otherwise the
    /// previous screen. If popups exist but none of them matches, the press is ignored.
    /// </summary>
    protected override void    OnTouchBackButton()
    {
        if (Input.GetButtonDown("Back") == false || m_vBackLoader == null)
        {
            return;
        }

        if (m_vShopResultCtrl != null)
        {
            m_vShopResultCtrl.CheckShowPopup();
            return;
        }

        // GoPREV is only reached when the popup layer has no children at all.
        if (0 < m_vPopupUIs.transform.childCount)
        {
            for (int i = 0; i < m_vPopupUIs.transform.childCount; ++i)
            {
                TM_MessageBoxCtrl vComponent = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_MessageBoxCtrl>();
                if (vComponent != null)
                {
                    DestroyUI(vComponent.gameObject);
                    return;
                }
            }

            if (m_vMissionCTRL != null || m_vLetterBoxCTRL != null || m_vArchiveCTRL != null)
            {
                if (m_vMissionCTRL)
                {
                    OnCloseAttendPopup();
                    return;
                }

                if (m_vLetterBoxCTRL)
                {
                    m_vLetterBoxCTRL.CloseLetterbox();
                    return;
                }

                if (m_vArchiveCTRL)
                {
                    OnCloseArchive();
                    return;
                }
            }
        }
        else
        {
            m_vBackLoader.GoPREV();
        }
    }
    // @}

    // -------------------------------------------------------

    // @{ [[ Callback Methods ]] ------------------------
    public void OnLoadBannerComplete()
    {
        // The wait popup stays up through every download and is destroyed as the final step of
        // LoadRemoteAssets.
        GameObject vWaitUI = BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");
        StartCoroutine(LoadRemoteAssets(vWaitUI));

        ResetPlusClubUI();
    }
    // @}

    // -------------------------------------------------------

    // @{ [[ Custom Methods ]] --------------------------
    private IEnumerator LoadRemoteAssets(GameObject vWaitUI)
    {
        // TM_ShopTabType.count serves as "no tab requested", and in that case the gear tab opens.
        // The request is cleared right after use, so a later visit does not reopen the same tab.
        OnTabChanged(TM_ShopMGR.a_inst.a_eShopCallTabType == TM_ShopTabType.count ? GetTabSelect(TM_ShopTabType.gear) : GetTabSelect(TM_ShopMGR.a_inst.a_eShopCallTabType));
        TM_ShopMGR.a_inst.a_eShopCallTabType = TM_ShopTabType.count;

        // Read once before the loop, so every package image is compared with the version stored at
        // the start, even after SetWebDownVER raises it below.
        int iVersion = TM_ShopMGR.a_inst.GetWebDownVER(TM_WebDownloadType.package);
        bool bNeedToSAVE = false;
        Dictionary<string, TM_ShopBase> dicITEMs = new Dictionary<string, TM_ShopBase>();
        List<Object> vASSETs = new List<Object>();

        // Clears any pages, dots and index entries from an earlier load, so a repeated call
        // rebuilds both strips from scratch.
        for (int i = 0; i < m_vPackageGrid.transform.childCount; i++)
        {
            DestroyUI(m_vPackageGrid.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < m_vBannerGrid.transform.childCount; i++)
        {
            DestroyUI(m_vBannerGrid.transform.GetChild(i).gameObject);
        }
        m_vPackagePointSet.Clear();
        m_vPackageSet.Clear();
        m_dicPackageIndex.Clear();
        m_vBannerPointSet.Clear();
        m_vBannerSet.Clear();

        // Builds a SKU to shop item map of enabled package items. When two items share a SKU, the
        // first one wins and later ones are skipped.
        foreach (TM_ShopBase vItem in TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package])
        {
            if (vItem == null || vItem.a_vShopData == null || vItem.a_vShopData.a_bEnable == false || string.IsNullOrEmpty(vItem.a_vShopData.a_strSKU) || dicITEMs.ContainsKey(vItem.a_vShopData.a_strSKU))
            {
                continue;
            }

            dicITEMs.Add(vItem.a_vShopData.a_strSKU, vItem);
        }

        // An image is shown only if its SKU maps to an enabled package item and is also known to
        // TM_IAPPurchaseMGR. Other images are neither downloaded nor read from disk.
        foreach (TM_WebDownData vData in TM_ShopMGR.a_inst.a_dicPackageImage.Values)
        {
            if (vData == null || string.IsNullOrEmpty(vData.a_strSKU) || dicITEMs.ContainsKey(vData.a_strSKU) == false || TM_IAPPurchaseMGR.a_inst.a_dicSKUs.ContainsKey(vData.a_strSKU) == false)
            {
                continue;
            }
            vASSETs.Clear();

            // Fetches from the web when the entry is newer than the stored version or its file is
            // missing under a_strShopBannerPath. Otherwise it reads the local copy. In both cases
            // the coroutine waits for the load to finish.
            if (vData.a_iVersion > iVersion || File.Exists(TM_ResMGR.a_strShopBannerPath + TM_ResMGR.GetRemoteAssetName(vData.a_strFileName)) == false)
            {
                yield return TM_ResMGR.a_inst.LoadRemoteAssetFromWWW(vASSETs, vData);

                if (vData.a_iVersion > iVersion)
                {
                    TM_ShopMGR.a_inst.SetWebDownVER(TM_WebDownloadType.package, vData.a_iVersion);
                    bNeedToSAVE = true;
                }
            }
            else
            {
                yield return TM_ResMGR.a_inst.LoadRemoteAssetFromLocal(vASSETs, vData);
            }

            // Only the first loaded asset is used, and only if it is a Texture. Any other result
            // adds no page.
            if (vASSETs.Count > 0 && vASSETs[0] != null)
            {
                Texture vTexture = vASSETs[0] as Texture;
                if (vTexture != null)
                {
                    GameObject vPointSet = Instantiate(m_vPackagePoint.gameObject, m_vPackagePoint.parent.transform, false) as GameObject;
                    GameObject vObj = Instantiate(m_vPackage.gameObject, m_vPackageGrid.transform, false) as GameObject;

                    if (vObj != null && vPointSet != null)
                    {
                        UITexture vUITexture = vObj.GetComponent<UITexture>();

                        if (vUITexture != null)
                        {
                            TM_ShopItemCtrl vCTRL = vObj.GetComponent<TM_ShopItemCtrl>();

                            if (vCTRL != null)
                            {
                                vCTRL.ResetITEM(dicITEMs[vData.a_strSKU]);

                                // Maps the shop ID to this page's position in m_vPackageSet. For
                                // example, the third accepted page gets position 2. A repeated
                                // shop ID is pointed at the newer page.
                                if (m_dicPackageIndex.ContainsKey(vData.a_iShopID))
                                {
                                    m_dicPackageIndex[vData.a_iShopID] = m_vPackageSet.Count;
                                }
                                else
                                {
                                    m_dicPackageIndex.Add(vData.a_iShopID, m_vPackageSet.Count);
                                }

                                m_vPackagePointSet.Add(vPointSet);
                                m_vPackageSet.Add(vObj);

                                vUITexture.mainTexture = vTexture;
                                // Nulling these hands the clones over to the lists, so the cleanup
                                // below only destroys clones whose setup failed partway.
                                vPointSet = null;
                                vObj = null;
                                m_vUITexture.Add(vUITexture);
                            }
                        }
                    }

                    if (vPointSet != null)
                    {
                        Destroy(vPointSet);
                    }
                    if (vObj != null)
                    {
                        Destroy(vObj);
                    }
                }
            }
        }

        // The banner pass uses the banner version counter, starting again from the value stored at
        // this point.
        iVersion = TM_ShopMGR.a_inst.GetWebDownVER(TM_WebDownloadType.banner);
        dicITEMs.Clear();
        dicITEMs = null;

        foreach (TM_WebDownData vData in TM_ShopMGR.a_inst.a_vShopBannerData)
        {
            // A banner is loaded only if its link index matches a shop ID that got a package page
            // above, so banners are never shown for packages that were filtered out.
            if (vData != null && m_dicPackageIndex.ContainsKey(vData.a_iLinkIndex))
            {
                vASSETs.Clear();
                if (vData.a_iVersion > iVersion || File.Exists(TM_ResMGR.a_strShopBannerPath + TM_ResMGR.GetRemoteAssetName(vData.a_strFileName)) == false)
                {
                    yield return TM_ResMGR.a_inst.LoadRemoteAssetFromWWW(vASSETs, vData);

                    if (vData.a_iVersion > iVersion)
                    {
                        TM_ShopMGR.a_inst.SetWebDownVER(TM_WebDownloadType.banner, vData.a_iVersion);
                        bNeedToSAVE = true;
                    }
                }
                else
                {
                    yield return TM_ResMGR.a_inst.LoadRemoteAssetFromLocal(vASSETs, vData);
                }

                if (vASSETs.Count > 0 && vASSETs[0] != null)
                {
                    Texture vTexture = vASSETs[0] as Texture;
                    if (vTexture != null)
                    {
                        GameObject vPointSet = Instantiate(m_vBannerPoint.gameObject, m_vBannerPoint.parent.transform, false) as GameObject;
                        GameObject vObj = Instantiate(m_vBanner.gameObject, m_vBannerGrid.transform, false) as GameObject;

                        if (vObj != null && vPointSet != null)
                        {
                            UITexture vUITexture = vObj.GetComponent<UITexture>();

                            if (vUITexture != null)
                            {
                                TM_ShopBannerCtrl vCTRL = vObj.GetComponent<TM_ShopBannerCtrl>();

                                if(vCTRL != null)
                                {
                                    // The link index stored here is what RemovePackage compares
                                    // with a shop item's ID to find this banner.
                                    vCTRL.a_iBannerIndex = vData.a_iLinkIndex;
                                }

                                m_vBannerPointSet.Add(vPointSet);
                                m_vBannerSet.Add(vObj);

                                vUITexture.mainTexture = vTexture;
                                vPointSet = null;
                                vObj = null;
                                m_vUITexture.Add(vUITexture);
                            }
                        }

                        if (vPointSet != null)
                        {
                            Destroy(vPointSet);
                        }
                        if (vObj != null)
                        {
                            Destroy(vObj);
                        }
                    }
                }
            }
        }
        vASSETs.Clear();
        vASSETs = null;

        // The local config is saved once, and only if at least one package or banner entry was
        // newer than the stored version.
        if (bNeedToSAVE == true)
        {
            TM_ResMGR.a_inst.SaveLocalConfig(TM_ResMGR.a_iBundleVersion);
        }

        // Layout and Init come last, because both depend on the page lists and m_dicPackageIndex
        // that the loops just filled.
        ResetPackagePOS();

        InitFriendList();
        Init();
        DestroyUI(vWaitUI);
    }

    /// <summary>
    /// The mark and tab mark show only when a plus consumer entry exists with a positive buff
    /// value. The tab title is refreshed whenever an entry exists, even when the buff value is zero
    /// or less.
    /// </summary>
    public void ResetPlusClubUI()
    {
        TM_ShopData vData = TM_ShopMGR.a_inst.GetPlusConsumer();
        bool bActive = vData != null && 0 < vData.a_fBuffValue ? true : false;

        m_vPlusClubMark.SetActive(bActive);

        m_vPlusClubTabMark.SetActive(bActive);
        if (vData == null)
        {
            return;
        }
        ResetFormatKEY(m_vPlusClubTabTitle, "text_key_ui_plus_club_tab_mark", vData.a_fBuffValue);
    }

    /// <summary>
    /// Centres the dots on x = 0, 40 units apart: x = 20 * (2i - count + 1). With 3 dots the
    /// positions are -40, 0 and 40. Package dots are shown only on the package tab, and banner dots
    /// are always switched on here.
    /// </summary>
    protected void ResetPackagePOS()
    {
        bool bActive = m_eType == TM_ShopTabType.package ? true : false;
        Vector3 vPos;

        for (int i = 0; i < m_vPackagePointSet.Count; ++i)
        {
            vPos = m_vPackagePointSet[i].transform.localPosition;
            m_vPackagePointSet[i].transform.localPosition = new Vector3(20 * ((i * 2) - m_vPackagePointSet.Count + 1), vPos.y, vPos.z);
            m_vPackagePointSet[i].SetActive(bActive);
        }
        for (int i = 0; i < m_vPackageSet.Count; ++i)
        {
            m_vPackageSet[i].SetActive(true);
        }

        for (int i = 0; i < m_vBannerPointSet.Count; ++i)
        {
            vPos = m_vBannerPointSet[i].transform.localPosition;
            m_vBannerPointSet[i].transform.localPosition = new Vector3(20 * ((i * 2) - m_vBannerPointSet.Count + 1), vPos.y, vPos.z);
            m_vBannerPointSet[i].SetActive(true);
        }
        for (int i = 0; i < m_vBannerSet.Count; ++i)
        {
            m_vBannerSet[i].SetActive(true);
        }

        ResetPackageGridOffset();
        ResetBannerGridOffset();
    }

    /// <summary>
    /// Called at the end of LoadRemoteAssets, after the package pages exist, so ChangeSelectBanner
    /// can resolve the pending shop ID.
    /// </summary>
    protected void Init()
    {
        m_vTopMenu.SwitchCurrSceneMark(TM_CurrnetSceneMark.Shop);
        m_vTopMenu.SwitchShortCutButton(TM_CurrnetSceneMark.Shop);

        m_fTime = 0.0f;

        // A value of -1 means no pending jump. The value is cleared after one use.
        if (TM_ShopMGR.a_inst.a_iShopPakegeIndex != -1)
        {
            ChangeSelectBanner(TM_ShopMGR.a_inst.a_iShopPakegeIndex);
            TM_ShopMGR.a_inst.a_iShopPakegeIndex = -1;
        }
    }

    /// <summary>
    /// Both strips advance on the same timer, whichever of them is visible. A drag on either strip
    /// pauses the timer, because the two share m_bBannerDrag.
    /// </summary>
    protected override void    Update()
    {
        base.Update();

        m_fTime += Time.deltaTime;
        if (m_fTime > m_fRefreshTime && m_bBannerDrag == false)
        {
            m_fTime = 0.0f;
            NextBanner();
            NextPackage();
        }
        // The dots and item messages are refreshed every frame, so the dot highlight also follows
        // manual drags and spring motion.
        ResetPointSetPos();
        foreach (TM_ShopItemCtrl vItem in m_vShopItemList)
        {
            vItem.ResetMessage();
        }
    }

    public void ResetTAB(TM_ShopTabType eType)
    {
        m_eType = eType;
    }

    /// <summary>
    /// Stores each panel's starting position and clip offset, and hooks the drag events on the
    /// banner and package scroll views that drive drag paging.
    /// </summary>
    protected void SetOriginPos()
    {
        if (m_vListPanel)
        {
            m_vPanelOriginPos = m_vListPanel.transform.localPosition;
            m_vPanelOriginClipOffset = m_vListPanel.clipOffset;
        }
        if (m_vBannerListPanel)
        {
            m_vBannerOriginPos = m_vBannerListPanel.transform.localPosition;
            m_vBannerOriginClipOffset = m_vBannerListPanel.clipOffset;

            UIScrollView vComponent = m_vBannerListPanel.GetComponent<UIScrollView>();
            if (vComponent)
            {
                vComponent.onDragStarted += OnBannerDragStarted;
                vComponent.onDragFinished += OnBannerDragFinished;
            }
        }
        if (m_vPackageListPanel)
        {
            m_vPackageOriginPos = m_vPackageListPanel.transform.localPosition;
            m_vPackageOriginClipOffset = m_vPackageListPanel.clipOffset;

            UIScrollView vComponent = m_vPackageListPanel.GetComponent<UIScrollView>();
            if (vComponent)
            {
                vComponent.onDragStarted += OnPackageDragStarted;
                vComponent.onDragFinished += OnPackageDragFinished;
            }
        }
        if (m_vFriendListPanel)
        {
            m_vFriendOriginPos = m_vFriendListPanel.transform.localPosition;
            m_vFriendOriginClipOffset = m_vFriendListPanel.clipOffset;
        }
    }

    /// <summary>
    /// Rebuilds the list for the current tab from TM_ShopMGR. Package items are never listed here,
    /// because the package tab shows them in the package strip. Jewel items appear only if
    /// TM_IAPPurchaseMGR knows their SKU.
    /// </summary>
    protected void InitItemList()
    {
        for (int i = 0; i < m_vGrid.transform.childCount; ++i)
        {
            DestroyUI(m_vGrid.transform.GetChild(i).gameObject);
        }
        m_vShopItemList.Clear();

        if (TM_ShopMGR.a_inst.a_dicShop.ContainsKey(m_eType) == false)
        {
            return;
        }

        for (int i = 0; i < TM_ShopMGR.a_inst.a_dicShop[m_eType].Count; ++i)
        {
            TM_ShopBase vITEM = TM_ShopMGR.a_inst.a_dicShop[m_eType][i];
            if (vITEM == null)
            {
                continue;
            }

            if (m_eType == TM_ShopTabType.package)
            {
                continue;
            }

            if (m_eType == TM_ShopTabType.jewel && TM_IAPPurchaseMGR.a_inst.a_dicSKUs.ContainsKey(vITEM.a_vShopData.a_strSKU) == false)
            {
                continue;
            }

            // The child name is the item's index in the shop list, so skipped items leave gaps in
            // the names.
            GameObject vObj = AddDynamicUI("Prefabs/UI/Common/ui_shop_item", m_vGrid.transform, i.ToString());
            TM_ShopItemCtrl vCTRL = vObj.GetComponent<TM_ShopItemCtrl>();
            vCTRL.ResetITEM(vITEM);
            m_vShopItemList.Add(vCTRL);
        }

        ResetGridOffset();
    }

    protected void InitFriendList()
    {
        for (int i = 0; i < m_vFriendGrid.transform.childCount; ++i)
        {
            DestroyUI(m_vFriendGrid.transform.GetChild(i).gameObject);
        }

        // Always four entries, and nothing is bound to them here.
        for (int i = 0; i < 4; ++i)
        {
            AddDynamicUI("Prefabs/UI/Common/ui_friend_getitem", m_vFriendGrid.transform, i.ToString());
        }

        ResetFriendGridOffset();
    }

    /// <summary>
    /// Moves the panel back to its recorded origin and clip offset, then starts a spring toward
    /// that same origin so that any spring still running stops at the origin. The grid is re-laid
    /// out on its next update. The three methods below work the same way for the other panels.
    /// </summary>
    protected void ResetGridOffset()
    {
        if (m_vListPanel)
        {
            m_vListPanel.transform.localPosition = m_vPanelOriginPos;
            m_vListPanel.clipOffset = m_vPanelOriginClipOffset;

            SpringPanel.Begin(m_vListPanel.gameObject, m_vPanelOriginPos, 8.0f);
        }

        if (m_vGrid)
        {
            m_vGrid.repositionNow = true;
        }
    }

    protected void ResetBannerGridOffset()
    {
        if (m_vBannerListPanel)
        {
            m_vBannerListPanel.transform.localPosition = m_vBannerOriginPos;
            m_vBannerListPanel.clipOffset = m_vBannerOriginClipOffset;

            SpringPanel.Begin(m_vBannerListPanel.gameObject, m_vBannerOriginPos, 8.0f);
        }

        if (m_vBannerGrid)
        {
            m_vBannerGrid.repositionNow = true;
        }
    }

    protected void ResetFriendGridOffset()
    {
        if (m_vFriendListPanel)
        {
            m_vFriendListPanel.transform.localPosition = m_vFriendOriginPos;
            m_vFriendListPanel.clipOffset = m_vFriendOriginClipOffset;

            SpringPanel.Begin(m_vFriendListPanel.gameObject, m_vFriendOriginPos, 8.0f);
        }

        if (m_vFriendGrid)
        {
            m_vFriendGrid.repositionNow = true;
        }
    }

    protected void ResetPackageGridOffset()
    {
        if (m_vPackageListPanel)
        {
            m_vPackageListPanel.transform.localPosition = m_vPackageOriginPos;
            m_vPackageListPanel.clipOffset = m_vPackageOriginClipOffset;

            SpringPanel.Begin(m_vPackageListPanel.gameObject, m_vPackageOriginPos, 8.0f);
        }

        if (m_vPackageGrid)
        {
            m_vPackageGrid.repositionNow = true;
        }
    }

    private void PrevBanner()
    {
        MovePanel(m_vBannerListPanel, m_vBannerSet.Count, m_vBannerOriginPos, m_vBannerOriginClipOffset, -1);
    }

    private void NextBanner()
    {
        MovePanel(m_vBannerListPanel, m_vBannerSet.Count, m_vBannerOriginPos, m_vBannerOriginClipOffset, 1);
    }

    private void PrevPackage()
    {
        MovePanel(m_vPackageListPanel, m_vPackageSet.Count, m_vPackageOriginPos, m_vPanelOriginClipOffset, -1);
    }

    private void NextPackage()
    {
        MovePanel(m_vPackageListPanel, m_vPackageSet.Count, m_vPackageOriginPos, m_vPanelOriginClipOffset, 1);
    }

    /// <summary>
    /// Finds the current page by rounding clipOffset.x / m_iBannerWidth to the nearest page, then
    /// steps by iDir and wraps around at both ends. With width 600, offset 1250 and 3 pages, (1250
    /// + 300) / 600 = 2.58 truncates to 2, and the next page is 3, which wraps to 0. The spring
    /// target x is then vOriginPos.x - 600 * 0.
    /// </summary>
    private void MovePanel(UIPanel vPanel, int iMaxCount, Vector3 vOriginPos, Vector3 vOriginOffset, int iDir)
    {
        int iCurIndex = (int)((vPanel.clipOffset.x + m_iBannerWidth / 2) / m_iBannerWidth);
        iCurIndex += iDir;
        if (iMaxCount <= iCurIndex)
        {
            iCurIndex = 0;
        }
        if (0 > iCurIndex)
        {
            iCurIndex = iMaxCount - 1;
        }
        SpringPanel.Begin(vPanel.gameObject, new Vector3(vOriginPos.x + (-m_iBannerWidth * iCurIndex), vOriginPos.y, 0), 8.0f);
    }

    /// <summary>
    /// Uses the same rounding as MovePanel to find the visible page of each strip, then shows the
    /// highlight child only on the matching dot. A page index past the end falls back to 0.
    /// </summary>
    private void ResetPointSetPos()
    {
        int iBannerIndex = (int)((m_vBannerListPanel.clipOffset.x + m_iBannerWidth / 2) / m_iBannerWidth);
        if (m_vBannerSet.Count <= iBannerIndex)
        {
            iBannerIndex = 0;
        }

        for (int i = 0; i < m_vBannerPointSet.Count; ++i)
        {
            if (0 < m_vBannerPointSet[i].transform.childCount)
            {
                UISprite vPoint = m_vBannerPointSet[i].transform.GetChild(0).GetComponent<UISprite>();
                vPoint.gameObject.SetActive(i == iBannerIndex ? true : false);
            }
        }

        int iPackageindex = (int)((m_vPackageListPanel.clipOffset.x + m_iBannerWidth / 2) / m_iBannerWidth);
        if (m_vPackageSet.Count <= iPackageindex)
        {
            iPackageindex = 0;
        }

        for (int i = 0; i < m_vPackagePointSet.Count; ++i)
        {
            if (0 < m_vPackagePointSet[i].transform.childCount)
            {
                UISprite vPoint = m_vPackagePointSet[i].transform.GetChild(0).GetComponent<UISprite>();
                vPoint.gameObject.SetActive(i == iPackageindex ? true : false);
            }
        }
    }

    public void ResetTabType(TM_ShopTabType eType)
    {
        OnTabChanged(GetTabSelect(eType));
    }

    /// <summary>
    /// Scans every tab type from gear up to count. The tab whose select object equals vObj becomes
    /// current, its list is rebuilt and it is highlighted. All other select objects are hidden.
    /// </summary>
    public void OnTabChanged(GameObject vObj)
    {
        for (TM_ShopTabType i = TM_ShopTabType.gear; i < TM_ShopTabType.count; ++i)
        {
            if (GetTabSelect(i) == vObj)
            {
                ResetTAB(i);
                InitItemList();

                GetTabSelect(i).SetActive(true);

                // The fame point display is shown only on the advpoint and boost tabs.
                if (i == TM_ShopTabType.advpoint || i == TM_ShopTabType.boost)
                {
                    m_vTopMenu.ShowFamePoint(true);
                }
                else
                {
                    m_vTopMenu.ShowFamePoint(false);
                }

                // The package tab shows the package strip and its dots and hides the banner strip
                // and its dots. Every other tab does the reverse.
                m_vPackageListPanel.gameObject.SetActive(i == TM_ShopTabType.package ? true : false);
                for (int iset = 0; iset < m_vPackagePointSet.Count; ++iset)
                {
                    m_vPackagePointSet[iset].SetActive(i == TM_ShopTabType.package ? true : false);
                }
                if (m_vBannerListPanel)
                {
                    m_vBannerListPanel.gameObject.SetActive(i == TM_ShopTabType.package ? false : true);
                }
                for (int iset = 0; iset < m_vBannerPointSet.Count; ++iset)
                {
                    m_vBannerPointSet[iset].SetActive(i == TM_ShopTabType.package ? false : true);
                }

            }
            else
            {
                GetTabSelect(i).SetActive(false);
            }
        }
    }

    /// <summary>
    /// iIndex is a shop ID, not a position, and m_dicPackageIndex converts it to a page position.
    /// The panel is placed on that page at once and then springs to the same spot. With width 600
    /// and position 2, x becomes origin.x - 1200. Unknown IDs and out-of-range positions are
    /// ignored.
    /// </summary>
    public void ChangeSelectBanner(int iIndex)
    {
        UIScrollView vComponent = m_vPackageListPanel.GetComponent<UIScrollView>();
        if (vComponent == null)
        {
            return;
        }

        if (m_dicPackageIndex.ContainsKey(iIndex) == false)
        {
            return;
        }
        iIndex = m_dicPackageIndex[iIndex];

        if (m_vPackageSet == null || iIndex < 0 || m_vPackageSet.Count <= iIndex)
        {
            return;
        }
        vComponent.transform.localPosition = new Vector3(m_vPackageOriginPos.x - iIndex * m_iBannerWidth, m_vPackageOriginPos.y, m_vPackageOriginPos.z);
        m_vPackageListPanel.clipOffset = new Vector2(m_vBannerOriginClipOffset.x + iIndex * m_iBannerWidth, m_vBannerOriginClipOffset.y);

        SpringPanel.Begin(m_vPackageListPanel.gameObject, new Vector3(m_vPackageOriginPos.x + (-m_iBannerWidth * iIndex), m_vPackageOriginPos.y, 0), 8.0f);
    }

    public void RemovePackage(TM_ShopBase vItem)
    {
        if (vItem == null || vItem.a_vShopData == null)
        {
            return;
        }
        int iRemovedIndex;
        // Drops the removed ID and moves every later page position down by one, so the map stays
        // in step with m_vPackageSet. For example, {10:0, 20:1, 30:2} with 20 removed becomes
        // {10:0, 30:1}.
        if (m_dicPackageIndex.TryGetValue(vItem.a_vShopData.a_iID, out iRemovedIndex))
        {
            m_dicPackageIndex.Remove(vItem.a_vShopData.a_iID);
            foreach (int iKey in new List<int>(m_dicPackageIndex.Keys))
            {
                if (m_dicPackageIndex[iKey] > iRemovedIndex)
                {
                    m_dicPackageIndex[iKey] = m_dicPackageIndex[iKey] - 1;
                }
            }
        }

        for (int i = 0; i < m_vPackageGrid.transform.childCount; ++i)
        {
            TM_ShopItemCtrl vCTRL = m_vPackageGrid.transform.GetChild(i).GetComponent<TM_ShopItemCtrl>();
            if (vCTRL != null && vCTRL.a_vShopItem != null && vCTRL.a_vShopItem.a_vShopData != null
                && vCTRL.a_vShopItem.a_vShopData.a_iID == vItem.a_vShopData.a_iID)
            {
                m_vPackageSet.Remove(m_vPackageGrid.transform.GetChild(i).gameObject);
                DestroyUI(m_vPackageGrid.transform.GetChild(i).gameObject);
                // Dots hold no per-page data, so the last dot is removed to keep the dot count
                // equal to the page count. ResetPackagePOS then re-centres the rest.
                m_vPackagePointSet.RemoveAt(m_vPackagePointSet.Count - 1);
                DestroyUI(m_vPackagePoint.parent.transform.GetChild(m_vPackagePoint.parent.transform.childCount - 1).gameObject);
                break;
            }
        }

        for (int i = 0; i < m_vBannerGrid.transform.childCount; ++i)
        {
            TM_ShopBannerCtrl vCTRL = m_vBannerGrid.transform.GetChild(i).GetComponent<TM_ShopBannerCtrl>();
            if (vCTRL != null && vCTRL.a_iBannerIndex == vItem.a_vShopData.a_iID)
            {
                m_vBannerSet.Remove(m_vBannerGrid.transform.GetChild(i).gameObject);
                DestroyUI(m_vBannerGrid.transform.GetChild(i).gameObject);
                m_vBannerPointSet.RemoveAt(m_vBannerPointSet.Count - 1);
                DestroyUI(m_vBannerPoint.parent.transform.GetChild(m_vBannerPoint.parent.transform.childCount - 1).gameObject);
                break;
            }
        }
        // Marking the item disabled keeps it out of the SKU map the next time LoadRemoteAssets
        // runs.
        vItem.a_vShopData.a_bEnable = false;

        ResetPackagePOS();
    }

    public void OnAPI_SHOP_PURCHASE_COMPLETE()
    {
        if (m_vTopMenu)
        {
            m_vTopMenu.ResetTopValue();
        }

        // Gear purchases record gacha mission progress, and cash progress only when the purchase
        // was not a free try. They then open the result popup and hide the menus. The other listed
        // tabs show a message box. Any tab type not listed gets only the top bar refresh.
        switch (m_eType)
        {
            case TM_ShopTabType.gear:
                {
                    TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.gacha_try, TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count);
                    if (TM_ShopItemCtrl.a_bFreeTry == false)
                    {
                        TM_MissionMGR.a_inst.AddMissionValue(TM_MissionConditionType.gacha_cash, TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count);
                    }

                    GameObject vObj = AddDynamicUI("Prefabs/UI/Common/popup_shop_result", a_vPopupUIs.transform, null);
                    if (vObj == null)
                    {
                        return;
                    }
                    TM_ShopResultItemCtrl vCTRL = vObj.GetComponent<TM_ShopResultItemCtrl>();

                    if (vCTRL == null)
                    {
                        DestroyUI(vObj);
                        return;
                    }
                    a_vShopResultCtrl = vCTRL;

                    // Result type 1 is used when more than one gear was bought, and type 0
                    // otherwise. The count passed is the number of purchased gear GUIDs.
                    vCTRL.ResetShopResultItem((TM_ShopResultItemType)(TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count > 1 ? 1 : 0), TM_RewardType.Shop, M4NetCommon.SHOW_ACTION_TYPE.Pick, TM_ShopMGR.a_inst.a_vPurchaseGearGUID.Count);
                    HideMenu(true);
                    break;
                }
            case TM_ShopTabType.upgrade_stone:
            case TM_ShopTabType.advpoint:
            case TM_ShopTabType.suppboost:
            case TM_ShopTabType.boost:
            case TM_ShopTabType.package:
            case TM_ShopTabType.jewel:
                {
                    ResultUISetting();
                    break;
                }
        }
    }

    /// <summary>
    /// Finds the clicked item by the static TM_ShopItemCtrl.m_iClickedShopID in the current tab's
    /// list. The item name is formatted with a_iCount and the contents with a_iBonusCount. The
    /// message uses the bonus template only when both strings are present. If no item matches, the
    /// box is still shown with empty text.
    /// </summary>
    private void ResultUISetting()
    {
        string szShowItemName = string.Empty;
        string szAdditionalText = string.Empty;
        string szMBText = string.Empty;
        for (int i = 0; i < m_vShopItemList.Count; ++i)
        {
            if (m_vShopItemList[i].a_vShopItem.a_vShopData.a_iID == TM_ShopItemCtrl.m_iClickedShopID)
            {
                if (string.IsNullOrEmpty(m_vShopItemList[i].a_vShopItem.a_vShopData.a_strName) == false)
                {
                    szShowItemName = string.Format(Localization.Get(m_vShopItemList[i].a_vShopItem.a_vShopData.a_strName), m_vShopItemList[i].a_vShopItem.a_vShopData.a_iCount);
                }
                if (string.IsNullOrEmpty(m_vShopItemList[i].a_vShopItem.a_vShopData.a_strContents) == false)
                {
                    szAdditionalText = string.Format(Localization.Get(m_vShopItemList[i].a_vShopItem.a_vShopData.a_strContents), m_vShopItemList[i].a_vShopItem.a_vShopData.a_iBonusCount);
                }
                break;
            }
        }

        if (string.IsNullOrEmpty(szShowItemName) == false)
        {
            if (string.IsNullOrEmpty(szAdditionalText) == false)
            {
                szMBText = string.Format(Localization.Get("text_key_shop_get_item"), szShowItemName, szAdditionalText);
            }
            else
            {
                szMBText = string.Format(Localization.Get("text_key_shop_get_item_no_bonus"), szShowItemName);
            }
        }
        
        MessageBox(TM_MBType.OneButton, szMBText, new string[] { "text_key_ui_ok" }, new EventDelegate[0][], true);
    }

    /// <summary>
    /// Passing true hides the menus and passing false shows them, so the argument is the opposite
    /// of each object's active state.
    /// </summary>
    public void HideMenu(bool bActive)
    {
        for (int i = 0; i < m_vHideMenu.Length; ++i)
        {
            m_vHideMenu[i].SetActive(!bActive);
        }

        if (m_vMissionCTRL != null)
        {
            m_vMissionCTRL.gameObject.SetActive(!bActive);
        }

        if (m_vLetterBoxCTRL != null)
        {
            m_vLetterBoxCTRL.gameObject.SetActive(!bActive);
        }
    }
    // @}

    // -------------------------------------------------------

    // @{ [[ Built-in ]] -----------------------------------
    protected virtual UILocalize    GetShopLabelKEY(TM_ShopLabelLocalizeKEY eKEY)
    {
        // Returns null when the array is missing or the key lies past its end. GetTab and
        // GetTabSelect below apply the same bounds check.
        return m_vShopLabelKEY != null && eKEY < (TM_ShopLabelLocalizeKEY)m_vShopLabelKEY.Length ? m_vShopLabelKEY[(int)eKEY] : null;
    }

    protected virtual GameObject    GetTab(TM_ShopTabType eType)
    {
        return m_vTabList != null && eType < (TM_ShopTabType)m_vTabList.Length ? m_vTabList[(int)eType] : null;
    }

    protected virtual GameObject    GetTabSelect(TM_ShopTabType eType)
    {
        return m_vTabSelectList != null && eType < (TM_ShopTabType)m_vTabSelectList.Length ? m_vTabSelectList[(int)eType] : null;
    }

    public List<TM_ShopItemCtrl> a_vShopItemList { get { return m_vShopItemList; } }

    public TM_CharacterDB a_vCharacterDB { get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB(); } }

    public TM_AccountCtrl a_vAccountCtrl { get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl; } }


    #region Local variables
    /// <summary>
    /// Maps a package shop ID to its position in m_vPackageSet. LoadRemoteAssets fills it,
    /// RemovePackage keeps it compact, and ChangeSelectBanner and the banner filter read it.
    /// </summary>
    Dictionary<int, int>            m_dicPackageIndex = new Dictionary<int, int>();

    List<GameObject>                m_vBannerSet = new List<GameObject>();
    List<GameObject>                m_vBannerPointSet = new List<GameObject>();
    /// <summary>
    /// Every texture assigned from downloaded or local assets is recorded here so OnDestroy can
    /// free it.
    /// </summary>
    List<UITexture>                 m_vUITexture = new List<UITexture>();

    List<GameObject>                m_vPackageSet = new List<GameObject>();
    List<GameObject>                m_vPackagePointSet = new List<GameObject>();

    List<TM_ShopItemCtrl>           m_vShopItemList = new List<TM_ShopItemCtrl>();

    TM_ShopTabType                  m_eType;

    Vector3                         m_vPanelOriginPos;
    Vector2                         m_vPanelOriginClipOffset;

    Vector3                         m_vBannerOriginPos;
    Vector2                         m_vBannerOriginClipOffset;

    Vector3                         m_vFriendOriginPos;
    Vector2                         m_vFriendOriginClipOffset;

    Vector3                         m_vPackageOriginPos;
    Vector2                         m_vPackageOriginClipOffset;

    /// <summary>
    /// Shared by both strips. While it is set, Update's timer can run past m_fRefreshTime without
    /// advancing either strip.
    /// </summary>
    bool                            m_bBannerDrag = false;
    float                           m_fTime = 0.0f;

    /// <summary>
    /// Clip offset saved when a drag starts, and compared with the offset when the drag ends to
    /// pick the paging direction.
    /// </summary>
    Vector2                         m_vDragPos;

    #endregion

    #region Drag event
    void OnBannerDragStarted()
    {
        m_bBannerDrag = true;
        m_vDragPos = m_vBannerListPanel.clipOffset;
    }

    /// <summary>
    /// A larger clip offset after the drag means the content moved left, so the strip advances. A
    /// smaller one pages back, and an unchanged offset leaves the page where it is. Resetting
    /// m_fTime gives the user a full interval before the next automatic advance.
    /// </summary>
    void OnBannerDragFinished()
    {
        m_bBannerDrag = false;
        m_fTime = 0.0f;
        if (m_vDragPos.x - m_vBannerListPanel.clipOffset.x < 0)
        {
            NextBanner();
        }
        else if (m_vDragPos.x - m_vBannerListPanel.clipOffset.x > 0)
        {
            PrevBanner();
        }
    }

    void OnPackageDragStarted()
    {
        m_bBannerDrag = true;
        m_vDragPos = m_vPackageListPanel.clipOffset;
    }

    /// <summary>
    /// Same rule as OnBannerDragFinished, applied to the package strip.
    /// </summary>
    void OnPackageDragFinished()
    {
        m_bBannerDrag = false;
        m_fTime = 0.0f;
        if (m_vDragPos.x - m_vPackageListPanel.clipOffset.x < 0)
        {
            NextPackage();
        }
        else if (m_vDragPos.x - m_vPackageListPanel.clipOffset.x > 0)
        {
            PrevPackage();
        }
    }
    #endregion
}
