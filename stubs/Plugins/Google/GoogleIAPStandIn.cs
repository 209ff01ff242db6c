// Stand-in for the Java plug-in com.bramerex.travialib.GoogleIAP (Google Play billing; not its code).
// Nothing is bought: product requests answer the asked products that the store's catalogue prices (the start sets
// it from the game's shop rows) and purchases answer failed, unless a test has set them paid (an order the game's
// server has no receipt of). Answers go as messages to the purchase manager's object.
using System;

public static class GoogleIAPStandIn
{
	public const string m_strJavaClassName = "com.bramerex.travialib.GoogleIAP";
	public const string m_strTargetOBJ = "TM_IAPPurchaseMGR";
	public const int REQUEST_PRODUCT = 0;
	public const int PURCHASE_ITEM = 1;

	// the store's catalogue: a product's price in KRW, or null for a product the store does not sell
	public static Func<string, string> m_fnPrice = strSKU => null;
	// purchases answered paid: set by a test only
	public static bool m_bPaid = false;

	// ExecCMD(skus or sku, payload, public key, command)
	public static object Call(string strMethod, object[] vArgs)
	{
		if (strMethod != "ExecCMD" || vArgs == null || vArgs.Length < 4)
		{
			return null;
		}
		switch (Convert.ToInt32(vArgs[3]))
		{
			// answer: "sku=title=currency=price;" for each asked product the store knows
			case REQUEST_PRODUCT: PluginStandIns.Send(m_strTargetOBJ, "ProductInfoCallback", Products(Convert.ToString(vArgs[0]))); break;
			case PURCHASE_ITEM:
				if (m_bPaid) PluginStandIns.Send(m_strTargetOBJ, "PurchaseCallback", "{\"response\":\"0\",\"productId\":\"" + vArgs[0] + "\",\"orderId\":\"order-" + vArgs[0] + "\",\"purchaseToken\":\"token-" + vArgs[0] + "\"}");
				else PluginStandIns.Send(m_strTargetOBJ, "PurchaseCallbackFailed", "billing unavailable");
				break;
		}
		return null;
	}

	static string Products(string strSKUs)
	{
		string strAnswer = string.Empty;
		foreach (string strSKU in strSKUs.Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			string strPrice = m_fnPrice(strSKU);
			if (strPrice != null) strAnswer += strSKU + "=" + strSKU + "=KRW=" + strPrice + ";";
		}
		return strAnswer;
	}
}
