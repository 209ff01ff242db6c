using UnityEngine;

//! \brief 업데이트 루프가 없는 기본 컴포넌트 (버튼, 팝업, 목록 항목 등)
//! \see TM_Component : Start/Update/LateUpdate/FixedUpdate 가 필요한 컴포넌트
[AddComponentMenu("")]
public class TM_SimpleComp : TM_CompBase
{
}
