using UnityEngine;

namespace QuaraVio.Contracts.Animation
{
    /// <summary>
    /// The pre-race camera intro: the camera follows a curve for a time at a speed, then fades to
    /// the race camera; it can be skipped.
    /// </summary>
    public interface IRaceStartCameraAnimator
    {
        float FollowTime { get; set; }

        float FollowSpeed { get; set; }

        void SetCurve(Vector3[] points);

        void StartIntro();

        void PlayCameraEffects();

        void PlayDialogEffects();

        void SkipCameraEffects();

        void OnCameraAnimationFinished();

        void OnTranslationCameraAnimationFinished();
    }
}
