/*
 * Keeps a camera trailing a character. Each LateUpdate it fixes the camera depth, then eases its
 * height, then pushes a child object back along local z as the character climbs, then eases its x.
 * Depth either creeps forward at a constant rate or is clamped so the camera never falls further
 * behind than its starting gap minus a tolerance. Height and x use frame-rate independent
 * smoothing toward targets scaled from the character's position. Start must record the offsets
 * before the first LateUpdate, and both transforms must be assigned.
 */
using UnityEngine;

public class CameraFollowPlayer : MonoBehaviour
{
    [SerializeField] private Transform character;
    [SerializeField] private Transform dezoomObject;
    [SerializeField] private float scrollSpeed = 1f;
    [SerializeField] private float deZoomAmount = 1f;
    [SerializeField] private float percentageOfPlayerMovementY;
    [SerializeField] private float lerpSpeedY;
    [SerializeField] private float maxDepthOffsetTolerance;
    [SerializeField] private float mostSidePosPlayer;
    [SerializeField] private float percentageOfPlayerMovementX;
    [SerializeField] private float lerpSpeedX;

    float xInitialOffset;
    float yInitialOffset;
    float zInitialOffset;
    float yInitialPosition;
    float zInitialDezoom;
    float playerYInitPos;
    [SerializeField] float playerYMov;
    

    void Start()
    {
        xInitialOffset = transform.position.x - character.transform.position.x;
        yInitialOffset = transform.position.y - character.transform.position.y;
        zInitialOffset = transform.position.z - character.transform.position.z;
        yInitialPosition = transform.position.y;
        zInitialDezoom = dezoomObject.position.z;
        playerYInitPos = character.transform.position.y;
    }

    void LateUpdate()
    {
        // Example: with a starting z gap of -10 and a tolerance of 2, once the gap drops below -12
        // the camera is pinned at player z minus 12; otherwise it scrolls forward by scrollSpeed
        // per second.
        if (transform.position.z - character.transform.position.z <
            zInitialOffset - maxDepthOffsetTolerance)
        {
            float setCameraZ = character.position.z + zInitialOffset - maxDepthOffsetTolerance;
            transform.position = new Vector3(transform.position.x,
                transform.position.y, setCameraZ);
        }
        else
        {
            transform.position = new Vector3(transform.position.x,
                transform.position.y, transform.position.z + scrollSpeed * Time.deltaTime);
        }
        

        float yPosLerp = yInitialPosition + character.position.y * percentageOfPlayerMovementY;
        // Height only follows once the target is more than 0.2 above the start height; below that
        // the camera keeps whatever height it already has.
        if (yPosLerp > yInitialPosition + 0.2)
        {
            var position = transform.position;
            Vector3 newPos = new Vector3(position.x,
                                yPosLerp,
                                position.z);
            // 1 - exp(-k*dt) gives the same smoothing per second at any frame rate; a k of 5 and a
            // dt of 0.02 close about 9.5% of the remaining gap.
            transform.position = Vector3.Lerp(position, newPos, 1 - Mathf.Exp(-lerpSpeedY * Time.deltaTime));
        }

        playerYMov = character.transform.position.y - playerYInitPos; 
        // Negated so that climbing moves the object toward negative local z: a climb of 3 with a
        // deZoomAmount of 1 targets z -3.
        Vector3 zoomPos = new Vector3(dezoomObject.transform.localPosition.x, 
                                        dezoomObject.transform.localPosition.y,
                                        deZoomAmount * playerYMov * (-1));
        dezoomObject.transform.localPosition = Vector3.Lerp(dezoomObject.transform.localPosition, zoomPos, 1 - Mathf.Exp(-lerpSpeedY * Time.deltaTime));

        
        Vector3 newCamPos = new Vector3(character.position.x * percentageOfPlayerMovementX, 
                                        transform.position.y,
                                        transform.position.z);
        transform.position = Vector3.Lerp(transform.position, newCamPos, 1 - Mathf.Exp(-lerpSpeedX * Time.deltaTime));
        

    }
}
