using UnityEngine;

public class Apple : MonoBehaviour
{
    public float RotationSpeed = 10.0f;
    
    private SpriteRenderer sr;

    // Start is called before the first frame update
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    void FixedUpdate()
    {
        if (sr.enabled)
        {
            transform.Rotate(new Vector3(0 , 0 , RotationSpeed));
        }

    }
}
