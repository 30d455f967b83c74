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

	private Renderer[] arrey_childObjs;

	private List<Renderer> list_gameobject;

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
		Transform transform = camera.transform;
		camera.fieldOfView += 5f;
		Vector2 vector = camera.WorldToViewportPoint(worldPos);
		camera.fieldOfView -= 5f;
		Vector3 normalized = (worldPos - transform.position).normalized;
		double num = Vector3.Dot(transform.forward, normalized);
		if (num > 0.0 && (double)vector.x >= 0.0 && (double)vector.x <= 1.0 && (double)vector.y >= 0.0 && (double)vector.y <= 1.0)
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
		arrey_childObjs = base.transform.GetComponentsInChildren<Renderer>();
		list_gameobject = new List<Renderer>();
		for (int i = 0; i < arrey_childObjs.Length; i++)
		{
			Renderer item = arrey_childObjs[i];
			GameObject gameObject = arrey_childObjs[i].gameObject;
			// Only mesh renderers not tagged ViewIgnore are managed. With checkCollider set,
			// objects that have colliders are skipped.
			if (!gameObject.CompareTag("ViewIgnore") && (bool)gameObject.GetComponent<MeshFilter>() && (!checkCollider || !gameObject.GetComponent<Collider>()))
			{
				list_gameobject.Add(item);
			}
		}
		UpdateRender();
		GenericHelper.StartCoroutine(UpdateRenderGener());
	}

	public void UpdateRender()
	{
		for (int i = 0; i < list_gameobject.Count; i++)
		{
			Renderer renderer = list_gameobject[i];
			GameObject gameObject = list_gameobject[i].gameObject;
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
			if (list_gameobject.Count <= 0)
			{
				yield break;
			}
			List<Renderer> array_temp = new List<Renderer>();
			for (int i = 0; i < list_gameobject.Count; i++)
			{
				if (Vector3.Distance(list_gameobject[i].transform.position, camera_.transform.position) < checkLength)
				{
					array_temp.Add(list_gameobject[i]);
				}
			}
			for (int j = 0; j < array_temp.Count; j++)
			{
				Renderer renderer = array_temp[j];
				GameObject gameObject = array_temp[j].gameObject;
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
