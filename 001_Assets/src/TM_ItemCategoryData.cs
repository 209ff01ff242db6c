//------------------------------------------------------------------
//파일명		:	TM_ItemCategoryData.cs
//기능			:	아이템 분류 차트 (TM_ITEM_CATEGORY_CHART), 행 ID 만 등록된다
//------------------------------------------------------------------
public class TM_ItemCategoryData : TM_ChartData
{
	/// <summary>
	/// Rows hold only the ID loaded by the base class; no extra keys are read.
	/// </summary>
	public TM_ItemCategoryData() { }
}
