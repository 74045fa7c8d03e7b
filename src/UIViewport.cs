/*
 * Each LateUpdate, fits this camera's viewport to the on-screen box between topLeft and
 * bottomRight, as seen by sourceCamera (the main camera by default). It also sets the orthographic
 * size to fullSize times the box's height fraction.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1.0f;

	Camera mCam;

	// Use this for initialization
	void Start ()
	{
		mCam = camera;
		
		if (sourceCamera == null)	
		{
			sourceCamera = Camera.main;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if (topLeft != null && bottomRight != null)	
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			Rect rect = new Rect();
			
			rect.x = tl.x / Screen.width;
			// Screen y grows upward, so the bottom-right corner gives the rect's lower edge.
			rect.y = br.y / Screen.height;
			rect.width = (br.x - tl.x) / Screen.width;
			rect.height = (tl.y - br.y) / Screen.height;
			
			float newSize = fullSize * rect.height;
			
			// Assigns only on change.
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}
			
			if (mCam.orthographicSize != newSize)	
			{
				mCam.orthographicSize = newSize;
			}
		}
	}
}
