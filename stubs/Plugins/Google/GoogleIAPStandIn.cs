// Stand-in for the Java plug-in com.bramerex.travialib.GoogleIAP (Google Play billing; not its code).
// Nothing is bought: product requests answer no known product and purchases answer failed, unless a test
// sets another answer with SetPurchaseAnswer. Answers go as messages to the purchase manager's object.
using System;
using System.Text;
using UnityEngine;

public static class GoogleIAPStandIn
{
	public const string m_strJavaClassName = "com.bramerex.travialib.GoogleIAP";
	public const string m_strTargetOBJ = "TM_IAPPurchaseMGR";
	public const int REQUEST_PRODUCT = 0;
	public const int PURCHASE_ITEM = 1;
	public const int RESPONSE_OK = 0;

	public enum Answer { Failed, Canceled, Purchased }

	static Answer s_eAnswer = Answer.Failed;
	static string s_strCurrency = "";
	static string s_strPrice = "";
	static int s_iOrderNo;

	// For tests only: how the store answers from now on (Purchased: products are known at the given price
	// and purchases go through).
	public static void SetPurchaseAnswer(Answer eAnswer, string strCurrency = "", string strPrice = "")
	{
		s_eAnswer = eAnswer;
		s_strCurrency = strCurrency ?? "";
		s_strPrice = strPrice ?? "";
	}

	// ExecCMD(skus or sku, payload, public key, command)
	public static object Call(string strMethod, object[] vArgs)
	{
		if (strMethod != "ExecCMD" || vArgs == null || vArgs.Length < 4)
		{
			return null;
		}
		string strSKU = vArgs[0] as string ?? "";
		string strPayload = vArgs[1] as string ?? "";
		switch (Convert.ToInt32(vArgs[3]))
		{
			case REQUEST_PRODUCT:
			{
				// answer: "sku=title=currency=price;" for each product the store knows
				var vPrices = new StringBuilder();
				if (s_eAnswer == Answer.Purchased)
				{
					foreach (string strOne in strSKU.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						vPrices.Append(strOne).Append('=').Append(strOne).Append('=').Append(s_strCurrency).Append('=').Append(s_strPrice).Append(';');
					}
				}
				Send("ProductInfoCallback", vPrices.ToString());
				break;
			}
			case PURCHASE_ITEM:
				switch (s_eAnswer)
				{
					case Answer.Purchased: Send("PurchaseCallback", PurchaseResult(strSKU, strPayload)); break;
					case Answer.Canceled: Send("PurchaseCallbackCanceled", "canceled"); break;
					default: Send("PurchaseCallbackFailed", "billing unavailable"); break;
				}
				break;
		}
		return null;
	}

	static string PurchaseResult(string strSKU, string strPayload)
	{
		var vResult = SimpleJSON.JSON.Parse("{}");
		vResult["response"] = RESPONSE_OK.ToString();
		vResult["orderId"] = "LOCAL." + (++s_iOrderNo);
		vResult["productId"] = strSKU;
		vResult["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
		vResult["developerPayload"] = strPayload;
		vResult["purchaseToken"] = Guid.NewGuid().ToString("N");
		return vResult.ToString();
	}

	static void Send(string strMethod, string strArg)
	{
		PluginStandIns.Post(() =>
		{
			GameObject vOBJ = GameObject.Find(m_strTargetOBJ);
			if (vOBJ != null)
			{
				vOBJ.SendMessage(strMethod, strArg);
			}
		});
	}
}
