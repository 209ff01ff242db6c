/*
 * Holds inspector flags for pausing in network and single play; each pause property is true only
 * when both its pause flag and matching use flag are set, and GetPauseID defaults to the instance
 * ID.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Pause Ctrl")]
public class TM_PauseCtrl : TM_SimpleComp
{
	[SerializeField]
	protected bool m_bPauseOnNetwork;
	[SerializeField]
	protected bool m_bPauseOnSingle;

	[SerializeField]
	protected bool m_bUseOnNetwork = true;
	[SerializeField]
	protected bool m_bUseOnSingle = true;

	public bool a_bPauseOnNetwork { get { return ((m_bPauseOnNetwork && m_bUseOnNetwork) ? true : false); } }
	public bool a_bPauseOnSingle { get { return ((m_bPauseOnSingle && m_bUseOnSingle) ? true : false); } }

	public bool a_bUseOnNetwork { get { return m_bUseOnNetwork; } }
	public bool a_bUseOnSingle { get { return m_bUseOnSingle; } }

	public virtual int GetPauseID()
	{
		return GetInstanceID();
	}
}
