using System;

namespace Biped.Lua
{
    /// <summary>
    /// All is 0 and therefore the default value of this enum.
    /// </summary>
    public enum LuaObjectTypeEx //和LuaObjectType区分开，代表lua类型 不用数字转枚举值
    {        
        All, //除了有绑定类和枚举的类型全都包括的都归于All(通常lua类型)
        Float,
        Boolean,
        Integer,
        String,
        Enum,
        Reference, //代表一个值的引用 传给客户端做处理 
        Addresser, //获取或更新值的mono地址
        Binding,//绑定非lua类型对象 目前包括客户端的mono，enum，
    }
}
