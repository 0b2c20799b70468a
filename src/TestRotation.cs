using UnityEngine;

public class TestRotation : MonoBehaviour
{
    float newRotation;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Spins about X at 10 degrees per second, with Y and Z fixed at 55.
        newRotation += 10f * Time.deltaTime;
        transform.rotation = Quaternion.Euler(newRotation, 55, 55);
    }
}
