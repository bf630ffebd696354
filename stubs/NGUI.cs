// Stand-in for the NGUI widget kit, on the Unity stand-in: widgets, panels, the table and the
// helpers that the menus call. There are no fonts or atlases, so a label measures 10 units a
// character and 20 a line, a sprite is a blank 40 by 40, and nothing is drawn. A touch on a
// button reaches it as NGUI sends it, with SendMessage("OnClick").
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public virtual Vector3 localSize { get { return new Vector3(40, 40, 0); } }
}

public class UILabel : UIWidget
{
	public string text = "";

	public override Vector3 localSize
	{
		get
		{
			string[] lines = text.Split('\n');
			int width = 0;
			foreach (string line in lines)
				width = Mathf.Max(width, line.Length);
			return new Vector3(width * 10, lines.Length * 20, 0);
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName = "";

	/// <summary>
	/// Puts the sprite on whole pixels.
	/// </summary>
	public void MakePixelPerfect()
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), position.z);
	}
}

public class UIPanel : MonoBehaviour
{
	/// <summary>
	/// Centre x, y and size z, w of the visible region, in the panel's own space.
	/// </summary>
	public Vector4 clipRange;
}

public class UITable : MonoBehaviour
{
	const float Padding = 10;

	/// <summary>
	/// Stacks the active rows from the top down, each as tall as its widgets.
	/// </summary>
	public void Reposition()
	{
		float top = 0;
		foreach (Transform row in transform)
		{
			if (row.gameObject.activeSelf)
			{
				Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(row, row);
				row.localPosition = new Vector3(0, top - (bounds.center.y + bounds.size.y / 2), 0);
				top -= bounds.size.y + Padding;
			}
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>
	/// Scrolls the content vertically: 0 shows its top in the clip region, 1 its bottom. The panel
	/// moves against its clip region, so the region stays where it is on screen.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel panel = GetComponent<UIPanel>();
		Vector4 clip = panel.clipRange;
		Bounds content = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);

		float scroll = Mathf.Max(0, content.size.y - clip.w) * Mathf.Clamp01(y);
		float centre = content.center.y + content.size.y / 2 - clip.w / 2 - scroll;

		transform.localPosition = transform.localPosition + new Vector3(0, clip.y - centre, 0);
		clip.y = centre;
		panel.clipRange = clip;
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

public static class NGUIMath
{
	/// <summary>
	/// The box around the active widgets of content and its children, in relativeTo's space.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = min * -1;
		foreach (UIWidget widget in widgets)
		{
			Vector3 centre = widget.transform.position - relativeTo.position;
			min = Vector3.Min(min, centre - widget.localSize * 0.5f);
			max = Vector3.Max(max, centre + widget.localSize * 0.5f);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
