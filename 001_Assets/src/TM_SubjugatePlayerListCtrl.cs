/*
 * Keeps a grid of player rows for a subjugate field, driven by notifications from the base list
 * class. Join adds a row, Quit removes the matching row, and Update refreshes the matching row's
 * alive or dead state. Rows are tracked in m_vITEMs. The participants label counts those rows plus
 * the main character, if one is set. CalcRevivalTimer ticks down each row's revival countdown
 * every call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// RU : UI 플레이어리스트 ItemCtrl을 Grid에 부착
/// └ 레이드, 서브젝트 맵이 로딩이 끝나면, 모든 플레이어가 표시되는 UI / 해당 케릭터의 클릭하면 개인  UI 가 표시
/// ENG : UI Player List Attach ItemCtrl to grid
/// └ When the raid and subject view are finished loading, the UI displays all the players / Displays the individual UI when clicked the character
/// JPN : UIプレイヤーリストItemCtrlをGridに添付
/// └ レイド、サブジェクトマップの読み込みが終わると、すべてのプレイヤーが表示されるUI / 当該キャラクタのをクリックすると、個別のUIが表示される
/// </summary>
[AddComponentMenu("TMComponent/S.J playerlist Ctrl")]
public class TM_SubjugatePlayerListCtrl : TM_PlayerListCtrl
{
    /// <summary>
    /// These values index m_vSubjugateInfoLabels, and count is the expected array length. This
    /// class writes only Titile and Participants.
    /// </summary>
    protected enum TM_SubjugateInfoLabel
    {
        Kill = 0,
        Death,
        Titile,
        Participants,
        count
    }

    [SerializeField] protected       UIGrid    m_vGrid;
    [SerializeField] protected       UILabel[] m_vSubjugateInfoLabels;

    /// <summary>
    /// Rows are kept in join order and change only in EntryITEM and EreaseITEM.
    /// </summary>
    protected List<TM_FieldPlayerListItemCtrl> m_vITEMs = new List<TM_FieldPlayerListItemCtrl>();

    public override void  CalcRevivalTimer()
    {
        for (int i = 0; i < m_vITEMs.Count; ++i)
        {
            if (m_vITEMs[i].a_vITEM.a_fRemainRevivalTime > 0) m_vITEMs[i].a_vITEM.a_fRemainRevivalTime -= TM_TimeMGR.a_inst.a_fDelta;
            // Example: with 0.01 left and a delta of 0.016, the value drops to -0.006 and is
            // clamped to 0.
            if (m_vITEMs[i].a_vITEM.a_fRemainRevivalTime < 0) m_vITEMs[i].a_vITEM.a_fRemainRevivalTime = 0;
            
            m_vITEMs[i].CalcRevivalTimer();
        }
    }

    public override bool Notify(TM_NotifyType eNotify, long lUnitID)
    {
        // Labels are refreshed only when the base reports true, but the caller always receives
        // false.
        if (base.Notify(eNotify, lUnitID)) ResetSubjugateInfoLabels();

        return false;
    }

    protected override void UPDATEITEM(TM_NotifyType eNotify, TM_CharacterCtrl vCharCTRL)
    {
        switch (eNotify)
        {
            case TM_NotifyType.Join: EntryITEM(vCharCTRL); break;
            case TM_NotifyType.Quit: EreaseITEM(vCharCTRL); break;
            case TM_NotifyType.Update:
                
                foreach (TM_FieldPlayerListItemCtrl vListItem in m_vITEMs)
                {
                    if (vListItem == null || vListItem.a_vITEM.a_lUnitID != vCharCTRL.a_lUnitID) continue; 

                    // The state is read from the character, not from the row, so a character still
                    // counting down shows as Death.
                    TM_ItemState _szState = vCharCTRL.a_fRemainRevivalTime > 0 ? TM_ItemState.Death : TM_ItemState.Alive;
                    
                    vListItem.UpdateItemInfo(_szState);
                    break;
                }
            break;
        }
    }

    void EreaseITEM(TM_CharacterCtrl vCharCTRL)
    {
        if (null == (object)m_vITEMs || null == vCharCTRL) return;

        foreach (TM_FieldPlayerListItemCtrl vCTRL in m_vITEMs)
        {
            if (vCTRL.a_vITEM.a_lUnitID != vCharCTRL.a_lUnitID) continue; 

            TM_UIBase.a_vCurrentUI.DestroyUI(vCTRL.gameObject);
            // Removing inside the foreach works only because the method returns right after; going
            // on iterating would throw InvalidOperationException.
            m_vITEMs.Remove(vCTRL);
            m_vGrid.repositionNow = true;
            ResetSubjugateInfoLabels();
            return;
        }
    }

    void EntryITEM(TM_CharacterCtrl vCharCTRL)
    {
       GameObject _vGrid = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/ui_item_field_playerlist", m_vGrid.transform);
       if (null == _vGrid || null == vCharCTRL) return;

       TM_FieldPlayerListItemCtrl _vListItem = _vGrid.GetComponent<TM_FieldPlayerListItemCtrl>();
       if (null == _vListItem) { TM_UIBase.a_vCurrentUI.DestroyUI(_vGrid); return; }

       // Rows are placed on the left as subjugate field entries.
       _vListItem.ResetITEM(TM_Listlocation.left, TM_FieldType.subjugate, null, vCharCTRL);
       m_vITEMs.Add(_vListItem);
       m_vGrid.repositionNow = true;
       ResetSubjugateInfoLabels();
    }

    public void ResetSubjugatePlayerList()
    {
        ResetTITLE();

        ResetSubjugateInfoLabels();

        if (null == m_vMainChar) return;
    }

    public void CloseSubjugate(Collider2D vBackCollider) {if (null != vBackCollider) vBackCollider.enabled = false;}

    private void ResetSubjugateInfoLabels()
    {
        // RU : UI를 출력할 케릭터 수 모읍니다.  ENG : Collect Characters with UI  JPN : Collect Characters with UI
        int _iCharacterCount = m_vITEMs.Count + (m_vMainChar == null ? 0 : 1);

        // Example: three rows plus a main character gives 4, which is formatted together with the
        // constant 15.
        ResetFormatKEY(GetSubjugateInfoLabel(TM_SubjugateInfoLabel.Participants), "text_key_ui_format_participants", _iCharacterCount, 15);
    }

    private void ResetTITLE()
    {
        TM_StageData _vStageDATA = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
        // When no stage data exists for the current stage ID, the title label keeps its previous
        // text.
        if (_vStageDATA != null)
        {
            string _szTitleName = Localization.Get(_vStageDATA == null ? "text_key_ui_playlist_trialofvalor" : _vStageDATA.a_strNameKey);
            ResetFormatKEY(GetSubjugateInfoLabel(TM_SubjugateInfoLabel.Titile), "text_key_ui_format_val", _szTitleName);
        }
    }

    //RU : 인덱스 버그체크 // ENG : Index Bugcheck // JPN : Index Bugcheck
    protected UILabel GetSubjugateInfoLabel(TM_SubjugateInfoLabel eLABEL)
    { return (m_vSubjugateInfoLabels != null && (int)eLABEL < m_vSubjugateInfoLabels.Length) ? m_vSubjugateInfoLabels[(int)eLABEL] : null;}
}
