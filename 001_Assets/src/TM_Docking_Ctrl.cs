/*
 * Exposes an inspector-set docking point number that is read-only at runtime.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Docking Ctrl")]
public class TM_DockingCtrl : TM_SimpleComp
{
	[SerializeField] protected int m_iDockingPoint;

	public int a_iDockingPoint{ get{ return m_iDockingPoint; } }
}
