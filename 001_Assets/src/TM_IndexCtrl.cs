/*
 * Holds an integer index that is serialized for the Inspector and can be read or written through
 * a_iIndex.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Index Ctrl")]
public class TM_IndexCtrl : TM_SimpleComp
{
    [SerializeField]
    protected int m_iIndex = 0;

    public int a_iIndex
    {
        get
        {
            return m_iIndex;
        }
        set
        { 
            m_iIndex = value;
        }
    }
}
