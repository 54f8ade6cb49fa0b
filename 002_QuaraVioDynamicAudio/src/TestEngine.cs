/*
 * Simulates a geared engine for testing. Holding the up arrow raises a normalized RPM toward 1,
 * and gears shift up or down at per-gear thresholds with a clutch delay. Each frame the RPM is
 * written to the processor's first variable and, when simulateLoad is on, a random load to the
 * second.
 */
using UnityEngine;
using QuaraVio.DynamicAudio;

[System.Serializable]
public class TestEngineGear
{
    public float rpmDamp;

    [Range( 0.0f , 1.0f )]
    public float rpmUpShift;
    [Range( 0.0f , 1.0f )]
    public float rpmDownShift;
}

public class TestEngine : MonoBehaviour
{
    #region member_variables
    public TestEngineGear[] gears;

    public int currentGear = 0;

    private float currentRPM = 0;

    bool accelerating = false;
    bool inNeutral = false;

    float RPMVel;

    public float clutchDelay;

    bool clutchEngaged = false;

    public DynamicAudioProcessor engineAudio;

    private float load;

    public float LoadScale = 1.0f;
    public float simulateLoadFrequency = 0.3f;

    public bool simulateLoad = true;
    #endregion

    #region unity_methods
    // Use this for initialization
    void Start()
    {
        // InvokeRepeating waits simulateLoadFrequency seconds before the first call and then
        // repeats at that interval.
        if ( simulateLoad )
            InvokeRepeating( "SimulateLoad" , simulateLoadFrequency , simulateLoadFrequency );
    }

    // Update is called once per frame
    void Update()
    {
        if ( Input.GetKey( KeyCode.Space ) )
        {
            inNeutral = true;
        }
        else
        {
            inNeutral = false;
        }

        // Throttle input is ignored while the clutch is engaged, so RPM decays during a shift.
        if ( !clutchEngaged && Input.GetKey( KeyCode.UpArrow ) )
        {
            accelerating = true;
        }
        else
        {
            accelerating = false;
        }

        UpdateEngine();
    }


    void OnGUI()
    {
        GUILayout.Label( "RPM = " + currentRPM );
        GUILayout.Label( "Gear = " + ( ( !inNeutral ) ? currentGear.ToString() : "N" ) );
    }
    #endregion



    #region private_methods
    void UpdateEngine()
    {
        if ( accelerating )
        {
            if ( !inNeutral && !clutchEngaged && currentRPM >= gears[ currentGear ].rpmUpShift )
            {
                if ( currentGear < gears.Length - 1 )
                {
                    currentGear++;
                    ShiftGear();
                }
            }
            currentRPM = Mathf.SmoothDamp( currentRPM , 1.0f , ref RPMVel , gears[ currentGear ].rpmDamp );
        }
        else
        {
            if ( !inNeutral && !clutchEngaged && currentRPM < gears[ currentGear ].rpmDownShift )
            {
                // Gear 0 is only left by an upshift; downshifts stop at gear 1, and after each
                // downshift RPM is set to the new gear's rpmUpShift.
                if ( currentGear > 1 )
                { currentGear--;
                    ShiftGear();
                    currentRPM = gears[ currentGear ].rpmUpShift;
                }
            }
            if ( clutchEngaged )
            {
                currentRPM = Mathf.SmoothDamp( currentRPM , 0.0f , ref RPMVel , gears[ 0 ].rpmDamp );
            }
            else
            {
                currentRPM = Mathf.SmoothDamp( currentRPM , 0.0f , ref RPMVel , 0.5f );
            }
        }


        // pass RPM Variable to engineAudio
        engineAudio.variables[ 0 ].Value = currentRPM;
        // With simulateLoad on, the processor must have at least two variables.
        if ( simulateLoad )
            engineAudio.variables[ 1 ].Value = load;

    }


    void ShiftGear()
    {
        clutchEngaged = true;

        // Invoke finds the method by this string, so it must match the method name below exactly.
        Invoke( "FinishGearShit" , clutchDelay );
    }

    void FinishGearShit()
    {
        clutchEngaged = false;
    }

    void SimulateLoad()
    {
        load = UnityEngine.Random.Range( -1f , 1f ) * LoadScale;

        // For example, LoadScale 2 and a random value of 0.7 give 1.4, which is clamped to 1.
        load = Mathf.Clamp( load , -1f , 1f );
    }
    #endregion
}
