// Stand-in for Particle Playground (Polyfied): the particle an event callback receives
// (ParticlePlayground.OnPlaygroundParticle in the game's copy of the vendor enums). No particles
// are simulated, so no event is ever raised with one.
namespace ParticlePlayground
{
    public class PlaygroundEventParticle
    {
    }
}
