// Stand-in for the Java plug-in com.bramerex.travialib.GoogleIAP (Google Play billing; not its code).
// Nothing is bought: product requests answer the store's products among the asked SKUs (the store's own list, the
// shop's cash rows), and purchases answer failed. Answers go as messages to the purchase manager's object.
using System;
using System.Collections.Generic;
using System.Linq;

public static class GoogleIAPStandIn
{
	public const string m_strJavaClassName = "com.bramerex.travialib.GoogleIAP";
	public const string m_strTargetOBJ = "TM_IAPPurchaseMGR";
	public const int REQUEST_PRODUCT = 0;
	public const int PURCHASE_ITEM = 1;

	// the store's products: SKU, title, currency, price
	static readonly Dictionary<string, string> m_dicProducts = new Dictionary<string, string>
	{
		{ "tm_odin_50", "50 Odin=KRW=550" },
		{ "tm_package_odin_100", "Odin Package=KRW=1100" },
		{ "tm_chemi_package_1", "Set Package=KRW=330" },
	};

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
			case REQUEST_PRODUCT:
				string strAnswer = string.Concat(Convert.ToString(vArgs[0]).Split(',').Where(m_dicProducts.ContainsKey).Select(s => s + "=" + m_dicProducts[s] + ";"));
				PluginStandIns.Send(m_strTargetOBJ, "ProductInfoCallback", strAnswer);
				break;
			case PURCHASE_ITEM: PluginStandIns.Send(m_strTargetOBJ, "PurchaseCallbackFailed", "billing unavailable"); break;
		}
		return null;
	}
}
