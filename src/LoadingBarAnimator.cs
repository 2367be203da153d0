/*
 * Scrolls the renderer's material texture horizontally at scrollSpeed offset units per second,
 * producing a moving stripe.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingBarAnimator : MonoBehaviour
{
	public float scrollSpeed;
	float offset = 0f;
	Material _material;
	public bool on = true;

	void Awake()
	{
		_material = GetComponent<Renderer>().material;
	}

	void Update()
	{
		offset += scrollSpeed * Time.deltaTime;
		_material.mainTextureOffset = new Vector2(offset, 0);
	}
}
