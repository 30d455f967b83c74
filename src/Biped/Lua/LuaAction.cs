/*
 * Two action kinds numbered by position: Call_Lua is 0 and Call_Lua_Delay is 1.
 */
namespace Biped.Lua
{
    public enum LuaAction
    {
        Call_Lua,
        Call_Lua_Delay
    }
}
