/*
 * Reads one resource type and integer amount from a JSON node. A null node leaves the type at its
 * count member and the value at 0, and a missing key falls back to 0.
 */
using UnityEngine;
using SimpleJSON;

public class TM_RandomResourceItem
{
	protected TM_ResourceType m_eType = TM_ResourceType.count;
	protected int m_iValue = 0;
	private const string m_strTypeKEY = "Type";
	private const string m_strValueKEY = "Value";
	
	public TM_RandomResourceItem()
	{
	}

	public virtual void FromJSON(JSONNode vDATA)
	{
		if( vDATA == null )
		{
			return;
		}

		m_eType = (TM_ResourceType)TM_JSONCtrl.GetINT(vDATA, m_strTypeKEY, 0);
		m_iValue = TM_JSONCtrl.GetINT(vDATA, m_strValueKEY, 0);
	}

	public TM_ResourceType			a_eType										{ get{ return m_eType;						} }
	public int						a_iValue									{ get{ return m_iValue;						} }
}
