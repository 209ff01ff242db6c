/*
 * A row in a guild list. The owning view first hands it guild, ranking or territory-ranking data
 * through the setters, then calls ResetITEM with a row type. ResetITEM hides every child object,
 * gathers the objects that row type needs, fills their labels and paints the guild symbol, and
 * only then turns the gathered objects back on. The button handlers check the stage and level
 * requirements and start account API coroutines. Their response callbacks destroy the row, refresh
 * the parent list or send a guild join request over the chat session. OnSelectITEM passes this row
 * to a delegate given by the caller, and OnNotify shows or hides the selection mark.
 */
using System;
using System.Text;
using System.Collections.Generic;
using M4NetLib;

using UnityEngine;

[AddComponentMenu("TMComponent/Guild List Item Ctrl")]
public class TM_GuildListItemCtrl : TM_SimpleComp
{
  //-----------------------------------------------------------------------------------------------//
  // Global Variable
  //-----------------------------------------------------------------------------------------------//
  // Protected
  protected int m_iGuildNo;
  /// <summary>
  /// Read again from the guild chart's basic data on every ResetITEM. Basic rows compare the member
  /// count with it to pick a button, and the counter labels print it as the second value.
  /// </summary>
  protected int m_iGuildMaxMember;
  /// <summary>
  /// Can be null. The response handlers and the detail-info handler check it before they refresh a
  /// list or open the info panel through it.
  /// </summary>
  protected TM_GuildBaseView m_vParentView = null;
  /// <summary>
  /// The three data slots are filled only by the setters, and none of the setters clears the
  /// others. ResetITEM takes the symbol ID from the first slot that is not null, in the order guild
  /// list, ranking, territory ranking.
  /// </summary>
  protected TM_GuildTerritoryRankingDATA m_vGuildTerriRankingData;
  protected TM_GuildRankingDATA m_vGuildRankingData;
  protected TM_GuildListDATA m_vGuildData;
  /// <summary>
  /// On every select, OnSelectITEM overwrites parameters[0] with this row, so the delegate has to
  /// be built with at least one parameter.
  /// </summary>
  protected EventDelegate m_vSelectDelegate;
  
  /// <summary>
  /// Indexed by the TM_ItemGameObject values, so the inspector order has to follow the enum. If the
  /// array is shorter, GetActiveOBJ returns null for the later entries.
  /// </summary>
  [SerializeField]
  protected GameObject[] m_vItemObjects;

  /// <summary>
  /// Indexed directly by the TM_GuildItemLabel values with no bounds check, so every label a row
  /// type writes must be present.
  /// </summary>
  [SerializeField]
  protected UILabel[] m_vItemLabels;

  /// <summary>
  /// Shown or hidden by OnNotify; TerriRankingState rows always hide it.
  /// </summary>
  [SerializeField]
  protected GameObject m_vSelectMark;

  /// <summary>
  /// Turned off on every ResetITEM; only a TerriRanking row can turn it back on.
  /// </summary>
  [SerializeField]
  protected BoxCollider2D m_vSelectCollider;

  /// <summary>
  /// Count means the row has not been set up yet. OnGuildInfomation does nothing for it, and
  /// ResetITEM treats it like any unknown type.
  /// </summary>
  protected TM_GuildListItemType m_eItemType = TM_GuildListItemType.Count;

  //-----------------------------------------------------------------------------------------------//
  // Global Function
  //-----------------------------------------------------------------------------------------------//
  public void SetGuildData(TM_GuildListDATA vGuildData) { m_vGuildData = vGuildData; }
  public void SetGuildRankData(TM_GuildRankingDATA vGuildRankingData) { m_vGuildRankingData = vGuildRankingData; }
  /// <summary>
  /// Unlike the other setters, this one also applies the selection mark at once; if bSelect is left
  /// out, the mark is hidden.
  /// </summary>
  public void SetGuildTerriRankData(TM_GuildTerritoryRankingDATA vGuildTerriRankingData, bool bSelect = false) 
  { 
    m_vGuildTerriRankingData = vGuildTerriRankingData;
    OnNotify(bSelect);
  }

  /// <summary>
  /// The steps run in a fixed order: hide every object, gather the ones for this type, set the
  /// labels, set the symbol, then activate what was gathered. The label and symbol changes are made
  /// while the objects are still inactive.
  /// </summary>
  public void ResetITEM(TM_GuildListItemType eITEMTYPE, int iGuildNo, TM_GuildBaseView vParentView, EventDelegate vSelectDelegate = null)
  {
    m_vParentView = vParentView;
    m_iGuildNo = iGuildNo;
    m_iGuildMaxMember = TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.MaxinumMember];
    // Off by default; ResetTerriRanking turns it back on only for rows that can be targeted.
    m_vSelectCollider.enabled = false;
    m_vSelectDelegate = vSelectDelegate;

    // Hiding every object first keeps pieces shown by an earlier row type, such as a different
    // button, from staying visible after a reset.
    foreach(GameObject vGameObject in m_vItemObjects)
      vGameObject.SetActive(false);

    // Gathers the objects to show at the end. It can hold null entries when GetActiveOBJ finds no
    // object for an index, so the final loop skips those.
    List<GameObject> vActiveOBJ = new List<GameObject>();
    vActiveOBJ.Clear();

    m_eItemType = eITEMTYPE;
    switch (m_eItemType)
    {
      case TM_GuildListItemType.Basic:
      {
        ResetBasic(vActiveOBJ);
        ResetBaiscLabel();
      }
      break;

      case TM_GuildListItemType.Invite:
      {
        ResetInvite(vActiveOBJ);
        ResetInviteLabel();
      }
      break;

      case TM_GuildListItemType.RequestCancel:
      {
        ResetRequestCancel(vActiveOBJ);
        ResetRequestCancelLabel();
      }
      break;

      case TM_GuildListItemType.GuildRanking:
      {
        ResetGuildRanking(vActiveOBJ);
        ResetGuildRankingLabel();
      }
      break;

      case TM_GuildListItemType.TerriRanking:
      {
        ResetTerriRanking(vActiveOBJ);
        ResetTerriRankingLabel();
      }
      break;

      case TM_GuildListItemType.TerriRankingState:
      {
        ResetTerriRankingState(vActiveOBJ);
        ResetTerriRankingStateLabel();
      }
      break;

      // A type with no layout, Count included, destroys this row's GameObject and returns, so no
      // symbol is painted and nothing is activated.
      default:
        TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);
        return;
    }

    // If no data slot is set, the ID stays 0, so every symbol part is looked up with byte 0.
    int iSymbolID = 0;
    if (m_vGuildData != null)                     iSymbolID = m_vGuildData.a_iSymbolID;
    else if (m_vGuildRankingData != null)         iSymbolID = m_vGuildRankingData.a_iSymbolID;
    else if (m_vGuildTerriRankingData != null)    iSymbolID = m_vGuildTerriRankingData.a_iSymbolID;

    ResetSymbol(iSymbolID);
    // Null entries from GetActiveOBJ are skipped here rather than when they are added.
    foreach(GameObject vGameObject in vActiveOBJ)
      if (vGameObject)
        vGameObject.SetActive(true);
  }

  //-----------------------------------------------------------------------------------------------//
  // Internal Function
  //-----------------------------------------------------------------------------------------------//
  private void ResetBasic(List<GameObject> vActiveOBJ)
  {
    // Basic rows do not check m_vGuildData for null here, unlike their label method, so
    // SetGuildData has to be called before a Basic reset.
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.grade));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_mark));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_frame));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.name));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.counter));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_information));
    // As long as the member count is not equal to the maximum, the recruit type picks the button:
    // freedom shows join-now, request shows request, invite shows impossible, and any other value
    // adds no button. A full guild, for example 30 of 30, always shows impossible.
    if (m_vGuildData.a_iMemberCount != m_iGuildMaxMember)
    {
      switch(m_vGuildData.a_eGuildRecruitType)
      {
        case TM_GuildRecruitType.freedom:   vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_joinnow));  break;
        case TM_GuildRecruitType.request:   vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_request));  break;
        case TM_GuildRecruitType.invite:    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_impossible));  break;
      }
    }
    else
    {
      vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_impossible));
    }
  }

  private void ResetBaiscLabel()
  {
    // Without list data, the labels keep their earlier text.
    if(m_vGuildData == null)
      return;

    // The grade text comes from the guild honor through the chart's GetGrade. The counter line
    // passes two values, the member count and the maximum, for example 12 and 30.
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.grade],   "text_key_ui_format_val", TM_GuildChartDataMgr.GetGrade(m_vGuildData.a_iGuildHonor));
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.name],    "text_key_ui_format_val", m_vGuildData.a_strGuildName);
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.counter], "text_key_ui_format_val_per_val", m_vGuildData.a_iMemberCount, m_iGuildMaxMember);
  }

  private void ResetInvite(List<GameObject> vActiveOBJ)
  {
    // The same objects as a Basic row, but the button is always the invite button, whatever the
    // recruit type or member count.
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.grade));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_mark));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_frame));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.name));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.counter));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_information));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_invite));
  }

  private void ResetInviteLabel()
  {
    // Fills the same three labels from the same sources as a Basic row.
    if(m_vGuildData == null)
      return;

    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.grade],   "text_key_ui_format_val", TM_GuildChartDataMgr.GetGrade(m_vGuildData.a_iGuildHonor));
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.name],    "text_key_ui_format_val", m_vGuildData.a_strGuildName);
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.counter], "text_key_ui_format_val_per_val", m_vGuildData.a_iMemberCount, m_iGuildMaxMember);
  }

  private void ResetRequestCancel(List<GameObject> vActiveOBJ)
  {
    // The same objects as a Basic row, with the request-cancel button as the only action button.
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.grade));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_mark));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_frame));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.name));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.counter));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_information));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_request_cancel));
  }

  private void ResetRequestCancelLabel()
  {
    // Fills the same three labels from the same sources as a Basic row.
    if(m_vGuildData == null)
      return;

    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.grade],   "text_key_ui_format_val", TM_GuildChartDataMgr.GetGrade(m_vGuildData.a_iGuildHonor));
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.name],    "text_key_ui_format_val", m_vGuildData.a_strGuildName);
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.counter], "text_key_ui_format_val_per_val", m_vGuildData.a_iMemberCount, m_iGuildMaxMember);
  }

  private void ResetGuildRanking(List<GameObject> vActiveOBJ)
  {
    // Without ranking data nothing is gathered, so the row stays fully hidden apart from what
    // ResetSymbol changes on the inactive objects.
    if( m_vGuildRankingData == null )
      return;

    // Ranks below 4 use the sprite badge, and ranks 4 and above use the numeric label. For
    // example, rank 2 shows a badge and rank 7 shows the text for 7.
    if(m_vGuildRankingData.a_iRank < 4)         vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.top3_above));
    else if (m_vGuildRankingData.a_iRank >= 4)  vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.top3_below));

    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.grade));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_mark));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_frame));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.name));
    // The merit object shows the guild honor, set in ResetGuildRankingLabel.
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.marit));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_information));
  }

  private void ResetGuildRankingLabel()
  {
    if (m_vGuildRankingData == null)
      return;

    if(m_vGuildRankingData.a_iRank < 4)
    {
      // The badge sprite name is made from the rank, so rank 3 becomes "rank_3".
      string strTop3Name = string.Format("rank_{0}", m_vGuildRankingData.a_iRank);
      GetActiveOBJ(TM_ItemGameObject.top3_above).GetComponent<UISprite>().spriteName = strTop3Name;
    }
    else if (m_vGuildRankingData.a_iRank >= 4)  
    {
      ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.top3_below], "text_key_ui_format_val", m_vGuildRankingData.a_iRank);
    }

    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.grade],   "text_key_ui_format_val", TM_GuildChartDataMgr.GetGrade(m_vGuildRankingData.a_iGuildHonor));
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.name],    "text_key_ui_format_val", m_vGuildRankingData.a_strGuildName);
    // The merit label formats a_iGuildHonor, the same value the grade is worked out from.
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.marit],   "text_key_ui_format_wealth", m_vGuildRankingData.a_iGuildHonor);
  }

  private void ResetTerriRanking(List<GameObject> vActiveOBJ)
  {
    if (m_vGuildTerriRankingData == null)
      return;

    if (m_vGuildTerriRankingData.a_iRank < 4) vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.top3_above));
    else if (m_vGuildTerriRankingData.a_iRank >= 4) vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.top3_below));

    // Targeting is allowed only for a guild other than the player's own that has nonzero territory
    // points. Your own guild gives false, another guild with 0 points gives false, and another
    // guild with 150 points gives true.
    bool bTergetSet = m_iGuildNo != TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iGuildNo;
            bTergetSet = bTergetSet ? m_vGuildTerriRankingData.a_iTerriPoint != 0 : bTergetSet;

    // The select collider is on only for targetable rows, and the target-set object below follows
    // the same flag.
    m_vSelectCollider.enabled = bTergetSet;

    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.grade));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_mark));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_frame));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.name));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.territory_point));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_information));
    if (bTergetSet) vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.terget_set));
  }

  private void ResetTerriRankingLabel()
  {
    if (m_vGuildTerriRankingData == null)
      return;

    // The badge or number is chosen with the same rank split as in the layout step.
    if (m_vGuildTerriRankingData.a_iRank < 4)
    {
      string strTop3Name = string.Format("rank_{0}", m_vGuildTerriRankingData.a_iRank);
      GetActiveOBJ(TM_ItemGameObject.top3_above).GetComponent<UISprite>().spriteName = strTop3Name;
    }
    else if (m_vGuildTerriRankingData.a_iRank >= 4)
    {
      ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.top3_below], "text_key_ui_format_val", m_vGuildTerriRankingData.a_iRank);
    }

    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.name],              "text_key_ui_format_val", m_vGuildTerriRankingData.a_strGuildName);
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.territory_point],   "text_key_ui_format_wealth", m_vGuildTerriRankingData.a_iTerriPoint);
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.grade],             "text_key_ui_format_val", TM_GuildChartDataMgr.GetGrade(m_vGuildTerriRankingData.a_iGuildHonor));
  }

  private void ResetTerriRankingState(List<GameObject> vActiveOBJ)
  {
    // Without territory data nothing is gathered and the row stays hidden.
    if (m_vGuildTerriRankingData == null)
      return;

    if (m_vGuildTerriRankingData.a_iRank < 4) vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.top3_above));
    else if (m_vGuildTerriRankingData.a_iRank >= 4) vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.top3_below));

    // State rows always hide the selection mark, and their collider stays off from ResetITEM, so
    // they cannot be selected.
    m_vSelectMark.SetActive(false);

    // The same objects as a TerriRanking row, but never the target-set object.
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.grade));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_mark));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.symbol_frame));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.name));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.territory_point));
    vActiveOBJ.Add(GetActiveOBJ(TM_ItemGameObject.btn_information));
  }

  private void ResetTerriRankingStateLabel()
  {
    // Fills the same labels from the same fields as ResetTerriRankingLabel.
    if (m_vGuildTerriRankingData == null)
      return;

    if (m_vGuildTerriRankingData.a_iRank < 4)
    {
      string strTop3Name = string.Format("rank_{0}", m_vGuildTerriRankingData.a_iRank);
      GetActiveOBJ(TM_ItemGameObject.top3_above).GetComponent<UISprite>().spriteName = strTop3Name;
    }
    else if (m_vGuildTerriRankingData.a_iRank >= 4)
    {
      ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.top3_below], "text_key_ui_format_val", m_vGuildTerriRankingData.a_iRank);
    }

    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.name],              "text_key_ui_format_val", m_vGuildTerriRankingData.a_strGuildName);
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.territory_point],   "text_key_ui_format_wealth", m_vGuildTerriRankingData.a_iTerriPoint);
    ResetFormatKEY(m_vItemLabels[(int)TM_GuildItemLabel.grade],             "text_key_ui_format_val", TM_GuildChartDataMgr.GetGrade(m_vGuildTerriRankingData.a_iGuildHonor));
  }

  private void ResetSymbol(int iSymbolID)
  {
    // The int is split into its bytes, in the platform's byte order. The value of each
    // TM_GuildSymbolPartType is used as a byte index, and the byte found there is the key into
    // that part's chart dictionary.
    byte[] baSymbol  = BitConverter.GetBytes(iSymbolID);
    // Mark
    TM_GuildSymbolPartType eSymbolType = TM_GuildSymbolPartType.Mark;
    // The mark byte is used as a key with no range check.
    TM_GuildSymbolMarkData vMarkData = TM_GuildChartDataMgr.m_dicSymbolDATA[eSymbolType][baSymbol[(int)eSymbolType]] as TM_GuildSymbolMarkData;
    GetActiveOBJ(TM_ItemGameObject.symbol_mark).GetComponent<UISprite>().spriteName = vMarkData.a_strMarkSpriteName;

    // The color is put on the same mark sprite whose name was just set.
    eSymbolType = eSymbolType = TM_GuildSymbolPartType.Mark_color;
    TM_GuildSymbolColorData vColorData = TM_GuildChartDataMgr.m_dicSymbolDATA[eSymbolType][baSymbol[(int)eSymbolType]] as TM_GuildSymbolColorData;
    GetActiveOBJ(TM_ItemGameObject.symbol_mark).GetComponent<UISprite>().color = vColorData.a_vColor;

    // Frame
    eSymbolType = TM_GuildSymbolPartType.Frame;
    // A frame byte that is not a valid position in the frame table falls back to entry 0. With 4
    // frames, a byte of 6 becomes 0. Only the local byte array changes.
    if (baSymbol[(int)eSymbolType] >= TM_GuildChartDataMgr.m_dicSymbolDATA[eSymbolType].Count)
      baSymbol[(int)eSymbolType] = 0; 

    TM_GuildSymbolFrameData vFrameData = TM_GuildChartDataMgr.m_dicSymbolDATA[eSymbolType][baSymbol[(int)eSymbolType]] as TM_GuildSymbolFrameData;
    GetActiveOBJ(TM_ItemGameObject.symbol_frame).GetComponent<UISprite>().spriteName = vFrameData.a_strFrameSpriteName;

    eSymbolType = eSymbolType = TM_GuildSymbolPartType.Frame_color;
    // The frame color is looked up by its own byte and put on the frame sprite.
    TM_GuildSymbolColorData vColorFrameData = TM_GuildChartDataMgr.m_dicSymbolDATA[eSymbolType][baSymbol[(int)eSymbolType]] as TM_GuildSymbolColorData;
    GetActiveOBJ(TM_ItemGameObject.symbol_frame).GetComponent<UISprite>().color = vColorFrameData.a_vColor;
  }

  /// <summary>
  /// Returns null when the array is missing or the index is past its end. Being virtual, a derived
  /// row can change how indices map to objects.
  /// </summary>
  protected virtual GameObject GetActiveOBJ(TM_ItemGameObject eActiveOBJ)
  {
    if (m_vItemObjects == null)    return null;
    if ((int)eActiveOBJ >= m_vItemObjects.Length)       return null;

    return m_vItemObjects[(int)eActiveOBJ];
  }

  #region OnClick
  // ------------------------------------------------------------------------------ //
  // ------------------------------------ INVITE -------------------------------- // 
  // ------------------------------------------------------------------------------ //
  public void OnRequestCancel()
  {
    // Sends the Cancel invite type for this guild number; the reply comes back to
    // OnRequestCancelRepsonse.
    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE( (byte)TM_GuildInviteType.Cancel, 
                    m_iGuildNo, CreateEventDelegate(this, "OnRequestCancelRepsonse")));
  }

  private void OnRequestCancelRepsonse(int iStatus)
  {
    // The row is destroyed whatever the status, then the signup request list is refreshed if there
    // is a parent view.
    TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);
    if ( m_vParentView )     m_vParentView.a_vGuildSignupRequestCTRL.RefreshList();
  }

  /// <summary>
  /// Checks run in this order: stage requirement, list data, then level requirement. Any failure
  /// stops before the API call.
  /// </summary>
  public void OnSignupRequest()
  {
    // Required Stage Check
    if( IsRequireStageClear() == false)     return;

    // Has Data
    if (m_vGuildData == null)      return;

    // Required Level Check
    TM_GuildRecruitLevelData vLevelData = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>
                            (TM_GuildRecruitCondition.Recruit_Level, m_vGuildData.a_btGuildRecruitLevel);
    // If there is no level data for the guild's recruit level setting, the request stops without a
    // message.
    if (vLevelData == null)     return;
    // Only a required level above the current character's level blocks the request. For example, a
    // requirement of 20 against level 15 shows the message, while 20 against 20 goes through.
    if(vLevelData.a_iLevel > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iLevel)
    {
      string strLevel = string.Format(Localization.Get("text_key_ui_guild_join_condition_001"), m_vGuildData.a_strGuildName, vLevelData.a_iLevel);
      TM_UIBase.a_vCurrentUI.MessageBox( TM_MBType.OneButton, strLevel, new string[] { "text_key_ui_ok" }, null);
      return;
    }

    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE((byte)TM_GuildInviteType.Request, 
                    m_iGuildNo, CreateEventDelegate(this, "OnSignupRequestResponse")));
  }

  private void OnSignupRequestResponse(int iStatus)
  {
    // The row is destroyed before the status is checked, in both outcomes.
    TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);

    // Status 1 sends a join notice over the chat session, and nothing is sent if there is no
    // session. Any other status refreshes the search list.
    if ( iStatus == 1 )
    {
      TM_Session vChatTalk = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
      if (vChatTalk == null)      return;      

      vChatTalk.SendCS_GUILD_REQ( (byte)TM_GuildCSAction.join, 
                                  TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, 
                                  m_iGuildNo,
                                  TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName);
    }
    else 
    {
      TM_GuildSearchInnerFrame vParentFrame = null;
      // A refresh happens only when the parent's current inner frame is the search frame.
      if (m_vParentView != null) vParentFrame = m_vParentView.a_vCurrInnerFrame as TM_GuildSearchInnerFrame;
      if (null != vParentFrame)       vParentFrame.RefreshList();
    }
  }

  /// <summary>
  /// Runs the same checks and sends the same Request invite type as OnSignupRequest. Only its
  /// callback differs, and that callback does not destroy the row.
  /// </summary>
  public void OnJoinNow()
  {
    // Required Stage Check
    if (IsRequireStageClear() == false)     return;

    // Has Data
    if (m_vGuildData == null)      return;

    // Required Level Check
    TM_GuildRecruitLevelData vLevelData = TM_GuildChartDataMgr.GetRecruiteConditionData<TM_GuildRecruitLevelData>
                            (TM_GuildRecruitCondition.Recruit_Level, m_vGuildData.a_btGuildRecruitLevel);
    if (vLevelData == null)     return;
    if (vLevelData.a_iLevel > TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB().a_iLevel)
    {
      string strLevel = string.Format(Localization.Get("text_key_ui_guild_join_condition_001"), m_vGuildData.a_strGuildName, vLevelData.a_iLevel);
      TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strLevel, new string[] { "text_key_ui_ok" }, null);
      return;
    }

    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE((byte)TM_GuildInviteType.Request,
                    m_iGuildNo, CreateEventDelegate(this, "OnJoinNowResponse")));
  }

  private void OnJoinNowResponse(int iStatus)
  {
    // Only status 1 does anything, and only when a chat session exists.
    if (iStatus == 1)
    {
      TM_Session vChatTalk = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
      if (vChatTalk == null)      return;

      vChatTalk.SendCS_GUILD_REQ( (byte)TM_GuildCSAction.join, 
                                   TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,
                                   m_iGuildNo,
                                   TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName);
    }
  }

  /// <summary>
  /// Only the stage requirement is checked here, with no level or data check, before the Apply
  /// invite type is sent.
  /// </summary>
  public void OnInviteApply()
  {
    // Required Stage Check
    if (IsRequireStageClear() == false)     return;

    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE((byte)TM_GuildInviteType.Apply,
                    m_iGuildNo, CreateEventDelegate(this, "OnInviteApplyResponse")));
  }

  private void OnInviteApplyResponse(int iStatus)
  {
    // A successful apply sends the same join notice as a successful request.
    if (iStatus == 1)
    {
      TM_Session vChatTalk = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.CHAT_CHANNEL);
      if (vChatTalk == null)      return;

      vChatTalk.SendCS_GUILD_REQ( (byte)TM_GuildCSAction.join,
                                   TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO,
                                   m_iGuildNo,
                                   TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName);
    }
  }

  public void OnInviteRefuse()
  {
    // Uses the same Cancel invite type as OnRequestCancel, but the callback refreshes the search
    // frame instead of the signup request list.
    StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_INVITE((byte)TM_GuildInviteType.Cancel,
                    m_iGuildNo, CreateEventDelegate(this, "OnInviteRefuseResponse")));
  }

  private void OnInviteRefuseResponse(int iStatus)
  {
    // The row is destroyed before the parent frame is looked up, so it is removed even when no
    // refresh follows.
    TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);
    TM_GuildSearchInnerFrame vParentFrame = null;
    if (m_vParentView != null) vParentFrame = m_vParentView.a_vCurrInnerFrame as TM_GuildSearchInnerFrame;
    if (null == vParentFrame)       return;
    vParentFrame.RefreshList();
  }
  #endregion


  public void OnGuildInfomation()
  {
    // List rows already hold full guild data and open the panel at once. Ranking rows hold only a
    // name, so they search by that name first, and the result reaches the same handler.
    switch(m_eItemType)
    {
      case TM_GuildListItemType.Basic:
      case TM_GuildListItemType.Invite:
      case TM_GuildListItemType.RequestCancel:
        if (m_vGuildData == null)     return;
        OnGuildDetailInfoResponse(m_vGuildData);
        break;
      case TM_GuildListItemType.GuildRanking:
        if (m_vGuildRankingData == null)    return;
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.
                DoAPI_GUILD_SEARCH(m_vGuildRankingData.a_strGuildName, CreateEventDelegate(this, "OnGuildDetailInfoResponse")));
        break;
      case TM_GuildListItemType.TerriRanking:
      case TM_GuildListItemType.TerriRankingState:
        if (m_vGuildTerriRankingData == null) return;
        StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.
        DoAPI_GUILD_SEARCH(m_vGuildTerriRankingData.a_strGuildName, CreateEventDelegate(this,"OnGuildDetailInfoResponse")));
        break;

    }
  }

  private void OnGuildDetailInfoResponse(TM_GuildListDATA vGUILDSEARCH)
  {
    // A missing search result or a missing parent view leaves the info panel closed.
    if (vGUILDSEARCH == null || null == m_vParentView)      return;
    m_vParentView.a_vGuildInformationCTRL.gameObject.SetActive(true);
    m_vParentView.a_vGuildInformationCTRL.ResetCTRL(vGUILDSEARCH);
  }

  public void OnSelectITEM()
  {
    // With no delegate the click is ignored; the delegate gets this row as its first argument.
    if (m_vSelectDelegate == null)      return;
    m_vSelectDelegate.parameters[0] = new EventDelegate.Parameter(this);
    ExecDelegate(m_vSelectDelegate);
  }

  public void OnNotify(bool bSelect)
  {
    // The null check covers rows whose prefab has no selection mark.
    if( null == m_vSelectMark)          return;
    m_vSelectMark.SetActive(bSelect);
  }


  bool IsRequireStageClear()
  {
    // The stage ID comes from the guild basic data. If that stage is missing from the chart, the
    // check fails with no message.
    TM_StageData vStageData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_GuildChartDataMgr.m_dicBasicDATA[TM_GuildBasicType.TryJoinRequireStage]);
    if (vStageData == null)             return false;

    // Checks the characters in slots 0, 1 and 2, and passes as soon as any one of them has a
    // Perfect, Good or NotBad result on that stage. For example, slot 1 with Good passes even if
    // slot 0 has no such result.
    for (byte i = 0; i < 3; i++)
    {
      TM_CharacterDB vCharacterDB = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB(i);
      TM_StageDB vStageDB = vCharacterDB.GetStageDB(vStageData.a_iID);

      switch (vStageDB.a_eResult)
      {
        case TM_StageResult.Perfect:
        case TM_StageResult.Good:
        case TM_StageResult.NotBad:
          return true;
        default:
          break;
      }
    }

    //  text_key_ui_guild_join_require        // %s 스테이지 평가 합격 이상 달성시 자유롭게 가입할 수 있습니다.
    string strRequire = string.Format(Localization.Get("text_key_ui_guild_join_require"), Localization.Get(vStageData.a_strNameKey));
    // This point is reached only when none of the three characters met the stage result, and the
    // message names that stage.
    TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, strRequire, new string[] { "text_key_ui_ok" }, null);
    return false;
  }

  //-----------------------------------------------------------------------------------------------//
  // Properties
  //-----------------------------------------------------------------------------------------------//
  public TM_GuildTerritoryRankingDATA a_vGuildTerriRankingData { get { return m_vGuildTerriRankingData; } }
  public int a_iGuildNo { get { return m_iGuildNo; } }


  ///////////////////////////////////////////////////////////////////////////////////////////////////
  // Global Enumeration Declaration
  ///////////////////////////////////////////////////////////////////////////////////////////////////
  protected enum TM_GuildItemLabel
  {
    /// <summary>
    /// Each value is an index into m_vItemLabels, so reordering or inserting values moves which
    /// label each row type writes.
    /// </summary>
    top3_below,
    grade,
    name,
    counter,
    marit,
    territory_point,

    Count
  }

  /// <summary>
  /// Each value is an index into m_vItemObjects. Inserting a value shifts every later index and no
  /// longer matches the serialized array.
  /// </summary>
  protected enum TM_ItemGameObject
  {
    top3_above,
    top3_below,
    grade,
    symbol,
    symbol_mark,
    symbol_frame,
    name,
    counter,
    marit,

    btn_request_cancel,
    btn_request,
    btn_impossible,
    btn_joinnow,
    btn_information,
    btn_invite,
    territory_point,
    terget_set,

    /// <summary>
    /// The count of object slots, and also not a valid index into the object array.
    /// </summary>
    Count,
  }
}
