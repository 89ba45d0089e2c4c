/*
 * Moves this object after Target each frame, axis by axis, leaving alone any axis whose Lock flag
 * is set. A gap of more than 20 units makes the unlocked axes jump straight to the target.
 * Otherwise x and z follow only beyond a dead zone of 2 units, and y beyond 0.5, at Speed units
 * per second. The final position is snapped to a grid of 1/scale units, and Infobox, when set,
 * shows the offset.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class SmoothFollow : MonoBehaviour
{
    /// <summary>
    /// Must be assigned; Update reads its position every frame.
    /// </summary>
    [NotNull]
    public GameObject Target;

    public bool LockX;
    public bool LockY;
    public bool LockZ;

    /// <summary>
    /// Units per second along each axis while the object is outside the dead zone.
    /// </summary>
    public float Speed = 1.0f;

    public Text Infobox;
    /// <summary>
    /// Cells per unit in the final snap.
    /// </summary>
    public int scale = 32;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 diff = Target.transform.position - transform.position;
        // Locked axes are zeroed first, so they neither count toward the 20-unit jump test nor
        // move.
        if (LockX) diff.x = 0;
        if (LockY) diff.y = 0;
        if (LockZ) diff.z = 0;

        // diff is not recomputed between the three checks, so once the gap exceeds 20, every
        // unlocked axis jumps in the same frame.
        if (!LockX && diff.magnitude > 20)
        {            
            transform.position = new Vector3(Target.transform.position.x, transform.position.y, transform.position.z);
        }

        if (!LockY && diff.magnitude > 20)
        {
            transform.position = new Vector3(transform.position.x, Target.transform.position.y, transform.position.z);
        }

        if (!LockZ && diff.magnitude > 20)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, Target.transform.position.z);
        }

        // Recomputed after any jump; this offset drives the dead-zone movement and is what Infobox
        // shows.
        diff = Target.transform.position - transform.position;


        if (!LockX && Mathf.Abs(diff.x) > 2)
        {
            Vector3 movement = Vector3.zero;
            // The inner test repeats the outer one, so here the step is Speed × deltaTime toward
            // the target.
            movement.x = (Mathf.Abs(diff.x) > 2) ? Mathf.Sign(diff.normalized.x) * Speed * Time.deltaTime : 0;
            // If the step would carry the object past the dead-zone edge, it is placed exactly 2
            // units from the target instead. Example: diff.x = 2.01 with Speed 1 and deltaTime
            // 0.02 gives a step of 0.02, more than the 0.01 left, so x becomes target.x - 2.
            if (Mathf.Abs(movement.x) > Mathf.Abs(diff.x) - 2)
            {                
                var gpos = Target.transform.position + (Vector3.left * Mathf.Sign(diff.x) * 2f);
                gpos.y = transform.position.y;
                gpos.z = transform.position.z;
                transform.position = gpos;
            }
            else
            {
                transform.position = transform.position + movement;
            }
        }

        // The vertical axis uses a tighter 0.5-unit dead zone with the same overshoot clamp.
        if (!LockY && Mathf.Abs(diff.y) > 0.5f)
        {
            Vector3 movement = Vector3.zero;
            movement.y = (Mathf.Abs(diff.y) > 0.5f) ? Mathf.Sign(diff.normalized.y) * Speed * Time.deltaTime : 0;
            if (Mathf.Abs(movement.y) > Mathf.Abs(diff.y) - 0.5f)
            {
                var gpos = Target.transform.position + (Vector3.down * Mathf.Sign(diff.y) * 0.5f);
                gpos.x = transform.position.x;
                gpos.z = transform.position.z;
                transform.position = gpos;
            }
            else
            {
                transform.position = transform.position + movement;
            }
                
        }

        // Same as x, along z with a 2-unit dead zone.
        if (!LockZ && Mathf.Abs(diff.z) > 2)
        {
            Vector3 movement = Vector3.zero;
            movement.z = (Mathf.Abs(diff.z) > 2) ? Mathf.Sign(diff.normalized.z) * Speed * Time.deltaTime : 0;
            if (Mathf.Abs(movement.z) > Mathf.Abs(diff.z) - 2)
            {
                var gpos = Target.transform.position + Vector3.back * Mathf.Sign(diff.z) * 2f;
                gpos.x = transform.position.x;
                gpos.y = transform.position.y;
                transform.position = gpos;
            }
            else
            {
                transform.position = transform.position + movement;
            }
        }

        if (Infobox != null)
        {
            // Shows the offset measured before this frame's dead-zone moves and snapping.
            Infobox.text = $"DST: {diff}";
        }

        // Position is snapped to the nearest point of a grid of 1/scale units, so a step of half a
        // grid cell or more moves the camera either way. Example: with scale 32, x = 1.04 becomes
        // 33/32 = 1.03125.
        transform.position = new Vector3(
            Mathf.Round(transform.position.x * scale) / scale,
            Mathf.Round(transform.position.y * scale) / scale,
            Mathf.Round(transform.position.z * scale) / scale);
    }
}
