/*
 * Exercises Quavarel as a service locator. A singleton registered under an interface resolves
 * through every lookup form until it is unregistered. After CoreScene.Start, the shared event
 * aggregator and the C2Timer exist, and Create hands out a separate aggregator on each call.
 */
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator;
using QuaraVio.Core.Timer;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C2: services registered and resolved through Quavarel.</summary>
    public class ServiceTests
    {
        interface IScoreBoard
        {
        }

        class ScoreBoard : IScoreBoard
        {
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so the core scene is started before every test
        /// runs.
        /// </summary>
        public ServiceTests()
        {
            CoreScene.Start();
        }

        [Fact]
        public void C2_ASingletonResolvesUntilUnregistered()
        {
            var board = new ScoreBoard();
            Quavarel.RegisterSingleton<IScoreBoard>(board);

            Assert.True(Quavarel.CanResolve<IScoreBoard>());
            // Create returns a new object on each call, distinct from both the other created one
            // and the registered shared aggregator.
            Assert.Same(board, Quavarel.Resolve<IScoreBoard>());
            Assert.Same(board, Quavarel.GetSingleton<IScoreBoard>());
            Assert.Same(board, Quavarel.Resolve(typeof(IScoreBoard)));

            // Once unregistered, CanResolve turns false and both lookups return null rather than
            // throwing.
            Quavarel.UnregisterSingleton<IScoreBoard>();

            Assert.False(Quavarel.CanResolve<IScoreBoard>());
            Assert.Null(Quavarel.GetSingleton<IScoreBoard>());
            Assert.Null(Quavarel.Resolve<IScoreBoard>());
        }

        [Fact]
        public void TheSetupRegistersTheSharedServicesAndCreateGivesNewInstances()
        {
            Assert.NotNull(Quavarel.EventAggregator);
            Assert.NotNull(Quavarel.Timer);
            Assert.IsType<C2Timer>(Quavarel.Timer);

            var first = Quavarel.Create<IEventAggregator>();
            var second = Quavarel.Create<IEventAggregator>();

            Assert.NotNull(first);
            Assert.NotSame(first, second);
            Assert.NotSame(Quavarel.EventAggregator, first);
        }
    }
}
