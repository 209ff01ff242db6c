// A small replacement for the NGUI UI kit, written for this project (not NGUI's code): controls that answer touches (OnClick, OnPress, OnDrag messages).
using System.Collections.Generic;
using UnityEngine;

// Runs its lists when its object is touched.
public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}

	/// <summary>
	/// Only click, press and release run lists in this stub; NGUI's UIEventTrigger also has lists
	/// for hover, select, double-click and drag events.
	/// </summary>
	void OnClick() { Run(onClick); }
	void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }
}

// Passes the touches it is set to pass on to another object.
public class UIForwardEvents : MonoBehaviour
{
	GameObject mTarget;
	public GameObject target { get { return mTarget; } set { mTarget = value; } }
	public bool onHover = false;
	public bool onPress = false;
	public bool onClick = false;
	public bool onSelect = false;
	public bool onDrag = false;

	void Forward(bool on, string message, object arg)
	{
		if (on && NGUITools.GetActive(mTarget) && enabled) mTarget.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	void OnHover(bool isOver) { Forward(onHover, "OnHover", isOver); }
	void OnPress(bool pressed) { Forward(onPress, "OnPress", pressed); }
	void OnClick() { Forward(onClick, "OnClick", null); }
	void OnSelect(bool selected) { Forward(onSelect, "OnSelect", selected); }
	void OnDrag(Vector2 delta) { Forward(onDrag, "OnDrag", delta); }
}

// Plays a sound on click. This build has no audio output, so playing it changes nothing.
public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
	public float pitch = 1f;

	/// <summary>
	/// Play is empty and no touch handler calls it in this stub, whereas NGUI's UIPlaySound plays
	/// audioClip at its volume and pitch when its trigger fires.
	/// </summary>
	public void Play() { }
}

// Plays the tweens of a group on its target (its own object when none is set) when clicked or asked.
public class UIPlayTween : MonoBehaviour
{
	public static UIPlayTween current;

	GameObject mTarget;
	public GameObject tweenTarget { get { return mTarget; } set { mTarget = value; } }
	public int tweenGroup = 0;
	public bool resetOnPlay = false;
	public bool includeChildren = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int mActive;

	void OnClick() { if (enabled) Play(true); }

	public void Play(bool forward)
	{
		mActive = 0;
		GameObject go = mTarget != null ? mTarget : gameObject;
		if (!NGUITools.GetActive(go)) return;

		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			++mActive;
			if (resetOnPlay) { tw.Play(forward); tw.ResetToBeginning(); }
			EventDelegate.Add(tw.onFinished, OnFinished, true);
			tw.Play(forward);
		}
	}

	void OnFinished()
	{
		if (--mActive != 0 || current != null) return;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = null; }
	}
}

// On/off switch; a click flips it, and switching one of a group on switches the others off.
public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	UIWidget mActiveSprite;
	public UIWidget activeSprite { get { return mActiveSprite; } set { mActiveSprite = value; } }

	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick() { if (enabled && UICamera.currentTouchID != -2) value = !value; }

	public void Set(bool state) { Set(state, true); }

	public void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (mActiveSprite != null) mActiveSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state) return;

		if (group != 0 && state)
		{
			foreach (UIToggle other in list.ToArray())
				if (other != this && other.group == group) other.Set(false);
		}
		mIsActive = state;
		// The sprite's alpha is set at once in this stub; NGUI's UIToggle fades it with a short
		// tween unless instantTween is set.
		if (mActiveSprite != null) mActiveSprite.alpha = state ? 1f : 0f;

		if (notify && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

// Text field. The typed text is set through value; Submit() sends it as the Enter key does.
public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public int characterLimit = 0;
	public string defaultText = "";
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] UILabel mLabel;
	public UILabel label { get { return mLabel; } set { mLabel = value; UpdateLabel(); } }

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	public void Set(string text, bool notify)
	{
		text = text ?? "";
		if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
		if (mValue == text) return;
		mValue = text;
		UpdateLabel();
		if (notify && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	public void Submit()
	{
		if (!NGUITools.GetActive(this) || current != null) return;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}

	void UpdateLabel()
	{
		if (mLabel != null) mLabel.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
	}
}

// A bar filled by its value (0..1); changes run onChange.
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { Set(value, true); }
	}

	public void Set(float val, bool notify)
	{
		val = Mathf.Clamp01(val);
		if (mValue == val) return;
		float before = value;
		// Only the stored value changes in this stub; NGUI's UIProgressBar also resizes its
		// foreground and moves its thumb to show the value.
		mValue = val;
		if (notify && before != value && current == null)
		{
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}
}

/// <summary>
/// An empty subclass in this stub, so touching or dragging it changes nothing; NGUI's UISlider sets
/// its value from presses and drags on its bar.
/// </summary>
public class UISlider : UIProgressBar { }
