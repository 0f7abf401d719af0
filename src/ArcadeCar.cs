/*
 * Each physics tick, the vertical axis pushes the rigidbody along its local forward direction and
 * the horizontal axis spins it around world up.
 */
using UnityEngine;

public class ArcadeCar : MonoBehaviour
{
    public float forca = 100f;
    public float torque = 100f;

    private void Start()
    {
    }

    private void FixedUpdate()
    {
        base.rigidbody.AddRelativeForce((Vector3.forward * this.forca) * Input.GetAxis("Vertical"));
        base.rigidbody.AddTorque((Vector3.up * this.torque) * Input.GetAxis("Horizontal"));
    }
}
