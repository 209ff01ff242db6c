using UnityEngine;

//! \brief 매 프레임 갱신하는 전역 매니저의 기본 (TM_SingletonOBJ<T> 로 생성)
//! \see TM_SimpleMGR : 갱신이 없는 매니저
[AddComponentMenu("")]
public class TM_Manager : TM_MGRBase
{
	/// <summary>
	/// Empty so that subclasses can override these and call base without side effects.
	/// </summary>
	protected virtual void Update()
	{
	}

	protected virtual void LateUpdate()
	{
	}
}
