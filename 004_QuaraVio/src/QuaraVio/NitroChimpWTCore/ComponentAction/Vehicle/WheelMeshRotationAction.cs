/*
 * Spins the front and back wheel meshes about their local x axis on each frame in which the entity
 * has moved. Execute must run first, because it looks up both wheel transforms by reference point
 * name and sets the action active. The spin rate is fixed and does not scale with the distance
 * moved.
 */
using QuaraVio.ActionProcessing;
using QuaraVio.Core;
using QuaraVio.Core.Interfaces;

using UnityEngine;

namespace QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle
{
  public class WheelMeshRotationAction : EntityActionFrameTimeAction<IBasicTransformEntity>
  {
    private Transform frontWheelMeshTransform;
    private Transform backWheelMeshTransform;


    private const float ROTATION_CONSTANT = 600;

    public override void Execute()
    {
      base.Execute();

      frontWheelMeshTransform = EntityTarget.ReferencePoints.GetTransform(FRONT_WHEEL_REFERENCE_POINT);
      backWheelMeshTransform = EntityTarget.ReferencePoints.GetTransform(BACK_WHEEL_REFERENCE_POINT);

      IsActive = true;
    }

    public const string FRONT_WHEEL_REFERENCE_POINT = "FrontWheelPosition";
    public const string BACK_WHEEL_REFERENCE_POINT = "BackWheelPosition";

    /// <summary>
    /// Starts as the zero vector, so the first frame rotates the wheels unless the entity sits at
    /// the origin.
    /// </summary>
    private Vector3 currentPosition;

    public override void ExecuteFrameUpdate()
    {
        if (currentPosition != EntityTarget.MyTransform.position)
        {
            WheelRotation();
            currentPosition = EntityTarget.MyTransform.position;
        }
    }

    private void WheelRotation()
    {
        // Transform.Rotate takes degrees: 600 × deltaTime gives 10° per frame at 60 fps.
        frontWheelMeshTransform.Rotate(Vector3.right * Time.deltaTime * ROTATION_CONSTANT);
        backWheelMeshTransform.Rotate(Vector3.right * Time.deltaTime * ROTATION_CONSTANT);
    }

    public override bool IsDisposable { get { return true; } }
  }
}
