/*
 * Serializable holder for a gold amount and a collect-fee flag, each exposed through a plain
 * read/write property.
 */
using UnityEngine;

[System.Serializable]
public class TM_SendGoldOption
{
	protected int m_iSendGoldQuantity;

	protected bool m_IsCollectFee;

	#region GET
	public int a_iSendGoldQuantity{ get{ return m_iSendGoldQuantity; } set{ m_iSendGoldQuantity = value;} }

	public bool a_IsCollectFee{ get{ return m_IsCollectFee; } set{ m_IsCollectFee = value; } }
	#endregion
}
