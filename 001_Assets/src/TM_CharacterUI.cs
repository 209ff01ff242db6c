/*
 * Defines a set of network message classes and the character selection screen. Each message class
 * sends itself by looking up the CS_PROTOCOL member whose name matches its own class name and
 * passing that value, cast to short, with the object as payload. TM_CharacterUI spawns one
 * character per seat in three slots and keeps one of them selected. Selecting another slot plays
 * an exit on the old character, waits a short camera delay, then plays an enter on the new one and
 * refreshes the stat panel. The back button saves the chosen character through the account
 * controller and then loads the town scene.
 */
using UnityEngine;
using System.Collections.Generic;
using M4NetLib;
using M4NetCommon;

namespace M4NetCommon
{
    public class CS_WHISPERDEL_REQ
    {
        public long             lTarget;

        public CS_WHISPERDEL_REQ() 
        { 
        }

        public void Send(CSessionHost s)
        {
            // The opcode comes from the class name at run time. Renaming the class, or dropping
            // the matching CS_PROTOCOL member, makes Enum.Parse throw an ArgumentException instead
            // of sending.
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_BADGIRL_REQ
    {
        public CS_BADGIRL_REQ()
        {
        }

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_DEFENDLIST_REQ
    {
        public List<CS_DEFEND_REQ>  lstDefend = new List<CS_DEFEND_REQ>();

        public CS_DEFENDLIST_REQ() { }

        /// <summary>
        /// AddRange copies the entries into this object's own list, so later changes to vLIST do
        /// not change it. A null vLIST throws ArgumentNullException.
        /// </summary>
        public CS_DEFENDLIST_REQ(List<CS_DEFEND_REQ> vLIST)
        {
            lstDefend.AddRange(vLIST);
        }

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_DEFENDLIST_ACK
    {
        public List<CS_DEFEND_ACK>  lstDefend = new List<CS_DEFEND_ACK>();

        public CS_DEFENDLIST_ACK() {}

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_OBJACTIONLIST
    {
        public List<CPacket>    lstObjAction = new List<CPacket>();

        public CS_OBJACTIONLIST() { }

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_TERRITORYREWARD_ACK
    {
        public List<byte>       lstTerritory = new List<byte>();
        public List<int>        lstRank = new List<int>();

        public CS_TERRITORYREWARD_ACK() {}

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_GUILDBATTLEINFO_REQ
    {
        public CS_GUILDBATTLEINFO_REQ() {}

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_GUILDBATTLEINFO_ACK
    {
        public List<int>                lstGuildNo = new List<int>();
        public List<string>             lstGuildName = new List<string>();
        public List<int>                lstSymbol = new List<int>();
        public List<int>                lstTerritory = new List<int>();
        public List<byte>               lstAtkCount = new List<byte>();
        public List<byte>               lstDefCount = new List<byte>();

        public CS_GUILDBATTLEINFO_ACK() {}

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_FRIENDINSQUARE_REQ
    {
        public List<long>               lstFriend = new List<long>();

        public CS_FRIENDINSQUARE_REQ() { }

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    public class CS_FRIENDINSQUARE_ACK
    {
        public List<long>               lstFriend = new List<long>();

        public CS_FRIENDINSQUARE_ACK() { }

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }

    /// <summary>
    /// The same name-to-opcode lookup in Send applies here. The name is CS_SHOWOFF, not a _REQ or
    /// _ACK name, so CS_PROTOCOL needs a member spelled exactly that way.
    /// </summary>
    public class CS_SHOWOFF
    {
        public long         lUserID;
        public string       strName;
        public GROUP_TYPE   eType;
        public SHOW_TYPE    eShowType;
        public byte         btShowKind;
        public byte         btGuild;
        public string       strShowKey;
        public byte         btAction;
        public int          iValue1;
        public int          iValue2;
        public string       strValue1;
        public string       strValue2;

        public CS_SHOWOFF() {}

        public void Send(CSessionHost s)
        {
            s.Send((short)(CS_PROTOCOL)System.Enum.Parse(typeof(CS_PROTOCOL), GetType().Name), this);
        }
    }
}

/// <summary>
/// An empty AddComponentMenu path keeps this component out of Unity's Add Component menu.
/// </summary>
[AddComponentMenu("")]
public class TM_CharacterUI : TM_UIBaseEx
{
    /// <summary>
    /// Each member's ordinal is an index into m_vUIs, so the inspector array must follow this
    /// order. count is the number of entries.
    /// </summary>
    protected enum UIs
    {
        button_set,
        prev_btn,
        next_btn,
        character_info,
        count,
    }

    /// <summary>
    /// Each ordinal is an index into m_vCharInfos, in the same way that UIs indexes m_vUIs.
    /// </summary>
    protected enum CharacterInfo_Type
    {
        name,
        detail,
        lv,
        exp,
        expbar,
        ap,
        dp,
        hp,
        statset,
        diagram,
        count,
    }

    [SerializeField] protected Transform[]              m_vCharSLOTs;
    [SerializeField] protected Transform[]              m_vEnterPOSs;
    [SerializeField] protected GameObject[]             m_vUIs;
    [SerializeField] protected float                    m_fMainActionInterval = 1.0f;
    [SerializeField] protected float                    m_fSitActionInterval = 1.0f;
    /// <summary>
    /// Maps a seat slot to a character index. When the array is missing or too short, SlotToChar
    /// falls back to the identity mapping. For example, with {1,0,2}, slot 0 shows character 1.
    /// </summary>
    [SerializeField] protected byte[]                   m_vSlotToChar;
    /// <summary>
    /// Must be the inverse of m_vSlotToChar. Awake converts the account's character index to a
    /// slot, and UpdateAccountAndLoadScene converts the slot back, so an unmatched pair would save
    /// a different character than the one that was shown.
    /// </summary>
    [SerializeField] protected byte[]                   m_vCharToSlot;
    /// <summary>
    /// A percent chance, compared against TM_Util.Random(100) once per m_fMainActionInterval. A
    /// value of zero or less turns the random main action off.
    /// </summary>
    [SerializeField] protected int                      m_iMainActionRate;
    [SerializeField] protected int                      m_iSitActionRate;
    [SerializeField] protected int[]                    m_vMainBlends;
    [SerializeField] protected int[]                    m_vSitBlends;
    [SerializeField] protected GameObject[]             m_vCharInfos;
    [SerializeField] protected Transform[]              m_vColliderSet;
    [SerializeField] protected UIForwardEvents[]        m_vUIForwardEventSet;
    [SerializeField] protected float                    m_fCamSpeed = 0.3f;

    /// <summary>
    /// Fixed at three slots. InitCHARs, UpdateSitAction and SetCharColliderPOS all assume exactly
    /// three.
    /// </summary>
    protected TM_CharacterCtrl[]                        m_vCHARs = new TM_CharacterCtrl[3];

    protected float                                     m_fMainActionTime;
    protected float                                     m_fSitActionTime;
    /// <summary>
    /// A value above zero means a slot switch is waiting for its camera delay. Update only counts
    /// it down while it is positive.
    /// </summary>
    protected float                                     m_fCamTime;
    protected byte                                      m_btSlotIndex;
    /// <summary>
    /// Holds the slot that was last pressed. OnDrag rotates this slot's character, and OnClick
    /// compares it against m_btSlotIndex.
    /// </summary>
    protected byte                                      m_btVirualIndex;
    /// <summary>
    /// Set to true once leaving has begun, so OnTouchBackButton ignores any further Back presses.
    /// </summary>
    protected bool                                      m_bBackBtnCheck;

    protected TM_AccountCtrl a_vAccountCtrl
    {
        get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl; }
    }
    protected TM_CharacterCtrl a_vCHAR
    {
        get { return m_vCHARs[m_btSlotIndex]; }
    }
    public bool a_bBackBtnCheck
    {
        get { return m_bBackBtnCheck; }
        set { m_bBackBtnCheck = value; }
    }

    /// <summary>
    /// The timers start at their full intervals, so no random action fires on the first frames.
    /// InActiveDrag runs here before any character exists, so m_vUIForwardEventSet needs at least
    /// as many entries as m_vCharSLOTs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_fMainActionTime = m_fMainActionInterval;
        m_fSitActionTime = m_fSitActionInterval;

        m_btSlotIndex = CharToSlot(a_vAccountCtrl.a_btSlotIndex);
        m_btVirualIndex = m_btSlotIndex;
        InActiveDrag();

        m_iSpawnAnimID = 120;

        // BossRaid Config Reset
        TM_AccountMGR.a_inst.a_vRaidConfig = null;

        // Territory Config Reset
        TM_AccountMGR.a_inst.a_vTerritoryConfig = null;
    }

    /// <summary>
    /// The characters are created after the camera is activated. InitCHARs ends by entering the
    /// selected character.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        InitCamera3D();
        InitCHARs();
    }

    protected override void Update()
    {
        if (m_fCamTime > 0.0f) 
        { 
            UpdateCamera();
        }

        UpdateMainAction();
        UpdateSitAction();

        base.Update();
    }

    /// <summary>
    /// Toggles the button set and the info panel together. The stats are only refreshed when
    /// enabling, so the panel shows the newly selected slot. The colliders are repositioned both on
    /// enable and on disable.
    /// </summary>
    protected override void EnableINPUT(bool bEnable)
    {
        GameObject goButtonSet = GetUI(UIs.button_set);
        if (goButtonSet != null)
        {
            goButtonSet.SetActive(bEnable);
        }

        GameObject goCharacterInfo = GetUI(UIs.character_info);
        if (goCharacterInfo != null)
        {
            goCharacterInfo.SetActive(bEnable);

            if (bEnable)
            {
                ResetCharInfo();
            }
        }

        SetCharColliderPOS();

        base.EnableINPUT(bEnable);
    }

    /// <summary>
    /// bActive is computed first, against the stored index, before ResetSlotIndex receives the new
    /// one. A serial number of 0 goes through Save, and a positive one goes through
    /// DoAPI_CHARACTER_SELECT. Both paths name OnAPIComplete as a string and pass it the wait popup
    /// and bActive.
    /// </summary>
    public void UpdateAccountAndLoadScene()
    {
        m_bBackBtnCheck = true;

        bool bActive = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_btSlotIndex != SlotToChar(m_btSlotIndex) ? true : false;

        GameObject goWAITUI = BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");
        a_vAccountCtrl.ResetSlotIndex(SlotToChar(m_btSlotIndex));

        if (a_vAccountCtrl.GetCharacterDB(SlotToChar(m_btSlotIndex)).a_lSerialNO == 0)
        {
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.Save(CreateEventDelegate(this, "OnAPIComplete", goWAITUI, bActive)));
        }
        else if (a_vAccountCtrl.GetCharacterDB(SlotToChar(m_btSlotIndex)).a_lSerialNO > 0)
        {
            StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_CHARACTER_SELECT(SlotToChar(m_btSlotIndex), CreateEventDelegate(this, "OnAPIComplete", goWAITUI, bActive)));
        }
    }

    /// <summary>
    /// The wait popup is removed and the town scene is loaded. The item cache is cleared only when
    /// the chosen character differs from the one stored when the screen opened.
    /// </summary>
    public void OnAPIComplete(GameObject vUI, bool bACtive)
    {
        DestroyUI(vUI);
        TM_ResMGR.a_inst.LoadScene("ui_castle_town01");

        // 캐쥬 데이터 초기화
        if (bACtive)
        {
            TM_ShiftItemMGR.a_inst.ClearCache();
        }
    }

    /// <summary>
    /// Returns null for an unset array or an index past its end, so callers check for null instead
    /// of catching exceptions.
    /// </summary>
    protected virtual GameObject GetUI(UIs eUI)
    {
        return (m_vUIs != null && (int)eUI < m_vUIs.Length) ? m_vUIs[(int)eUI] : null;
    }

    protected virtual GameObject GetCharInfos(CharacterInfo_Type eType)
    {
        return (m_vCharInfos != null && (int)eType < m_vCharInfos.Length) ? m_vCharInfos[(int)eType] : null;
    }

    /// <summary>
    /// Out-of-range indices pass through unchanged rather than failing.
    /// </summary>
    protected virtual byte SlotToChar(byte btSlotIndex)
    {
        return (m_vSlotToChar != null && btSlotIndex < m_vSlotToChar.Length) ? m_vSlotToChar[btSlotIndex] : btSlotIndex;
    }

    protected virtual byte CharToSlot(byte btCharIndex)
    {
        return (m_vCharToSlot != null && btCharIndex < m_vCharToSlot.Length) ? m_vCharToSlot[btCharIndex] : btCharIndex;
    }

    /// <summary>
    /// Worked example with an interval of 1.0 and a rate of 30: about once a second there is a 30%
    /// chance of playing a blend picked uniformly from m_vMainBlends, or 0 when that array is
    /// empty. The timer resets after every roll, whether or not the roll succeeds.
    /// </summary>
    protected virtual void UpdateMainAction()
    {
        if (m_iMainActionRate <= 0)
        {
            return;
        }

        m_fMainActionTime -= Time.deltaTime;
        if (m_fMainActionTime < 0.0f)
        {
            if (TM_Util.Random(100) < m_iMainActionRate)
            {
                int iBlendID = m_vMainBlends != null && m_vMainBlends.Length > 0 ? m_vMainBlends[TM_Util.Random(m_vMainBlends.Length)] : 0;
                if (a_vCHAR != null)
                {
                    a_vCHAR.ResetAnimation(150, iBlendID);
                }
            }

            m_fMainActionTime = m_fMainActionInterval;
        }
    }

    protected virtual void UpdateSitAction()
    {
        if (m_iSitActionRate <= 0)
        {
            return;
        }

        m_fSitActionTime -= Time.deltaTime;
        if (m_fSitActionTime < 0.0f)
        {
            if (TM_Util.Random(100) < m_iSitActionRate)
            {
                int iBlendID = m_vSitBlends != null && m_vSitBlends.Length > 0 ? m_vSitBlends[TM_Util.Random(m_vSitBlends.Length)] : 0;
                // This always picks one of the two unselected seats. From slot 1, Random(2)
                // returns 0 or 1, which gives (1+1)%3=2 or (1+2)%3=0.
                int iCharIndex = (m_btSlotIndex + (1 + TM_Util.Random(2))) % 3;
                if (m_vCHARs[iCharIndex] != null)
                {
                    m_vCHARs[iCharIndex].ResetAnimation(160, iBlendID);
                }
            }

            m_fSitActionTime = m_fSitActionInterval;
        }
    }

    /// <summary>
    /// The timer is clamped to 0 so that Update stops calling this method. After that, the
    /// character in the newly selected slot enters.
    /// </summary>
    protected virtual void UpdateCamera()
    {
        m_fCamTime -= Time.deltaTime;
        if (m_fCamTime <= 0.0f)
        {
            m_fCamTime = 0.0f;
            EnterCHAR();
        }
    }

    protected virtual void InitCamera3D()
    {
        m_vCamera3D.gameObject.SetActive(true);
    }

    /// <summary>
    /// Slot i-1 receives character SlotToChar(i-1). A null result is still stored, so the later
    /// code checks each entry for null.
    /// </summary>
    protected virtual void InitCHARs()
    {
        for(int i = 1; i < 4; i++)
        {
            TM_CharacterCtrl vCHAR = CreateUnit(a_vAccountCtrl.GetCharacterDB(SlotToChar((byte)(i - 1))), null, TM_UnitType.Char, Vector3.zero, Vector3.zero, Vector3.zero, true) as TM_CharacterCtrl;

            if (vCHAR != null)
            {
                vCHAR.transform.SetParent(m_vCharSLOTs[i - 1], false);

                ResetCharPOS(vCHAR, vCHAR.transform.parent);
                vCHAR.a_bUseNavMesh = false;
            }

            m_vCHARs[i - 1] = vCHAR;
        }

        EnterCHAR();
    }

    /// <summary>
    /// Snaps the character's rotation and position onto the given transform before freezing it.
    /// </summary>
    protected virtual void ResetCharPOS(TM_CharacterCtrl vCHAR, Transform vPOS)
    {
        vCHAR.transform.rotation = vPOS.rotation;
        vCHAR.transform.position = vPOS.position;
        vCHAR.FreezePOS(true, false, true);
    }

    /// <summary>
    /// When the slot is empty, no animation can drive the entry, so OnEnterCHAR is called directly
    /// to bring the input back.
    /// </summary>
    protected virtual void EnterCHAR()
    {
        TM_CharacterCtrl vCHAR = a_vCHAR;
        if (vCHAR != null)
        {
            vCHAR.ResetAnimation(130, -1);
            vCHAR.FreezePOS(false, false, false);

            if (m_vEnterPOSs != null && m_btSlotIndex < m_vEnterPOSs.Length && m_vEnterPOSs[m_btSlotIndex] != null)
            {
                vCHAR.LookAt(m_vEnterPOSs[m_btSlotIndex].position);
            }
        }
        else
        {
            OnEnterCHAR();
        }
    }

    /// <summary>
    /// The old character is captured before m_btSlotIndex changes. Its exit animation plays while
    /// the index already points at the new slot. It turns toward its own seat, which is its parent
    /// transform.
    /// </summary>
    protected virtual void ExitCHAR(byte btEnterSLOT)
    {
        TM_CharacterCtrl vCHAR = a_vCHAR;

        m_btSlotIndex = btEnterSLOT;
        InActiveDrag();

        EnableINPUT(false);

        if (vCHAR != null)
        {
            vCHAR.ResetAnimation(140, -1);
            vCHAR.FreezePOS(false, false, false);

            // With no character in the old slot, OnExitCHAR(null) starts the camera delay
            // immediately.
            vCHAR.LookAt(vCHAR.transform.parent.position);
        }
        else
        {
            OnExitCHAR(null);
        }
    }

    /// <summary>
    /// Only the selected slot's forward-event object accepts drags. This relies on
    /// m_vUIForwardEventSet being at least as long as m_vCharSLOTs.
    /// </summary>
    protected virtual void InActiveDrag()
    {
        for(int i = 0; i < m_vCharSLOTs.Length; i++)
        {
            m_vUIForwardEventSet[i].onDrag = i == m_btSlotIndex ? true : false;
        }
    }

    /// <summary>
    /// A horizontal drag spins the character about the Y axis, in the opposite direction to the
    /// finger's x movement.
    /// </summary>
    protected virtual void OnDrag(Vector2 vDelta)
    {
        if (m_vCHARs[m_btVirualIndex] != null)
        {
            m_vCHARs[m_btVirualIndex].transform.Rotate(0, -vDelta.x, 0);
        }
    }

    /// <summary>
    /// When the touched object is not a slot transform, the virtual index keeps its previous value.
    /// </summary>
    protected void OnPress(GameObject vTouchedObj)
    {
        for(int i = 0; i < m_vCharSLOTs.Length; i++)
        {
            if (m_vCharSLOTs[i] == vTouchedObj.transform)
            {
                m_btVirualIndex = (byte)i;
            }
        }
    }

    /// <summary>
    /// The check uses the index recorded by OnPress. Clicking the seat that is already selected
    /// does nothing, and clicking any other seat starts the exit and switch.
    /// </summary>
    protected void OnClick(GameObject vTouchedObj)
    {
        for(int i = 0; i < m_vCharSLOTs.Length; i++)
        {
            if (m_vCharSLOTs[i] == vTouchedObj.transform)
            {
                if (m_btVirualIndex != m_btSlotIndex)
                {
                    m_btVirualIndex = (byte)i;

                    ExitCHAR(m_btVirualIndex);
                }
            }
        }
    }

    /// <summary>
    /// Input comes back first, then the character is placed exactly on its enter position for the
    /// selected slot.
    /// </summary>
    public virtual void OnEnterCHAR()
    {
        TM_CharacterCtrl vCHAR = a_vCHAR;

        EnableINPUT(true);

        if (vCHAR != null)
        {
            if (m_vEnterPOSs != null && m_btSlotIndex < m_vEnterPOSs.Length && m_vEnterPOSs[m_btSlotIndex] != null)
            {
                ResetCharPOS(vCHAR, m_vEnterPOSs[m_btSlotIndex]);
            }
        }
    }

    /// <summary>
    /// This starts the camera delay of m_fCamSpeed seconds, after which UpdateCamera enters the new
    /// character. A non-null character is returned to its seat.
    /// </summary>
    public virtual void OnExitCHAR(TM_CharacterCtrl vCHAR)
    {
        m_fCamTime = m_fCamSpeed;

        if (vCHAR == null)
        {
            return;
        }

        ResetCharPOS(vCHAR, vCHAR.transform.parent);
    }

    /// <summary>
    /// The selected slot's collider moves to local z -100 and the other two move back to 0. This
    /// needs at least three entries in m_vColliderSet.
    /// </summary>
    protected void SetCharColliderPOS()
    {
        for (int i = 0; i < 3; i++)
        {
            Vector3 vTemp = m_vColliderSet[i].localPosition;
            m_vColliderSet[i].localPosition = new Vector3(vTemp.x, vTemp.y, i == m_btSlotIndex ? -100 : 0);
        }
    }

    /// <summary>
    /// Nothing is updated when the slot has no character data, so the panel keeps its previous
    /// values.
    /// </summary>
    protected void ResetCharInfo()
    {
        TM_CharacterDB vData = a_vAccountCtrl.GetCharacterDB(SlotToChar(m_btSlotIndex));
        if (vData == null)
        {
            return;
        }

        if (GetCharInfos(CharacterInfo_Type.name) && GetCharInfos(CharacterInfo_Type.name).GetComponent<UILabel>())
        {
            GetCharInfos(CharacterInfo_Type.name).GetComponent<UILabel>().text = Localization.Get(vData.a_strNameKey);
        }

        if (GetCharInfos(CharacterInfo_Type.detail) && GetCharInfos(CharacterInfo_Type.detail).GetComponent<UILabel>())
        {
            GetCharInfos(CharacterInfo_Type.detail).GetComponent<UILabel>().text = Localization.Get(vData.a_vClassData.a_strDetailInfoKey);
        }

        if (GetCharInfos(CharacterInfo_Type.lv) && GetCharInfos(CharacterInfo_Type.lv).GetComponent<UILabel>())
        {
            GetCharInfos(CharacterInfo_Type.lv).GetComponent<UILabel>().text = "Lv. " + vData.a_iLevel.ToString();
        }

        // This is an integer percentage that is truncated, not rounded. Level EXP 450 with a
        // maximum of 1000 gives 45, so the bar shows 0.45; 999 out of 1000 gives 99. A maximum of
        // 0 or less gives 0 and avoids dividing by zero.
        long lEXP = vData.a_lMaxEXP > 0 ? ((vData.a_lLevelEXP * 100) / vData.a_lMaxEXP) : 0;

        if (GetCharInfos(CharacterInfo_Type.expbar) && GetCharInfos(CharacterInfo_Type.expbar).GetComponent<UIProgressBar>())
        {
            GetCharInfos(CharacterInfo_Type.expbar).GetComponent<UIProgressBar>().value = (float)lEXP / 100.0f;
        }

        if (GetCharInfos(CharacterInfo_Type.exp) && GetCharInfos(CharacterInfo_Type.exp).GetComponent<UILabel>())
        {
            ResetFormatKEY(GetCharInfos(CharacterInfo_Type.exp).GetComponent<UILabel>(), "text_key_ui_format_val_rate", lEXP);
        }

        if (GetCharInfos(CharacterInfo_Type.ap) && GetCharInfos(CharacterInfo_Type.ap).GetComponent<UILabel>())
        {
            GetCharInfos(CharacterInfo_Type.ap).GetComponent<UILabel>().text = InsertComma(vData.GetSTAT(TM_StatType.AP).ToString());
        }

        if (GetCharInfos(CharacterInfo_Type.dp) && GetCharInfos(CharacterInfo_Type.dp).GetComponent<UILabel>())
        {
            GetCharInfos(CharacterInfo_Type.dp).GetComponent<UILabel>().text = InsertComma(vData.GetSTAT(TM_StatType.DP).ToString());
        }

        if (GetCharInfos(CharacterInfo_Type.hp) && GetCharInfos(CharacterInfo_Type.hp).GetComponent<UILabel>())
        {
            GetCharInfos(CharacterInfo_Type.hp).GetComponent<UILabel>().text = InsertComma(vData.GetSTAT(TM_StatType.HP).ToString());
        }

        // statset component f(x)
        if (vData.a_iLevel > 1)
        {
            if (GetCharInfos(CharacterInfo_Type.statset)) 
            {
                GetCharInfos(CharacterInfo_Type.statset).SetActive(true);
            }

            if (GetCharInfos(CharacterInfo_Type.diagram))
            {
                GetCharInfos(CharacterInfo_Type.diagram).SetActive(false);
            }
        }
        else
        {
            if (GetCharInfos(CharacterInfo_Type.statset))
            {
                GetCharInfos(CharacterInfo_Type.statset).SetActive(false);
            }

            if (GetCharInfos(CharacterInfo_Type.diagram))
            {
                GetCharInfos(CharacterInfo_Type.diagram).SetActive(true);
            }

            UISprite vSprite = GetCharInfos(CharacterInfo_Type.diagram).GetComponent<UISprite>();
            if (vSprite)
            {
                // Class IDs other than 1, 2 and 3 leave the sprite name as it was.
                switch (vData.a_vClassData.a_iID)
                {
                case 1: vSprite.spriteName = "Buster"; break;
                case 2: vSprite.spriteName = "Saber"; break;
                case 3: vSprite.spriteName = "Pain"; break;
                }
            }
        }
    }

    /// <summary>
    /// Only the first message box found among the popup children is closed per press. Popups
    /// without a TM_MessageBoxCtrl do not stop the screen from saving and leaving.
    /// </summary>
    protected override void OnTouchBackButton()
    {
        if (Input.GetButtonDown("Back") && !m_bBackBtnCheck)
        {
            // 팝업이 열러 있다면, 팝업부터 닫음
            if (m_vPopupUIs.transform.childCount > 0)
            {
                for (int i = 0; i < m_vPopupUIs.transform.childCount; i++)
                {
                    TM_MessageBoxCtrl vMessageBox = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_MessageBoxCtrl>();
                    if (vMessageBox != null)
                    {
                        DestroyUI(vMessageBox.gameObject);
                        return;
                    }
                }
            }

            // 선택한 캐릭터 DB 갱신, 서버 동기화 후 맵이동
            UpdateAccountAndLoadScene();
        }
    }
}
