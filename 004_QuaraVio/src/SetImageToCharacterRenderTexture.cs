/*
 * Shows the character camera's render target in the RawImage on the same object. Refresh enables
 * the CameraCharacterMapUI camera, resolved lazily through Quavarel, and assigns its targetTexture
 * to the image. It runs on every enable and again one frame after Start. Nothing changes while the
 * camera cannot be resolved.
 */
using QuaraVio.Core;
using QuaraVio.NitroChimpWT.Cameras;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class SetImageToCharacterRenderTexture : MonoBehaviour
{
  private RawImage imageToSet;
  private CameraCharacterMapUI characterCameraController;

  public RawImage ImageToSet
  {
    get
    {
      if (imageToSet == null)
      {
        imageToSet = GetComponent<RawImage>();
      }

      return imageToSet;
    }
  }

  public CameraCharacterMapUI CharacterCamera
  {
    get
    {
      if (characterCameraController == null && Quavarel.CanResolve<CameraCharacterMapUI>())
      {
        // Cached after the first success; until then, every access retries the CanResolve check.
        characterCameraController = Quavarel.GetSingleton<CameraCharacterMapUI>();
      }

      return characterCameraController;
    }
  }

  private void Reset()
  {
    imageToSet = GetComponent<RawImage>();
  }

  private IEnumerator Start()
  {
    // OnEnable has already run before Start, so this second Refresh, one frame later, covers the
    // case where the singleton was not yet resolvable.
    yield return null;
    Refresh();
  }

  private void OnEnable()
  {
    Refresh();
  }

  private void Refresh()
  {
    if (CharacterCamera != null)
    {
      CharacterCamera.MyCamera.enabled = true;
      ImageToSet.texture = CharacterCamera.MyCamera.targetTexture;
    }
  }
}
