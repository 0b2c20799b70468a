using UnityEngine;

public class OceanCurrentScroll : MonoBehaviour
{
    public GlobalFXSpeedManager speedManager;

    public float baseSpeedY = -0.2f; // Idle current
    public float dashMultiplier = -1f; // Multiplier added by player speed

    private Material wallMaterial;

    void Start()
    {
        // Grab the material from this specific cube wall
        wallMaterial = GetComponent<Renderer>().material;
    }

    void Update()
    {
        if (wallMaterial != null && speedManager != null)
        {
            // Base speed increases linearly with magnitude
            float targetSpeedY = baseSpeedY + (speedManager.currentSpeed * dashMultiplier);
            
            // Shader Graph uses Vector4 for speeds (X, Y, Z, W)
            Vector4 newSpeed = new Vector4(0.02f, targetSpeedY, 0f, 0f);
            // The name must match the shader property's reference name. Example: speed 3 gives Y =
            // -0.2 + 3 * -1 = -3.2.
            wallMaterial.SetVector("_BubbleDistortionSpeed", newSpeed);
        }
    }
}
