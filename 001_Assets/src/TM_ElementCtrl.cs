/*
 * Maps an element type to its effect object by enum index, returning null when the array is
 * missing or too short.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Element Ctrl")]
public class TM_ElementCtrl : TM_SimpleComp
{
	[SerializeField]
	protected GameObject[] m_vElementFXs;

	public virtual GameObject GetElementFX(TM_ElementType eType)
	{
		return (this.m_vElementFXs == null || (int)eType >= this.m_vElementFXs.Length) ? null : this.m_vElementFXs[(int)eType];
	}
}
