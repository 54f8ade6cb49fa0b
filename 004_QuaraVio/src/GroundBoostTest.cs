/*
 * On entering any trigger collider, publishes a CrossGroundBoostEvent carrying boostForce when
 * useFixedForce is set; the other two flag branches do nothing.
 */
using UnityEngine;
using QuaraVio.Core;
using QuaraVio.NitroChimpWTCore;

public class GroundBoostTest : MonoBehaviour
{
    [SerializeField]
    private float boostForce;

    [SerializeField]
    private bool useMotoParams;

    [SerializeField]
    private bool useParamsAndForce;

    bool useFixedForce;

    void OnTriggerEnter(Collider col)
    {
        C2gs.Log("Entered trigger");
        if(useFixedForce)
        {
            var groundBoost = C2gs.EventAggregator.GetEvent<CrossGroundBoostEvent>();
            // A fresh argument object is created for every publish.
            var boostArg = new CrossGroundBoostArgument();

            boostArg.Force = boostForce;
            groundBoost.Publish(boostArg);
        }
        else if(useMotoParams)
        {

        }
        else if(useParamsAndForce)
        {

        }
    }
}
