//------------------------------------------------------------------
//파일명		:	TM_InvenLevelData.cs
//기능			:	인벤토리 레벨 차트 (TM_INVENTORY_LEVEL_CHART), 행 ID 만 등록된다
//------------------------------------------------------------------
public class TM_InvenLevelData : TM_ChartData
{
	/// <summary>
	/// Declares no fields of its own, so each row holds only what TM_ChartData holds.
	/// </summary>
	public TM_InvenLevelData() { }
}
