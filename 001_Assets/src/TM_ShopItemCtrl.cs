/*
 * Shows one shop entry (name, contents, icon, price and free-purchase cooldown) and runs the
 * click-to-purchase flow for it. ResetITEM binds a TM_ShopBase and redraws the name, icon and
 * price; ResetMessage then overlays the cooldown state and reads the bound item without a null
 * check, so it must come after ResetITEM. OnItemClick checks the balance, the cooldown and the
 * daily package limit, stores the clicked ID in a static field and opens a message box. That box
 * later calls back into OnPopupGoShop or OnAPIShopPurchase, which hands the purchase to the IAP
 * manager or to an account API coroutine.
 */
using UnityEngine;
using System;

/*
 *  상점탭 UI
 */
[AddComponentMenu("TMComponent/ShopItem Ctrl")]
public class TM_ShopItemCtrl : TM_SimpleComp
{
    [SerializeField] protected UILabel m_vNameLabel;
    [SerializeField] protected UILabel m_vContentsLabel;
    [SerializeField] protected UISprite m_vIcon;
    [SerializeField] protected UISprite m_vUpgradeStoneIcon;
    [SerializeField] protected UISprite m_vCardSet;
    [SerializeField] protected UISprite m_vCard;
    [SerializeField] protected UILabel m_vPrice;
    [SerializeField] protected UISprite m_vPriceIcon;
    [SerializeField] protected UISprite m_vNew;
    /// <summary>
    /// Container for the cooldown text; ResetMessage shows it only while a real enable time is set.
    /// </summary>
    [SerializeField] protected GameObject m_vMessageSet;
    [SerializeField] protected UILabel m_vMessage;
    [SerializeField] protected UILabel m_vMessageDate;
    [SerializeField] protected UILocalize m_vFree;
    /// <summary>
    /// Shown only for jewel-tab items when a plus-consumer buff above zero exists.
    /// </summary>
    [SerializeField] protected UILabel m_vPlusConsumerLabel;

    /// <summary>
    /// The entry last bound by ResetITEM; every Reset method and the a_vShopItem property read it.
    /// </summary>
    protected TM_ShopBase m_vShopItem;
    
    /// <summary>
    /// Static, so it is shared by all instances: OnItemClick writes it and OnAPIShopPurchase reads
    /// it later from the message-box callback, possibly on a different instance.
    /// </summary>
    static public int m_iClickedShopID = 0;
    /// <summary>
    /// Localization keys; ResetMessage uses these either as label text or as UILocalize keys.
    /// </summary>
    const string m_strPurchaseCompleteMSG = "text_key_shop_purchase_complete";
    const string m_strFreePurchaseMSG = "text_key_shop_free_purchase";
    const string m_strFreePurchaseEnableMSG = "text_key_shop_free_purchase_enable";
    const string m_strAllFreePurchaseUsingMSG = "text_key_shop_all_free_purchase_using";
    const string m_strMonthsMSG = "text_key_months";
    const string m_strDaysMSG = "text_key_days";
    const string m_strHoursMSG = "text_key_hours";
    const string m_strMinutesMSG = "text_key_minutes";
    const string m_strSecondsMSG = "text_key_seconds";
    const string m_strRemainTimeMSG = "text_key_remain_time";
    
    static protected string[] m_strGoodsName = { "icon_gold", "icon_odin", "icon_cash", "friendship_point","icon_battle_medal" };
    /// <summary>
    /// Set on every validated click: false for gear-tab items priced in odin, true otherwise.
    /// </summary>
    static public bool a_bFreeTry = true;
    public void OnItemClick(GameObject vObj)
    {
        // The clicked object's own component is read, so the clicked entry's data is used even
        // when another instance handles the event.
        TM_ShopItemCtrl vShop = vObj.GetComponent<TM_ShopItemCtrl>();
        if( vShop == null || vShop.a_vShopItem == null||vShop.a_vShopItem.a_vShopData == null )
            return;

        m_iClickedShopID = vShop.a_vShopItem.a_vShopData.a_iID;
        // Example: a gear-tab item priced in odin gives false; the same item priced in gold gives
        // true.
        if ((vShop.a_vShopItem.a_vShopData.a_eTabType == TM_ShopTabType.gear) && (vShop.a_vShopItem.a_vShopData.a_ePriceType == TM_ShopPriceType.odin))
            a_bFreeTry = false;
        else
            a_bFreeTry = true;

        bool bPurchaseError = false;
        string strPurchaseError = string.Empty;
        // count means "no shop tab to jump to" and selects the one-button error box below.
        TM_ShopTabType eTabType = TM_ShopTabType.count;
        // Cash prices have no case here, so they never raise a shortage error and go on to the
        // confirmation box.
        switch (vShop.a_vShopItem.a_vShopData.a_ePriceType)
        {
            case TM_ShopPriceType.gold:
                strPurchaseError = "text_key_ui_gold_shortage";
                bPurchaseError = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lGold < vShop.a_vShopItem.a_vShopData.a_iPriceValue ? true : false;
                break;
            case TM_ShopPriceType.odin:
                strPurchaseError = "text_key_ui_odin_shortage";
                bPurchaseError = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lOdin < vShop.a_vShopItem.a_vShopData.a_iPriceValue ? true : false;
                // Only an odin shortage sets a tab, so only it offers the go-to-shop button; a
                // gold shortage keeps count and shows a plain OK box.
                eTabType = TM_ShopTabType.jewel;
                break;
            case TM_ShopPriceType.friendshippoint:
                strPurchaseError = "text_key_ui_friendshippoint_shortage";
                bPurchaseError = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_iFriendshipPoint < vShop.a_vShopItem.a_vShopData.a_iPriceValue ? true : false;
                eTabType = TM_ShopTabType.count;
                break;
            case TM_ShopPriceType.honorpoint:
                strPurchaseError = "text_key_ui_honorpoint_shortage";
                bPurchaseError = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lFame < vShop.a_vShopItem.a_vShopData.a_iPriceValue ? true : false;
                eTabType = TM_ShopTabType.count;
                break;
        }

        // Runs after the balance check but before any message, so an item still in its
        // free-purchase cooldown ignores the click silently. An enable time of DateTime.MaxValue
        // is always in the future and blocks every click; DateTime.MinValue never does.
        if (vShop.a_vShopItem.a_dtEnableBuyTime > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow())
        {//무료 구매 쿨타임
            return;
        }

        if (bPurchaseError)
        {
            // Stored on the shop manager because OnPopupGoShop reads it later, when the button is
            // pressed.
            TM_ShopMGR.a_inst.a_eShopCallTabType = eTabType;
            if (eTabType != TM_ShopTabType.count)
            {
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get(strPurchaseError),
                    new string[] { "text_key_ui_purchase", "text_key_ui_cancel" },
                    new EventDelegate[][]{
                        new EventDelegate[]{CreateEventDelegate(this,"OnPopupGoShop")}
                    }, true);
            }
            else
            {
                TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                    Localization.Get(strPurchaseError),
                    new string[] { "text_key_ui_ok" }, null, true);
            }
            return;
        }

        // Entries with a group ID above zero and a daily count left show the remaining count and
        // stop here. Example: count 2 and group 5 fill the format with 2 and no purchase starts.
        if ((vShop.a_vShopItem.a_iDailyBuyCount > 0) && (vShop.a_vShopItem.a_vShopData.a_iGroupID > 0))
        {
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,
                string.Format(Localization.Get("text_key_daily_package_remain"), vShop.a_vShopItem.a_iDailyBuyCount),
                new string[] { "text_key_ui_ok" }, null, true);
            return;
        }

        // The purchase only starts from this box's callback, which reads the static
        // m_iClickedShopID stored above.
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_shop_purchase_check"),
            new string[] { "text_key_ui_purchase", "text_key_ui_cancel" },
            new EventDelegate[][]{
                        new EventDelegate[]{CreateEventDelegate(this,"OnAPIShopPurchase")}
                    }, true);
    }
    /// <summary>
    /// Callback of the shortage box; loads the shop scene unless the stored tab is count.
    /// </summary>
    public void OnPopupGoShop()
    {
        if (TM_ShopMGR.a_inst.a_eShopCallTabType == TM_ShopTabType.count)
            return;

        TM_ResMGR.a_inst.LoadScene("ui_scene_shop");
    }
    //구매 코드
    public void OnAPIShopPurchase()
    {
        // The data is fetched again by the stored ID rather than taken from this instance's
        // m_vShopItem.
        TM_ShopData vShopData = TM_ShopMGR.a_inst.GetShopData(m_iClickedShopID);
        if (vShopData == null)
            return;

        // The purchase type is set before either route, so the IAP manager knows the request comes
        // from the shop.
        TM_IAPPurchaseMGR.a_inst.a_ePurchaseType = PurchaseType.SHOP;
        // Package and jewel tabs go through the in-app purchase manager; every other tab calls the
        // account's shop API as a coroutine on this component.
        switch (vShopData.a_eTabType)
        {
            case TM_ShopTabType.package:
            case TM_ShopTabType.jewel:
                TM_IAPPurchaseMGR.a_inst.Purchase();
                break;
            default:
                StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SHOP_PURCHASE(m_iClickedShopID));
                break;
        }        
    }

    /// <summary>
    /// Entry point for binding data. An entry with null shop data is ignored and the previous
    /// binding is kept.
    /// </summary>
    public void ResetITEM(TM_ShopBase vShopItem)
    {
        if( vShopItem == null || vShopItem.a_vShopData == null )
            return;

        m_vShopItem = vShopItem;
        ResetName();
        ResetIcon();
        ResetPrice();
    }
    void ResetName()
    {
        ResetFormatKEY(m_vNameLabel, m_vShopItem.a_vShopData.a_strName, m_vShopItem.a_vShopData.a_iCount);
        // The contents label is formatted with the bonus count, while the name label above uses
        // the base count.
        ResetFormatKEY(m_vContentsLabel, m_vShopItem.a_vShopData.a_strContents, m_vShopItem.a_vShopData.a_iBonusCount);
        switch (m_vShopItem.a_vShopData.a_eTabType)
        {
            case TM_ShopTabType.jewel:
                {
                    // Example: count 100 with a buff value of 10 passes 10.0 to the bonus format,
                    // since the buff is treated as a percentage.
                    TM_ShopData vShopData = TM_ShopMGR.a_inst.GetPlusConsumer();
                    bool bActive = vShopData != null && vShopData.a_fBuffValue > 0 ? true : false;
                    m_vPlusConsumerLabel.gameObject.SetActive(bActive);
                    if (bActive)
                        ResetFormatKEY(m_vPlusConsumerLabel, "text_key_ui_plus_club_bonus_format", ((float)m_vShopItem.a_vShopData.a_iCount * vShopData.a_fBuffValue / 100f));
                }
                break;
            default:
                if (m_vPlusConsumerLabel)
                    m_vPlusConsumerLabel.gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// All three visuals are hidden first so a reused control does not keep the previous entry's
    /// picture. The one matching the goods type is then shown.
    /// </summary>
    void ResetIcon()
    {
        if(m_vIcon)
            m_vIcon.gameObject.SetActive(false);

        if (m_vCardSet)
            m_vCardSet.gameObject.SetActive(false);

        if (m_vCard)
            m_vCard.gameObject.SetActive(false);
        
        if (m_vShopItem.a_vShopData.a_eGoodsType == TM_ShopGoodsType.item)
        {
            // Item goods with a count above 1 use the card-set sprite, whose first child takes the
            // icon; a single item uses the plain card sprite.
            if (m_vShopItem.a_vShopData.a_iCount > 1)
            {
                if (m_vCardSet)
                {
                    m_vCardSet.gameObject.SetActive(true);
                    if (m_vCardSet.transform.childCount > 0 && m_vCardSet.transform.GetChild(0).GetComponent<UISprite>() != null)
                    {
                        m_vCardSet.transform.GetChild(0).GetComponent<UISprite>().spriteName = m_vShopItem.a_vShopData.a_strIcon;
                    }
                }
            }
            else
            {
                if (m_vCard)
                {
                    m_vCard.gameObject.SetActive(true);
                    m_vCard.spriteName = m_vShopItem.a_vShopData.a_strIcon;
                }
            }
        }
        else
        {
            if(m_vIcon)
            {
                m_vIcon.gameObject.SetActive(true);
                m_vIcon.spriteName = m_vShopItem.a_vShopData.a_strIcon;

                // Some non-item goods replace the generic icon they just enabled with a card,
                // card-set or upgrade-stone sprite. Other goods types keep the generic icon.
                switch (m_vShopItem.a_vShopData.a_eGoodsType)
                {
                    case TM_ShopGoodsType.advpoint:
                        m_vIcon.gameObject.SetActive(false);
                        m_vCard.gameObject.SetActive(true);
                        m_vCard.spriteName = m_vShopItem.a_vShopData.a_strIcon;
                        break;

                    case TM_ShopGoodsType.supp_boost:
                    case TM_ShopGoodsType.gold_boost:
                    case TM_ShopGoodsType.exp_boost:
                    case TM_ShopGoodsType.item_boost:
                        m_vIcon.gameObject.SetActive(false);
                        m_vCardSet.gameObject.SetActive(true);
                        if (m_vCardSet.transform.childCount > 0 && m_vCardSet.transform.GetChild(0).GetComponent<UISprite>() != null)
                        {
                            m_vCardSet.transform.GetChild(0).GetComponent<UISprite>().spriteName = m_vShopItem.a_vShopData.a_strIcon;
                        }
                        break;

                    case TM_ShopGoodsType.UpgradeStone_fire:
                    case TM_ShopGoodsType.UpgradeStone_ice:
                    case TM_ShopGoodsType.UpgradeStone_thunder:
                    case TM_ShopGoodsType.UpgradeStone_poison:
                    case TM_ShopGoodsType.UpgradeStone_dark:
                        m_vIcon.gameObject.SetActive(false);
                        if(m_vUpgradeStoneIcon != null)
                        {
                            m_vUpgradeStoneIcon.gameObject.SetActive(true);
                            m_vUpgradeStoneIcon.spriteName = m_vShopItem.a_vShopData.a_strIcon;
                        }
                        break;
                }

            }
            
        }
    }
    /// <summary>
    /// Both price visuals are re-enabled first, which undoes the hiding done by an earlier
    /// ResetMessage call.
    /// </summary>
    void ResetPrice()
    {
        if (m_vPriceIcon)
            m_vPriceIcon.gameObject.SetActive(true);

        if (m_vPrice)
            m_vPrice.gameObject.SetActive(true);

        if (m_vPriceIcon)
        {
            // Cash prices hide the currency icon and show a text prefix instead.
            m_vPriceIcon.gameObject.SetActive( m_vShopItem.a_vShopData.a_ePriceType == TM_ShopPriceType.cash ? false : true );
            m_vPriceIcon.spriteName = m_vShopItem.a_vShopData.a_strPriceIcon;
        }

        if (m_vPrice)
        {
            string strCurrencyIcon = m_vShopItem.a_vShopData.a_ePriceType == TM_ShopPriceType.cash ? "\\ " : string.Empty;
            // Only entries with an SKU try the store price; the rest show the table price with the
            // same prefix.
            if (m_vShopItem != null && m_vShopItem.a_vShopData != null && !string.IsNullOrEmpty(m_vShopItem.a_vShopData.a_strSKU))
            {
                // When the SKU has no store price loaded yet, the table price is shown with the
                // cash prefix.
                TM_RealPrice vRealPrice = TM_IAPPurchaseMGR.a_inst.a_dicSKUs.ContainsKey(m_vShopItem.a_vShopData.a_strSKU) ? TM_IAPPurchaseMGR.a_inst.a_dicSKUs[m_vShopItem.a_vShopData.a_strSKU] : null;
                // For KRW the store price string is parsed, truncated to an int and passed through
                // InsertComma. Example: "1100.0" gives 1100. Other currencies show the code and
                // the raw store string.
                if (vRealPrice == null)
                    m_vPrice.text = string.Format("{0} {1}", strCurrencyIcon, InsertComma(m_vShopItem.a_vShopData.a_iPriceValue.ToString()));
                else if (vRealPrice.a_strCurrency.Equals("KRW"))
                    m_vPrice.text = string.Format("\\ {0}", InsertComma(((int)double.Parse(vRealPrice.a_strRealPrice)).ToString()));
                else
                    m_vPrice.text = string.Format("{0} {1}", vRealPrice.a_strCurrency, vRealPrice.a_strRealPrice);
            }
            else
            {
                m_vPrice.text = string.Format("{0} {1}", strCurrencyIcon, InsertComma(m_vShopItem.a_vShopData.a_iPriceValue.ToString()));
            }
        }
    }   
    /// <summary>
    /// Must run after ResetITEM, and after ResetPrice if the price should stay hidden during a
    /// cooldown.
    /// </summary>
    public void ResetMessage()
    {
        // DateTime.MinValue and DateTime.MaxValue both mean "no free-purchase timer" and hide the
        // message set and the free label.
        if(m_vMessageSet)
            m_vMessageSet.SetActive(m_vShopItem.a_dtEnableBuyTime == DateTime.MinValue || m_vShopItem.a_dtEnableBuyTime == DateTime.MaxValue ? false : true );

        if(m_vFree)
            m_vFree.gameObject.SetActive(m_vShopItem.a_dtEnableBuyTime == DateTime.MinValue || m_vShopItem.a_dtEnableBuyTime == DateTime.MaxValue ? false : true );

        if (m_vMessage)
        {
            // Without a real timer, the price shown by ResetPrice stays visible.
            if (m_vShopItem.a_dtEnableBuyTime == DateTime.MinValue || m_vShopItem.a_dtEnableBuyTime == DateTime.MaxValue)
                return; 

            // With a timer, the price is hidden and the message area takes its place.
            if(m_vPriceIcon)
                m_vPriceIcon.gameObject.SetActive(false);

            if(m_vPrice)
                m_vPrice.gameObject.SetActive(false);

            // A time already passed shows the free-purchase-available text. A time equal to now
            // falls to the else branch with all parts zero, which leaves the time string empty.
            if (m_vShopItem.a_dtEnableBuyTime < TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow())
            {
                m_vMessage.text = Localization.Get(m_strFreePurchaseEnableMSG);
                ResetLocalizeKEY(m_vFree, m_strFreePurchaseMSG);
            }
            else
            {
                string strTime = string.Empty;
                TimeSpan vRepeatTime = m_vShopItem.a_dtEnableBuyTime - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();
                // Only non-zero parts are added. Example: 1 day 0 h 5 min 30 s yields the days,
                // minutes and seconds strings, and no space follows seconds.
                if (vRepeatTime.Days > 0)
                    strTime += string.Format(Localization.Get(m_strDaysMSG), vRepeatTime.Days) + " ";

                if (vRepeatTime.Hours > 0)
                    strTime += string.Format(Localization.Get(m_strHoursMSG), vRepeatTime.Hours) + " ";

                if (vRepeatTime.Minutes > 0)
                    strTime += string.Format(Localization.Get(m_strMinutesMSG), vRepeatTime.Minutes) + " ";

                if (vRepeatTime.Seconds > 0)
                    strTime += string.Format(Localization.Get(m_strSecondsMSG), vRepeatTime.Seconds);

                m_vMessage.text = string.Format(Localization.Get(m_strRemainTimeMSG), strTime);
                ResetLocalizeKEY(m_vFree, m_strPurchaseCompleteMSG);
            }
        }
    }

    /// <summary>
    /// Read-only access used by OnItemClick on the clicked instance.
    /// </summary>
    public TM_ShopBase a_vShopItem
    {
        get
        {
            return m_vShopItem;
        }
    }
}
