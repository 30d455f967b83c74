using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerView : MonoBehaviour
{
	private bool isRendering;

	private float curtTime;

	private float lastTime;

	public float waitTime = 0.1f;

	public float checkLength = 45f;

	public Camera camera_;

	public bool checkCollider;

	private Renderer[] childRenderers;

	private List<Renderer> managedRenderers;

	private void OnWillRenderObject()
	{
		curtTime = Time.time;
	}

	/// <summary>
	/// Widens the field of view by 5 degrees just for this projection, then restores it. The dot
	/// test rejects points behind the camera.
	/// </summary>
	public bool IsInView(Vector3 worldPos, Camera camera)
	{
		Transform cameraTransform = camera.transform;
		camera.fieldOfView += 5f;
		Vector2 viewportPoint = camera.WorldToViewportPoint(worldPos);
		camera.fieldOfView -= 5f;
		Vector3 toPoint = (worldPos - cameraTransform.position).normalized;
		double facing = Vector3.Dot(cameraTransform.forward, toPoint);
		if (facing > 0.0 && (double)viewportPoint.x >= 0.0 && (double)viewportPoint.x <= 1.0 && (double)viewportPoint.y >= 0.0 && (double)viewportPoint.y <= 1.0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds frustum planes with the field of view widened by 5 and the far plane set to 35, then
	/// restores both before testing.
	/// </summary>
	public bool IsVisible(Bounds bounds, Camera camera)
	{
		float farClipPlane = camera.farClipPlane;
		camera.fieldOfView += 5f;
		camera.farClipPlane = 35f;
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		camera.fieldOfView -= 5f;
		camera.farClipPlane = farClipPlane;
		return GeometryUtility.TestPlanesAABB(planes, bounds);
	}

	private void Start()
	{
		childRenderers = base.transform.GetComponentsInChildren<Renderer>();
		managedRenderers = new List<Renderer>();
		for (int i = 0; i < childRenderers.Length; i++)
		{
			Renderer renderer = childRenderers[i];
			GameObject gameObject = childRenderers[i].gameObject;
			// Only mesh renderers not tagged ViewIgnore are managed. With checkCollider set,
			// objects that have colliders are skipped.
			if (!gameObject.CompareTag("ViewIgnore") && (bool)gameObject.GetComponent<MeshFilter>() && (!checkCollider || !gameObject.GetComponent<Collider>()))
			{
				managedRenderers.Add(renderer);
			}
		}
		UpdateRender();
		GenericHelper.StartCoroutine(UpdateRenderGener());
	}

	public void UpdateRender()
	{
		for (int i = 0; i < managedRenderers.Count; i++)
		{
			Renderer renderer = managedRenderers[i];
			GameObject gameObject = managedRenderers[i].gameObject;
			if (IsVisible(renderer.bounds, camera_))
			{
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Rechecks only renderers within checkLength of the camera, waiting waitTime after each one,
	/// so one pass over n near objects takes about n times waitTime.
	/// </summary>
	private IEnumerator UpdateRenderGener()
	{
		while (true)
		{
			if (managedRenderers.Count <= 0)
			{
				yield break;
			}
			List<Renderer> nearRenderers = new List<Renderer>();
			for (int i = 0; i < managedRenderers.Count; i++)
			{
				if (Vector3.Distance(managedRenderers[i].transform.position, camera_.transform.position) < checkLength)
				{
					nearRenderers.Add(managedRenderers[i]);
				}
			}
			for (int j = 0; j < nearRenderers.Count; j++)
			{
				Renderer renderer = nearRenderers[j];
				GameObject gameObject = nearRenderers[j].gameObject;
				if (IsVisible(renderer.bounds, camera_))
				{
					gameObject.SetActive(true);
				}
				else
				{
					gameObject.SetActive(false);
				}
				yield return new WaitForSeconds(waitTime);
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
