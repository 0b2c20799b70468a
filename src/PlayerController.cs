/*
 * Drives a rolling, jumping body from keyboard input, splitting the work between Update and
 * FixedUpdate. Update turns WASD into a unit roll direction and steps a jump cycle held in
 * propulsionStage: holding Space squashes and shakes the joint rig while swapping colliders,
 * releasing it stores the charge and plays a launch animation, and a recovery animation then eases
 * the joints back to the rest poses recorded in Start. FixedUpdate reads the roll direction and
 * the flags Update sets (canLaunch, activateSecondLaunch) and turns them into Rigidbody forces.
 * Collision and trigger callbacks keep airborne and the ramp state current, and these decide
 * whether a launch impulse fires and which one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Cleared on every physics step that has contact with Ground or Ramp. It is set 0.5 s after
    /// leaving them, so it can briefly read true while still touching, until the next contact step
    /// clears it.
    /// </summary>
    [SerializeField]
    private bool airborne = false;

    #region Translation management variables
    [SerializeField]
    private float gravityIntensity = 1f;
    [SerializeField]
    private float floatIntensity = 0f;
    [SerializeField]
    private float rollIntensity;
    [SerializeField]
    private float angDampIntensity;
    [SerializeField]
    private Vector3 rollDirection;
    /// <summary>
    /// Distance from the centre of mass to the point where the roll force pushes down; a larger
    /// value gives the same force more leverage to tip the body.
    /// </summary>
    [SerializeField]
    private float radius = 0.015f;
    private Rigidbody clamRigidbody;
    [SerializeField]
    private float currentIntensity = 1f;
    [SerializeField]
    private float xRollMultiplier = 2f;
    [SerializeField]
    private float airSpeed = 5f;
    #endregion

    #region Propulsion management variables
    /// <summary>
    /// Seconds Space has been held, capped at jumpChargeMaxTime. It keeps its value through the
    /// recovery stage, where SecondImpulse reads it, and is zeroed only when that stage ends.
    /// </summary>
    private float jumpChargeTime;
    private bool charging;
    [SerializeField]
    private float jumpIntensity = 1f;
    [SerializeField]
    private float jumpChargeMaxTime = 2f;
    /// <summary>
    /// 0 = idle or charging, 1 = launch animation, 2 = recovery animation. Update moves it 0 → 1 →
    /// 2 → 0.
    /// </summary>
    [SerializeField]
    private int propulsionStage;
    /// <summary>
    /// Set on release and consumed by FixedUpdate on the first physics step that is not airborne.
    /// It is also cleared when the launch animation ends, so a launch can only fire during stage 1.
    /// </summary>
    private bool canLaunch;
    /// <summary>
    /// Makes SecondImpulse fire at most once per launch; reset when stage 2 begins.
    /// </summary>
    private bool firstYoyoBoostUsed;
    [SerializeField]
    private bool propulsionDuration;
    /// <summary>
    /// Charge as a 0..1 fraction fixed at release, for example 1 s held of a 2 s maximum gives 0.5.
    /// It scales the launch impulse and the launch deformation.
    /// </summary>
    private float jumpChargeIntensity;
    [SerializeField]
    private float secImpulsePercIntensity = 0.1f;
    [SerializeField]
    private float redressSpeed = 10f;
    #endregion

    #region RayCast management variables
    /// <summary>
    /// While Space is held these become solid and the normal colliders become triggers; on release
    /// the roles swap back.
    /// </summary>
    [SerializeField]
    private List<MeshCollider> SquashedCollider = new List<MeshCollider>();
    [SerializeField]
    private List<Collider> NormalCollider = new List<Collider>();
    [SerializeField]
    private List<MeshCollider> normalMeshColliders = new List<MeshCollider>();
    #endregion

    #region Body Deformation Animation
    [SerializeField]
    private Transform rootJoint;
    private float rotationIntensity = 10;
    [SerializeField]
    private float shakeIntensity;
    [SerializeField]
    private float shakeFrequency;

    [SerializeField]
    private Transform topJoint;
    [SerializeField]
    private Transform topExtremityJoint;
    [SerializeField]
    private float maxJointOffset = 1f;
    [SerializeField]
    private float maxExtremJointOffset = 1f;
    [SerializeField]
    private float maxJointInwardOffset = 0.5f;
    [SerializeField]
    private float maxExtremJointInwardOffset = 0.5f;
    /// <summary>
    /// Rest heights of the top joints, read once in Start. Every animation returns to these values.
    /// </summary>
    private float topJointBasePos;
    private float topExtremBasePos;
    /// <summary>
    /// Heights of the top joints at the moment Space is released, so the launch animation starts
    /// from the squashed pose and not from rest.
    /// </summary>
    private float topJointLaunchPos;
    private float topExtremeLaunchPos;
    [SerializeField]
    private float middleContractionAmount = 0.1f;
    [SerializeField]
    private Transform botJoint;
    [SerializeField]
    private Transform botExtremityJoint;
    private float botJointBasePos;
    private float botExtremBasePos;
    private float botJointLaunchPos;
    private float botExtremeLaunchPos;

    [SerializeField]
    private Transform thicknessJoint;
    /// <summary>
    /// Uniform scale of the thickness joint at the start of the current animation, used as the
    /// starting point of its lerp.
    /// </summary>
    private float thicknessJointAtAnimStart;


    /// <summary>
    /// True when the body was upright at release. It picks which end of the rig extends and the
    /// side the second impulse acts on.
    /// </summary>
    [SerializeField]
    private bool launchFromBot;
    [SerializeField]
    private float maxAnimationTimeLaunch = 0.4f;
    [SerializeField]
    private float maxAnimationTimeAfterLaunch = 0.6f;
    private float animationTimer;
    [SerializeField]
    private AnimationCurve launchCurve;
    [SerializeField]
    private AnimationCurve afterLaunchCurve;
    #endregion

    #region Activate functions
    private bool activateSecondLaunch;
    private bool activateFirstLaunch;
    #endregion

    #region Post animation variables

    /// <summary>
    /// Heights of the extending joint and extremity at the end of stage 1, the starting point of
    /// the recovery lerp.
    /// </summary>
    private float posAtAnim2Start;
    private float extPosAtAnim2Start;
    #endregion

    [SerializeField]
    private bool QWERTY = true;
    /// <summary>
    /// Stops OnCollisionExit from stacking LeftGround coroutines while one is waiting.
    /// </summary>
    private bool exitRoutineRun;
    //***FOR RAMP RELATED ACTIONS***
    private float rampSpeed;
    [SerializeField]
    private float rampSpeedIntensity = 10f;
    /// <summary>
    /// Forward axis of the ramp trigger the body is inside; the direction of the ramp launch
    /// impulse.
    /// </summary>
    private Vector3 rampDirection = Vector3.zero;
    [SerializeField]
    private bool onRamp;

    // Start is called before the first frame update
    void Start()
    {
        // Later code uses this Rigidbody without a null check, so it must sit on the same
        // GameObject.
        clamRigidbody = transform.GetComponent<Rigidbody>();

        // Physics.gravity is global, so this sets gravity for every Rigidbody in the scene, not
        // only this one.
        Physics.gravity = new Vector3(0, -gravityIntensity, 0);

        // Recorded before any animation runs; these must be the rest pose, because the squash,
        // launch and recovery lerps all use them as their ends.
        botJointBasePos = botJoint.localPosition.y;
        botExtremBasePos = botExtremityJoint.localPosition.y;

        topJointBasePos = topJoint.localPosition.y;
        topExtremBasePos = topExtremityJoint.localPosition.y;
    }

    // Update is called once per frame
    void Update()
    {
        // Codes go clockwise from forward: 1 W, 2 W+D, 3 D, 4 D+S, 5 S, 6 S+A, 7 A, 8 A+W. Pairs
        // are tested first, so W+S resolves to W and A+D to D, since those pairs are not listed.
        int direction = 0;
        rollDirection = Vector3.zero;
        if (Input.GetKey(KeyCode.W) && Input.GetKey(KeyCode.D)) { direction = 2; }
        else if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.S)) { direction = 4; }
        else if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S)) { direction = 6; }
        else if (Input.GetKey(KeyCode.W) && Input.GetKey(KeyCode.A)) { direction = 8; }
        else if (Input.GetKey(KeyCode.W)) { direction = 1; }
        else if (Input.GetKey(KeyCode.D)) { direction = 3; }
        else if (Input.GetKey(KeyCode.S)) { direction = 5; }
        else if (Input.GetKey(KeyCode.A)) { direction = 7; }

        if (direction == 1) { rollDirection = Vector3.forward; }
        if (direction == 2)
        {
            rollDirection = Vector3.forward + Vector3.right;
            // Normalising keeps diagonals the same strength as a single key: forward+right has
            // length about 1.414 and becomes 1, so each component is about 0.707.
            rollDirection.Normalize();
        }
        if (direction == 3) { rollDirection = Vector3.right; }
        if (direction == 4)
        {
            rollDirection = Vector3.right + Vector3.back;
            rollDirection.Normalize();
        }
        if (direction == 5) { rollDirection = Vector3.back; }
        if (direction == 6)
        {
            rollDirection = Vector3.back + Vector3.left;
            rollDirection.Normalize();
        }
        if (direction == 7) { rollDirection = Vector3.left; }
        if (direction == 8)
        {
            rollDirection = Vector3.forward + Vector3.left;
            rollDirection.Normalize();
        }

        #region Body Squash animation on charging
        if (charging) // - START
        {
            // Time is clamped, so the charge ratio below stays within 0..1. Because this block
            // comes before the Space check, the squash starts on the frame after Space is first
            // held.
            jumpChargeTime += Time.deltaTime;
            if (jumpChargeTime > jumpChargeMaxTime)
            {
                jumpChargeTime = jumpChargeMaxTime;
            }

            //On Charging - root position vibration
            float chargeIntensity = jumpChargeTime / jumpChargeMaxTime;
            // Each channel samples the same moving time on its own Perlin row, which gives smooth
            // but different motion per axis; * 2 - 1 maps the 0..1 noise to -1..1.
            float vibrationValue = Time.time * shakeFrequency;
            float x = Mathf.PerlinNoise(vibrationValue, 0f) * 2 - 1;
            float y = Mathf.PerlinNoise(vibrationValue, 1f) * 2 - 1;
            float z = Mathf.PerlinNoise(vibrationValue, 2f) * 2 - 1;

            // The shake grows with the charge: at half charge the root moves at most half of
            // shakeIntensity along each axis.
            rootJoint.localPosition = new Vector3(x, y, z) * shakeIntensity * chargeIntensity;

            //On charging - body jiggle
            float rotX = Mathf.PerlinNoise(vibrationValue, 3f) * 2 - 1;
            float rotZ = Mathf.PerlinNoise(vibrationValue, 4f) * 2 - 1;

            float rotX2 = Mathf.PerlinNoise(vibrationValue, 6f) * 2 - 1;
            float rotZ2 = Mathf.PerlinNoise(vibrationValue, 5f) * 2 - 1;

            // Tilts up to rotationIntensity degrees times the charge, for example ±5 degrees at
            // half charge with the default of 10.
            topJoint.localRotation = Quaternion.Euler(rotX * rotationIntensity * chargeIntensity, 0, rotZ * rotationIntensity * chargeIntensity);
            botJoint.localRotation = Quaternion.Euler(rotX2 * rotationIntensity * chargeIntensity, 0, rotZ2 * rotationIntensity * chargeIntensity);

            //On Charging - Mesh deformation, middle thickness -> 115% and shaft/ shield expansion
            float topJointEndPos = 0.002f;
            float topExtremEndPos = 0.0040f;
            float botJointEndPos = -0.0002f;
            float botExtremEndPos = -0.0023f;
            float thicknessEndValue = 1.15f;

            float topJointNewPos = Mathf.Lerp(topJointBasePos, topJointEndPos, chargeIntensity);
            float topExtremNewPos = Mathf.Lerp(topExtremBasePos, topExtremEndPos, chargeIntensity);

            float botJointNewPos = Mathf.Lerp(botJointBasePos, botJointEndPos, chargeIntensity);
            float botExtremNewPos = Mathf.Lerp(botExtremBasePos, botExtremEndPos, chargeIntensity);

            // Scale goes from 1 at no charge to 1.15 at full charge; at half charge it is 1.075.
            float thickness = Mathf.Lerp(1, thicknessEndValue, chargeIntensity);
            thicknessJoint.localScale = new Vector3(thickness, thickness, thickness);

            topJoint.localPosition = new Vector3(topJoint.localPosition.x, topJointNewPos, topJoint.localPosition.z);
            botJoint.localPosition = new Vector3(botJoint.localPosition.x, botJointNewPos, botJoint.localPosition.z);

            topExtremityJoint.localPosition = new Vector3(topExtremityJoint.localPosition.x, topExtremNewPos, topExtremityJoint.localPosition.z);
            botExtremityJoint.localPosition = new Vector3(botExtremityJoint.localPosition.x, botExtremNewPos, botExtremityJoint.localPosition.z);

            //END OF CHARGING ANIM!!
        }// - END
        #endregion

        #region On key down
        if (propulsionStage == 0)
        {

            // Runs on every frame Space is held, so the collider swap and the charging flag are
            // set again on each of those frames.
            if (Input.GetKey(KeyCode.Space))
            {
                foreach (Collider col in NormalCollider) { col.isTrigger = true; }
                foreach (var col in normalMeshColliders)
                {
                    col.isTrigger = true;
                }
                foreach (var col in SquashedCollider)
                {
                    col.isTrigger = false;
                }
                charging = true;
            }

            if (Input.GetKeyUp(KeyCode.Space))
            {
                #region Body Squash animation on uncharging
                // Guards against a key-up that had no charging phase while in stage 0.
                if (charging)
                {
                    foreach (Collider col in NormalCollider) { col.isTrigger = false; }
                    foreach (var col in normalMeshColliders)
                    {
                        col.isTrigger = false;
                    }
                    foreach (var col in SquashedCollider)
                    {
                        col.isTrigger = true;
                    }

                    // Stage 1 is checked further down in this same Update, so the launch animation
                    // starts on the release frame itself.
                    propulsionStage++;
                    canLaunch = true;
                    charging = false;
                    jumpChargeIntensity = jumpChargeTime / jumpChargeMaxTime;
                    //Prepare for launch

                    if (Vector3.Angle(Vector3.up, transform.up) < 90)
                    {
                        launchFromBot = true;
                    }
                    else
                    {
                        launchFromBot = false;
                    }

                    // Launch positions are read after the squash, so stage 1 continues smoothly
                    // from the pose the charge left.
                    animationTimer = 0;

                    botExtremeLaunchPos = botExtremityJoint.localPosition.y;

                    topJointLaunchPos = topJoint.localPosition.y;
                    topExtremeLaunchPos = topExtremityJoint.localPosition.y;
                    botJointLaunchPos = botJoint.localPosition.y;
                    thicknessJointAtAnimStart = thicknessJoint.localScale.x;


                    // Clears the charge jiggle and shake before the launch animation.
                    botJoint.localRotation = Quaternion.Euler(0, 0, 0);
                    topJoint.localRotation = Quaternion.Euler(0, 0, 0);
                    rootJoint.localPosition = Vector3.zero;

                }
                #endregion
            }
        }
        #endregion

        #region Launch animation - Bot to top
        if (propulsionStage == 1)
        {
            animationTimer += Time.deltaTime;
            // Raw progress reaches 1 when animationTimer equals maxAnimationTimeLaunch;
            // launchCurve then reshapes it.
            float percentageAnim = animationTimer / maxAnimationTimeLaunch;

            percentageAnim = launchCurve.Evaluate(percentageAnim);

            if (launchFromBot)
            {
                // Direction -1 pushes the bottom joints further down, +1 pushes the top joints
                // further up.
                PropulsionAnimation(botExtremityJoint, botExtremeLaunchPos, botJoint, botJointLaunchPos, -1, percentageAnim, jumpChargeIntensity);

            }
            else
            {
                PropulsionAnimation(topExtremityJoint, topExtremeLaunchPos, topJoint, topJointLaunchPos, 1, percentageAnim, jumpChargeIntensity);
            }

            // The timer can pass the limit by up to one frame; ending here moves straight into
            // stage 2 in this same Update.
            if (animationTimer >= maxAnimationTimeLaunch)
            {
                canLaunch = false;
                animationTimer = 0f;
                firstYoyoBoostUsed = false;
                propulsionStage++;
                // Captured after the last launch frame, so the recovery lerps start exactly where
                // the launch left the rig.
                thicknessJointAtAnimStart = thicknessJoint.localScale.x;

                if (launchFromBot)
                {
                    extPosAtAnim2Start = botExtremityJoint.localPosition.y;
                    posAtAnim2Start = botJoint.localPosition.y;
                }
                else
                {
                    extPosAtAnim2Start = topExtremityJoint.localPosition.y;
                    posAtAnim2Start = topJoint.localPosition.y;
                }
            }
        }
        #endregion

        #region Post launch animation
        if (propulsionStage == 2)
        {
            animationTimer += Time.deltaTime;

            // Same pattern as stage 1, with its own duration and curve.
            float percentageAnim = animationTimer / maxAnimationTimeAfterLaunch;

            percentageAnim = afterLaunchCurve.Evaluate(percentageAnim);

            if (launchFromBot)
            {
                PropulsionAfterAnimation(botExtremityJoint, botExtremBasePos, botJoint, botJointBasePos, 1,
                percentageAnim, posAtAnim2Start, extPosAtAnim2Start, thicknessJointAtAnimStart);
            }
            else
            {
                PropulsionAfterAnimation(topExtremityJoint, topExtremBasePos, topJoint, topJointBasePos, 1,
                 percentageAnim, posAtAnim2Start, extPosAtAnim2Start, thicknessJointAtAnimStart);
            }


            // Called on every recovery frame; firstYoyoBoostUsed limits it to one trigger per
            // launch.
            if (launchFromBot)
            {
                SecondImpulse(botJoint, botJointBasePos);
            }
            else
            {
                SecondImpulse(topJoint, topJointBasePos);
            }

            // Zeroing jumpChargeTime here means the next charge starts from nothing.
            if (animationTimer >= maxAnimationTimeAfterLaunch)
            {
                animationTimer = 0;
                propulsionStage = 0;
                jumpChargeTime = 0f;
            }
        }
        #endregion

        if (propulsionStage == 3)
        {
            propulsionStage = 0;
        }
    }

    #region Animation and physics functions
    /// <summary>
    /// Extends one end of the rig in proportion to the charge while the other end relaxes to rest.
    /// jointBasePos and extremityJointBasePos receive the positions captured at release. All lerps
    /// share percentageAnim, so the whole rig moves in step.
    /// </summary>
    private void PropulsionAnimation(Transform extremJoint, float extremityJointBasePos, Transform joint, float
        jointBasePos, float Direction, float percentageAnim, float charge)
    {
        // Example: offset 1, Direction -1, charge 0.5 gives an end height 0.5 below the release
        // height.
        float extremityEndPos = extremityJointBasePos + maxExtremJointOffset * Direction * charge;
        float jointEndPos = jointBasePos + maxJointOffset * Direction * charge;
        // The body thins as it launches: full charge ends at scale 0.2, half charge at 0.6.
        float thicknessEndValue = 1 - 0.8f * charge;

        //only extremity goes up, rest goes along
        float jointNewPos = Mathf.Lerp(jointBasePos, jointEndPos, percentageAnim);
        float extremNewPos = Mathf.Lerp(extremityJointBasePos, extremityEndPos, percentageAnim);


        float thickness = Mathf.Lerp(thicknessJointAtAnimStart, thicknessEndValue, percentageAnim);
        thicknessJoint.localScale = new Vector3(thickness, thickness, thickness);

        joint.localPosition = new Vector3(joint.localPosition.x, jointNewPos, joint.localPosition.z);

        extremJoint.localPosition = new Vector3(extremJoint.localPosition.x, extremNewPos, extremJoint.localPosition.z);

        // The opposite joint and extremity ease from their squashed positions back to rest over
        // the same progress.
        if (launchFromBot)
        {
            float topExtremNewPos = Mathf.Lerp(topExtremeLaunchPos, topExtremBasePos, percentageAnim);
            topExtremityJoint.localPosition = new Vector3(topExtremityJoint.localPosition.x, topExtremNewPos, topExtremityJoint.localPosition.z);
            float topJointNewPos = Mathf.Lerp(topJointLaunchPos, topJointBasePos, percentageAnim);
            topJoint.localPosition = new Vector3(topJoint.localPosition.x, topJointNewPos, topJoint.localPosition.z);
        }
        else
        {
            float botExtremNewPos = Mathf.Lerp(botExtremeLaunchPos, botExtremBasePos, percentageAnim);
            botExtremityJoint.localPosition = new Vector3(botExtremityJoint.localPosition.x, botExtremNewPos, botExtremityJoint.localPosition.z);
            float botJointNewPos = Mathf.Lerp(botJointLaunchPos, botJointBasePos, percentageAnim);
            botJoint.localPosition = new Vector3(botJoint.localPosition.x, botJointNewPos, botJoint.localPosition.z);
        }
    }

    /// <summary>
    /// Eases the extended joint and extremity from their heights at the end of stage 1 back to
    /// rest, and the thickness back to scale 1. It reads the start heights from the posAtAnim2Start
    /// fields.
    /// </summary>
    private void PropulsionAfterAnimation(Transform extremJoint, float extremityJointBasePos, Transform joint, float
        jointBasePos, float Direction, float percentageAnim, float posAtAnimStart, float extPosAtAnimStart, float thicknessAtAnimStart)
    {
        float jointNewPos = Mathf.Lerp(posAtAnim2Start, jointBasePos, percentageAnim);
        float extremNewPos = Mathf.Lerp(extPosAtAnim2Start, extremityJointBasePos, percentageAnim);

        float thickness = Mathf.Lerp(thicknessAtAnimStart, 1, percentageAnim);
        thicknessJoint.localScale = new Vector3(thickness, thickness, thickness);

        joint.localPosition = new Vector3(joint.localPosition.x, jointNewPos, joint.localPosition.z);

        extremJoint.localPosition = new Vector3(extremJoint.localPosition.x, extremNewPos, extremJoint.localPosition.z);
    }

    /// <summary>
    /// Watches for the extending joint to cross its rest height during recovery, at most once per
    /// launch.
    /// </summary>
    private void SecondImpulse(Transform joint, float jointBasePos)
    {
        if (launchFromBot)
        {
            // Bottom launch: the impulse is not applied here but flagged for FixedUpdate, which
            // applies it in the physics step.
            if (!firstYoyoBoostUsed && joint.localPosition.y > jointBasePos)
            {
                activateSecondLaunch = true;
                firstYoyoBoostUsed = true;
            }
        }
        else
        {
            // Top launch: applied at once. The charge is rebuilt from jumpChargeTime, which stage
            // 2 has not reset yet.
            if (!firstYoyoBoostUsed && joint.localPosition.y < jointBasePos)
            {
                float chargeIntensity = jumpChargeTime / jumpChargeMaxTime;
                Vector3 inverseDir = transform.up * -1;
                float forceYoyo = chargeIntensity * secImpulsePercIntensity;
                // inverseDir * -1 is transform.up, applied 0.25 below the body. Example: full
                // charge, secImpulsePercIntensity 0.1 and jumpIntensity 1 give an impulse of 0.1
                // along up.
                clamRigidbody.AddForceAtPosition(forceYoyo * jumpIntensity * inverseDir * -1, transform.position
                    + inverseDir * 0.25f, ForceMode.Impulse);
                firstYoyoBoostUsed = true;
            }
        }

    }

    #endregion

    #region Physics functions (FixedUpdate())
    /// <summary>
    /// Every step adds the constant float (upward) and current (forward) accelerations. It then
    /// applies roll, air steering and any pending launch impulses.
    /// </summary>
    void FixedUpdate()
    {
        //handle gravity = per default
        //handle rigid body movement
        clamRigidbody.AddForce(Vector3.up * floatIntensity, ForceMode.Acceleration);
        clamRigidbody.AddForce(Vector3.forward * currentIntensity, ForceMode.Acceleration);

        // The point radius away from the centre of mass toward the roll direction; pushing down
        // there tips the body that way.
        Vector3 offsetRollDirection = clamRigidbody.worldCenterOfMass + rollDirection * radius;

        if (rollDirection != Vector3.zero)
        {
            // On the ground and idle, rolling is only the downward push at the offset point.
            if (propulsionStage == 0)
            {
                clamRigidbody.AddForceAtPosition(Vector3.down * rollIntensity, offsetRollDirection);
            }
            else
            {
                // During a launch, the downward push is kept only for inputs with a backward part;
                // every input also adds a torque about the roll direction at one fifth of
                // rollIntensity.
                if (rollDirection == Vector3.back || rollDirection == (Vector3.back + Vector3.left).normalized
                    || rollDirection == (Vector3.back + Vector3.right).normalized)
                {
                    clamRigidbody.AddForceAtPosition(Vector3.down * rollIntensity,
                        offsetRollDirection);
                }
                clamRigidbody.AddTorque(rollDirection * rollIntensity / 5, ForceMode.Force);
            }
            // Extra sideways push. Example: D with multiplier 2 and airSpeed 5 gives 10; a
            // diagonal gives about 0.707 × 10 ≈ 7.07.
            clamRigidbody.AddForce(new Vector3(rollDirection.x * xRollMultiplier, 0, 0) * airSpeed);
        }

        // In the air the roll direction steers directly, with x scaled by xRollMultiplier. With no
        // input airDirection is zero, so no force is added.
        if (airborne)
        {
            Vector3 airDirection = rollDirection;
            if (rollDirection != Vector3.zero)
            {
                airDirection = new Vector3(rollDirection.x * xRollMultiplier, rollDirection.y, rollDirection.z);
            }
            clamRigidbody.AddForce(airDirection * airSpeed);
        }

        // Waits until grounded: if released in the air, the impulse fires on the first grounded
        // step before stage 1 ends.
        if (canLaunch && !airborne)
        {
            // Inside a ramp trigger, the launch follows the ramp's forward axis at its rampSpeed,
            // scaled by the charge.
            if (onRamp)
            {
                clamRigidbody.AddForce(jumpChargeIntensity * rampSpeed * rampDirection,
                ForceMode.Impulse);
            }
            else
            {
                if (rollDirection == Vector3.zero)
                {
                    // Mainly upward, with damped sideways and forward parts. Example: charge 0.5,
                    // jumpIntensity 1, input forward gives (0, 0.5, 0.125), applied 0.5 above the
                    // body.
                    clamRigidbody.AddForceAtPosition(jumpChargeIntensity * jumpIntensity * new Vector3(rollDirection.x * 0.5f, 1, rollDirection.z * 0.25f), transform.position
                    + Vector3.up * 0.5f, ForceMode.Impulse);
                }
                else
                {
                    clamRigidbody.AddForceAtPosition(jumpChargeIntensity * jumpIntensity * new Vector3(rollDirection.x * 0.5f, 1, rollDirection.z * 0.25f), transform.position
                    + Vector3.up * 0.5f, ForceMode.Impulse);
                }
            }
            // Cleared even when the ramp impulse was used, so one release gives one launch.
            canLaunch = false;
        }


        if (activateFirstLaunch)
        {

            activateFirstLaunch = false;
        }

        // Flag set by SecondImpulse in Update and consumed here in the next physics step, then
        // cleared.
        if (activateSecondLaunch)
        {
            Vector3 pushSide = Vector3.zero;
            if (launchFromBot)
            {
                pushSide = transform.up;
            }
            else
            {
                pushSide = transform.up * -1;
            }

            // The force points opposite pushSide and is applied 0.25 along it. Its strength is the
            // full charge times jumpIntensity.
            clamRigidbody.AddForceAtPosition(jumpChargeIntensity * jumpIntensity * pushSide * -1, transform.position
                    + pushSide * 0.25f, ForceMode.Impulse);
            activateSecondLaunch = false;
        }
    } 
    #endregion

    private void OnCollisionStay(Collision collision)
    {
        // Runs on every physics step while in contact, so airborne stays false while the body
        // touches ground.
        if (collision.gameObject.CompareTag("Ground") || collision.gameObject.CompareTag("Ramp"))
        {
            airborne = false;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Ramp"))
        {
            onRamp = true;
            // Refreshed on each step inside the trigger, so overlapping ramps leave whichever
            // reported last.
            rampSpeed = other.GetComponent<RampInfo>().rampSpeed;
            rampDirection = other.transform.forward;
        }
    }

    /// <summary>
    /// Only the first exit starts the delay; later exits during the 0.5 s wait are ignored.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        if (!exitRoutineRun)
        {
            if (collision.gameObject.CompareTag("Ground") || collision.gameObject.CompareTag("Ramp"))
            {
                StartCoroutine(LeftGround());
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Ramp"))
        {
            onRamp = false;
        }
    }

    /// <summary>
    /// Marks the body airborne 0.5 s after leaving ground, whether or not it has touched down
    /// again; any contact then clears it.
    /// </summary>
    IEnumerator LeftGround()
    {
        exitRoutineRun = true;
        yield return new WaitForSeconds(0.5f);
        exitRoutineRun = false;
        airborne = true;
    }

    /// <summary>
    /// Moves the body out of any collider it overlaps. Each penetration found shifts the body's
    /// transform by direction * depth.
    /// </summary>
    public void Unclip()
    {
        // Includes every collider under the Rigidbody, so each piece of the body and shield is
        // checked.
        Collider[] bodyAndShieldColliders = clamRigidbody.GetComponentsInChildren<Collider>();
        foreach (Collider pieceCollider in bodyAndShieldColliders)
        {
            Collider[] potentialColliders = Physics.OverlapBox(pieceCollider.bounds.center, pieceCollider.bounds.extents, pieceCollider.transform.rotation);
            foreach (Collider otherCollider in potentialColliders)
            {
                // Overlaps with the body's own colliders are skipped.
                if (otherCollider.attachedRigidbody == clamRigidbody) continue;
                Vector3 direction;
                float depth;
                if (Physics.ComputePenetration(pieceCollider, pieceCollider.transform.position, pieceCollider.transform.rotation, otherCollider, otherCollider.transform.position, otherCollider.transform.rotation, out direction, out depth))
                {
                    // Moves the whole Rigidbody, not just the overlapping piece.
                    clamRigidbody.transform.position += direction * depth;
                    // Syncs the moved transform into the physics scene so the next penetration
                    // checks see the new position.
                    Physics.SyncTransforms();
                }
            }
        }
    }
}
