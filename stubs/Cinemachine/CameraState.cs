// Stand-in for Cinemachine (Unity), namespace Cinemachine: CameraState and LensSettings, the camera values that
// the pipeline stages read and change, and the attributes and enums the game's own stages carry.
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
        public bool Orthographic;
        public float Aspect;

        public static LensSettings Default
        {
            get
            {
                return new LensSettings { FieldOfView = 40f, OrthographicSize = 10f, NearClipPlane = 0.1f, FarClipPlane = 5000f, Aspect = 16f / 9f };
            }
        }
    }

    public struct CameraState
    {
        public LensSettings Lens;
        public Vector3 ReferenceUp;
        public Vector3 ReferenceLookAt;
        public Vector3 RawPosition;
        public Quaternion RawOrientation;
        public Vector3 PositionCorrection;
        public Quaternion OrientationCorrection;

        public static Vector3 kNoPoint = new Vector3(float.NaN, float.NaN, float.NaN);

        public bool HasLookAt
        {
            get { return !float.IsNaN(ReferenceLookAt.x); }
        }

        public Vector3 CorrectedPosition
        {
            get { return RawPosition + PositionCorrection; }
        }

        public Quaternion CorrectedOrientation
        {
            get { return RawOrientation * OrientationCorrection; }
        }

        // World to camera space, looking down -z as a Unity camera does.
        public Matrix4x4 GetViewMatrix()
        {
            return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(CorrectedPosition, CorrectedOrientation, Vector3.one).inverse;
        }

        public Matrix4x4 GetProjectMatrix()
        {
            if (Lens.Orthographic)
            {
                float h = Lens.OrthographicSize;
                return Matrix4x4.Ortho(-h * Lens.Aspect, h * Lens.Aspect, -h, h, Lens.NearClipPlane, Lens.FarClipPlane);
            }
            float f = 1f / Mathf.Tan(Lens.FieldOfView * 0.5f * Mathf.Deg2Rad);
            float near = Lens.NearClipPlane, far = Lens.FarClipPlane;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = f / Lens.Aspect;
            m.m11 = f;
            m.m22 = (far + near) / (near - far);
            m.m23 = 2f * far * near / (near - far);
            m.m32 = -1f;
            return m;
        }
    }

    public static class CinemachineCore
    {
        public enum Stage
        {
            Body,
            Aim,
            Noise,
            Finalize
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DocumentationSortingAttribute : Attribute
    {
        public enum Level
        {
            Undoc,
            API,
            UserRef
        }

        public float SortOrder { get; private set; }
        public Level Category { get; private set; }

        public DocumentationSortingAttribute(float sortOrder, Level category)
        {
            SortOrder = sortOrder;
            Category = category;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute
    {
    }
}

namespace Cinemachine.Utility
{
    public static class Damper
    {
        // Moves the fraction of the initial amount that an exponential decay with the given damp time
        // covers in deltaTime; a negative deltaTime or no damping gives the whole amount.
        public static float Damp(float initial, float dampTime, float deltaTime)
        {
            if (dampTime < 0.0001f || deltaTime < 0f)
            {
                return initial;
            }
            return initial * (1f - (float)System.Math.Exp(-4.6f * deltaTime / dampTime));
        }

        public static Vector3 Damp(Vector3 initial, Vector3 dampTime, float deltaTime)
        {
            return new Vector3(Damp(initial.x, dampTime.x, deltaTime), Damp(initial.y, dampTime.y, deltaTime), Damp(initial.z, dampTime.z, deltaTime));
        }
    }
}
