/*
 * Sizes the HUD turbo bar to match the player's turbo level. After RaceLoadedEvent, OnRaceLoaded
 * finds the player's motorcycle and reads its vehicle parameter at index 3 into turboSize. When
 * that parameter's max level is above 4, the value is rescaled to the range 1 to 4. Resize then
 * sets the frame and fill widths and shows the pin markers for that size. Resize can also be run
 * from the component's context menu, using the turboSize set in the inspector.
 */
using System;
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;

public class TurboBarResize : MonoBehaviour {

    public RectTransform frameRecTrans;

    public RectTransform fillBarRecTrans;

    public GameObject pinLev2;
    public GameObject pinLev3a;
    public GameObject pinLev3b;

    public int turboSize = 1;

    public TurboBarResize() { }

    public void Start() {
        EventAgregatorExtensions.GetEvent<RaceLoadedEvent>(Quavarel.EventAggregator).Subscribe(OnRaceLoaded);
    }
    private void OnDestroy() {
        EventAgregatorExtensions.GetEvent<RaceLoadedEvent>(Quavarel.EventAggregator).Unsubscribe(OnRaceLoaded);
    }

    /// <summary>
    /// Size 1 gives widths 150/141.4 and no pins, size 2 gives 200/191 and the level-2 pin, size 3
    /// gives 250/242 with level-3 pins at x ±25, and size 4 or more gives 300/292 with all pins and
    /// level-3 pins at ±49. Values of 0 or below take the size-1 branch. Only widths change;
    /// heights keep their current sizeDelta.y.
    /// </summary>
    [ContextMenu("Resize")]
    void Resize() {
        float width = 200;
        float fillWidth = 200;
        if (turboSize <= 1) {
            width = 150;
            fillWidth = 141.4f;
            pinLev2.SetActive(false);
            pinLev3a.SetActive(false);
            pinLev3b.SetActive(false);
        } else if (turboSize == 2) {
            width = 200;
            fillWidth = 191f;
            pinLev2.SetActive(true);
            pinLev3a.SetActive(false);
            pinLev3b.SetActive(false);
        } else if (turboSize == 3) {
            width = 250;
            fillWidth = 242f;
            pinLev2.SetActive(false);
            pinLev3a.SetActive(true);
            pinLev3a.transform.localPosition = new Vector3(-25, pinLev3a.transform.localPosition.y, pinLev3a.transform.localPosition.z);
            pinLev3b.SetActive(true);
            pinLev3b.transform.localPosition = new Vector3(25, pinLev3b.transform.localPosition.y, pinLev3b.transform.localPosition.z);
        } else if (turboSize >= 4) {
            width = 300;
            fillWidth = 292;
            pinLev2.SetActive(true);
            pinLev3a.SetActive(true);
            pinLev3a.transform.localPosition = new Vector3(-49, pinLev3a.transform.localPosition.y, pinLev3a.transform.localPosition.z);
            pinLev3b.SetActive(true);
            pinLev3b.transform.localPosition = new Vector3(49, pinLev3b.transform.localPosition.y, pinLev3b.transform.localPosition.z);
        }
        frameRecTrans.sizeDelta = new Vector2(width, frameRecTrans.sizeDelta.y);
        fillBarRecTrans.sizeDelta = new Vector2(fillWidth, fillBarRecTrans.sizeDelta.y);
    }

    void OnRaceLoaded() {
        Motorcycle[] motos = GameObject.FindObjectsOfType(typeof(Motorcycle)) as Motorcycle[];
        for (int i = 0; i < motos.Length; i++) {
            // Resize runs for every player motorcycle found, so with several, the last one decides
            // the bar.
            if (motos[i].IsPlayer) {
                turboSize = motos[i].MotoParts.VehicleParameters[3].ParameterLevel;
                // Levels are bucketed by their fraction of the max level; for example, level 5 of
                // 8 gives 0.625, which is at least 0.5, so turboSize becomes 3. When the max is 4
                // or less, the raw level is kept, and Resize treats values of 1 or below as 1 and
                // 4 or above as 4.
                if (motos[i].MotoParts.VehicleParameters[3].MaxLevel > 4) {
                    float chain = ((float)motos[i].MotoParts.VehicleParameters[3].ParameterLevel / (float)motos[i].MotoParts.VehicleParameters[3].MaxLevel);
                    if (chain >= 0.75f) {
                        turboSize = 4;
                    } else if (chain >= 0.5f) {
                        turboSize = 3;
                    } else if (chain >= 0.25f) {
                        turboSize = 2;
                    } else if (chain >= 0f) {
                        turboSize = 1;
                    }
                }
                Resize();
            }
        }
    }
}
