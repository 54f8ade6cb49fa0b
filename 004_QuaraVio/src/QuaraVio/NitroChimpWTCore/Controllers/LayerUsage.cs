namespace QuaraVio.NitroChimpWTCore.Controllers
{
    /// <summary>
    /// What the game's physics layers are used for, by layer index (the same numbers the triggers
    /// compare against: the track floor 8 and terrain 15 that the ground checks use, hazards 13,
    /// remote bodies 17 and destroyed hazards 18).
    /// </summary>
    public enum LayerUsage
    {
        /// <summary>
        /// The track surface.
        /// </summary>
        Floor = 8,

        /// <summary>
        /// Hazards that appear during the race, such as dropped oil; they share the hazard layer so
        /// shields, bombs and punches handle them as hazards.
        /// </summary>
        DynamicHazard = 13,

        /// <summary>
        /// Terrain and ramps beside and on the track.
        /// </summary>
        Terrain = 15,

        /// <summary>
        /// Moving bodies that local effects do not reposition (remote vehicles).
        /// </summary>
        NonRepositionableDynamic = 17,

        /// <summary>
        /// Destroyed hazards: still solid but no longer hazards.
        /// </summary>
        DestroyedNoPassThrough = 18
    }
}
