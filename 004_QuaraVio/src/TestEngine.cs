/*
 * Keyboard test bench for engine sound. Update reads Space as neutral and Up as throttle.
 * UpdateEngine moves a 0-to-1 RPM value and shifts gears by each gear's thresholds, and the RPM
 * and a random load drive the DynamicAudioProcessor variables. A shift engages the clutch for
 * clutchDelay seconds, which blocks throttle and further shifts.
 */
using UnityEngine;
using System;
using QuaraVio.DynamicAudio;

public class TestEngine : MonoBehaviour
{
    public TestEngineGear[] gears;

    public int currentGear;
    private float currentRPM;

    private bool accelerating;
    private bool inNeutral;
    private float RPMVel;

    public float minRPM;
    public float clutchDelay;

    public float LoadScale = 1f;
    public float simulateLoadFrequency = 0.3f;
    public bool simulateLoad = true;

    private bool clutchEngaged;
    private float load;


    public DynamicAudioProcessor engineAudio;

    void Start()
    {
        currentRPM = minRPM;

        if (simulateLoad) {
            InvokeRepeating("SimulateLoad", simulateLoadFrequency, simulateLoadFrequency);
        }
    }


    void Update()
    {
        //Input
        if (Input.GetKey(KeyCode.Space))
        {
            inNeutral = true;
        } else
        {
            inNeutral = false;
        }
        // Throttle is ignored while the clutch is engaged, so RPM falls during every shift.
        if (clutchEngaged == false && Input.GetKey(KeyCode.UpArrow))
        {
            accelerating = true;
        } else
        {
            accelerating = false;
        }

        UpdateEngine();
    }


    void OnGUI()
    {
        GUILayout.Label("RPM = " + currentRPM);
        GUILayout.Label("Gear = " + (inNeutral == false ? currentGear.ToString() : "N"));
    }


    void UpdateEngine()
    {
        //ACCELERATING
        if (accelerating) {
            // Example: in gear 1 with rpmUpShift 0.8, reaching 0.8 moves to gear 2, and the top
            // gear never upshifts. The damp below then uses the new gear's rpmDamp.
            if (!inNeutral && clutchEngaged == false && currentRPM >= gears[currentGear].rpmUpShift && currentGear < gears.Length - 1) {
                currentGear++;
                ShiftGear();
            }

            currentRPM = Mathf.SmoothDamp(currentRPM, 1, ref RPMVel, gears[currentGear].rpmDamp);            
        }
        //DECELERATING
        else {
            // Automatic downshifts stop at gear 1; gears[0] only supplies the damping while the
            // clutch is engaged.
            if (!inNeutral && clutchEngaged == false && currentRPM < gears[currentGear].rpmDownShift && currentGear > 1) {
                currentGear--;
                ShiftGear();
            }

            if (clutchEngaged) {
                currentRPM = Mathf.SmoothDamp(currentRPM, minRPM, ref RPMVel, gears[0].rpmDamp);
            } else {
                currentRPM = Mathf.SmoothDamp(currentRPM, minRPM, ref RPMVel, 0.5f);
            }            
        }

        // Variable 0 takes the RPM and variable 1 the load, so engineAudio.variables needs two
        // entries when simulateLoad is on.
        engineAudio.variables[0].Value = currentRPM;

        if (simulateLoad) {
            engineAudio.variables[1].Value = load;
        }
    }


    void ShiftGear()
    {
        clutchEngaged = true;
        Invoke("FinishGearShit", clutchDelay);
    }

    void FinishGearShit()
    {
        clutchEngaged = false;
    }


    void SimulateLoad()
    {
        load = UnityEngine.Random.Range(-1f, 1f) * LoadScale;
        load = Mathf.Clamp(load, -1f, 1f);
    }
}
