using UnityEngine;

public class ModelAttach : MonoBehaviour
{
	[ReadOnly]
	public Transform self;

	public Transform attach;

	public Vector3 offset_pos = Vector3.zero;

	public Vector3 offset_scale = Vector3.zero;

	/// <summary>
	/// Copies the target's rotation each frame. Position and scale are offset additively, so a zero
	/// offset_scale matches the target's local scale.
	/// </summary>
	private void Awake()
	{
		self = base.transform;
	}

	private void Update()
	{
		self.rotation = attach.rotation;
		self.position = attach.position + offset_pos;
		self.localScale = attach.localScale + offset_scale;
	}
}
