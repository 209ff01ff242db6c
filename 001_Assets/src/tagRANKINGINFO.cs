/// <summary>
/// Struct holding one ranking entry: its rank, nickname, byte and long IDs, and a TM_GearItem.
/// </summary>
public struct tagRANKINGINFO
{
    public int m_iRanking;
    public string m_strNickName;
    public byte m_btClassID;
    public long m_lEXP;
    public long m_lCharNo;
    public byte m_btGameDB;
    public byte m_btItemGameDB;
    public TM_GearItem m_vGearITEM;
}
