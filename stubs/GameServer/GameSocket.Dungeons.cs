// Stand-in for the game's server (not the real server): a subjugation's saves in play, its gold and EXP so far
// (CS_SAVESTAGERESOURCE_ACK with what is saved) and each item it drops (CS_SAVESTAGEITEM_ACK with the item's GUID).
using M4NetCommon;

namespace TM_GameServer
{
	public partial class GameSocket
	{
		void SaveStageResource(Conn c, CS_SAVESTAGERESOURCE_REQ r)
		{
			CS_SAVESTAGERESOURCE_ACK a = new CS_SAVESTAGERESOURCE_ACK { nIndex = r.nIndex };
			lock (m_vState)
			{
				Account vAcc = m_vState.Find(c.m_lUserID);
				GameApi.SaveStage(vAcc, r.nStageID, r.lGold, r.lExp);
				a.lGold = vAcc.m_lStageGold;
				a.lExp = vAcc.m_lStageEXP;
			}
			Send(c, (short)CS_PROTOCOL.CS_SAVESTAGERESOURCE_ACK, a);
		}

		void SaveStageItem(Conn c, CS_SAVESTAGEITEM_REQ r)
		{
			long lGUID;
			lock (m_vState)
				GameApi.StageItem(m_vState.Find(c.m_lUserID), lGUID = m_vState.NewItemGUID(), r);
			Send(c, (short)CS_PROTOCOL.CS_SAVESTAGEITEM_ACK, new CS_SAVESTAGEITEM_ACK { nIndex = r.nIndex, lGUID = lGUID });
		}
	}
}
