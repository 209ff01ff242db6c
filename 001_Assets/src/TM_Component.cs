/*
 * TM_CompBase adds nothing to TM_OBJBase. TM_Component declares empty virtual Unity message
 * methods so that subclasses can override them and call base where needed.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_CompBase : TM_OBJBase
{
}

/*******************************************************************************************************************
 * @brief           기본 객체
 *******************************************************************************************************************/
[AddComponentMenu("")]
public class TM_Component : TM_CompBase
{
	/////////////////////////////////////////////////////////////////////////////////////
	// Implementation
	/////////////////////////////////////////////////////////////////////////////////////
	protected virtual void Start()
	{
	}

	protected virtual void FixedUpdate()
	{
	}
	
	/// <summary>
	/// Because Update is declared, Unity calls it every frame on each subclass, even when the
	/// subclass leaves it empty.
	/// </summary>
	protected virtual void Update()
	{
	}
	
	protected virtual void LateUpdate()
	{
	}
}
