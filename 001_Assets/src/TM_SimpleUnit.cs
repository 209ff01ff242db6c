using UnityEngine;

/// <summary>
/// Listed under this menu path; Awake disables it, so Update won't run until re-enabled.
/// </summary>
[AddComponentMenu("TMComponent/Unit/Simple Unit")]
// [Simple] 클래스
public class TM_SimpleUnit : TM_UnitBase
{
// UNITY METHOD ------------------------------------------------------------
    protected override void Awake()
    {
        // super
        base.Awake();

        // Disable SimpleUnit
        enabled = false;
    }
}
