/*
 * Plays the intro of each non-null effect in the serialized list; a null list does nothing.
 */
using QuaraVio.Core.Effects;
using UnityEngine;
using QuaraVio.Core;

public class VisualEffectEventPlayer : BaseBehaviour {

  [SerializeField]
  private VisualEffectBase[] effects;

  public void PlayEffectsInCollection() {
    if (effects != null) {
      for (int i = 0; i < effects.Length; i++) {
				if (effects[i] != null) {
          effects[i].PlayIntro();
        }
      }
    }
  }
}
