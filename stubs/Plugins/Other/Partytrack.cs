// Stand-in for the Partytrack SDK (ad and payment tracking; not its code): it reports nothing to any server
// and only writes what it is told to the log.
using UnityEngine;

public static class Partytrack
{
	static bool s_bStarted;

	public static void start(int iAppID, string strAppKey)
	{
		s_bStarted = true;
		Debug.Log("Partytrack: start " + iAppID);
	}

	public static void sendPayment(string strItemName, int iQuantity, string strCurrency, double dPrice)
	{
		if (!s_bStarted)
		{
			return;
		}
		Debug.Log("Partytrack: payment " + strItemName + " x" + iQuantity + " " + dPrice + " " + strCurrency);
	}
}
