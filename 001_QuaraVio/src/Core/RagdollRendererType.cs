namespace QuaraVio.Core
{
    /// <summary>
    /// RagdollRendererType is an enum that defines which kind of Ragdoll Renderer is active for an IRagdollObject. The renderer
    /// allows us to control how the skeleton renders and thus we can have many different kinds of Ragdoll effects and visuals.
    /// </summary>
    [System.Serializable]
    public enum RagdollRendererType : int
    {
        /// <summary>
        /// None is -1, so a new field of this type defaults to Body (0), not None. Unity stores
        /// enum fields by number, so renumbering changes saved data.
        /// </summary>
        None = -1, //Ragdoll isn't active and the animator is able to moves the character
        Body = 0, //Ragdoll render it's rotation by the skeleton this is the most common and the most expensive in terms of processing
        Hands = 1, //Ragdoll will be active only on the Hands
        Head = 2, //Ragdoll will be active only on the Head
    }
}
