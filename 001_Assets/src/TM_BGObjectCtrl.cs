using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("TMComponent/BG Object Ctrl")]
public class TM_BGObjectCtrl : TM_SimpleComp
{
    /// <summary>
    /// Field 입니다.
    /// </summary>
    protected static Dictionary<int, TM_BGObjectCtrl> m_dicCTRLs = new Dictionary<int, TM_BGObjectCtrl>();
    /// <summary>
    /// 스테이지 종료시에 오브젝트 활성 / 비활성 체크용
    /// </summary>
    [SerializeField]
    protected bool m_bHideOnFinish = true;

    /// <summary>
    /// (Awake) 초기화 합니다.
    /// </summary>
    protected override void Awake()
    {
        int a_iID = GetInstanceID();

        // Replacing an existing key keeps one entry per instance if Awake runs again.
        if (m_dicCTRLs.ContainsKey(a_iID))
        {
            m_dicCTRLs[a_iID] = this;
        }
        else
        {
            m_dicCTRLs.Add(a_iID, this);
        }

        base.Awake();
    }
    /// <summary>
    /// <note>
    /// 오브젝트가 파괴될 때 호출됩니다.
    /// </note>
    /// </summary>
    protected override void OnDestroy()
    {
        int a_iID = GetInstanceID();

        if (m_dicCTRLs.ContainsKey(a_iID))
        {
            m_dicCTRLs.Remove(a_iID);
        }

        base.OnDestroy();
    }
    /// <summary>
    /// <note>
    /// (OnFinishScene) 호출 합니다.
    /// </note>
    /// </summary>
    public static void OnFinishScene()
    {
        // Covers every registered control, including inactive ones, because only OnDestroy removes
        // entries.
        foreach (var ctrl in m_dicCTRLs.Values)
        {
            // Unity's overloaded null check skips objects already destroyed.
            if (ctrl != null)
            {
                // With the hide flag true the object is deactivated; with it false it is
                // activated, even if it was hidden earlier.
                ctrl.gameObject.SetActive(ctrl.m_bHideOnFinish ? false : true);
            }
        }
    }
}
