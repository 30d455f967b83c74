/*
 * Holds a position, rotation and scale apart from any Transform, and caches the rotation's right,
 * up and forward axes whenever rotation is set. Setting one of those axes applies the shortest
 * rotation from the current axis to the new direction, so the other two axes turn with it. Both
 * matrices are rebuilt from the stored values on every read. The Transform constructor copies
 * world position, rotation and lossy scale.
 */
using UnityEngine;

public class TransformInfo
{
	private Vector3 _position;

	private Quaternion _rotation;

	private Vector3 _right;

	private Vector3 _up;

	private Vector3 _forward;

	private Vector3 _scale;

	public Vector3 position {
		get {
			return this._position;
		}
		set {
			this._position = value;
		}
	}

	public Quaternion rotation {
		get {
			return this._rotation;
		}
		set {
			this._rotation = value;
			this._right = value * Vector3.right;
			this._up = value * Vector3.up;
			this._forward = value * Vector3.forward;
		}
	}

	public Vector3 right {
		get {
			return this._right;
		}
		set {
			this.rotation = Quaternion.FromToRotation(this._right, value) * this._rotation;
		}
	}

	public Vector3 up {
		get {
			return this._up;
		}
		set {
			this.rotation = Quaternion.FromToRotation(this._up, value) * this._rotation;
		}
	}

	public Vector3 forward {
		get {
			return this._forward;
		}
		set {
			this.rotation = Quaternion.FromToRotation(this._forward, value) * this._rotation;
		}
	}

	public Vector3 scale {
		get {
			return this._scale;
		}
		set {
			this._scale = value;
		}
	}

	public Matrix4x4 localToWorldMatrix {
		get {
			return Matrix4x4.TRS(this._position, this._rotation, this._scale);
		}
	}

	public Matrix4x4 worldToLocalMatrix {
		get {
			return Matrix4x4.Inverse(Matrix4x4.TRS(this._position, this._rotation, this._scale));
		}
	}

	public TransformInfo()
	{
		this.position = Vector3.zero;
		this.rotation = Quaternion.identity;
		this.scale = Vector3.one;
	}

	public TransformInfo(Transform transform)
	{
		this.position = transform.position;
		this.rotation = transform.rotation;
		this.scale = transform.lossyScale;
	}
}
