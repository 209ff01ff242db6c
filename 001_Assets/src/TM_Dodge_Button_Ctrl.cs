/*
 * A joystick dodge button whose total cooldown is the constant dodge delay and whose current
 * cooldown is read from the unit's dodge time on every update.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Joystick Dodge Button Ctrl")]
public class TM_DodgeButtonCtrl : TM_JoyButtonCtrl
{
	protected override void Awake()
	{
		base.Awake();

		m_fTotalTIME = TM_Constant.a_fDodgeDelay;
		ResetEnableIMG(true);
	}

	public override void OnUPDATE(TM_UIBaseEx vHostUI, TM_UnitBase vUNIT)
    {
        if (vUNIT != null)
		{
			m_fCoolTIME = vUNIT.a_fDodgeTime;
		}

		base.OnUPDATE(vHostUI, vUNIT); 
    }
}
