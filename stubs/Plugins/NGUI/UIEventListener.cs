// Stand-in for NGUI's UIEventListener and UICamera: the OnClick and OnPress messages that the
// host sends to a touched object reach the delegates; UICamera.currentObject is the object under
// the touch, set by the host before it sends the touch.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go)
	{
		return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject currentObject;
}
