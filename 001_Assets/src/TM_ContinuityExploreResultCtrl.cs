/*
 * Displays the result of a continuity explore reward held on the account manager. It reveals the
 * bottom button, places one label for each grade whose count is above zero, and formats the EXP
 * and gold totals. ShowContentsLabel does nothing while the shared reward is null, and
 * ResetResultData sets that reward to null, so the labels can only be filled between the reward
 * being set elsewhere and ResetResultData being called.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Continuity Explore Result Ctrl")]
public class TM_ContinuityExploreResultCtrl : TM_SimpleComp
{
  [SerializeField] protected UILabel[] m_vResultGradeLabel;   // 등급 텍스트
  [SerializeField] protected Transform[] m_vResultGradeTransform;   // 등급 텍스트 위치
  [SerializeField] protected UILabel m_vResultExpLabel;       // 결과 EXP 텍스트
  [SerializeField] protected UILabel m_vResultGoldLabel;      // 결과 Gold 텍스트

  [SerializeField]
  protected GameObject m_vBottomButton;                       // 하단 버튼

  protected string[] m_strGradeFormat =
  {
    "text_key_ui_grade_color_00",
    "text_key_ui_grade_color_01",
    "text_key_ui_grade_color_02",
    "text_key_ui_grade_color_03",
    "text_key_ui_grade_color_04",
    "text_key_ui_grade_color_05",
    "text_key_ui_grade_color_06",
    "text_key_ui_grade_color_07"
  };  // 등급 문자열 포맷

  public void ShowContentsLabel()  //등급, 경험치, 골드의 수치를 표기한다.
  {
    // With no reward this returns before the button is activated, so a call made after
    // ResetResultData leaves the view unchanged.
    if (TM_AccountMGR.a_inst.a_vContinuityReward == null) {    
      return;    
    }
    m_vBottomButton.SetActive(true);

    ResetGrade();
    ResetFormatKEY(m_vResultExpLabel, "text_key_ui_format_gain_exp", TM_AccountMGR.a_inst.a_vContinuityReward.m_lExp);
    ResetFormatKEY(m_vResultGoldLabel, "text_key_ui_format_gain_gold", TM_AccountMGR.a_inst.a_vContinuityReward.m_lGold);


  }

  protected void ResetGrade()  //등급 표기
  {
    // iChk counts the grade labels shown so far, which packs the visible labels into consecutive
    // slots of m_vResultGradeTransform; for example, counts {0,3,0,1} put grade 1 at slot 0 and
    // grade 3 at slot 1.
    int iChk = 0;
    // The loop is bounded by the label count, so m_iGradeCount and m_strGradeFormat need at least
    // that many entries, and the position array needs one slot per grade with a nonzero count;
    // labels for zero counts are not deactivated here and keep their previous state.
    for (int i = 0; i < m_vResultGradeLabel.Length; ++i)
    {
      if (TM_AccountMGR.a_inst.a_vContinuityReward.m_iGradeCount[i] > 0)
      {
        m_vResultGradeLabel[i].gameObject.SetActive(true);
        m_vResultGradeLabel[i].transform.localPosition = m_vResultGradeTransform[iChk].transform.localPosition;
        ResetFormatKEY(m_vResultGradeLabel[i], m_strGradeFormat[i], TM_AccountMGR.a_inst.a_vContinuityReward.m_iGradeCount[i]);
        ++iChk;
      }
    }
  }

  public void ResetResultData()
  {
    TM_AccountMGR.a_inst.a_vContinuityReward = null;
  }
}
