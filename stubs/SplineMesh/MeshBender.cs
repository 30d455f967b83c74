// Stand-in for the spline mesh bender component (MeshBender, global namespace) that bends a source mesh along a
// part of a spline. No mesh is built: it holds its settings as they are set. The spline is the game's own
// Spline component, which this assembly cannot see, so it is held as a MonoBehaviour.
using UnityEngine;

public class MeshBender : MonoBehaviour
{
    public enum MeshBenderComputeMode
    {
        LENGTH,
        INTERVAL
    }

    public Mesh source;
    public Quaternion rotation = Quaternion.identity;
    public MeshBenderComputeMode computeMode;
    public MonoBehaviour spline;
    public float intervalStart;
    public float intervalEnd;
    public float startScale = 1f;
    public float endScale = 1f;
    public bool scaleUVAlongY;
    public int uvIndex;
    public int uvCount;

    public void SetScaleUVAlongY(bool scale, int index, int count)
    {
        scaleUVAlongY = scale;
        uvIndex = index;
        uvCount = count;
    }

    public void SetSourceMesh(Mesh mesh, bool update)
    {
        source = mesh;
    }

    public void SetRotation(Quaternion value, bool update)
    {
        rotation = value;
    }

    public void SetComputeMode(MeshBenderComputeMode mode, bool update)
    {
        computeMode = mode;
    }

    public void SetSpline(MonoBehaviour value, float start, float end, bool update)
    {
        spline = value;
        intervalStart = start;
        intervalEnd = end;
    }

    public void SetStartScale(float scale, bool update)
    {
        startScale = scale;
    }

    public void SetEndScale(float scale, bool update)
    {
        endScale = scale;
    }

    public void Compute()
    {
    }
}
