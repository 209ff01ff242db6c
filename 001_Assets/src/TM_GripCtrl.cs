/*
 * Holds a serialized grip setting and an integer value, and exposes both read-only.
 */
using UnityEngine;

/*
 * @class TM_GripCtrl
 * @brief Grip 스크립트
 */
[AddComponentMenu("TMComponent/Grip Ctrl")]
public class TM_GripCtrl : TM_SimpleComp
{
    public TM_Grip  a_vGrip
    {
        get { return m_vGrip; }
    }
    public int a_iGrab
    {
        get { return m_iGrab; }
    }
    [SerializeField] protected TM_Grip              m_vGrip     = new TM_Grip();
    [SerializeField] protected int                  m_iGrab     = 0;
}
