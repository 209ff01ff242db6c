/*
 * Holds a serialized auto-play type on a button so other code can read or set which auto-play mode
 * it stands for.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_AutoPlayButtonType : TM_SimpleComp 
{

#region PROTECTED_MEMBER

    [SerializeField]
    protected   TM_AutoPlayType     m_vType;

#endregion // PROTECTED_MEMBER



#region ACCESSOR

    public TM_AutoPlayType a_Type { get { return m_vType; } set { m_vType = value; } }

#endregion // ACCESSOR
} // end class TM_AutoPlayButtonType
