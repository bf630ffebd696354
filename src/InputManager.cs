using System;
using UnityEngine;

/// <summary>
/// Turns the pointer's drags into swipes: TouchSwipe is raised when a mostly horizontal drag ends.
/// </summary>
public class InputManager : MonoBehaviour
{
	public enum Swipe
	{
		Left,
		Right
	}

	const float MinSwipeDistance = 50f;

	public static InputManager Instance;

	public event EventHandler<Swipe> TouchSwipe;

	Vector3 m_DragStart;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
			m_DragStart = Input.mousePosition;

		if (Input.GetMouseButtonUp(0))
		{
			Vector3 drag = Input.mousePosition - m_DragStart;
			if (Mathf.Abs(drag.x) >= MinSwipeDistance && Mathf.Abs(drag.x) > Mathf.Abs(drag.y) && TouchSwipe != null)
				TouchSwipe(this, drag.x < 0 ? Swipe.Left : Swipe.Right);
		}
	}
}
