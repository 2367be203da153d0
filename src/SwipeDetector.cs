/*
 * Detects horizontal swipes from mouse down and up on this object's collider. A release more than
 * horizontalSwipeLength pixels left of the press raises OnHorizontalSwipeLeft, and a release that
 * far to the right raises OnHorizontalSwipeRight.
 */
using System;
using UnityEngine;

public class SwipeDetector : MonoBehaviour
{
    public float horizontalSwipeLength;
    public float verticalSwipeLength;

    public Action OnHorizontalSwipeRight;
    public Action OnHorizontalSwipeLeft;

    Vector3 startSwipePos;

    public void OnMouseDown()
    {
        startSwipePos = Input.mousePosition;
    }

    public void OnMouseUp()
    {
        // Example: with length 100 and a press at x=500, a release at 350 gives 150 > 100, a left
        // swipe. A release at 650 gives -150 < -100, a right swipe.
        if (startSwipePos.x - Input.mousePosition.x > horizontalSwipeLength)
        {
            if (OnHorizontalSwipeLeft != null)
                OnHorizontalSwipeLeft();
        }
        if (startSwipePos.x - Input.mousePosition.x < -1 * horizontalSwipeLength)
        {
            if (OnHorizontalSwipeRight != null)
                OnHorizontalSwipeRight();
        }
    }
}
