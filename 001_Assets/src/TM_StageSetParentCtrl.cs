/*
 * Moves this object under one of the current stage UI's objects during Awake, then deactivates it.
 * The serialized selector picks the root UI, the UI camera, the popup container or the stage root.
 * Outside a stage UI the object is left where it is.
 */
using UnityEngine;

/// <summary>
/// RU : 부모 바꾸기
/// └ 이레이즈 구간, 승리구간 루트 찾아서
/// ENG : Change Parent
/// └ Look for erase and victory section roots
/// JPN : 親を変える
/// </summary>
[AddComponentMenu("TMComponent/Stage Parent Set Ctrl")]
public class TM_StageSetParentCtrl : TM_SimpleComp
{
    protected enum PARENT_TYPE
    {
        None = 0,
        Root,
        Camera,
        Popup,
        Worldmap
    };

    [SerializeField] protected PARENT_TYPE m_eParentType;
    /// <summary>
    /// Passed to SetParent as worldPositionStays: true keeps the world position, rotation and
    /// scale; false keeps the local values under the new parent.
    /// </summary>
    [SerializeField] protected bool m_bWorldPositionStays;

    protected override void Awake()
    {
        base.Awake();
        TM_StageUI _vStageUI = TM_UIBase.a_vCurrentUI as TM_StageUI;
        // This returns before both the reparent and the deactivation, so the object stays active
        // in its original place.
        if (null == _vStageUI) return;

        // Kept for None, or when the chosen stage reference is unset, so the parent argument is
        // the object's own transform.
        Transform _vNewParent = this.transform;

        switch (m_eParentType)
        {
            case PARENT_TYPE.Root:
                if (_vStageUI.a_vRootUI) _vNewParent = _vStageUI.a_vRootUI.transform;
                break;
            case PARENT_TYPE.Camera:
                if (_vStageUI.a_vUICamera) _vNewParent = _vStageUI.a_vUICamera.transform;
                break;
            case PARENT_TYPE.Popup:
                if (_vStageUI.a_vPopupUIs) _vNewParent = _vStageUI.a_vPopupUIs.transform;
                break;
            case PARENT_TYPE.Worldmap:
                if (_vStageUI.a_vSTAGERoot) _vNewParent = _vStageUI.a_vSTAGERoot.transform;
                break;
        }

        Transform _vTransform = GetComponent<Transform>();
        if (_vTransform)
        {
            _vTransform.SetParent(_vNewParent, m_bWorldPositionStays);
            // After every reparent the object is left inactive.
            _vTransform.gameObject.SetActive(false);
        }
    }
}
