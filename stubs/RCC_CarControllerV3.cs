// Stand-in for Realistic Car Controller's vehicle: no wheels or engine model, only gas and brake
// pushing the car's Rigidbody along its forward axis.
using System;
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float gasInput;
    public float brakeInput;
    public float enginePower = 10f;

    // On the local player's car the pedal's positive part is gas and its negative part brake.
    private void FixedUpdate()
    {
        if(GetComponent<CarController>().PlayerType == PlayerType.Player)
        {
            float pedal = CarController.GetAxis("Vertical");
            (gasInput, brakeInput) = (Math.Max(pedal, 0f), Math.Max(-pedal, 0f));
        }
        GetComponent<Rigidbody>().velocity += transform.forward * ((gasInput - brakeInput) * enginePower * Time.deltaTime);
    }
}
