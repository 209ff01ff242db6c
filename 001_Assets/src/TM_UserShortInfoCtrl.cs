/*
 * Shows a compact summary of a character: ResetShortInfoCtrl makes the panel visible and then
 * writes the nickname, level, AP, DP and HP into five labels. The nickname comes from the
 * character control and every other value from the character DB.
 */
using UnityEngine;

// 유저 짧은 버전 정보 컨트롤
// 유저캐릭 정보 간단히 표시 
[AddComponentMenu("TMComponent/User ShortInfo Ctrl")]
public class TM_UserShortInfoCtrl : TM_SimpleComp 
{	
    /// <summary>
    /// Member order is the index into m_vShortStatValues, so reordering members moves values to
    /// different labels.
    /// </summary>
    public enum TM_ShortInfoLabelType
    {
        user_nickname,
        user_level,
        user_ap,
        user_dp,
        user_hp,
        count
    }

    // inspector
    [SerializeField]
    protected TM_GameObjCtrl m_vGameObjCtrl;
    [SerializeField]
    protected UILabel[] m_vShortStatValues = new UILabel[(int)TM_ShortInfoLabelType.count];

    // method
    public TM_UserShortInfoCtrl()
    { }

    public void Enable()
    {
        m_vGameObjCtrl.Enable();
    }

    public void Close()
    {
        m_vGameObjCtrl.Disable();
    }

    public void ResetShortInfoCtrl(TM_CharacterDB vUserDB, TM_CharacterCtrl vUserCtrl)
    {
        Enable();
        ResetValuse(vUserDB, vUserCtrl);
    }

    private void ResetValuse(TM_CharacterDB vUserDB, TM_CharacterCtrl vUserCtrl)
    {
        ResetFormatKEY(GetShortInforLabel(TM_ShortInfoLabelType.user_nickname), "text_key_ui_format_val", new object[] { vUserCtrl.a_strNickName });
        ResetFormatKEY(GetShortInforLabel(TM_ShortInfoLabelType.user_level), "text_key_ui_format_level", new object[] { vUserDB.a_iLevel});

        ResetWealth(GetShortInforLabel(TM_ShortInfoLabelType.user_ap), vUserDB.GetSTAT(TM_StatType.AP));
        ResetWealth(GetShortInforLabel(TM_ShortInfoLabelType.user_dp), vUserDB.GetSTAT(TM_StatType.DP));
        ResetWealth(GetShortInforLabel(TM_ShortInfoLabelType.user_hp), vUserDB.GetSTAT(TM_StatType.HP));
    }

    /// <summary>
    /// Returns null when the label array is missing or the type is past its end.
    /// </summary>
    private UILabel GetShortInforLabel( TM_ShortInfoLabelType eTYPE )
    {
        return (m_vShortStatValues != null && (int)eTYPE < m_vShortStatValues.Length) ? m_vShortStatValues[(int)eTYPE] : null;
    }
}
