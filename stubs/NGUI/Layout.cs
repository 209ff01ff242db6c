// A small replacement for the NGUI UI kit, written for this project (not NGUI's code): grids, tables, scroll views and springs.
using System.Collections.Generic;
using UnityEngine;

// What grids and tables share: the children they lay out, sorted, and laying out again when asked.
public abstract class UILayout : MonoBehaviour
{
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public delegate void OnReposition();

	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public OnReposition onReposition;
	public System.Comparison<Transform> onCustomSort;

	protected bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Start()
	{
		Reposition();
		enabled = false;
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	// The children it lays out, in the order it lays them out.
	public List<Transform> GetChildList()
	{
		List<Transform> list = NGUITools.Children(transform, hideInactive);
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public abstract void Reposition();
}

// Lays its children out in cells, row by row (or column by column).
public class UIGrid : UILayout
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index < list.Count ? list[index] : null;
	}

	/// <summary>
	/// Children are placed at once in this stub; NGUI's UIGrid can instead spring them into place
	/// (animateSmoothly) and keep them within the panel (keepWithinPanel).
	/// </summary>
	public override void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}

		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx, fy;
			if (arrangement == Arrangement.Horizontal)
			{
				fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
				fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			}
			else
			{
				fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
				fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			}
			foreach (Transform t in list)
			{
				Vector3 p = t.localPosition;
				t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
			}
		}
		if (onReposition != null) onReposition();
	}
}

// Lays its children out in columns, each cell as big as the widgets of its child.
public class UITable : UILayout
{
	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;

	public override void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
		int rows = (list.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < list.Count; ++i)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i], !hideInactive);
			Vector3 s = list[i].localScale;
			b = new Bounds(Vector3.Scale(b.center, s), Vector3.Scale(b.size, s));
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}

		float yOffset = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float xOffset = 0f;
			for (int c = 0; c < cols && r * cols + c < list.Count; ++c)
			{
				int i = r * cols + c;
				Bounds b = bounds[i];
				Vector3 pos = list[i].localPosition;
				pos.x = xOffset + padding.x - b.min.x;
				pos.y = direction == Direction.Down ? -yOffset - padding.y - b.max.y : yOffset + padding.y - b.min.y;
				list[i].localPosition = pos;
				xOffset += colWidth[c] + padding.x * 2f;
			}
			yOffset += rowHeight[r] + padding.y * 2f;
		}
		if (onReposition != null) onReposition();
	}
}

// Moves the content of its panel: the panel object moves and its clip offset moves back by as much.
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	/// <summary>
	/// This stub has no touch handling, so onDragStarted and onDragFinished are never called and
	/// the content moves only through code; NGUI's UIScrollView drags its content on press and
	/// drag, with momentum, and calls them.
	/// </summary>
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	// Bounds of the content in the panel's space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}

	// Scrolls so that the content sits at the given share (0..1) of its travel on each axis.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		// updateScrollbars is ignored, and a SpringPanel already running on the object is not
		// stopped, so it goes on moving the content afterwards; NGUI's UIScrollView disables that
		// spring first and updates its scroll bars when asked.
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx;
		float bottom = b.min.y + hy, top = b.max.y - hy;
		if (left > right) left = right = (left + right) * 0.5f;
		if (bottom > top) bottom = top = (bottom + top) * 0.5f;

		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);
		Vector3 move = Vector3.zero;
		if (canMoveHorizontally) move.x = clip.x - ox;
		if (canMoveVertically) move.y = clip.y - oy;
		MoveRelative(move);
	}

	public void ResetPosition()
	{
		if (!NGUITools.GetActive(this)) return;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, false);
	}
}

// Moves its object to target over the frames, moving the panel's clip offset back by as much.
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) { after = target; enabled = false; }
		transform.localPosition = after;

		UIPanel p = GetComponent<UIPanel>();
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			p.clipOffset = co;
		}
		if (done && onFinished != null)
		{
			current = this;
			onFinished();
			current = null;
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

// Keeps a few item objects under a scroll view and moves those that leave the view to its other end.
public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int minIndex = 0;
	public int maxIndex = 0;
	public bool hideInactive = false;
	public OnInitializeItem onInitializeItem;

	List<Transform> mChildren = new List<Transform>();

	bool horizontal
	{
		get
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			return sv != null && sv.movement == UIScrollView.Movement.Horizontal;
		}
	}

	/// <summary>
	/// WrapContent runs only from Start in this stub, so items do not wrap as the view scrolls
	/// unless it is called again; NGUI's UIWrapContent also hooks the panel's onClipMove to wrap on
	/// every move.
	/// </summary>
	void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
	}

	List<Transform> Collect()
	{
		mChildren = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeInHierarchy) mChildren.Add(t);
		}
		return mChildren;
	}

	public void SortBasedOnScrollMovement()
	{
		bool h = horizontal;
		Collect();
		if (h) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		ResetChildPositions(h);
	}

	void ResetChildPositions(bool h)
	{
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			t.localPosition = h ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i, h);
		}
	}

	// Moves the items that are further than half the strip from the view's centre to the other end.
	public void WrapContent()
	{
		if (mChildren.Count == 0) return;
		bool h = horizontal;
		float extents = itemSize * mChildren.Count * 0.5f;
		UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
		Vector3 center = Vector3.zero;
		if (p != null)
		{
			Vector4 clip = p.finalClipRegion;
			center = transform.InverseTransformPoint(p.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f)));
		}

		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			Vector3 pos = t.localPosition;
			float distance = h ? pos.x - center.x : pos.y - center.y;
			float shift = 0f;
			if (distance < -extents) shift = extents * 2f;
			else if (distance > extents) shift = -extents * 2f;
			if (shift == 0f) continue;
			if (h) pos.x += shift; else pos.y += shift;
			int realIndex = Mathf.RoundToInt((h ? pos.x : pos.y) / itemSize);
			if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
			{
				t.localPosition = pos;
				UpdateItem(t, i, h);
			}
		}
	}

	void UpdateItem(Transform item, int index, bool h)
	{
		if (onInitializeItem == null) return;
		int realIndex = Mathf.RoundToInt((h ? item.localPosition.x : item.localPosition.y) / itemSize);
		onInitializeItem(item.gameObject, index, realIndex);
	}
}

// Springs its scroll view so that a chosen child sits at the view's centre.
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	/// <summary>
	/// Centring happens only through CenterOn in this stub; NGUI's UICenterOnChild also recentres
	/// on the nearest child when a drag on the scroll view finishes and runs its onCenter callback.
	/// </summary>
	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel p = sv != null ? sv.panel : null;
		if (target == null || p == null) return;

		Vector4 clip = p.finalClipRegion;
		Transform pt = p.transform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - new Vector3(clip.x, clip.y, 0f);
		if (!sv.canMoveHorizontally) offset.x = 0f;
		if (!sv.canMoveVertically) offset.y = 0f;
		offset.z = 0f;

		mCenteredObject = target.gameObject;
		SpringPanel.Begin(p.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
	}
}
