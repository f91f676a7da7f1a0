/*
 * Gives the assigned Rigidbody a single random impulse at start, with no Y component. It pushes
 * along X by a value between the horizontal bounds and along Z by a value between the vertical
 * bounds.
 */
using UnityEngine;

public class AddForce : MonoBehaviour
{
    public Rigidbody rb;
    public float HorisontalForceMin = 0.5f;
    public float HorisontalForceMax = 1.5f;
    public float VerticalForceMin = 0.25f;
    public float VerticalForceMax = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        rb.AddForce(new Vector3(Utils.RandomRange(HorisontalForceMin ,
            HorisontalForceMax), 
            0,  
            Utils.RandomRange(VerticalForceMin,VerticalForceMax)), ForceMode.Impulse);
    }
}
