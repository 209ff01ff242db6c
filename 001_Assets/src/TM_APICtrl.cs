// Web API client of the game: TM_APICtrl.Exec / ExecAPI(TM_API, EventDelegate, params object[]).
//
// Wire format
//   Request : HTTP POST to the address set by SetURL (before that: setting TM_API_URL, default http://127.0.0.1:18080/api),
//             Content-Type application/x-www-form-urlencoded, fields:
//               api = the TM_API member name (e.g. "tm_login")
//               v1, v2, ... vN = the call's parameters in order, as text: bool -> 1/0, enum -> its number,
//                                numbers in invariant culture, null -> "", JSONNode -> its JSON text, string as is.
//             A value that the caller itself passed through WWW.EscapeURL (nick and guild names, mail texts, receipts,
//             the JSON arrays of tm_save_resource/char/item/stage/skill, tm_item_sell, tm_mission_update,
//             tm_stage_result_item, ...) arrives in that escaped form after the form decoding; such an array holds
//             one object per row whose keys v2, v3, ... are that row's positional parameters.
//   Answer  : HTTP 200, body JSON {"result":0, "table0":[{...}], "table1":[...], ...} (result 0 = the call ran;
//             tableN = the rows of the N-th result set; most calls put {"Result":code} as table0[0]).
//             Every value in the rows (and "result") is the Base64 of its text: TM_JSONCtrl.Get/GetINT/... decode it.
//             The batched save calls answer {"result":0, "DATA":[{"result":0,"table0":[{"Result":0}]}, ...]}.
//   Callback: the EventDelegate's parameters 0..2 get (JSONNode answer, bool error, string error text);
//             a transport error (www.error) or an answer that is no JSON gives (null, true, text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using UnityEngine;

using SimpleJSON;

public class TM_APICtrl : TM_OBJBase
{
	private static TM_SingletonOBJ<TM_APICtrl>	m_vInstance	= new TM_SingletonOBJ<TM_APICtrl>();

	/// <summary>
	/// Read once, when the class initializes. SetURL replaces it afterwards.
	/// </summary>
	private static string	m_strURL	= Environment.GetEnvironmentVariable("TM_API_URL") ?? "http://127.0.0.1:18080/api";

	public static void SetURL(string strURL)
	{
		m_strURL	= strURL;
	}

	// fire and forget: runs the call on the web API host object
	public static void Exec(TM_API eAPI, EventDelegate onFinish, params object[] vPARAMs)
	{
		// The coroutine runs on the singleton object. The result reaches the caller only through
		// onFinish.
		m_vInstance.a_inst.StartCoroutine(ExecAPI(eAPI, onFinish, vPARAMs));
	}

	public static IEnumerator ExecAPI(TM_API eAPI, EventDelegate onFinish, params object[] vPARAMs)
	{
		StringBuilder vBODY = new StringBuilder("api=" + eAPI.ToString());
		// Parameters are numbered from v1. A null array sends only the "api" field.
		for (int i = 0; vPARAMs != null && i < vPARAMs.Length; ++i)
			vBODY.Append("&v" + (i + 1) + "=" + WWW.EscapeURL(ToText(vPARAMs[i])));

		Dictionary<string, string> vHeader = new Dictionary<string, string>();
		vHeader["Content-Type"] = "application/x-www-form-urlencoded";

		TM_WWW vWWW = new TM_WWW(m_strURL, Encoding.UTF8.GetBytes(vBODY.ToString()), vHeader);
		yield return vWWW.WaitForWWW();

		JSONNode	vRESULT		= null;
		bool		bERROR		= vWWW.a_bERROR;
		string		strERROR	= vWWW.a_strError;
		if (bERROR == false)
		{
			// A parse exception's message becomes the error text. A null parse result is also
			// treated as an error.
			try { vRESULT = JSON.Parse(vWWW.a_strData); }
			catch (Exception e) { strERROR = e.Message; }
			if (vRESULT == null)
			{
				bERROR = true;
				if (string.IsNullOrEmpty(strERROR))	strERROR = "invalid answer: " + vWWW.a_strData;
			}
		}
		// Disposed before the callback runs, so the callback sees only the parsed values.
		vWWW.Dispose();

		if (onFinish == null)
			yield break;

		object[] vVALUEs = new object[] { vRESULT, bERROR, strERROR };
		EventDelegate.Parameter[] vArgs = onFinish.parameters;
		// Fills only as many slots as the delegate declares, up to three. A delegate with two
		// parameters never receives the error text.
		for (int i = 0; vArgs != null && i < vArgs.Length && i < vVALUEs.Length; ++i)
			vArgs[i] = new EventDelegate.Parameter(vVALUEs[i]);
		onFinish.Execute();
	}

	private static string ToText(object vValue)
	{
		if (vValue == null)			return "";
		if (vValue is bool)			return (bool)vValue ? "1" : "0";
		// Goes through Int64, so enums of any underlying integer type send their number.
		if (vValue is Enum)			return Convert.ToInt64(vValue).ToString(CultureInfo.InvariantCulture);
		// Invariant culture keeps the decimal point fixed: 1.5 is sent as "1.5", never "1,5".
		if (vValue is IFormattable)	return ((IFormattable)vValue).ToString(null, CultureInfo.InvariantCulture);
		return vValue.ToString();
	}
}
