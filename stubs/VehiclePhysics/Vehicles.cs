// Stand-in for the vehicle physics package (an asset-store package): the car's inputs move it
// plainly along its facing through its rigidbody, and damage repair only restores its state.
using UnityEngine;

public class VehicleController : MonoBehaviour
{
    public float steerInput, throttleInput, brakeInput, handbrakeInput;
    public float acceleration = 10f, braking = 20f, handbraking = 15f, steerRate = 45f;

    /// <summary>Forward speed in km/h, negative in reverse.</summary>
    public float speed
    {
        get { Rigidbody rb = GetComponent<Rigidbody>(); return rb == null ? 0f : Vector3.Dot(rb.velocity, transform.forward) * 3.6f; }
    }

    void FixedUpdate()
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        float dt = Time.fixedDeltaTime;
        float v = Vector3.Dot(rb.velocity, transform.forward);
        v += throttleInput * acceleration * dt;
        float stop = (brakeInput * braking + handbrakeInput * handbraking) * dt;
        v = v > 0 ? Mathf.Clamp(v - stop, 0f, v) : Mathf.Clamp(v + stop, v, 0f);
        float turn = steerInput * steerRate * dt * Mathf.Clamp(v / 5f, -1f, 1f);
        transform.rotation = transform.rotation * Quaternion.Euler(0f, turn, 0f);
        rb.velocity = transform.forward * v;
    }

    /// <summary>Stands the car upright where it is, at rest.</summary>
    public void ResetVehicle()
    {
        transform.rotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, 0f);
        transform.position += Vector3.up * 0.5f;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        EngineHost.Log(name + " reset");
    }
}

public class VehicleDamage : MonoBehaviour
{
    public void Repair() { EngineHost.Log(name + " repaired"); }
}
