/*
 * Holds move, look and zoom speeds for a free camera and caches the CinemachineBrain on the same
 * object in Awake. StartLooking hides and locks the cursor, and StopLooking restores it.
 */
using UnityEngine;
using Cinemachine;
using Biped;

public class FreeCamera : MonoBehaviour
{
    #region Public Fields
    //移动速度
    public float movementSpeed = 10f;
    //加速剂量
    public float fastMovementSpeed = 100f;
    //视野敏感速度
    public float freeLookSensitivity = 3f;
    //缩放速度
    public float zoomSensitivity = 10f;
    //加速缩放剂量
    public float fastZoomSensitivity = 50f;
    #endregion

    #region Private Fields

    //是否处于自由观察状态
    bool looking = false;

    public bool enterFreeCamera = false;

    //虚拟摄像机
    CinemachineBrain brain;

    #endregion
    #region Awake

    void Awake()
    {
        brain = GetComponent<CinemachineBrain>();
    }
    #endregion
    #region Public Methods

    //开始看
    public void StartLooking()
    {
        looking = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    //停止看
    public void StopLooking()
    {
        // Guarded so the cursor is only restored when looking was actually active.
        if(looking)
        {
            looking = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }
    #endregion
}
