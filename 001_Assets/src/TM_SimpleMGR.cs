/*
 * Manager base whose Awake runs the parent setup and then disables the component, stopping its
 * per-frame Unity callbacks.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_SimpleMGR : TM_MGRBase
{
	public TM_SimpleMGR()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		enabled = false;
	}
}
