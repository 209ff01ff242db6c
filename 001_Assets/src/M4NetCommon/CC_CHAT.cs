/*
 * Plain data class whose public fields all start at default values; it holds no logic.
 */
namespace M4NetCommon {
	public class CC_CHAT {

		public GROUP_TYPE m_eTYPE;
		public int m_iGameGroupID; 
		public long m_lUnitID;
		public SHOW_TYPE m_eShowType;
		public SHOW_KIND m_eShowKind;
		public string m_strNAME;
		public string m_strMSG;

		public CC_CHAT(){}

	}

}
