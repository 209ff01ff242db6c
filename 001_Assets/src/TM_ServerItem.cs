/*
 * Data for one server-list entry, filled from a SimpleJSON node by FromJSON and then read through
 * getters. Missing numeric keys fall back to 0 through TM_JSONCtrl. The New and HasNick flags are
 * stored as bytes, where only 1 means true. FromJSON is virtual, so subclasses can read more
 * fields.
 */
using UnityEngine;
using SimpleJSON;

public class TM_ServerItem
{
	protected string m_strConditionColor;
	protected string m_strConditionKey;
	protected string m_strNameKey;
	protected string m_strURL;

	protected int m_iMagnification;
	protected int m_iStatusCode;
	protected int m_iRate;
	protected int m_iID;

	protected bool m_bHasNick;
	protected bool m_bNew;

	protected byte m_btType;

	#region JSON KEY
	/// <summary>
	/// These strings must match the field names in the JSON exactly, including case.
	/// </summary>
	const string m_strIDKEY				= "ID";
	const string m_strTypeKEY			= "Type";
	const string m_strNameKEY			= "Name";
	const string m_strURLKEY			= "URL";
	const string m_strNewKEY			= "New";
	const string m_strHasNickKEY		= "HasNick";
	const string m_strConditionKEY		= "Condition";
	const string m_strConditionColorKEY = "ConditionColor";
	const string m_strStatusCodeKEY		= "StatusCode";
	const string m_strMagnificationKEY	= "Magnification";
	const string m_strRateKEY			= "Rate";
	#endregion

	#region FUNC
	/// <summary>
	/// Every field is overwritten, so calling this again on a reused instance replaces the previous
	/// entry completely.
	/// </summary>
	public virtual void FromJSON( JSONNode vDATA )
	{
		m_iID				= TM_JSONCtrl.GetINT ( vDATA, m_strIDKEY,				0 );
		m_btType			= TM_JSONCtrl.GetBYTE( vDATA, m_strTypeKEY,				0 );
		m_strNameKey		= TM_JSONCtrl.Get    ( vDATA, m_strNameKEY );
		m_strURL			= TM_JSONCtrl.Get    ( vDATA, m_strURLKEY );
		// Any byte other than 1, such as 2, reads as false.
		m_bNew				= ( TM_JSONCtrl.GetBYTE( vDATA, m_strNewKEY, 0)		== 1 ) ? true : false;
		m_bHasNick			= ( TM_JSONCtrl.GetBYTE( vDATA, m_strHasNickKEY, 0)	== 1 ) ? true : false;
		m_strConditionKey	= TM_JSONCtrl.Get    ( vDATA, m_strConditionKEY );
		// The string is later parsed as a 24-bit colour by TM_ServerItemCtrl.ResetITEM.
		m_strConditionColor = TM_JSONCtrl.Get    ( vDATA, m_strConditionColorKEY );
		m_iStatusCode		= TM_JSONCtrl.GetINT ( vDATA, m_strStatusCodeKEY,		0 );
		m_iMagnification	= TM_JSONCtrl.GetINT ( vDATA, m_strMagnificationKEY,	0 );
		// Rate and Magnification stay 0 when absent.
		m_iRate				= TM_JSONCtrl.GetINT ( vDATA, m_strRateKEY,				0 );
	}
	#endregion

	#region GET
	public string a_strConditionColor{ get{ return m_strConditionColor; } }
	public string a_strConditionKey{ get{ return m_strConditionKey; } }
	public string a_strNameKey{ get{ return m_strNameKey; } }
	public string a_strURL{ get{ return m_strURL; } }
	public int a_iMagnification{ get{ return m_iMagnification; } }
	public int a_iStatusCode{ get{ return m_iStatusCode; } }
	public int a_iRate{ get{ return m_iRate; } }
	public int a_iID{ get{ return m_iID; } }
	public bool a_bHasNick{ get{ return m_bHasNick; } }
	public bool a_bNew{ get{ return m_bNew; } }
	public byte a_btType{ get{ return m_btType; } }
	#endregion
}
