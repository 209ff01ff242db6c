// Stand-in for the Java plug-in com.bramerex.travialib.GoogleIAP (Google Play billing; not its code).
// Nothing is bought: product requests answer no known product and purchases answer failed. Answers go as
// messages to the purchase manager's object.
using System;

public static class GoogleIAPStandIn
{
	public const string m_strJavaClassName = "com.bramerex.travialib.GoogleIAP";
	public const string m_strTargetOBJ = "TM_IAPPurchaseMGR";
	public const int REQUEST_PRODUCT = 0;
	public const int PURCHASE_ITEM = 1;

	// ExecCMD(skus or sku, payload, public key, command)
	public static object Call(string strMethod, object[] vArgs)
	{
		if (strMethod != "ExecCMD" || vArgs == null || vArgs.Length < 4)
		{
			return null;
		}
		switch (Convert.ToInt32(vArgs[3]))
		{
			// answer: "sku=title=currency=price;" for each product the store knows (none)
			case REQUEST_PRODUCT: PluginStandIns.Send(m_strTargetOBJ, "ProductInfoCallback", ""); break;
			case PURCHASE_ITEM: PluginStandIns.Send(m_strTargetOBJ, "PurchaseCallbackFailed", "billing unavailable"); break;
		}
		return null;
	}
}
