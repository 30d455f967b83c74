namespace External
{
    /// <summary>
    /// Other names of the ground contacts of a limb's GroundChecker, as the foot effects write them.
    /// </summary>
    public static class CollisionMask
    {
        public static class Type
        {
            public const Biped.GroundCheckerContactType PlayerWalk = Biped.GroundCheckerContactType.LAND;
            public const Biped.GroundCheckerContactType FullBipedGround = Biped.GroundCheckerContactType.LAND;
        }
    }
}
