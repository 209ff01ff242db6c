/*
 * Moves a marker object toward a point above its host unit every LateUpdate and turns its
 * registered transforms to face a camera. TM_BillboardITEM pairs each such transform with a flag
 * that keeps only its yaw. The host and camera are set through properties, and ResetPosition snaps
 * straight to the target point.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 빌보드 Transform 구조체
/// </summary>
public class TM_BillboardITEM
{
	/// <summary>
	/// Transform that faces the camera each frame.
	/// </summary>
	public Transform						m_vTrans;
	public bool								m_useEulerTrans;

	/// <summary>
	/// When use is true, the transform keeps only its Y rotation, turned by 180 degrees after
	/// LookAt.
	/// </summary>
	public TM_BillboardITEM( Transform vTrans, bool use )
	{
		this.m_vTrans			= vTrans;
		this.m_useEulerTrans	= use;
	}
}

/// <summary>
/// 빌보드 컨트롤러
/// </summary>
[AddComponentMenu("TMComponent/Billboard Ctrl")]
public class TM_BillboardCtrl : TM_Component
{
	#region .. constructor ..
	#endregion

	#region .. variable ..
	/// <summary>
	/// Unit to follow; when null, CalcPOS returns the current position, so the object stays where
	/// it is.
	/// </summary>
	protected TM_UnitBase					m_vHostUnit;			// 마운트 객체
	protected Transform						m_vCamera;				// 빌보드 Y축 기준되는 카메라

	[SerializeField]
	protected float							m_fFollowSpeed;			// 위치 갱신 속도
	/// <summary>
	/// Transforms turned by UpdateDirection, filled through EntryTranform and emptied by
	/// CleanupBundle.
	/// </summary>
	protected List<TM_BillboardITEM>		m_vTransformBundle = new List<TM_BillboardITEM>();
	[SerializeField]
	protected List<Transform>				m_vTransform1 = new List<Transform>();
	[SerializeField]
	protected List<Transform>				m_vTransform2 = new List<Transform>();

	/// <summary>
	/// Distance above the unit's height, along the camera's up direction when a camera is set.
	/// </summary>
	[SerializeField]
	protected float							m_fDockingPOS = 1.0f;
	#endregion

	#region .. function ..
	/// <summary>
	/// Runs after the frame's Update calls, so it follows the host's position for that frame.
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();

		this.UpdatePosition();
		this.UpdateDirection();
	}

	/// <summary>
	/// 위치 갱신
	/// </summary>
	protected virtual void UpdatePosition()
	{
		Vector3 vDir = this.CalcPOS(this.m_vHostUnit) - this.transform.position;
		if ( Vector3.zero == vDir )
			return;

		// Moves at most m_fFollowSpeed units per second. Example: speed 5, delta 0.02 and distance
		// 0.5 give a fraction of 0.2, which moves 0.1; the clamp to 1 stops it overshooting when
		// it is close.
		float fDeltaPos = (Time.deltaTime*this.m_fFollowSpeed) / vDir.magnitude;
		if ( 1 < fDeltaPos )
			fDeltaPos = 1;

		this.transform.position += fDeltaPos * vDir;
	}

	/// <summary>
	/// 빌보드 타입에 맞춰 방향 갱신
	/// </summary>
	protected virtual void UpdateDirection()
	{
		if( null == this.m_vCamera )
			return;

		foreach (TM_BillboardITEM vTransformItem in this.m_vTransformBundle )
		{
			// Aims each transform at the camera, using the camera's up direction to keep it
			// upright.
			vTransformItem.m_vTrans.LookAt( m_vCamera, this.m_vCamera.up );
			if (vTransformItem.m_useEulerTrans)
			{
				// Sets X and Z to zero and subtracts 180 from Y, so the transform stays upright
				// and faces the camera along its yaw.
				vTransformItem.m_vTrans.localEulerAngles = new Vector3(0, vTransformItem.m_vTrans.localEulerAngles.y - 180 );
			}
		}
	}

	/// <summary>
	/// 빌보드 변환 번들 초기화
	/// </summary>
	protected void CleanupBundle()
	{
		this.m_vTransformBundle.Clear();
	}

	/// <summary>
	/// 빌보드 변환 값 추가
	/// </summary>
	protected virtual void EntryTranform( Transform vTrans, bool useEulerTrans = false)
	{
		this.m_vTransformBundle.Add( new TM_BillboardITEM( vTrans, useEulerTrans));
	}

	/// <summary>
	/// 캐릭터 머리 위치 찾기
	/// </summary>
	protected virtual Vector3 CalcPOS( TM_UnitBase vHost )
	{
		// Target point: host position, plus the host's height, plus m_fDockingPOS along the
		// camera's up or world up.
		return ( null == vHost) ? this.transform.position : vHost.transform.position + (vHost.a_fHeight*Vector3.up) 
					 + ( (null == this.m_vCamera) ? m_fDockingPOS * Vector3.up	: m_fDockingPOS * m_vCamera.up );
	}

	/// <summary>
	/// UGUI 컨트롤 위치 즉시 갱신
	/// </summary>
	public virtual void ResetPosition( TM_UnitBase vHost)
	{
		// Puts the object at the target point at once, without the smoothing in UpdatePosition.
		if( null == vHost)
			return;

		this.transform.position = this.CalcPOS( vHost );
	}
	#endregion

	#region .. function ..
	public TM_UnitBase a_vHostUnit
	{
		set { this.m_vHostUnit = value; }
		get { return this.m_vHostUnit; }
	}

	public Transform a_vCamera
	{
		set { this.m_vCamera = value; }
		get { return this.m_vCamera; }
	}
	#endregion
}
