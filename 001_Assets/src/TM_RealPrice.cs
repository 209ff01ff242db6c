/*
 * Mutable pair of currency and price strings. Both start empty, and the class keeps the price as
 * text without parsing it.
 */
using UnityEngine;

public class TM_RealPrice
{
	protected string m_strCurrency = string.Empty;
	protected string m_strRealPrice = string.Empty;

	public TM_RealPrice()
	{
	}

	public string	a_strCurrency				{ get{ return m_strCurrency;				}
												set{ m_strCurrency = value;					} }
	public string	a_strRealPrice				{ get{ return m_strRealPrice;				}
												set{ m_strRealPrice = value;				} }
}
