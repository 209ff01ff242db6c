/*
 * Keeps in a static field whichever TM_ListnerCtrl was enabled most recently. Disabling or
 * destroying that instance clears the field; disabling any other instance leaves it unchanged.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Audio Ctrl")]
public class TM_ListnerCtrl : MonoBehaviour 
{
	protected static TM_ListnerCtrl m_vActiveListner = null;

	void OnDestroy()
	{
		OnDisable();
	}

	void OnEnable()
	{
		m_vActiveListner = this;
	}

	void OnDisable()
	{
		if( m_vActiveListner == this )
			m_vActiveListner = null;
	}

	public static TM_ListnerCtrl a_vActiveListner
	{
		get{ return m_vActiveListner; }
	}
}
