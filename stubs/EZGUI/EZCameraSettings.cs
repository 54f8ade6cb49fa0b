// Stand-in for EZ GUI: one UI camera entry of the UIManager.
using System;
using UnityEngine;

[Serializable]
public class EZCameraSettings
{
    public Camera camera;
}
