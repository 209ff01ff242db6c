/*
 * Points a UIPlayTween on this object at one of the current stage UI's objects during Awake. The
 * serialized selector picks the root UI, the UI camera, the popup container or the stage root. If
 * the current UI is not a stage UI, nothing is changed.
 */
using UnityEngine;

/// <summary>
/// RU : 루트 바꾸기
/// └ 이레이즈 구간, 승리구간 루트 찾아서
/// ENG : Change Root
/// └ Look for erase and victory section roots
/// JPN : ルートを変える
/// </summary>
[AddComponentMenu("TMComponent/Stage Reset Target Ctrl")]
public class TM_StageResetTargetCtrl : TM_SimpleComp
{
    protected enum TARGET_TYPE
    {
        None = 0,
        Root,
        Camera,
        Popup,
        Worldmap
    };

    [SerializeField] protected TARGET_TYPE m_eTargetType;

    protected override void Awake()
    {
        base.Awake();
        TM_StageUI _vStageUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
        // Returning here also leaves the tween's existing target untouched.
        if (null == _vStageUI) return;

        // This default is kept for None, and also when the chosen stage reference is unset, so the
        // tween then targets this object itself.
        GameObject _vNewTweenTarget = this.gameObject;

        switch (m_eTargetType)
        {
            case TARGET_TYPE.Root:
                if (_vStageUI.a_vRootUI) _vNewTweenTarget = _vStageUI.a_vRootUI.gameObject;
                break;
            case TARGET_TYPE.Camera:
                if (_vStageUI.a_vUICamera) _vNewTweenTarget = _vStageUI.a_vUICamera.gameObject;
                break;
            case TARGET_TYPE.Popup:
                if (_vStageUI.a_vPopupUIs) _vNewTweenTarget = _vStageUI.a_vPopupUIs.gameObject;
                break;
            case TARGET_TYPE.Worldmap:
                if (_vStageUI.a_vSTAGERoot) _vNewTweenTarget = _vStageUI.a_vSTAGERoot.gameObject;
                break;
        }

        UIPlayTween _vTween = GetComponent<UIPlayTween>();
        // If there is no UIPlayTween on the same object, the chosen target is simply dropped.
        if (_vTween)
            _vTween.tweenTarget = _vNewTweenTarget;
    }
}
