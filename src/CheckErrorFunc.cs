/// <summary>
/// Editor check named by a BipedGizmoAttribute: a public static method of the component's class
/// that returns true when the component is set up wrong.
/// </summary>
public delegate bool CheckErrorFunc(UnityEngine.MonoBehaviour mono);
