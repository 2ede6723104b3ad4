using UnityEngine;

/// <summary>
/// The camp camera: what it follows and where the view's centre sits.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager Instance;
	public static Camera Camera;

	public DrawnObject m_followTarget;
	public float[] m_centerOffset = new float[4];	// left, top, right, bottom

	void Awake()
	{
		Instance = this;
		Camera = gameObject.AddComponent<Camera>();
	}

	public void SetFollowTarget(DrawnObject target, bool snap)
	{
		m_followTarget = target;
	}

	public void SetCameraCenterOffset(float left, float top, float right, float bottom)
	{
		m_centerOffset = new float[] { left, top, right, bottom };
	}
}
