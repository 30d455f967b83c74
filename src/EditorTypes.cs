/// <summary>
/// Label colour that BipedIconAttribute shows for a component in the editor.
/// </summary>
public enum BipedIconType
{
    Biped_Label_Icon_Orange,
}

/// <summary>
/// Size class of the terrain info map of a GrassGroup.
/// </summary>
public enum TextureSizeType
{
    TS_128,
    TS_256,
    TS_512,
    TS_1024,
    TS_DEFAULT,
}

/// <summary>
/// Which pass a Decal is drawn in by DecalSystem.
/// </summary>
public enum DecalType
{
    DT_Diffuse,
    DT_Wet,
}

/// <summary>
/// Report cause that a toggle of the report form stands for; its name is sent in the report. The
/// causes are set on the toggles in the UI scene; the code names none.
/// </summary>
public enum ReportingField
{
}

/// <summary>
/// Coop mode written into a workshop level's metadata.
/// </summary>
public enum ECoopMode
{
    Single,
}

/// <summary>
/// Store table values: StoreType is StoreDataTableItem.nType (0 suit, 1 outfit); GenderType
/// has the numbers of PlayerGender.
/// </summary>
public static class StoreItemEnums
{
    public enum StoreType
    {
        Cloth = 0,
    }

    public enum GenderType
    {
        Boy = 1,
    }
}

/// <summary>
/// Help text shown above a component in the inspector.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class)]
public class MonoHeaderAttribute : System.Attribute
{
    public string header;

    public MonoHeaderAttribute(string header)
    {
        this.header = header;
    }
}
