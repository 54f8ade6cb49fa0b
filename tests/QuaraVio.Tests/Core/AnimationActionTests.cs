using QuaraVio.ActionProcessing;
using QuaraVio.Core.Actions;
using QuaraVio.Core.Interfaces;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C4: Animator parameters set by actions on an animated entity.</summary>
    public class AnimationActionTests
    {
        class Puppet : MonoBehaviour, IAnimationEntity
        {
            public ActionObjectReferencePoint[] ReferencePoints { get; set; }
            public bool IsDisposed { get; set; }
            /// <summary>
            /// The Animator is looked up on each call, so it is found even though it was added
            /// before this component.
            /// </summary>
            public Animator AnimationController { get { return GetComponent<Animator>(); } }
            public Transform MyTransform { get { return transform; } }
        }

        [Fact]
        public void C4_ActionsSetTheParametersOfTheEntitysAnimatorAndStayReusable()
        {
            CoreScene.Start();
            var puppet = new GameObject("Puppet");
            var animator = puppet.AddComponent<Animator>();
            var processor = new ActionProcessingEntityBase(puppet.AddComponent<Puppet>());
            var crash = new SetAnimationParamBoolAction { ParamName = "Crashed", ParamState = true };

            // Parameters are set as soon as an action is added, with no engine step in between.
            processor.AddAction(crash);
            processor.AddAction(new SetAnimationParameterAction { ParamName = "Speed", ParamState = 12.5f });
            processor.AddAction(new SetAnimationParameterAction { ParamName = "Lane", ParamState = 2 });
            processor.AddAction(new SetAnimationParameterAction { ParamName = "Lean", ParamState = new Vector3(0f, 1f, 0f) });

            Assert.True(animator.GetBool("Crashed"));
            Assert.Equal(12.5f, animator.GetFloat("Speed"));
            Assert.Equal(2, animator.GetInteger("Lane"));
            Assert.Equal(new Vector3(0f, 1f, 0f), animator.GetVector("Lean"));

            crash.ParamState = false;
            // The same instance is added again; it must not have been disposed in between.
            processor.AddAction(crash);
            Assert.False(animator.GetBool("Crashed"));
            Assert.False(crash.Disposed);
            // Four distinct actions but five adds, so the re-added action is counted twice.
            Assert.Equal(5, processor.TotalNonDisposabledActions);
        }
    }
}
