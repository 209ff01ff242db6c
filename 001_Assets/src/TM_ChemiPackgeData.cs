/*
 * Plain data holder for a group ID, a shop ID and a byte set ID, each behind a get/set property
 * with no checks.
 */
using UnityEngine;

public class TM_ChemiPackgeData
{
	private int m_iGroupID;
	public int a_iGroupID { get { return m_iGroupID; } set { m_iGroupID = value; } }

	private int m_iShopID;
	public int a_iShopID{ get { return m_iShopID; } set{ m_iShopID = value; } }

	private byte m_btSetID;
	public byte a_btSetID { get { return m_btSetID; } set { m_btSetID = value; } }



}
