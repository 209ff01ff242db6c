using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// RU : World맵 Subjugate, 레이드, 전장에서 사용
/// ENG : World map Subjugate, raid, used in the battlefield
/// JPN : Worldマップ Subjugate、レイド、戦場で使用
/// </summary>
[AddComponentMenu("TMComponent/Subjugate MapItem Ctrl")]
public class TM_SubjugateMapItemCtrl : TM_SimpleComp
{
    protected EventDelegate m_vSelectDelegate;

    // RU : MARK         ENG : MARK
    [SerializeField] protected   GameObject    m_vSelectMARK;

    [SerializeField] protected   GameObject    m_vLockMark;

    [SerializeField] protected   UILabel       m_vItemTITLE;

    [SerializeField] protected   UISprite[]    m_vSymbol;
    [SerializeField] protected GameObject m_vOccupyOpen;

    /// <summary>
    /// Entry 0 drives the lock check and the name match. Later entries added by EntryDATA are only
    /// searched by difficulty.
    /// </summary>
    protected List<TM_StageData> m_vStageDATA = new List<TM_StageData>();

    /// <summary>
    /// Both arguments are required; if either is null nothing changes. The list is appended, not
    /// cleared, so on a reused item the first stage ever added stays entry 0.
    /// </summary>
    public void ResetDATA(TM_StageData vStageDATA, EventDelegate vSelectDelegate)
    {
        if (vStageDATA == null || vSelectDelegate == null) return;

        // This must run before IsRequiredStageClear, which reads entry 0.
        m_vStageDATA.Add(vStageDATA);
        m_vSelectDelegate = vSelectDelegate;

        // Hidden first so a reused item whose requirement is now met shows unlocked.
        m_vLockMark.SetActive(false);
        string strRequiredStageNameKey = IsRequiredStageClear();

        ResetTITLE(vStageDATA.a_strNameKey, strRequiredStageNameKey);

        if (false == string.IsNullOrEmpty(strRequiredStageNameKey))
        {
            m_vLockMark.SetActive(true);
        }
    }

    /// <summary>
    /// RU : 해당 스테이지가 다른 스테이지 도전에 필수 조건으로 들어갈시,.
    ///             필수 조건이 아직 클리어 되지 않았다면, 스테이지가 Lock 처리 됨.
    /// ENG : When the stage falls into the requirement for another stage challenge,
    ///             If the required condition has not been cleared yet, the stage is locked.
    /// JPN : そのステージが他のステージにチャレンジを行う必須条件となった場合、
    ///             必須条件がまだクリアされていない場合、ステージはLock処理される。
    /// </summary>
    private string IsRequiredStageClear()
    {
        // Returns empty when the stage may be entered, otherwise the name key of the unmet
        // required stage. With no account DB or no stage data it returns empty, so the item shows
        // unlocked.
        TM_CharacterDB _vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB();
        if (m_vStageDATA == null || m_vStageDATA.Count <= 0 || _vCharacterDB == null) return string.Empty;

        // RU : 선행 스테이지가 없을 시 ? 무조건 도전 가능
        // ENG : If there are no preceding stages, the stage can always be challenged
        // JPN : 先行ステージがない時、無条件にチャレンジ可能
        TM_StageDB _StageDBData =  m_vStageDATA[0].a_vRequired != null ? _vCharacterDB.GetStageDB(m_vStageDATA[0].a_vRequired.a_iID) : null;
        // A required stage with no record in the account DB counts as met.
        bool _bCondition = _StageDBData == null ? true : false;

        if (_StageDBData != null)
        {
            switch (_StageDBData.a_eResult)
            {
                // Only these three results clear the requirement; any other result keeps the stage
                // locked.
                case TM_StageResult.Perfect: case TM_StageResult.Good: case TM_StageResult.NotBad:
                    _bCondition = true;
                    break;
            }
        }

        // _StageDBData is non-null here whenever _bCondition is false.
        return  _bCondition ? string.Empty : _StageDBData.a_vStageData.a_strNameKey;
    }

    public void EntryDATA(TM_StageData vStageDATA) { m_vStageDATA.Add(vStageDATA); }

    private void ResetTITLE(string strTitleKEY, string strRequiredTitleKey)
    {
        string _szTITLE = Localization.Get(strTitleKEY);
        if (false == string.IsNullOrEmpty(strRequiredTitleKey))
        {
            //RU : 필수 스테이지가 존재할 시에는 입장가능한 스테이지가 변경됩니다. "스테이지명(입장 요구 : 필수 스테이지명)" 출력 요망.
            //ENG : "Stage name (entry requirements: required stage name)" printout when the required stage exists  
            //JPN : 'ステージ名（入場要求：必須ステージ名）'出力望む
            string szRequired = Localization.Get(strRequiredTitleKey);
            ResetFormatKEY(m_vItemTITLE, "text_key_ui_format_enter_val2", _szTITLE, szRequired);
            return;
        }

        //RU : 예전과 동일 "스테이지명 (입장가능)" 이므로 추후 출력 텍스트 변경필요시에는 아래 랭귀지 내용만 변경해주세요
        //ENG : "Stage Name (Entry Available)" so if you need to change the output text in the future, please change only the language below  
        //JPN : 昔と同じ「ステージ名（入場可能）」であるため、後日出力テキストの変更が必要な場合には、下記のランギュージの内容のみ変更してください
        ResetFormatKEY(m_vItemTITLE, "text_key_ui_format_val", _szTITLE);
        return;
    }

    //  ! ! 격파전 스테이지에만 사용  ! 점령한 길드 기호  ! !     \
    // 占領したギルドの記号
    public void ResetTitleOccupy(string strTitleKEY, TM_GuildTerritoryOccupyDATA vOccupyDATA)
    {
        string _szTITLE = Localization.Get(strTitleKEY);
        // Both symbol sprites are hidden first so an unoccupied stage does not keep the previous
        // guild's symbol. m_vSymbol needs at least two entries.
        m_vOccupyOpen.SetActive(true);
        m_vSymbol[0].gameObject.SetActive(false);
        m_vSymbol[1].gameObject.SetActive(false);
        // A guild number of zero or below counts as unoccupied.
        if (null == vOccupyDATA || 0 >= vOccupyDATA.a_iGuildNo)
        { 
            //  ! 점령되지 않음  ! 
            //  ! Not occupied  ! 
            //  ! 占領されていません  ! 
            ResetFormatKEY(m_vItemTITLE, "text_key_ui_format_enter_val3",_szTITLE, Localization.Get("text_key_ui_guild_territory_no_occupy"));
        }
        else if (null != vOccupyDATA && 0 < vOccupyDATA.a_iGuildNo)
        {
            //  ! 점령 중인 길드가 존재함  점령 길드명 ~ 길드기호  ! !
            //  ! An occupying guild exists  Occupying guild name ~ guild symbol  ! !
            //  ! 占領中のギルドが存在する  占領ギルド名〜ギルド記号  ! !
            ResetFormatKEY(m_vItemTITLE, "text_key_ui_format_enter_val4", _szTITLE, vOccupyDATA.a_strGuildName);

            m_vSymbol[0].gameObject.SetActive(true);
            m_vSymbol[1].gameObject.SetActive(true);
            ResetSymbol(vOccupyDATA.a_iSymbol);
        }
    }

    //UI用// ギルドID
    void ResetSymbol(int iSymbolID)
    {
        //4バイト // グールマーク  // 背景枠 // デザインカラー
        byte[] _bSymbolData = System.BitConverter.GetBytes(iSymbolID);

        #region Symbol Mark  //シンボルマーク  //　심볼 마크
        TM_GuildSymbolPartType _ePartType = TM_GuildSymbolPartType.Mark;
        // The mark and colour bytes are used as keys unchecked. Only the frame byte is
        // range-limited below.
        TM_GuildSymbolMarkData _vSymbolMarkData = TM_GuildChartDataMgr.m_dicSymbolDATA[_ePartType][_bSymbolData[(int)_ePartType]] as TM_GuildSymbolMarkData;
        m_vSymbol[0].spriteName = _vSymbolMarkData.a_strMarkSpriteName;

        _ePartType = TM_GuildSymbolPartType.Mark_color;
        TM_GuildSymbolColorData _vSymbolColorData = TM_GuildChartDataMgr.m_dicSymbolDATA[_ePartType][_bSymbolData[(int)_ePartType]] as TM_GuildSymbolColorData;
        m_vSymbol[0].color = _vSymbolColorData.a_vColor;
        #endregion
        #region Symbol Frame  //シンボルフレーム  //　심볼 프레임
        _ePartType = TM_GuildSymbolPartType.Frame;
        int _iSymbolFrameDataCount = TM_GuildChartDataMgr.m_dicSymbolDATA[_ePartType].Count;
        // Out-of-range frame bytes fall back to frame 0. For example, with 5 frames a byte of 7
        // becomes 0.
        if (_bSymbolData[(int)_ePartType] >= _iSymbolFrameDataCount)
        {
            // RU : 프레임 ID가 프레임 데이터 수보다 크면 0으로 변경
            // ENG : If the frame ID is larger than the frame data count, change it to 0
            // JPN : フレームIDがフレームデータ数より大きい場合は0に変更
            _bSymbolData[(int)_ePartType] = 0x00;
        }
        TM_GuildSymbolFrameData _vSymbolFrameData = TM_GuildChartDataMgr.m_dicSymbolDATA[_ePartType][_bSymbolData[(int)_ePartType]] as TM_GuildSymbolFrameData;
        m_vSymbol[1].spriteName = _vSymbolFrameData.a_strFrameSpriteName;

        _ePartType = TM_GuildSymbolPartType.Frame_color;
        _vSymbolColorData = TM_GuildChartDataMgr.m_dicSymbolDATA[_ePartType][_bSymbolData[(int)_ePartType]] as TM_GuildSymbolColorData;
        m_vSymbol[1].color = _vSymbolColorData.a_vColor;
        #endregion
    }

    public void OnClickStage()
    {
        if (m_vSelectDelegate == null) return;

        // This overwrites the delegate's first parameter with this item, so the delegate must
        // declare at least one parameter.
        m_vSelectDelegate.parameters[0] = new EventDelegate.Parameter(gameObject);
        m_vSelectDelegate.Execute();
    }

    /// <summary>
    /// With no mark assigned, this reads false and setting it does nothing.
    /// </summary>
    public bool select { get { return m_vSelectMARK == null ? false : m_vSelectMARK.activeSelf; } set { if (m_vSelectMARK) m_vSelectMARK.SetActive(value); } }

    /// <summary>
    /// Returns the first stage with that difficulty, or null.
    /// </summary>
    public TM_StageData GetDifficultyByStageData(TM_Difficulty eTYPE)
    {
        if (m_vStageDATA == null || m_vStageDATA.Count <= 0) return null;

        foreach (TM_StageData vSTAGE in m_vStageDATA)
        {
            if (vSTAGE.a_eDifficulty == eTYPE) return vSTAGE;
        }

        return null;
    }

    public bool GetSubjugateName(string strName)
    {
        if (m_vStageDATA == null || m_vStageDATA.Count <= 0) return false;
        // An ordinal comparison against entry 0 only.
        return m_vStageDATA[0].a_strNameKey.Equals(strName);
    }
}
