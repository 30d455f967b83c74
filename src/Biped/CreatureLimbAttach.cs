using UnityEngine;

namespace Biped
{
    /// <summary>
    /// 角色抓握物体"持拿接触收集器"
    /// </summary>
    public abstract class CreatureLimbAttach
    {
    }
}
