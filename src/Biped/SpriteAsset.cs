/*
 * Unity asset holding sprite data: a source texture, an asset name and numeric ID, and a
 * serialized list of SpriteInfoGroup entries.
 */
using UnityEngine;


//资源——只有一张贴图，但可以有多组不同类型的图像，每组这个图像可以配置多个图像。
namespace Biped
{
    public class SpriteAsset : ScriptableObject
    {
        /// <summary>
        /// 精灵纹理，记录每个精灵的坐标为Unicode对应坐标
        /// </summary>
        public Texture texSource;
        public string AssetName;
        public int ID;
        public System.Collections.Generic.List<SpriteInfoGroup> listSpriteGroup = new System.Collections.Generic.List<SpriteInfoGroup>();
    }
}
