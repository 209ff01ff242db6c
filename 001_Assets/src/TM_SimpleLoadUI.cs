/*
 * Runs the base wake-up setup, then shows a wait popup loaded from the given prefab path.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_SimpleLoadUI : TM_UIBase
{
    public TM_SimpleLoadUI()
    {

    }
		

   protected override void Awake()
    {
        base.Awake();
       BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");
    }

    // Update is called once per frame
    protected override void Update()
    {
	
    }
}
