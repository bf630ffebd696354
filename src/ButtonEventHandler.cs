using System;
using UnityEngine;

/// <summary>
/// Raises onTouchUpInside when a touch ends on this button, which NGUI reports with OnClick.
/// </summary>
public class ButtonEventHandler : MonoBehaviour
{
	public event EventHandler onTouchUpInside;

	void OnClick()
	{
		if (onTouchUpInside != null)
			onTouchUpInside(this, EventArgs.Empty);
	}
}
