/*
 * Generates light probe positions for a set of rotated box volumes. Each volume's rotated corners
 * give a world bounding box, and grid points in it that fall inside the box, grown by one grid
 * step per side, mark coarse cells of volumsize by volumheight by volumsize. Each cell is recorded
 * once across all volumes, and each newly found cell is filled with a lattice of points grid
 * apart, appended to positions.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LightProbeGroup))]
public class SquareLightProbeGroup : MonoBehaviour
{
    public List<LightVolume> volumes = new List<LightVolume>();
    public float grid = 1.0f;
    public float volumsize = 10f;
    public float volumheight = 4f;
    public List<Vector3> positions = new List<Vector3>();

    LightProbeGroup _lightProbe;
    /// <summary>
    /// Cached lookup, refetched whenever the cached reference is null or destroyed.
    /// </summary>
    public LightProbeGroup lightProbe
    {
        get
        {
            if (_lightProbe == null)
            {
                _lightProbe = GetComponent<LightProbeGroup>();
            }
            return _lightProbe;
        }
    }

    private void OnEnable()
    {
    }

    void Awake()
    {

    }

    //判断点是否在长方体空间中
    public bool IsInBox(Vector3 pos,Vector3 size,Matrix4x4 inverse,Vector3 original,out Vector3 vIndex)
    {
        // vIndex is the coarse cell holding pos, set whether or not pos is inside; e.g. volumsize
        // 10 and x -0.5 gives cell x -1.
        int xIndex = Mathf.FloorToInt(pos.x / volumsize);
        int yIndex = Mathf.FloorToInt(pos.y / volumheight);
        int zIndex = Mathf.FloorToInt(pos.z / volumsize);

        vIndex.x = xIndex;
        vIndex.y = yIndex;
        vIndex.z = zIndex;

        //center
        Vector3 _center = size * 0.5f;
        // The box grows by grid on each side: size (10,4,10) with grid 1 accepts a local x
        // strictly between -1 and 11.
        Vector3 _size = size + grid * Vector3.one * 2;

        // Multiplying by a Vector3 converts it with w 0, so only the rotation applies, turning the
        // offset from the anchor into the box's own axes before centring it.
        Vector3 _p = (Vector3)(inverse * (pos - original));

        _p -= _center;

        float _x = _size.x * 0.5f;
        float _y = _size.y * 0.5f;
        float _z = _size.z * 0.5f;

        //尝试变成这样
        if (_p.x < _x  && _p.x > -_x &&
            _p.y < _y  && _p.y > -_y &&
            _p.z < _z  && _p.z > -_z)
        {
            return true;
        }
        return false;
    }

    public void Bake()
    {
    }
    public void Generate()
    {
        // Clears positions and disables the probe group before regenerating; with no volumes,
        // positions ends empty.
        if (lightProbe)
        {
            lightProbe.enabled = false;
            positions.Clear();

            //新增非重复列表
            List<Vector3> posIndexs = new List<Vector3>();
            for (int l = 0; l < volumes.Count; l++)
            {
                //四元数
                Quaternion _quaternion = Quaternion.Euler(volumes[l].rotation.x, volumes[l].rotation.y, volumes[l].rotation.z);
                //八个点
                Vector3 _p000 = volumes[l].anchor;
                Vector3 _p100 = volumes[l].anchor + _quaternion * (volumes[l].size.x * Vector3.right);
                Vector3 _p010 = volumes[l].anchor + _quaternion * (volumes[l].size.y * Vector3.up);
                Vector3 _p001 = volumes[l].anchor + _quaternion * (volumes[l].size.z * Vector3.forward);

                Vector3 _p110 = volumes[l].anchor + _quaternion * (volumes[l].size.x * Vector3.right + volumes[l].size.y * Vector3.up);
                Vector3 _p101 = volumes[l].anchor + _quaternion * (volumes[l].size.x * Vector3.right + volumes[l].size.z * Vector3.forward);
                Vector3 _p011 = volumes[l].anchor + _quaternion * (volumes[l].size.y * Vector3.up + volumes[l].size.z * Vector3.forward);
                Vector3 _p111 = volumes[l].anchor + _quaternion * (volumes[l].size.x * Vector3.right + volumes[l].size.y * Vector3.up + volumes[l].size.z * Vector3.forward);

                //求差集的逆矩阵就是我们要方向长方体的矩阵
                Matrix4x4 inverse = Matrix4x4.identity;
                // Holds only the volume's rotation; IsInBox receives its inverse to bring points
                // into box space.
                inverse.SetTRS(Vector3.zero, _quaternion, Vector3.one);

                //找到里方向长方体最小最大的差值
                float _xMin = Mathf.Min(_p000.x,_p100.x,_p010.x,_p001.x,_p111.x,_p110.x,_p101.x,_p011.x);
                float _xMax = Mathf.Max(_p000.x, _p100.x, _p010.x, _p001.x, _p111.x, _p110.x, _p101.x, _p011.x);

                float _yMin = Mathf.Min(_p000.y, _p100.y, _p010.y, _p001.y, _p111.y, _p110.y, _p101.y, _p011.y);
                float _yMax = Mathf.Max(_p000.y, _p100.y, _p010.y, _p001.y, _p111.y, _p110.y, _p101.y, _p011.y);

                float _zMin = Mathf.Min(_p000.z, _p100.z, _p010.z, _p001.z, _p111.z, _p110.z, _p101.z, _p011.z);
                float _zMax = Mathf.Max(_p000.z, _p100.z, _p010.z, _p001.z, _p111.z, _p110.z, _p101.z, _p011.z);

                // Grid steps across a cell horizontally, e.g. 10 for volumsize 10 and grid 1.
                int volumIndex = Mathf.CeilToInt(volumsize / grid);
                // Cells found by earlier volumes sit before firstNew, so only this volume's new
                // cells are filled below.
                int firstNew = posIndexs.Count;

                //换算网格，向下取整
                _xMin = Mathf.FloorToInt(_xMin / grid);
                _yMin = Mathf.FloorToInt(_yMin / grid);
                _zMin = Mathf.FloorToInt(_zMin / grid);

                //换算网格，忘上取整
                _xMax = Mathf.CeilToInt(_xMax / grid);
                _yMax = Mathf.CeilToInt(_yMax / grid);
                _zMax = Mathf.CeilToInt(_zMax / grid);
                //以最小单位，存储长方体的点
                for (int x = Mathf.FloorToInt(_xMin); x <= Mathf.CeilToInt(_xMax); x++)
                {
                    for (int y = Mathf.FloorToInt(_yMin); y <= Mathf.CeilToInt(_yMax); y++)
                    {
                        for (int z = Mathf.FloorToInt(_zMin); z <= Mathf.FloorToInt(_zMax); z++)
                        {
                            //以格子为单位，被格子分割，用网格数作为 索引
                            Vector3 minPos = new Vector3(x * 1.0f * grid, y * 1.0f * grid, z * 1.0f * grid);
                            Vector3 vOutIndex = Vector3.zero;
                            //如果在里面,只生成小网格点
                            if (IsInBox(minPos, volumes[l].size, inverse.inverse, volumes[l].anchor,out vOutIndex))
                            {
                                // Cells reached by many grid points or several volumes are kept
                                // once.
                                if (!posIndexs.Contains(vOutIndex))
                                {
                                    posIndexs.Add(vOutIndex);
                                }
                            }
                        }
                    }
                }

                //生成点用indexpos
                for (int i = firstNew; i < posIndexs.Count; i++)
                {
                    //求当前小格子，坐标原点
                    Vector3 stepPos = new Vector3(posIndexs[i].x * volumsize, posIndexs[i].y * volumheight, posIndexs[i].z * volumsize);
                    //向下取整网格
                    stepPos.x = Mathf.FloorToInt(stepPos.x / grid) * grid;
                    stepPos.y = Mathf.FloorToInt(stepPos.y / grid) * grid;
                    stepPos.z = Mathf.FloorToInt(stepPos.z / grid) * grid;

                    //省略逻辑，当前小格子对应的切分格子数
                    int index = Mathf.CeilToInt(volumheight / grid);
                    //生成
                    for (int x = 0; x <= volumIndex; x++)
                    {
                        for (int y = 0; y <= index; y++)
                        {
                            for (int z = 0; z <= volumIndex; z++)
                            {
                                Vector3 vPos = new Vector3(x * 1.0f * grid, y * 1.0f * grid, z * 1.0f * grid);
                                positions.Add(stepPos + vPos);
                            }
                        }
                    }

                }
            }
        }
    }
}
