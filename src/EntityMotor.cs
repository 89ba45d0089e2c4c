/*
 * Moves a 2D body by writing transform.position directly each LateUpdate; the required Rigidbody2D
 * is only fetched and stored. Callers express intent through Move, Force and Dash, which set or
 * add to move and dash impulses that decay every frame. LateUpdate sums these into one working
 * vector, caps its magnitude and scales it by frame time. It then shortens it against obstacles
 * found by horizontal and vertical raycasts, snaps the position to a pixel sub-grid, moves the
 * body and clamps it into the playfield rectangle. Ray and hit arrays persist in fields between
 * frames, and the path, edge and debug queries read them.
 */
using System;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(Rigidbody2D))]
public class EntityMotor : MonoBehaviour
{
    #region Navigation

    public Text Infobox;

    /// <summary>
    /// Controlls the maximum acceptable speed.
    /// </summary>
    public float MaxForce = 300.0f;

    /// <summary>
    /// Starting magnitude of a dash. With the defaults (decay .9, MoveForce 100), the dash flag
    /// clears in the eleventh LateUpdate, when 300 × 0.9^11 ≈ 94 first drops below 100.
    /// </summary>
    public float DashForce = 300.0f;

    public float DashUnlockImpulse = 100;

    /// <summary>
    /// Length given to Move's normalized direction, and also the threshold below which a decaying
    /// dash counts as finished.
    /// </summary>
    public float MoveForce = 100;

    /// <summary>
    /// Controls the exponential decay of impulse. 
    /// </summary>
    [Range(.0f, 1.0f)]
    public float ImpulseDecayFactor = .9f;
    
    public float MinImpulse = 10;

    /// <summary>
    /// Width and height of the collision box centred on the transform; ray origins, gap distances
    /// and the gizmo box all derive from it.
    /// </summary>
    public Vector2 RaycastBox = Vector2.one;
    /// <summary>
    /// Sign of the last non-zero impulse on each axis, kept while that axis is zero; it picks ray
    /// directions and decides grounding and one-way platform skipping.
    /// </summary>
    private Vector2 _facing = Vector2.one;

    /// <summary>
    /// Controls the linearization of input devices.
    /// Default 1.0f for Keyboard, set to other values for touch devices.
    /// </summary>
    public float xToYRatio = 1.0f;

    #endregion

    #region Detection

    /// <summary>
    /// Result of horizontal Raycasts from last frame.
    /// </summary>
    [NotNull]
    private RaycastHit2D[] _xHits = new RaycastHit2D[PlaneRayCount];

    /// <summary>
    /// Result of vertical Raycasts from last frame.
    /// </summary>
    [NotNull]
    private RaycastHit2D[] _yHits = new RaycastHit2D[PlaneRayCount];

    /// <summary>
    /// Result of depth Raycasts from last frame.
    /// </summary>
    [NotNull]
    private RaycastHit2D[] _zHits = new RaycastHit2D[DepthRayCount];

    /// <summary>
    /// Horizontal Raycast used in current frame.
    /// </summary>
    [NotNull]
    private Ray2D[] _xRays = new Ray2D[PlaneRayCount];

    /// <summary>
    /// Vertical Raycast used in current frame.
    /// </summary>
    [NotNull]
    private Ray2D[] _yRays = new Ray2D[PlaneRayCount];

    /// <summary>
    /// Depth Raycast used in current frame.
    /// </summary>
    [NotNull]
    private Ray2D[] _zRays = new Ray2D[DepthRayCount];
    
    /// <summary>
    /// Layers the horizontal and vertical rays test against; hits on them block movement.
    /// </summary>
    public LayerMask ObstacleLayers;
    /// <summary>
    /// Layers probed by the nine depth samples; only these affect the path queries.
    /// </summary>
    public LayerMask PathLayers;

    /// <summary>
    /// SampleX and SampleY fill only the first half (four) of these slots, so the remaining entries
    /// keep default hits with no collider, which GetClosest skips.
    /// </summary>
    private const int PlaneRayCount = 8;
    private const int DepthRayCount = 9;

    private Stopwatch _stopwatch;
    private double _timeSmooth;

    #endregion


    #region Playfield

    public int PixelsPerUnit = 32;
    /// <summary>
    /// Together with PixelsPerUnit, sets the snapping grid in Apply: 32 × 3 gives 96 steps per
    /// world unit.
    /// </summary>
    public int PixelGridSubdivision = 3;

    /// <summary>
    /// Corners of the rectangle that ApplyPlayfield keeps the transform inside.
    /// </summary>
    public Vector2 PlayfieldMin;
    public Vector2 PlayfieldMax;

    #endregion


    #region MotionControl

    /// <summary>
    /// Each lock zeroes that axis of the direction passed to Move, Force and Dash before the
    /// direction is used.
    /// </summary>
    public bool LockX;
    public bool LockY;
    public bool LockZ;
    /// <summary>
    /// Set by Dash and cleared by ApplyDash once the decayed dash impulse falls below MoveForce;
    /// while it is set, Move and further Dash calls are ignored.
    /// </summary>
    private bool _dashing;
    /// <summary>
    /// Small margin used to shrink the ray boxes, to keep the body inside the playfield border, as
    /// the near-vertical threshold in collisions, and as the gizmo marker size.
    /// </summary>
    private const float RayInset = .1f;
    private const float TinyFloat = .01f;

    #endregion


    /// <summary>
    /// Dash contribution, decayed each frame; collision handling zeroes its component on a blocked
    /// axis.
    /// </summary>
    private Vector2 _dashImpulse = Vector2.zero;
    private Rigidbody2D _rigid;
    /// <summary>
    /// Set by Move and added to by Force; it decays with the same factor as the dash impulse and is
    /// zeroed per blocked axis.
    /// </summary>
    private Vector2 _moveImpulse = Vector2.zero;
    /// <summary>
    /// Rebuilt each LateUpdate; after ApplyTimeSlice it holds this frame's displacement in world
    /// units.
    /// </summary>
    private Vector2 _calcImpulse;
    /// <summary>
    /// Slope push accumulated by collision handling and added back into the working impulse.
    /// </summary>
    private Vector2 _redirectedImpulse = Vector2.zero;
    private bool _isGrounded;
    /// <summary>
    /// Copied at the start of LateUpdate, before collisions update _isGrounded, so WasGrounded
    /// reports the state the previous pass ended with.
    /// </summary>
    private bool _wasGroundedLastFrame;
    public bool WasGrounded => _wasGroundedLastFrame;
    private void Start()
    {
    }

    private void Awake()
    {
        _rigid = GetComponent<Rigidbody2D>();
        _stopwatch = new Stopwatch();
    }

    private void Update()
    {

    }

    private void LateUpdate()
    {
        // Captured before any step can change _isGrounded this frame.
        _wasGroundedLastFrame = _isGrounded;
        // The working impulse starts from zero each frame; only the move and dash impulses carry
        // over, through their decay.
        _calcImpulse = Vector2.zero;
        ApplyMove();
        ApplyDash();
        // The cap applies to the per-second value, so the limit holds at any frame rate: at
        // MaxForce 300 and 60 fps a frame moves at most 5 units.
        ApplySpeedLimit();
        // Time slicing must come before collisions, because they compare hit gaps with this
        // per-frame displacement.
        ApplyTimeSlice();
        // Clears the redirection accumulator before X and Y collision handling add to it.
        ApplyRedirections();
        ApplyCollisions();
        Apply();
        // Runs last, so the clamp overrides any move that left the rectangle.
        ApplyPlayfield();

        if (Infobox != null)
        {
            // Each format has positive;negative;zero sections, so values keep a fixed sign column
            // in the debug text.
            Infobox.text = string.Format("Pos:    x{0:+000.00;-000.00; 000.00} y{1:+000.00;-000.00; 000.00},    Dashing: {2},\n",
            transform.position.x, transform.position.y, _dashing);
            Infobox.text += string.Format("CalcIm: x{0:+0.0000;-0.0000; 0.0000} y{1:+0.0000;-0.000; 0.0000},\n", _calcImpulse.x, _calcImpulse.y);
            Infobox.text += string.Format("RediIm: x{0:+0.0000;-0.0000; 0.0000} y{1:+0.0000;-0.0000; 0.0000},\n", _redirectedImpulse.x, _redirectedImpulse.y);
            Infobox.text += string.Format("MoveIm: x{0:+000.00;-000.00; 000.00} y{1:+000.00;-000.00; 000.00},\n", _moveImpulse.x, _moveImpulse.y);
            Infobox.text += string.Format("DashIm: x{0:+000.00;-000.00; 000.00} y{1:+000.00;-000.00; 000.00},\n", _dashImpulse.x, _dashImpulse.y);
            Infobox.text += string.Format("Face:   x{0:+0;-0; 0} y{1:+0;-0; 0}, OnEdge: {2}--{3} ", _facing.x, _facing.y, IsOnLeftEgde(), IsOnRightEgde()) +
                            string.Format("Ground:  {0},\n", _isGrounded) + 
                            string.Format("TouchP:  {0}, OnPath: {1}, InPath: {2},\n", IsTouchingPath(), IsOnPath(), IsContainedInPath()) +
                            string.Format("{0},\n", CollisionAngleCos)
            ;
        }
    }

    /// <summary>
    /// Each axis is checked on its own. A position past a bound is placed RayInset inside it; for
    /// example, with PlayfieldMin.x 0 an x of -0.3 becomes 0.1.
    /// </summary>
    private void ApplyPlayfield()
    {
        if (transform.position.x < PlayfieldMin.x)
        {
            transform.position = new Vector3(PlayfieldMin.x + RayInset, transform.position.y, transform.position.z);
        }
        if (transform.position.y < PlayfieldMin.y)
        {
            transform.position = new Vector3( transform.position.x, PlayfieldMin.y + RayInset, transform.position.z);
        }
        if (transform.position.x > PlayfieldMax.x)
        {
            transform.position = new Vector3(PlayfieldMax.x - RayInset, transform.position.y, transform.position.z);
        }
        if (transform.position.y > PlayfieldMax.y)
        {
            transform.position = new Vector3( transform.position.x, PlayfieldMax.y - RayInset, transform.position.z);
        }
    }

    private void ApplyRedirections()
    {
        _redirectedImpulse = Vector2.zero;
    }

    /// <summary>
    /// Only non-zero components change facing, so a body that stops keeps facing its last
    /// direction. It is called again before each sampling step because collision clamping can
    /// change _calcImpulse in between.
    /// </summary>
    private void UpdateFacing()
    {
        if (_calcImpulse.x > 0)
        {
            _facing.x = 1;
        }
        else if (_calcImpulse.x < 0)
        {
            _facing.x = -1;
        }
        if (_calcImpulse.y > 0)
        {
            _facing.y = 1;
        }
        else if (_calcImpulse.y < 0)
        {
            _facing.y = -1;
        }
    }

    /// <summary>
    /// Depth samples come first because GetClosest calls IsContainedInPath, which reads _zHits. X
    /// is resolved before Y, so vertical handling works with the horizontal impulse already
    /// clamped.
    /// </summary>
    private void ApplyCollisions()
    {
        // Order is important!
        SampleZ(ref _zRays, ref _zHits);

        SampleX(ref _xRays, ref _xHits);
        // float.MaxValue means no hit yet. If nothing qualifies, xClosestHit stays default with a
        // null collider and ApplyXCollisions leaves the impulse alone.
        float xClosestDist = float.MaxValue;
        RaycastHit2D xClosestHit = new RaycastHit2D();
        GetClosest(ref _xHits, ref xClosestDist, ref xClosestHit);
        ApplyXCollisions(xClosestHit, xClosestDist);


        SampleY(ref _yRays, ref _yHits);
        float yClosestDist = float.MaxValue;
        RaycastHit2D yClosestHit = new RaycastHit2D();
        GetClosest(ref _yHits, ref yClosestDist, ref yClosestHit);
        ApplyYCollisions(yClosestHit, yClosestDist);
    }

    /// <summary>
    /// Hit distances are measured from the box centre, so half the height is subtracted to get the
    /// gap beyond the box edge. If this frame's vertical displacement would cross the gap, it is
    /// clamped to the gap, and the body counts as grounded when facing down.
    /// </summary>
    private void ApplyYCollisions(RaycastHit2D yClosestHit, float yClosestDist)
    {
        UpdateFacing();
        if (yClosestHit.collider != null)
        {
            // For example, a floor hit at 0.6 with a box height of 1 leaves a gap of 0.1, so a
            // fall of 0.25 this frame is cut to 0.1.
            yClosestDist -= RaycastBox.y * .5f;
            if (yClosestDist < Mathf.Abs(_calcImpulse.y))
            {
                float normalsDot = Vector2.Dot(yClosestHit.normal, Vector2.right);
                float angle = Mathf.Asin(normalsDot) / Mathf.PI * 2f;
                float remainder = Math.Abs(_calcImpulse.y) - yClosestDist;
                float newXImp = Mathf.Abs(angle) * Mathf.Sign(_calcImpulse.y);
                float newYImp = (1f - Mathf.Abs(angle)) * Mathf.Sign(angle);
                newYImp = 0;
                newXImp = 0;
                if (Math.Abs(angle) < RayInset)
                {
                    newYImp = 0;
                    newXImp = 0;
                }
                _redirectedImpulse.x += remainder * newYImp;
                _redirectedImpulse.y += remainder * newXImp;
                // Grounding is set only while facing down, so hitting a ceiling leaves the flag as
                // it was.
                if (_facing.y < 0)
                {
                    _isGrounded = true;
                }
                _calcImpulse.y = yClosestDist * Mathf.Sign(_calcImpulse.y);
                _calcImpulse.x += _redirectedImpulse.x;
                _calcImpulse.y += _redirectedImpulse.y;
                // Zeroing the stored impulses on this axis stops them pressing into the surface on
                // later frames.
                _moveImpulse.y = 0;
                _dashImpulse.y = 0;
            }
            else if (_facing.y < 0)
            {
                _isGrounded = false;
            }
        }
        else if (_facing.y < 0)
        {
            _isGrounded = false;
        }
    }

    /// <summary>
    /// Works like the vertical case, but may turn the blocked part of the horizontal move into a
    /// push along a slope.
    /// </summary>
    private void ApplyXCollisions(RaycastHit2D xClosestHit, float xClosestDist)
    {
        UpdateFacing();
        if (xClosestHit.collider != null)
        {
            xClosestDist -= RaycastBox.x * .5f;
            // Dividing the asin of the normal's vertical component by PI/2 maps the surface to
            // [-1, 1]. A vertical wall with normal (±1, 0) gives 0, a 45° slope with normal
            // (-0.707, 0.707) gives 0.5, and a flat floor gives 1.
            float normalsDot = Vector2.Dot(xClosestHit.normal, Vector2.up);
            float angle = Mathf.Asin(normalsDot) / Mathf.PI * 2f;
            if (xClosestDist < Mathf.Abs(_calcImpulse.x))
            {
                // The overshoot past the gap is split by the angle: with angle 0.5 and an
                // overshoot of 0.2, 0.1 continues along x and 0.1 goes upward.
                float remainder = Math.Abs(_calcImpulse.x) - xClosestDist;
                float newXImp = Math.Abs(angle) * Mathf.Sign(_calcImpulse.x);
                float newYImp = (1f - Mathf.Abs(angle)) * Mathf.Sign(angle);
                // Surfaces within 0.1 of vertical are treated as walls and absorb the whole
                // overshoot.
                if (Math.Abs(angle) < RayInset)
                {
                    newXImp = 0;
                    newYImp = 0;
                     Debug.Log($"Wall {angle} {xClosestHit.normal} {xClosestHit.collider.gameObject.name} {xClosestDist}");
                }
                _redirectedImpulse.x += remainder * newXImp; 
                _redirectedImpulse.y += remainder * newYImp;
                // Horizontal travel is clamped to the gap, so the box ends up touching the wall.
                _calcImpulse.x = xClosestDist * Mathf.Sign(_calcImpulse.x);
                _calcImpulse.x += _redirectedImpulse.x;
                _calcImpulse.y += _redirectedImpulse.y;
                // As in the vertical case, this keeps stored impulses from pushing into the wall
                // on later frames.
                _moveImpulse.x = 0;
                _dashImpulse.x = 0;
            }
        }
    }

    private void GetAverage(ref RaycastHit2D[] hits , ref float /* out */ mean, ref RaycastHit2D /* out */ meanHit)
    {
        int collisions = 0;
        meanHit = new RaycastHit2D();

        foreach (var hit in hits)
        {
            if (hit.collider == null)
            {
                continue;
            }

            collisions++;

            mean += hit.distance;
            meanHit.normal += hit.normal;
            meanHit.centroid += hit.centroid;
            meanHit.fraction += hit.fraction;
            meanHit.point += hit.point;
        }

        {
            var closestHit = new RaycastHit2D();
            float closestDist = .0f;
            GetClosest(ref hits, ref closestDist, ref closestHit);
            meanHit = closestHit;

            mean /= collisions;
            meanHit.distance = mean;
            meanHit.normal /= collisions;
            meanHit.centroid /= collisions;
            meanHit.point /= collisions;
            meanHit.fraction /= collisions;
        }
    }

    /// <summary>
    /// Keeps the nearest qualifying hit, using the distance passed in as the starting upper bound;
    /// callers pass float.MaxValue. One-way Ground colliders are ignored while facing up or while
    /// fully inside a path. Hits under 0.01 are ignored too, which drops zero-distance hits.
    /// </summary>
    private void GetClosest(ref RaycastHit2D[] hits
        , ref float /* out */ closestDist
        , ref RaycastHit2D /* out */ closestHit)
    {
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider == null)
            {
                continue;
            }

            Ground component =  hit.collider.GetComponent(typeof(Ground)) as Ground;
            if (component != null && component.IsOneWay && (_facing.y > .0f || IsContainedInPath()))
            {
                continue;
            }

            if ( hit.distance < closestDist && hit.distance >= 0.01f) 
            {
                closestDist = hit.distance;
                closestHit = hit;
            }
        }
    }

    /// <summary>
    /// Casts four horizontal rays from the box's vertical centre line toward the facing side,
    /// evenly spaced over a box shortened by RayInset, each reaching one unit past the box edge.
    /// With a 1×1 box they start at y offsets -0.45, -0.15, 0.15 and 0.45 and are 1.5 long.
    /// </summary>
    private void SampleX([NotNull] ref Ray2D[] xRays, [NotNull] ref RaycastHit2D[] xHits)
    {
        // Guards the fixed ray layout; the arrays are fields sized by the constants.
        if (xHits.Length != PlaneRayCount || xRays.Length != PlaneRayCount)
        {
            throw new Exception($"Invalid size of result arrays. Must be {PlaneRayCount})");
        }
        UpdateFacing();
        Vector2 vector = new Vector2(RaycastBox.x, RaycastBox.y - RayInset);
        Rect bounds = new Rect((Vector2)transform.position - (vector * .5f), vector);
        Vector2 xDirection = _facing.x > 0 ? Vector2.right : Vector2.left;
        float xOffset = bounds.center.x;
        float xDist = (1 + bounds.width * .5f);
        for (int stepsAdded = PlaneRayCount >> 1, i = 0; i < stepsAdded; i++)
        {
            xRays[i].direction = xDirection;
            xRays[i].origin = new Vector2(xOffset, bounds.yMin + bounds.height / (stepsAdded - 1) * i);
            xHits[i] = Physics2D.Raycast(xRays[i].origin, xRays[i].direction, xDist, (int) ObstacleLayers);
        }
    }

    /// <summary>
    /// Same layout as SampleX on the other axis: four vertical rays from the horizontal centre
    /// line, spread across a box narrowed by RayInset. They reach 10 units past the edge, so the
    /// edge queries can see drops further down. Index 0 is the left-most ray and index 3 the
    /// right-most.
    /// </summary>
    private void SampleY([NotNull] ref Ray2D[] yRays, [NotNull] ref RaycastHit2D[] yHits)
    {
        if (yHits.Length != PlaneRayCount || yRays.Length != PlaneRayCount)
        {
            throw new Exception($"Invalid size of result arrays. Must be {PlaneRayCount})");
        }
        UpdateFacing();
        Vector2 vector = new Vector2(RaycastBox.x - RayInset, RaycastBox.y);
        Rect bounds = new Rect((Vector2) transform.position - (vector * .5f), vector);
        Vector2 yDirection = _facing.y > 0 ? Vector2.up : Vector2.down;
        float yOffset = bounds.center.y;
        const float range = 10;
        float yDist = range + bounds.height * .5f;

        for (int stepsAdded = PlaneRayCount >> 1, i = 0; i < stepsAdded; i++)
        {
            yRays[i].direction = yDirection;
            yRays[i].origin = new Vector2(bounds.xMin + bounds.width / (stepsAdded - 1) * i, yOffset);
            yHits[i] = Physics2D.Raycast(yRays[i].origin, yRays[i].direction, yDist, (int) ObstacleLayers);
        }
    }

    /// <summary>
    /// Casts all eight rays per axis from just inside the leading edges, each 1.1 long, into the
    /// given arrays; ApplyCollisions calls SampleX and SampleY instead.
    /// </summary>
    private void SamplePlane([NotNull] ref Ray2D[] xRays
        , [NotNull] ref Ray2D[] yRays
        , [NotNull] ref RaycastHit2D[] xResults
        , [NotNull] ref RaycastHit2D[] yResults)
    {
        if (xResults.Length != PlaneRayCount || yResults.Length != PlaneRayCount
            || xRays.Length != PlaneRayCount || yRays.Length != PlaneRayCount)
        {
            throw new Exception($"Invalid size of result arrays. Must be {PlaneRayCount})");
        }
        UpdateFacing();
        Vector2 vector = new Vector2(RaycastBox.x, RaycastBox.y);
        Rect bounds = new Rect((Vector2) transform.position - (vector * .5f), vector);
        Vector2 xDirection = _facing.x > 0 ? Vector2.right : Vector2.left;
        float xOffset = ( _facing.x > 0) ? bounds.xMax - RayInset : bounds.xMin + RayInset;
        Vector2 yDirection = _facing.y > 0 ? Vector2.up : Vector2.down;
        float yOffset = (_facing.y > 0) ? bounds.yMax - RayInset : bounds.yMin + RayInset;

        float xDist = 1.1f;
        float yDist = 1.1f;
        for (int stepsAdded = PlaneRayCount, i = 0; i < stepsAdded; i++)
        {
            xRays[i].direction = xDirection;
            yRays[i].direction = yDirection;
            xRays[i].origin = new Vector2(xOffset, bounds.yMin + bounds.height / (stepsAdded - 1) * i);
            yRays[i].origin = new Vector2(bounds.xMin + bounds.width / (stepsAdded - 1) * i, yOffset);
            xResults[i] = Physics2D.Raycast(xRays[i].origin, xRays[i].direction, xDist, (int) ObstacleLayers);
            yResults[i] = Physics2D.Raycast(yRays[i].origin, yRays[i].direction, yDist, (int) ObstacleLayers);
        }
    }

    /// <summary>
    /// Probes nine points on a 3×3 grid against PathLayers, over the box shrunk by RayInset on
    /// every side, with a zero direction; results are read only for whether a collider was found.
    /// With a 1×1 box the points lie at -0.4, 0 and 0.4 on each axis, and index 4 is the centre.
    /// </summary>
    private void SampleZ([NotNull] ref Ray2D[] rays, [NotNull] ref RaycastHit2D[] results)
    {
        if (results.Length != DepthRayCount || rays.Length != DepthRayCount)
        {
            throw new Exception($"Invalid size of result array. Must be {DepthRayCount} but is {results.Length})");
        }
        float xDist = (RaycastBox.x - RayInset * 2);
        float yDist = (RaycastBox.y - RayInset * 2);
        Vector2 xyDist = new Vector2(xDist, yDist);
        Vector2 offset = (xyDist * -.5f) + (Vector2) transform.position;

        for (int i = 0; i < DepthRayCount; i++)
        {
            // i % 3 gives the column and i / 3 the row, each scaled to 0, 0.5 or 1 of the inner
            // size, filling rows upward from the bottom-left corner.
            Vector2 xyVec = new Vector2(i % 3, i / 3) * (.5f);
            xyVec.x *= xDist;
            xyVec.y *= yDist;
            rays[i].origin = offset + xyVec;
            rays[i].direction = Vector2.zero;
            results[i] = Physics2D.Raycast(rays[i].origin, rays[i].direction, 1, (int) PathLayers);
        }
    }

    #region Heuristics

    /// <summary>
    /// True when any of the nine samples from the last SampleZ found a path collider.
    /// </summary>
    public bool IsTouchingPath()
    {
        return _zHits.Any(hit => hit.collider != null);
    }

    /// <summary>
    /// True only when all nine samples found one, which also makes GetClosest ignore one-way
    /// ground.
    /// </summary>
    public bool IsContainedInPath()
    {
        return _zHits.All(hit => hit.collider != null);
    }

    /// <summary>
    /// Index DepthRayCount / 2, which is 4, is the centre sample.
    /// </summary>
    public bool IsOnPath()
    {
        return _zHits[DepthRayCount / 2].collider != null;
    }

    /// <summary>
    /// While facing down, the left-most vertical ray counts as over an edge when it found nothing
    /// (default distance 0) or found ground more than 2 units away.
    /// </summary>
    public bool IsOnLeftEgde()
    {
        if (_facing.y < .0f)
        {
            if (_yHits[0].distance > 2f || _yHits[0].distance == 0f)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Same test as the left edge, using index 3, the right-most filled vertical ray.
    /// </summary>
    public bool IsOnRightEgde()
    {
        if (_facing.y < .0f)
        {
            if (_yHits[3].distance > 2f || _yHits[3].distance == 0f)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Scales the vector down to MaxForce while keeping its direction: (400, 300) has magnitude
    /// 500, so the factor is 0.6 and the result is (240, 180).
    /// </summary>
    private void ApplySpeedLimit()
    {
        if (_calcImpulse.magnitude <= MaxForce)
        {
            return;
        }
        float speedLimitFactor = MaxForce / _calcImpulse.magnitude;
        _calcImpulse *= speedLimitFactor;
    }

    private void ApplyTimeSlice()
    {
        _calcImpulse *= Time.deltaTime;
    }

    /// <summary>
    /// Adds the dash impulse before decaying it, so the first frame of a dash uses the full
    /// DashForce.
    /// </summary>
    private void ApplyDash()
    {
        _calcImpulse += _dashImpulse;
        _dashImpulse *= ImpulseDecayFactor;
        if (_dashImpulse.magnitude < MoveForce)
        {
            _dashing = false;
        }
    }

    /// <summary>
    /// Like ApplyDash, adds the current impulse before decaying it, so without new input the move
    /// fades out over several frames.
    /// </summary>
    private void ApplyMove()
    {
        _calcImpulse.x += _moveImpulse.x * xToYRatio;
        _calcImpulse.y += _moveImpulse.y * 1 - xToYRatio;
        _moveImpulse *= ImpulseDecayFactor;
    }

    /// <summary>
    /// Snaps the current position to a grid of PixelsPerUnit × PixelGridSubdivision steps per unit,
    /// then adds this frame's displacement. With 96 steps, x 1.23 rounds to 118/96 ≈ 1.2292. Any
    /// upward displacement clears grounding.
    /// </summary>
    private void Apply()
    {

        Vector3 newPosition;
        newPosition = new Vector3( Mathf.Round( transform.position.x * (PixelsPerUnit * PixelGridSubdivision) ) / (PixelsPerUnit * PixelGridSubdivision)
            , Mathf.Round( transform.position.y * (PixelsPerUnit * PixelGridSubdivision) ) / (PixelsPerUnit * PixelGridSubdivision)
            , transform.position.z);
        transform.position = newPosition;

        if (_calcImpulse.y > .0f)
        {
            _isGrounded = false;
        }
        transform.position = (Vector2)transform.position + _calcImpulse;
    }

    /// <summary>
    /// Replaces the move impulse rather than adding to it, and does nothing during a dash. Because
    /// the direction is normalized after the locks, any length gives MoveForce and a zero direction
    /// stops the move; z is dropped when the result is stored as a 2D impulse.
    /// </summary>
    public void Move(Vector3 direction)
    {
        if (_dashing)
        {
            return;
        }
        Vector3 calcDirection = direction;

        if (LockX)
        {
            calcDirection.x = 0;
        }

        if (LockY)
        {
            calcDirection.y = 0;
        }

        if (LockZ)
        {
            calcDirection.z = 0;
        }

        _moveImpulse = calcDirection.normalized * MoveForce;
    }

    /// <summary>
    /// Adds the locked direction to the move impulse without normalizing it, even during a dash, so
    /// it stacks with Move and decays along with it.
    /// </summary>
    public void Force(Vector3 direction)
    {
        Vector3 calcDirection = direction;

        if (LockX)
        {
            calcDirection.x = 0;
        }

        if (LockY)
        {
            calcDirection.y = 0;
        }

        if (LockZ)
        {
            calcDirection.z = 0;
        }
        _moveImpulse += (Vector2)calcDirection;
    }
    
    /// <summary>
    /// Dashing is not interupted by others.
    /// </summary>
    /// <param name="direction">A unit vector giving the direction</param>
    public void Dash(Vector3 direction)
    {
        // A dash in progress blocks a new one until ApplyDash clears the flag.
        if (_dashing)
        {
            return;
        }

        Vector3 calcDashDirection = direction;

        if (LockX)
        {
            calcDashDirection.x = 0;
        }

        if (LockY)
        {
            calcDashDirection.y = 0;
        }

        if (LockZ)
        {
            calcDashDirection.z = 0;
        }

        _dashing = true;
        // Normalizing after the locks moves the full DashForce onto the remaining axes: (1, 1)
        // with LockY gives (300, 0).
        _dashImpulse = calcDashDirection.normalized * DashForce;
    }
    #region DebugHelper
    /// <summary>
    /// Debug text of 1/0 flags showing which of the four filled horizontal and vertical hits and
    /// the nine depth samples found a collider, with the depth flags laid out as the 3×3 grid.
    /// </summary>
    public string CollisionState
    {
        get
        {
            return   $"x({((_xHits[0].collider != null) ? 1 : 0)}  " 
                   + $"{((_xHits[1].collider != null) ? 1 : 0)}  "  
                   + $"{((_xHits[2].collider != null) ? 1 : 0)}  " 
                   + $"{((_xHits[3].collider != null) ? 1 : 0)})\n"
                   + $"y({((_yHits[0].collider != null) ? 1 : 0)}  " 
                   + $"{((_yHits[1].collider != null) ? 1 : 0)}  "  
                   + $"{((_yHits[2].collider != null) ? 1 : 0)}  " 
                   + $"{((_yHits[3].collider != null) ? 1 : 0)}\n"
                   + $"z {((_zHits[0].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[1].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[2].collider != null) ? 1 : 0)}\n:" 
                   + $" {((_zHits[3].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[4].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[5].collider != null) ? 1 : 0)}\n:" 
                   + $" {((_zHits[6].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[7].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[8].collider != null) ? 1 : 0)}";
        }
    }


    /// <summary>
    /// Adds, for each filled horizontal and vertical hit, the same normalized slope value that the
    /// collision handlers compute from the hit normal.
    /// </summary>
    public string CollisionAngleCos
    {
        get
        {
            return "AcosDot/PI/2f\n"
                   + $"x {((_xHits[0].collider != null) ? 1 : 0)}"
                   + $"      {((_xHits[1].collider != null) ? 1 : 0)}"
                   + $"      {((_xHits[2].collider != null) ? 1 : 0)}"
                   + $"      {((_xHits[3].collider != null) ? 1 : 0)}\n"
                   + $"x{(Mathf.Asin(Vector2.Dot(_xHits[0].normal, Vector2.up)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}" 
                   + $" {(Mathf.Asin(Vector2.Dot(_xHits[1].normal, Vector2.up)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}"
                   + $" {(Mathf.Asin(Vector2.Dot(_xHits[2].normal, Vector2.up)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}"
                   + $" {(Mathf.Asin(Vector2.Dot(_xHits[3].normal, Vector2.up)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}\n"
                   + $"y {((_yHits[0].collider != null) ? 1 : 0)}" 
                   + $"      {((_yHits[1].collider != null) ? 1 : 0)}"
                   + $"      {((_yHits[2].collider != null) ? 1 : 0)}"
                   + $"      {((_yHits[3].collider != null) ? 1 : 0)}\n"
                   + $"y{(Mathf.Asin(Vector2.Dot(_yHits[0].normal, Vector2.right)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}" 
                   + $" {(Mathf.Asin(Vector2.Dot(_yHits[1].normal, Vector2.right)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}"
                   + $" {(Mathf.Asin(Vector2.Dot(_yHits[2].normal, Vector2.right)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}"
                   + $" {(Mathf.Asin(Vector2.Dot(_yHits[3].normal, Vector2.right)) / Mathf.PI * 2f):+0.000;-0.000; 0.000}\n"

                   + $"z {((_zHits[0].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[1].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[2].collider != null) ? 1 : 0)}\n:" 
                   + $" {((_zHits[3].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[4].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[5].collider != null) ? 1 : 0)}\n:" 
                   + $" {((_zHits[6].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[7].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[8].collider != null) ? 1 : 0)}";
        }
    }

    /// <summary>
    /// Shows the raw dot products that those slope values are computed from.
    /// </summary>
    public string CollisionDots
    {
        get
        {
            return $"x{(Vector2.Dot(_xHits[0].normal, Vector2.up)):+0.00;-0.00; 0.00}" 
                   + $" {(Vector2.Dot(_xHits[1].normal, Vector2.up)):+0.00;-0.00; 0.00}"
                   + $" {(Vector2.Dot(_xHits[2].normal, Vector2.up)):+0.00;-0.00; 0.00}"
                   + $" {(Vector2.Dot(_xHits[3].normal, Vector2.up)):+0.00;-0.00; 0.00}\n"
                   + $"y{(Vector2.Dot(_yHits[0].normal, Vector2.right)):+0.00;-0.00; 0.00}" 
                   + $" {(Vector2.Dot(_yHits[1].normal, Vector2.right)):+0.00;-0.00; 0.00}"
                   + $" {(Vector2.Dot(_yHits[2].normal, Vector2.right)):+0.00;-0.00; 0.00}"
                   + $" {(Vector2.Dot(_yHits[3].normal, Vector2.right)):+0.00;-0.00; 0.00}\n"

                   + $"z {((_zHits[0].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[1].collider != null) ? 1 : 0)} " 
                   + $"{((_zHits[2].collider != null) ? 1 : 0)}\n:" 
                   + $" {((_zHits[3].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[4].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[5].collider != null) ? 1 : 0)}\n:" 
                   + $" {((_zHits[6].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[7].collider != null) ? 1 : 0)} "  
                   + $"{((_zHits[8].collider != null) ? 1 : 0)}";
        }
    }
    #endregion
    
    
    
    /// <summary>
    /// Draws the collision box, the last cast rays, and the hits with their normals in the scene
    /// view; each horizontal or vertical ray is drawn half the box size plus one unit long.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, new Vector3(RaycastBox.x, RaycastBox.y, .0f));
        Gizmos.color = Color.red;
        foreach (Ray2D ray in _xRays)
        {
            Gizmos.DrawRay((Vector3)ray.origin + transform.position.z * Vector3.forward, ray.direction.normalized * (RaycastBox.x * .5f + 1));
        }

        Gizmos.color = Color.green;
        foreach (Ray2D ray in _yRays)
        {
            Gizmos.DrawRay((Vector3)ray.origin + transform.position.z * Vector3.forward, ray.direction.normalized * (RaycastBox.y * .5f + 1));
        }

        Gizmos.color = Color.blue;
        foreach (Ray2D ray in _zRays)
        {
            Gizmos.DrawRay((Vector3)ray.origin + transform.position.z * Vector3.forward
                            , Vector3.forward );
        }

        Gizmos.color = Color.green;
        foreach (RaycastHit2D hit in _yHits)
        {
            if (hit.collider != null)
            {
                Gizmos.DrawCube(hit.point, Vector3.one * RayInset);
                Gizmos.DrawLine(hit.point,hit.point + hit.normal);
            }
        }

        Gizmos.color = Color.red;
        foreach (RaycastHit2D hit in _xHits)
        {
            if (hit.collider != null)
            {
                Gizmos.DrawCube(hit.point, Vector3.one * RayInset);
                Gizmos.DrawLine(hit.point,hit.point + hit.normal);
            }
        }

        Gizmos.color = Color.blue;
        foreach (RaycastHit2D hit in _zHits)
        {
            if (hit.collider != null)
            {
                Gizmos.DrawCube(hit.point, Vector3.one * RayInset);
            }
        }
    }

    private float Tan(Vector2 a, Vector2 b)
    {
        Vector2 an = a.normalized;
        Vector2 bn = b.normalized;
        return an.x - bn.x;
    }
}
