/*
 * Contract for area-of-interest entities: ownership flag, pause and resume, AOI distance, and
 * world position.
 */
using UnityEngine;

namespace Biped
{
    public interface AOIComponent
    {
        string name { get; }
        bool SelfControl { get; }  //是否为自己创建的entity '创建者为自己的都是自己'
        void Resume();
        void Pause();
        float AOIDistance();     //距离单位m
        Vector3 GetPos();
    }
}
