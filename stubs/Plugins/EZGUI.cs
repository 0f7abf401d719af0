// Stand-in for the EZGUI plugin (Above and Beyond Software's GUI kit), called members only: buttons
// invoke their callback by name (MonoBehaviour.Invoke reaches private methods), panel managers keep
// the current panel, scroll lists hold items with Data/Text and a selection, texts hold their text.
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, RELEASE, TAP, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
}

public class UIButton : MonoBehaviour
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;
	private CONTROL_STATE state = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState { get { return state; } }

	public void SetControlState(CONTROL_STATE s) { state = s; }

	// the pointer's event on this button: its state follows, and the callback runs on whenToInvoke
	public void OnInput(POINTER_INFO ptr)
	{
		if (state == CONTROL_STATE.DISABLED) return;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) state = CONTROL_STATE.ACTIVE;
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) state = CONTROL_STATE.NORMAL;
		else state = CONTROL_STATE.OVER;
		bool fires = ptr.evt == whenToInvoke || (whenToInvoke == POINTER_INFO.INPUT_EVENT.TAP && ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE);
		if (fires && scriptWithMethodToInvoke != null && methodToInvoke != "")
			scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
	}
}

public class UIBtnChangePanel : MonoBehaviour
{
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
}

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public void SetColor(Color c) { color = c; }
}

public class UITextField : MonoBehaviour
{
	public string text = "";
	public string Text { get { return text; } set { text = value ?? ""; } }
}

/// <summary>
/// No members here, unlike EZGUI's slider, which has a Value and a change callback.
/// </summary>
public class UISlider : MonoBehaviour { }

public class UIStateToggleBtn : MonoBehaviour
{
	private int state;
	public void SetState(int s) { state = s; }
}

public class UIPanel : MonoBehaviour
{
	public int index;

	/// <summary>
	/// Only the manager's current panel changes here; EZGUI's own panels also play their bring-in
	/// transitions when brought in, and this stub plays none.
	/// </summary>
	public void BringIn()
	{
		UIPanelManager manager = transform.parent == null ? null : transform.parent.GetComponent<UIPanelManager>();
		if (manager != null) manager.BringIn(this);
	}
}

public class UIPanelManager : MonoBehaviour
{
	public UIPanel initialPanel;
	private UIPanel current;
	private readonly List<UIPanel> removed = new List<UIPanel>();

	private List<UIPanel> Panels()
	{
		List<UIPanel> panels = new List<UIPanel>();
		foreach (Transform child in transform)
		{
			UIPanel p = child.GetComponent<UIPanel>();
			if (p != null && !removed.Contains(p)) panels.Add(p);
		}
		panels.Sort((a, b) => a.index.CompareTo(b.index));
		return panels;
	}

	// the panel brought in last; before any, the initial panel
	public UIPanel CurrentPanel { get { return current != null ? current : initialPanel; } }

	internal void BringIn(UIPanel panel) { current = panel; }

	// brings in the child panel of that name (a panel of that name is made when none is there)
	public void BringIn(string panelName)
	{
		foreach (UIPanel p in Panels())
			if (p.name == panelName) { current = p; return; }
		GameObject go = new GameObject(panelName);
		go.transform.parent = transform;
		current = go.AddComponent<UIPanel>();
		current.index = Panels().Count;
	}

	public void Dismiss() { current = null; }

	public bool MoveForward() { return Move(1); }
	public bool MoveBack() { return Move(-1); }
	private bool Move(int step)
	{
		List<UIPanel> panels = Panels();
		int at = panels.IndexOf(CurrentPanel) + step;
		if (at < 0 || at >= panels.Count) return false;
		current = panels[at];
		return true;
	}

	public void RemoveChild(GameObject panel)
	{
		UIPanel p = panel.GetComponent<UIPanel>();
		if (p != null) removed.Add(p);
		if (current == p) current = null;
	}
}

public class UIListItem : MonoBehaviour
{
	public object Data;
	public string text = "";
	public int index;

	public string Text { get { return text; } set { text = value ?? ""; } }
	public int Index { get { return index; } set { index = value; } }
}

public class UIScrollList : MonoBehaviour
{
	private readonly List<UIListItem> items = new List<UIListItem>();
	private UIListItem selected;

	public int Count { get { return items.Count; } }
	public UIListItem SelectedItem { get { return selected; } }

	public void SetSelectedItem(int index) { selected = GetItem(index); }

	public UIListItem GetItem(int index) { return index >= 0 && index < items.Count ? items[index] : null; }

	public void ClearList(bool destroy)
	{
		foreach (UIListItem item in items)
			if (destroy) Destroy(item.gameObject);
		items.Clear();
		selected = null;
	}

	public UIListItem CreateItem(GameObject prefab) { return CreateItem(prefab, items.Count, null); }
	public UIListItem CreateItem(GameObject prefab, string text) { return CreateItem(prefab, items.Count, text); }
	public UIListItem CreateItem(GameObject prefab, int insertIndex) { return CreateItem(prefab, insertIndex, null); }
	/// <summary>
	/// Items are only kept in order and re-indexed here; EZGUI's scroll list also positions its
	/// items and clips them to its viewable area, and nothing is laid out in this stub.
	/// </summary>
	public UIListItem CreateItem(GameObject prefab, int insertIndex, string text)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		UIListItem item = go.GetComponent<UIListItem>();
		if (item == null) item = go.AddComponent<UIListItem>();
		if (text != null) item.Text = text;
		insertIndex = Mathf.Clamp(insertIndex, 0, items.Count);
		items.Insert(insertIndex, item);
		for (int i = 0; i < items.Count; i++) items[i].Index = i;
		return item;
	}
}
