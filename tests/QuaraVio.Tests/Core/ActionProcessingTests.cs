using QuaraVio.ActionProcessing;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C3: an entity's actions run by its processor from the entity's Update and FixedUpdate.</summary>
    public class ActionProcessingTests
    {
        /// <summary>
        /// Its processor is driven from the component's own Update and FixedUpdate, so actions
        /// advance only while EngineLoop steps the scene.
        /// </summary>
        class Rider : MonoBehaviour, IActionObjectWithProcessor
        {
            public ActionObjectReferencePoint[] ReferencePoints { get; set; }
            public bool IsDisposed { get; set; }
            public ActionProcessingEntityBase ActionProcessor { get; set; }

            void Awake()
            {
                ActionProcessor = new ActionProcessingEntityBase(this);
            }

            void Update()
            {
                ActionProcessor.Update();
            }

            void FixedUpdate()
            {
                ActionProcessor.FixedUpdate();
            }
        }

        class CountFrames : EntityActionFrameTimeAction<Rider>
        {
            public int Frames;
            /// <summary>
            /// int.MaxValue keeps the action active for every run these tests make.
            /// </summary>
            public int StopAfter = int.MaxValue;
            public bool Loads = true;
            public override bool IsDisposable { get { return true; } }

            /// <summary>
            /// Returning false makes AddAction dispose the action at once instead of keeping it;
            /// the last test relies on this.
            /// </summary>
            public override bool LoadElements()
            {
                return Loads;
            }

            public override void ExecuteFrameUpdate()
            {
                Frames++;
                if (Frames == StopAfter)
                {
                    IsActive = false;
                }
            }
        }

        class CountSteps : EntityActionFixedTimeAction<Rider>
        {
            public int Steps;
            public override bool IsDisposable { get { return false; } }

            public override void ExecuteFixedTimeUpdate()
            {
                Steps++;
            }
        }

        class CountSeconds : EntityActionSecondsTimeAction<Rider>
        {
            public int Ticks;
            public override bool IsDisposable { get { return true; } }

            protected override void ExecuteSecondUpdate()
            {
                Ticks++;
            }
        }

        readonly Rider rider;

        public ActionProcessingTests()
        {
            CoreScene.Start();
            rider = new GameObject("Rider").AddComponent<Rider>();
        }

        [Fact]
        public void C3_FrameFixedAndSecondsActionsAndDelayedCallsRun()
        {
            var frames = new CountFrames();
            var steps = new CountSteps();
            var seconds = new CountSeconds();
            bool invoked = false;
            rider.ActionProcessor.AddAction(frames);
            rider.ActionProcessor.AddAction(steps);
            rider.ActionProcessor.AddAction(seconds);
            rider.ActionProcessor.Invoke(() => invoked = true, 0.5f);

            // Frames and steps both reach 10, so each EngineLoop step gives exactly one Update and
            // one FixedUpdate.
            EngineLoop.Run(10);
            Assert.Equal(10, frames.Frames);
            Assert.Equal(10, steps.Steps);
            // The 0.5 s delay must not have passed after 10 steps but must have passed after 110.
            Assert.False(invoked);

            EngineLoop.Run(100);
            Assert.True(invoked);
            // The expected 2 depends on how much time EngineLoop advances per step.
            Assert.Equal(2, seconds.Ticks);
        }

        [Fact]
        public void AnActionThatTurnsInactiveIsRemovedAndDisposed()
        {
            var frames = new CountFrames { StopAfter = 3 };
            rider.ActionProcessor.AddAction(frames);

            EngineLoop.Run(3);
            // The action turns inactive on its third frame but is still listed; removal happens on
            // the following update.
            Assert.Contains(frames, rider.ActionProcessor.FrameActions);

            EngineLoop.Run(1);
            Assert.DoesNotContain(frames, rider.ActionProcessor.FrameActions);
            Assert.True(frames.Disposed);
            Assert.Equal(1, rider.ActionProcessor.TotalDisposedActions);
        }

        [Fact]
        public void AnActionWhoseElementsDoNotLoadIsDisposedAtOnce()
        {
            var frames = new CountFrames { Loads = false };
            rider.ActionProcessor.AddAction(frames);

            Assert.True(frames.Disposed);
            Assert.Empty(rider.ActionProcessor.FrameActions);
        }
    }
}
