using System;
using QuaraVio.ActionProcessing;
using QuaraVio.Core.Interfaces;
using UnityEngine;

namespace QuaraVio.Core.Map.Path
{
    /// <summary>
    /// Moves an entity along a map path spline (a MegaShape) in FollowTime seconds, from its start
    /// to its end, or from its end to its start when forwardDirection is false. The entity turns
    /// towards the way it goes, taking about LookTime seconds to face a new direction. At the end
    /// of the spline the entity is left on its last point, ActionEvent is called and the action
    /// ends. A spline that is not a MegaShape is not followed: the action ends at once.
    /// </summary>
    public class FollowSplineAction : EntityActionFrameTimeAction<IBasicTransformEntity>
    {
        /// <summary>
        /// Step along the spline used to find the way the entity goes.
        /// </summary>
        private const float DIRECTION_STEP = 0.01f;

        public MonoBehaviour spline;

        public bool forwardDirection = true;

        private float elapsedTime;

        /// <summary>
        /// Seconds to go along the whole spline.
        /// </summary>
        public float FollowTime { get; set; }

        /// <summary>
        /// Seconds the entity takes to face the way it goes.
        /// </summary>
        public float LookTime { get; set; }

        /// <summary>
        /// Called once the end of the spline is reached.
        /// </summary>
        public Action ActionEvent { get; set; }

        public override bool IsDisposable
        {
            get { return true; }
        }

        public override void ExecuteFrameUpdate()
        {
            MegaShape shape = spline as MegaShape;

            if (shape == null || shape.splines.Count == 0)
            {
                Quavarel.LogWarning("The map path has no spline to follow.");
                Complete();
                return;
            }

            elapsedTime += Time.deltaTime;
            float progress = FollowTime > 0f ? Mathf.Clamp01(elapsedTime / FollowTime) : 1f;
            float alpha = forwardDirection ? progress : 1f - progress;

            Vector3 position = PointAt(shape, alpha);
            float aheadAlpha = forwardDirection ? alpha + DIRECTION_STEP : alpha - DIRECTION_STEP;
            Vector3 direction = PointAt(shape, Mathf.Clamp01(aheadAlpha)) - position;

            EntityTarget.MyTransform.position = position;

            if (direction.sqrMagnitude > 0f)
            {
                Quaternion lookRotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
                float turn = LookTime > 0f ? Mathf.Clamp01(Time.deltaTime / LookTime) : 1f;
                EntityTarget.MyTransform.rotation = Quaternion.Slerp(EntityTarget.MyTransform.rotation, lookRotation, turn);
            }

            if (progress >= 1f)
            {
                Complete();
            }
        }

        private void Complete()
        {
            IsActive = false;

            if (ActionEvent != null)
            {
                ActionEvent();
            }
        }

        private static Vector3 PointAt(MegaShape shape, float alpha)
        {
            return shape.transform.TransformPoint(shape.InterpCurve3D(0, alpha, true));
        }
    }
}
