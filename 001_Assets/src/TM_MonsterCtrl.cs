/*
 * A monster unit that can always dash; dashing sets its move state to RunChasePress.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Unit/Monster Ctrl")]
public class TM_MonsterCtrl : TM_MoveableUnit
{
	#region Overriding
	protected override void	Dash()
	{
		SetMoveState( (int)TM_MoveState.RunChasePress );
	}

	public override	bool	CanDash(Vector3 vPOS)
	{
		return	true;
	}
	#endregion // Overriding
}
