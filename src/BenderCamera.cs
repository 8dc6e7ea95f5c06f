/*
 * Widens the vertical field of view by extraCullHeight for culling only, keeping the horizontal
 * extent, then restores the normal projection before rendering.
 */
using UnityEngine;

public class BenderCamera : MonoBehaviour
{
	public Camera _camera;
	[Range(0.0f, 0.5f)]
	public float extraCullHeight = 0.3f;

	void Start()
	{
		if( _camera == null )
			_camera = GetComponent<Camera>();
	}

	void OnPreCull()
	{
		var aspect = _camera.aspect;
		var fovY = _camera.fieldOfView;

		float cullTan = Mathf.Tan( fovY * Mathf.Deg2Rad * 0.5F );

		// x/cullRadius = tan(fov)
		var cullRadius = cullTan * aspect;
		var extendedFovY =  fovY * (1 + extraCullHeight);

		// With fovY 60, aspect 1.778 and extra 0.3, the extended fovY is 78, and aspect2 = 1.026 /
		// tan 39 ≈ 1.267.
		float aspect2 = (cullRadius) / Mathf.Tan( extendedFovY * Mathf.Deg2Rad * 0.5F );
		_camera.projectionMatrix = Matrix4x4.Perspective(extendedFovY, aspect2, _camera.nearClipPlane, _camera.farClipPlane);
	}

	void OnPreRender()
	{
		_camera.ResetProjectionMatrix();
	}
}
