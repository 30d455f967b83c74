/*
 * An empty component type with no fields or behavior.
 */
namespace Assets.Code.Gameplay
{
    internal class GEntityDynamicStatusComponent
    {
        public GEntityDynamicStatusComponent() {}
    }
}
