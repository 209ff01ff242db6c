/*
 * Bridges in-app purchases between the game's shop data and a Java billing class reached through
 * Unity's JNI wrappers, and keeps a local JSON file of receipts so a purchase can be sent to the
 * game server again. Init loads the Java class, RequestProduct sends every enabled SKU from three
 * shop tabs, and ProductInfoCallback fills the SKU-to-price table from the reply. Purchase first
 * runs PrevReceipt, which copies account, character and shop values into members. PurchaseCallback
 * then saves those members as a receipt before starting the server coroutine chosen by the
 * purchase type. LoadLocalReceipt, OnProcessReceipt and DeleteLocalReceipt all act on the last
 * receipt in the file.
 */
using System.IO;
using SimpleJSON;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;

/// <summary>
/// Single instance reached through a_inst; the members set by PrevReceipt or LoadLocalReceipt are
/// shared state that the later purchase, save and retry steps read.
/// </summary>
public class TM_IAPPurchaseMGR : TM_SimpleMGR
{
    public enum PLATFORM { android, ios }

    #region Android billing

    #region member variable

    /// <summary>
    /// Sent as the third argument of every ExecCMD call, for product requests and purchases alike.
    /// </summary>
    private const string m_strBase64EncodedPublicKey     = "YOUR_GOOGLE_PLAY_BASE64_PUBLIC_KEY";
    /// <summary>
    /// Java class loaded by Init; its static ExecCMD is always called with a SKU string, a second
    /// text argument, this key and a command code.
    /// </summary>
    private const string m_strJavaClassName              = "com.bramerex.travialib.GoogleIAP";

    /// <summary>
    /// Stays null until Init runs; while it is null, RequestProduct and Purchase return without
    /// doing anything, and OnDestroy disposes and clears it.
    /// </summary>
    private AndroidJavaClass        m_vIGoogleIAB ;

    AndroidJavaObject               currentActivity   ;
    AndroidJavaClass                unityPlayerClass  ;

    #endregion

    #region function

    /// <summary>
    /// Caches the UnityPlayer class and its current activity; the null checks keep a second Awake
    /// from creating new handles.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if( null == unityPlayerClass )
        {
            unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer") ;
        }
        if( null == currentActivity )
        {
            currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity") ;
        }
    }

    /// <summary>
    /// Releases the JNI handles in the order billing class, activity, player class, and nulls each
    /// one so a repeated teardown does not dispose it twice.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if( null != m_vIGoogleIAB )
        {
            m_vIGoogleIAB.Dispose() ;
            m_vIGoogleIAB = null;
        }

        if( null != currentActivity )
        {
            currentActivity.Dispose();
            currentActivity = null;
        }

        if( null != unityPlayerClass )
        {
            unityPlayerClass.Dispose() ;
            unityPlayerClass = null ;
        }
    }

    /// <summary>
    /// Must run before RequestProduct or Purchase; calling it again keeps the existing handle.
    /// </summary>
    public void Init()
    {
        if( null == m_vIGoogleIAB )
        {
            m_vIGoogleIAB = new AndroidJavaClass(m_strJavaClassName );
        }

    }

    /// <summary>
    /// Builds one comma-terminated SKU list from the jewel, package and chemi_package tabs and
    /// sends it with the REQUEST_PRODUCT code. For example, SKUs a and b give "a,b,", and with no
    /// usable entries an empty string is sent. Prices are then taken in by ProductInfoCallback.
    /// </summary>
    public void RequestProduct()
    {
        if( null == m_vIGoogleIAB )
        {
            return;
        }

        // The dictionary is indexed directly, so each of the three tab keys must already be
        // present or this throws.
        List<TM_ShopBase> vShops = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.jewel] ;
        StringBuilder stringBuilder = new StringBuilder() ;
        for( int i = 0; i < vShops.Count; ++i )
        {
            // Skips null entries, entries with no shop data, disabled entries and entries with an
            // empty SKU; the same filter is repeated for the other two tabs.
            if( null == vShops[i] || null == vShops[i].a_vShopData || false == vShops[i].a_vShopData.a_bEnable || true == string.IsNullOrEmpty(vShops[i].a_vShopData.a_strSKU) )
            {
                continue ;
            }

            stringBuilder.AppendFormat("{0},", vShops[i].a_vShopData.a_strSKU) ;
        }

        vShops = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package] ;
        for( int i = 0; i < vShops.Count; ++i )
        {
            if( null == vShops[i] || null == vShops[i].a_vShopData || false == vShops[i].a_vShopData.a_bEnable || true == string.IsNullOrEmpty(vShops[i].a_vShopData.a_strSKU) )
            {
                continue ;
            }

            stringBuilder.AppendFormat("{0},", vShops[i].a_vShopData.a_strSKU) ;
        }

        vShops = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.chemi_package] ;
        for( int i = 0; i < vShops.Count; ++i )
        {
            if( null == vShops[i] || null == vShops[i].a_vShopData || false == vShops[i].a_vShopData.a_bEnable || true == string.IsNullOrEmpty(vShops[i].a_vShopData.a_strSKU) )
            {
                continue ;
            }

            stringBuilder.AppendFormat("{0},", vShops[i].a_vShopData.a_strSKU) ;
        }

        // The second argument here is the fixed text "extra", in the slot where Purchase sends its
        // developer payload.
        m_vIGoogleIAB.CallStatic("ExecCMD", new object[]{ stringBuilder.ToString(), "extra", m_strBase64EncodedPublicKey, (int)(GOOGLE_IAP_CMD.REQUEST_PRODUCT)});
    }

    /// <summary>
    /// Captures the purchase context through PrevReceipt before anything else, because
    /// PurchaseCallback and SaveLocalReceipt read those members; a_ePurchaseType must therefore be
    /// set before this call. Any failed check ends the call with no message.
    /// </summary>
    public void Purchase()
    {
        //  check before receipt
        if( false == PrevReceipt() )
        {
            return;
        }

        // m_iShopID was just set by PrevReceipt, so this looks up the same shop entry again.
        TM_ShopData vShopData = TM_ShopMGR.a_inst.GetShopData(m_iShopID) ;

        if( null == vShopData )
        {
            return ;
        }

        if( null == m_vIGoogleIAB )
        {
            return;
        }

        // Joins shop ID, SKU, account ID and account serial number with slashes. For example, shop
        // 101, SKU gem_a, account abc and serial 42 give "101/gem_a/abc/42".
        string strDeveloperPayload = m_iShopID.ToString() + "/" + vShopData.a_strSKU + "/" + TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strAccountID + "/" + TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO.ToString() ;

        // The SKU sent here comes straight from the shop data, whether or not ProductInfoCallback
        // listed it, unlike m_strSKU.
        m_vIGoogleIAB.CallStatic("ExecCMD", new object[]{vShopData.a_strSKU, strDeveloperPayload, m_strBase64EncodedPublicKey, (int)(GOOGLE_IAP_CMD.PURCHASE_ITEM)});
    }

    #endregion

    #region java callback

    /// <summary>
    /// Parses entries separated by ';', each with fields separated by '='. Field 0 is the SKU,
    /// field 2 the currency and field 3 the price; field 1 is not read. For "x=y=USD=0.99;" it
    /// stores m_dicSKUs["x"] with currency USD and price 0.99. Missing fields become empty strings,
    /// and a repeated SKU overwrites the earlier entry.
    /// </summary>
    public void ProductInfoCallback(string strPrices)
    {
        #region costruct prices information

        // Empty pieces, such as the one after a trailing ';', are dropped by the check below.
        string[] strPrice = strPrices.Split(';') ;
        foreach (string value in strPrice)
        {
            if (false == string.IsNullOrEmpty(value))
            {
                string[] array = value.Split('=');
                string currency = string.Empty;
                if (array.GetLength(0) > 2)
                {
                    currency = array[2];
                }
                string realPrice = string.Empty;
                if (array.GetLength(0) > 3)
                {
                    realPrice = array[3];
                }

                TM_RealPrice vRealPrice = new TM_RealPrice();
                vRealPrice.a_strCurrency = currency ;
                vRealPrice.a_strRealPrice = realPrice ;

                string strSKU = array[0] ;

                m_dicSKUs[strSKU] = vRealPrice ;
            }
        }

        #endregion

    }

    /// <summary>
    /// Shows the error text in a one-button box, which requires a current UI to exist.
    /// </summary>
    public void ProductInfoCallbackFailed(string strMessage)
    {
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,string.Format(Localization.Get("text_key_ui_onestore_iap_command_error_format"), strMessage), new string[]{ "text_key_ui_ok"}, null);
    }

    /// <summary>
    /// Reads the JSON result, and any response other than PURCHASE_SUCCESS returns with no save and
    /// no message. On success, the whole result encoded as base64 is stored as the receipt's TXID
    /// and the purchase token as its receipt, before the server call starts, so LoadLocalReceipt
    /// can send it again from the file. int.Parse throws if the response is missing or not numeric.
    /// </summary>
    public void PurchaseCallback(string strResult)
    {

        var N = SimpleJSON.JSON.Parse(strResult) ;

        int iResponse        = int.Parse((string)N["response"]);
        GOOGLE_IAP_PURCHASE_RESULT eResult = (GOOGLE_IAP_PURCHASE_RESULT)(iResponse);

        if( GOOGLE_IAP_PURCHASE_RESULT.PURCHASE_SUCCESS != eResult )
        {
            return ;
        }

        string strDeveloperPayload  = (string)N["developerPayload"] ;
        string strPurchaseToken     = (string)N["purchaseToken"] ;
        string strPurchaseTime      = (string)N["purchaseTime"] ;
        string strProductId         = (string)N["productId"] ;
        string strOrderId           = (string)N["orderId"] ;

        SaveLocalReceipt( N.SaveToBase64(), strPurchaseToken);

        // The server call uses the members captured by PrevReceipt plus the order ID and token
        // from the result. A purchase type other than SHOP or ATLAS starts nothing, although the
        // receipt has already been saved.
        switch( m_ePurchaseType )
        {
        case PurchaseType.SHOP :
            StartCoroutine(
                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SHOP_PURCHASE_PLATFORM(m_strGameDB, m_lAccountNo, m_lCharNo, m_iClassCode, m_iShopID, m_iGroupID, m_strSKU, a_strAppID, strOrderId , strPurchaseToken )
            );
            break ;
        case PurchaseType.ATLAS :
            StartCoroutine(
                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SETITEM(m_iShopID, m_iSetGroupID, m_btSetID, m_strSKU, strOrderId , strPurchaseToken)
                );
            break ;
        }
    }

    /// <summary>
    /// A cancellation is ignored: no receipt, no message and no server call.
    /// </summary>
    public void PurchaseCallbackCanceled(string strMessage)
    {

    }

    public void PurchaseCallbackFailed(string strMessage)
    {
        TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton,string.Format(Localization.Get("text_key_ui_onestore_iap_error_format"), strMessage), new string[]{ "text_key_ui_ok"}, null);
    }

    #endregion

    #endregion

    #region common member method

    /// <summary>
    /// Always returns an empty string, which fills the app ID argument of
    /// DoAPI_SHOP_PURCHASE_PLATFORM.
    /// </summary>
    public string a_strAppID
    {
        get
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Finds the shop entry for the pending purchase and copies account, character and shop values
    /// into the members that SaveLocalReceipt and the server calls read. For ATLAS the current UI
    /// must be a TM_ItemAtlasUI, whose package data also supplies the set group and set ID. Every
    /// other type uses the shop ID last clicked in TM_ShopItemCtrl. Returns false, before copying
    /// the account and shop values, if the account, the atlas UI or the shop entry is missing.
    /// </summary>
    public bool PrevReceipt()
    {
        TM_AccountCtrl vAccount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl ;
        if( null == vAccount )
        {
            return false ;
        }

        TM_ShopData vShopData = null ;
        switch( m_ePurchaseType )
        {
        case PurchaseType.ATLAS :
            TM_ItemAtlasUI vItemAtlasUI = TM_UIBase.a_vCurrentUI as TM_ItemAtlasUI ;
            if( null == vItemAtlasUI )
            {
                return false ;
            }
            vShopData = TM_ShopMGR.a_inst.GetShopData( vItemAtlasUI.a_vChemiPackageDATA.a_iShopID ) ;
            m_iSetGroupID   = vItemAtlasUI.a_vChemiPackageDATA.a_iGroupID ;
            m_btSetID       = vItemAtlasUI.a_vChemiPackageDATA.a_btSetID ;
            break ;
        default :
            vShopData = TM_ShopMGR.a_inst.GetShopData( TM_ShopItemCtrl.m_iClickedShopID ) ;
            break ;
        }

        if( null == vShopData )
        {
            return false ;
        }

        m_strGameDB         = vAccount.a_strGameDB ;
        m_strAccountID      = vAccount.a_strAccountID ;
        m_lAccountNo        = vAccount.a_lSerialNO ;
        m_lCharNo           = vAccount.GetCharacterDB().a_lSerialNO ;
        m_iClassCode        = vAccount.GetCharacterDB().a_vClassData.a_iClassCode ;
        m_iShopID           = vShopData.a_iID ;
        m_iGroupID          = vShopData.a_iGroupID ;
        // m_strSKU stays empty unless ProductInfoCallback has listed this SKU, so a purchase made
        // before prices arrive carries an empty SKU into the receipt and the server call.
        m_strSKU            = m_dicSKUs.ContainsKey(vShopData.a_strSKU) ? vShopData.a_strSKU.ToString() : string.Empty ;
        m_iPriceValue       = vShopData.a_iPriceValue ;

        return true ;
    }

    #region public method

    /// <summary>
    /// Appends one receipt object to the JSON array at TM_ResMGR.a_strReceiptPath, starting from an
    /// empty array when the file is absent, and rewrites the whole file. The newest receipt always
    /// ends up last, which is the one LoadLocalReceipt and DeleteLocalReceipt act on. Every value
    /// is stored as a string, and TID is always written empty.
    /// </summary>
    public void SaveLocalReceipt( string strTXID, string strReceipt)
    {
        SimpleJSON.JSONNode jsonDocument;
        if (System.IO.File.Exists(TM_ResMGR.a_strReceiptPath))
        {
            jsonDocument = TM_JSONCtrl.LoadFromFile(TM_ResMGR.a_strReceiptPath);
        }
        else
        {
            jsonDocument = SimpleJSON.JSON.Parse("[]");
        }

        SimpleJSON.JSONNode vReceipt = SimpleJSON.JSON.Parse("{}");

        // Stores the purchase type as its number so LoadLocalReceipt can read it back as a byte
        // and cast it.
        byte btPurchaseType = (byte)((int)m_ePurchaseType);

        TM_JSONCtrl.Set(vReceipt, m_strGameDBKEY, m_strGameDB);
        TM_JSONCtrl.Set(vReceipt, m_strAccountIDKEY, m_strAccountID);

        // This key is a literal rather than a constant, and LoadLocalReceipt reads the same
        // literal, so both must change together.
        TM_JSONCtrl.Set( vReceipt, "Serial No", m_lAccountNo.ToString() ) ;

        TM_JSONCtrl.Set(vReceipt, m_strCharNoKEY, m_lCharNo.ToString());
        TM_JSONCtrl.Set(vReceipt, m_strClassCodeKEY, m_iClassCode.ToString());
        TM_JSONCtrl.Set(vReceipt, m_strShopIDKEY, m_iShopID.ToString());
        TM_JSONCtrl.Set(vReceipt, m_strGroupIDKEY, m_iGroupID.ToString());
        TM_JSONCtrl.Set(vReceipt, m_strSKUKEY, m_strSKU);
        TM_JSONCtrl.Set(vReceipt, m_strPriceKEY, m_iPriceValue.ToString());
        TM_JSONCtrl.Set(vReceipt, m_strTIDKEY, string.Empty );
        TM_JSONCtrl.Set(vReceipt, m_strTXIDKEY, strTXID );
        TM_JSONCtrl.Set(vReceipt, m_strReceiptKEY, strReceipt );
        TM_JSONCtrl.Set(vReceipt, m_strSetGroupIDKEY, m_iSetGroupID.ToString());
        TM_JSONCtrl.Set(vReceipt, m_strSetIDKEY, m_btSetID.ToString());
        TM_JSONCtrl.Set(vReceipt, m_strPurchaseTypeKEY, btPurchaseType.ToString());

        jsonDocument.Add(vReceipt);
        TM_JSONCtrl.SaveToFile(TM_ResMGR.a_strReceiptPath, jsonDocument);
    }

    /// <summary>
    /// Loads the last receipt in the file into the members and asks the player to send it again;
    /// the first button runs OnProcessReceipt and the second does nothing. bMessage selects the
    /// button-triggered wording and turns on the "no receipt" box for a missing or empty file.
    /// m_strAccountID is not read back, and the entry stays in the file.
    /// </summary>
    public void LoadLocalReceipt(bool bMessage = false)
    {
        if(System.IO.File.Exists(TM_ResMGR.a_strReceiptPath))
        {
            SimpleJSON.JSONNode load_json = TM_JSONCtrl.LoadFromFile(TM_ResMGR.a_strReceiptPath);

            if( load_json.Count < 1 )
            {
                if( bMessage )
                    TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, Localization.Get( "text_key_ui_retry_process_receipt_button_no" ), new string[] { "text_key_ui_ok" }, null) ;

                return ;
            }

            if( null == TM_UIBase.a_vCurrentUI )
            {
                if (bMessage)
                    TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_retry_process_receipt_button_no"), new string[] { "text_key_ui_ok" }, null);

                return ;
            }

            // From here on, load_json is the newest receipt, the last element of the array.
            load_json = load_json[load_json.Count-1] ;

            m_strGameDB     = TM_JSONCtrl.Get(load_json, m_strGameDBKEY);

            m_lAccountNo = TM_JSONCtrl.GetLONG( load_json, "Serial No", 0L ) ;

            m_lCharNo       = TM_JSONCtrl.GetLONG(load_json, m_strCharNoKEY      , 0L);
            m_iClassCode    = TM_JSONCtrl.GetINT(load_json, m_strClassCodeKEY    , 0);
            m_iShopID       = TM_JSONCtrl.GetINT(load_json, m_strShopIDKEY       , 0);
            m_iGroupID      = TM_JSONCtrl.GetINT(load_json, m_strGroupIDKEY      , 0);
            m_strSKU        = TM_JSONCtrl.Get(load_json, m_strSKUKEY);
            m_iPriceValue   = TM_JSONCtrl.GetINT(load_json, m_strPriceKEY        , 0);
            m_strTID        = TM_JSONCtrl.Get(load_json, m_strTIDKEY);
            m_strTXID       = TM_JSONCtrl.Get(load_json, m_strTXIDKEY);
            m_strReceipt    = TM_JSONCtrl.Get(load_json, m_strReceiptKEY);

            m_iSetGroupID   = TM_JSONCtrl.GetINT(load_json, m_strSetGroupIDKEY      , 0);
            m_btSetID       = TM_JSONCtrl.GetBYTE(load_json , m_strSetIDKEY          , 0);

            // A missing key gives 0, which is cast to the PurchaseType whose value is 0.
            m_ePurchaseType = (PurchaseType)TM_JSONCtrl.GetBYTE(load_json, m_strPurchaseTypeKEY       , 0);

            // The handler is found by its method name as a string, so renaming OnProcessReceipt
            // breaks the OK button.
            TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, bMessage ? Localization.Get("text_key_ui_retry_process_receipt_button") : Localization.Get("text_key_ui_retry_process_receipt"), new string[] { "text_key_ui_ok" , "text_key_ui_cancel" }, new EventDelegate[][]
            {
                 new EventDelegate[] { CreateEventDelegate( this , "OnProcessReceipt" )}
                ,null
            });

        }else
        {
            if( bMessage)
                TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, Localization.Get("text_key_ui_retry_process_receipt_button_no"), new string[] { "text_key_ui_ok" }, null);
        }
    }

    /// <summary>
    /// Sends the loaded receipt to the server again. TXID and receipt fill the two arguments that
    /// PurchaseCallback fills with the order ID and the purchase token.
    /// </summary>
    protected void OnProcessReceipt()
    {
        switch( m_ePurchaseType )
        {
        case PurchaseType.SHOP :
            StartCoroutine(

                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SHOP_PURCHASE_PLATFORM(m_strGameDB, m_lAccountNo, m_lCharNo, m_iClassCode, m_iShopID, m_iGroupID, m_strSKU, a_strAppID , m_strTXID, m_strReceipt ));
            break ;
        case PurchaseType.ATLAS :
            StartCoroutine(
                TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_SETITEM(m_iShopID, m_iSetGroupID, m_btSetID, m_strSKU, m_strTXID, m_strReceipt )
                );
            break ;
        }
    }

    /// <summary>
    /// Drops the last receipt by copying every earlier entry into a new array, deleting the file
    /// and writing the copy. With one entry, the file is rewritten as an empty array rather than
    /// removed; with no file, nothing happens.
    /// </summary>
    public void DeleteLocalReceipt()
    {
        if (System.IO.File.Exists(TM_ResMGR.a_strReceiptPath))
        {
            SimpleJSON.JSONNode load_json = TM_JSONCtrl.LoadFromFile(TM_ResMGR.a_strReceiptPath);
            SimpleJSON.JSONNode jsonDocument = SimpleJSON.JSON.Parse("[]");
            for(int i=0; i<load_json.Count; ++i)
            {
                if(i != (load_json.Count -1))
                {
                    jsonDocument.Add(load_json[i]);
                }
            }
            File.Delete(TM_ResMGR.a_strReceiptPath);
            TM_JSONCtrl.SaveToFile(TM_ResMGR.a_strReceiptPath, jsonDocument);
        }
    }
    #endregion
    #endregion

    #region get / set
    /// <summary>
    /// Live table filled by ProductInfoCallback and keyed by SKU; PrevReceipt checks its keys to
    /// decide whether m_strSKU is kept.
    /// </summary>
    public System.Collections.Generic.Dictionary<string,TM_RealPrice> a_dicSKUs
    {
        get{ return m_dicSKUs ; }
    }

    public string a_strGameDB
    {
        get{ return m_strGameDB ;}
        set{ m_strGameDB = value ;}
    }

    public string a_strAccountID
    {
        get{ return m_strAccountID ;}
        set{ m_strAccountID = value ;}
    }

    public long a_lAccountNo
    {
        get{ return m_lAccountNo ;}
        set{ m_lAccountNo = value ;}
    }

    public long a_lCharNo
    {
        get{ return m_lCharNo ;}
        set{ m_lCharNo = value ;}
    }

    public int a_iClassCode
    {
        get{ return m_iClassCode ;}
        set{ m_iClassCode = value ;}
    }

    public int a_iShopID
    {
        get{ return m_iShopID ;}
        set{ m_iShopID = value ;}
    }

    public int a_iGroupID
    {
        get{ return m_iGroupID ;}
        set{ m_iGroupID = value ;}
    }

    public string a_strSKU
    {
        get{ return m_strSKU ;}
        set{ m_strSKU = value ;}
    }

    public int a_iPriceValue
    {
        get{ return m_iPriceValue ;}
        set{ m_iPriceValue = value ;}
    }

    public string a_strTID
    {
        get{ return m_strTID ;}
        set{ m_strTID = value ;}
    }

    public string a_strTXID
    {
        get{ return m_strTXID ;}
        set{ m_strTXID = value ;}
    }

    public string a_strReceipt
    {
        get{ return m_strReceipt ;}
        set{ m_strReceipt = value ;}
    }

    public int a_iSetGroupID
    {
        get{ return m_iSetGroupID ;}
        set{ m_iSetGroupID = value ;}
    }

    public byte a_btSetID
    {
        get{ return m_btSetID ;}
        set{ m_btSetID = value ;}
    }

    public PurchaseType a_ePurchaseType
    {
        get{ return m_ePurchaseType ;}
        set{ m_ePurchaseType = value ;}
    }
    #endregion
    #region singleton member variable
    /// <summary>
    /// Backs a_inst; the instance itself is provided by TM_SingletonOBJ.
    /// </summary>
    static TM_SingletonOBJ<TM_IAPPurchaseMGR> m_vInstance = new TM_SingletonOBJ<TM_IAPPurchaseMGR>();

    #region member variable

    protected System.Collections.Generic.Dictionary<string,TM_RealPrice> m_dicSKUs = new Dictionary<string, TM_RealPrice>() ;

    private const string m_strGameDBKEY     = "Game DB" ;
    private const string m_strAccountIDKEY  = "Account ID" ;
    private const string m_strCharNoKEY     = "Char No" ;
    private const string m_strClassCodeKEY = "Class Code" ;
    private const string m_strShopIDKEY     = "Shop ID" ;
    private const string m_strGroupIDKEY     = "Group ID" ;
    private const string m_strSKUKEY = "SKU";
    private const string m_strPriceKEY = "Price";
    private const string m_strTIDKEY = "TID";   // STORE의 경우 사용하지 않음
    private const string m_strTXIDKEY = "TXID";
    private const string m_strReceiptKEY = "Receipt";

    private const string m_strSetGroupIDKEY = "Set Group ID" ;
    private const string m_strSetIDKEY      = "SetID";

    private const string m_strPurchaseTypeKEY = "PurchaseType" ;

    private string m_strGameDB = string.Empty;
    private string m_strAccountID = string.Empty;
    private long m_lAccountNo = 0;
    private long m_lCharNo = 0;
    private int m_iClassCode = 0;
    private int m_iShopID = 0;
    private int m_iGroupID = 0;
    private string m_strSKU = string.Empty;
    private int m_iPriceValue = 0;
    private string m_strTID = string.Empty;
    private string m_strTXID = string.Empty;
    private string m_strReceipt = string.Empty;

    private int m_iSetGroupID = 0 ;
    public byte m_btSetID = 0;

    /// <summary>
    /// Read by PrevReceipt, PurchaseCallback, SaveLocalReceipt and OnProcessReceipt; set from
    /// outside through a_ePurchaseType, or from the file by LoadLocalReceipt.
    /// </summary>
    private PurchaseType m_ePurchaseType ;
    #endregion

    #region function

    public static TM_IAPPurchaseMGR a_inst
    {
        get{ return m_vInstance.a_inst;}
    }

    #endregion
    #endregion

}
