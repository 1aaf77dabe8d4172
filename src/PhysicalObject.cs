/*
 * Moves a box-collider object with raycasts rather than the physics engine. Move scales velocity
 * to a step and trims it through descend-slope, horizontal and vertical ray passes against
 * PlayerController's collision mask. It adds the result to RealPosition without touching the
 * transform. Ray origins are the collider corners inset by SkinWidth and computed from
 * RealPosition, so UpdateRaycastOrigins must run before Move for the passes to use the current
 * position. The collisions struct carries contact flags and slope angles from pass to pass; Move
 * never clears it, ResetCollisions does. HandleInsideWalls and HandleOutsideScreen recover objects
 * stuck in walls or fallen below y 0.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class PhysicalObject : MonoBehaviour
{
    /// <summary>
    /// Rays start this far inside the box and are lengthened by the same amount, so a surface lying
    /// flush against the collider is still hit.
    /// </summary>
    private const float SkinWidth = .01f;
    /// <summary>
    /// Six rays cover the side facing horizontal motion, and four cover the top or bottom face.
    /// </summary>
    private const int HorizontalRaycasts = 6;
    private const int VerticalRaycasts = 4;
    private const int ForegroundLayer = 3;
    /// <summary>
    /// Angles are measured between a surface normal and up, so 0 is flat ground and 90 is a
    /// vertical wall.
    /// </summary>
    private const float MaxClimbAngle = 80;
    private const float MaxDescendAngle = 70;

    protected BoxCollider2D col;
    private RaycastOrigins raycastOrigins;
    private PlayerPhysics.CollisionInfo collisions;
    /// <summary>
    /// The untrimmed step of the current Move, restored when a descent turns into a climb.
    /// </summary>
    private Vector2 moveDeltaOld;

    public PlayerPhysics.CollisionInfo Collisions
    {
        get
        {
            return collisions;
        }
        set
        {
            collisions = value;
        }
    }

    public BoxCollider2D Collider
    {
        get
        {
            return col;
        }
    }

    /// <summary>
    /// The position the collision passes work from; Move changes only this, not transform.position,
    /// while SetPosition writes both.
    /// </summary>
    public Vector3 RealPosition
    {
        get; set;
    }

    protected void Awake()
    {
        col = GetComponent<BoxCollider2D>();
    }

    struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    public void Move(ref Vector2 velocity, float deltaTime)
    {
        // The step is cut to 60% whenever the player is in water, for every object using this
        // class; velocity (100, 0) over 0.02 s gives (1.2, 0) instead of (2, 0).
        float multiplier = PlayerController.Instance.CurrentWater != null ? 0.6f : 1;
        Vector2 moveDelta = velocity * deltaTime * multiplier;

        collisions.velocityOld = velocity;
        moveDeltaOld = moveDelta;

        // Descent is handled first so the horizontal and vertical passes test a step already bent
        // along the slope.
        if (moveDelta.y < 0)
        {
            DescendSlope(ref moveDelta);
        }

        if (moveDelta.x != 0)
        {
            HorizontalCollisions(ref moveDelta);
        }
        if (moveDelta.y != 0)
        {
            VerticalCollisions(ref moveDelta);
        }

        RealPosition += new Vector3(moveDelta.x, moveDelta.y, 0);

        // Contact flags zero the matching velocity axis so that, for instance, gravity does not
        // build up while standing; flags persist until ResetCollisions, so older flags also zero
        // it.
        if (Collisions.below || Collisions.above)
        {
            velocity.y = 0;
        }

        if (Collisions.right || Collisions.left)
        {
            velocity.x = 0;
        }
    }

    public void ResetCollisions()
    {
        collisions.Reset();
    }

    public void SetPosition(Vector3 pos)
    {
        // Positions are snapped to whole units before both RealPosition and the transform are set.
        pos.x = Mathf.RoundToInt(pos.x);
        pos.y = Mathf.RoundToInt(pos.y);

        RealPosition = pos;
        transform.position = pos;
    }

    /// <summary>
    /// Only falling below y 0 counts as leaving the screen.
    /// </summary>
    public void HandleOutsideScreen()
    {
        if (RealPosition.y < 0)
        {
            PositionPlayerAtMapSettings();
        }
    }

    public void HandleInsideWalls()
    {
        // The first test skips the collider rays; each probe position below then uses the stricter
        // test.
        if (IsInsideWall(false))
        {
            Vector3 originalPos = transform.position;
            // Probes up to 12 positions 5 units apart, first upward from 0 to 55 units, then
            // downward; i = 0 retests the original spot with collider checks.
            for (int i = 0; i < 12; i++)
            {
                transform.position = originalPos + Vector3.up * 5 * i;
                if (!IsInsideWall(true))
                {
                    RealPosition = transform.position;
                    return;
                }
            }

            for (int i = 0; i < 12; i++)
            {
                transform.position = originalPos + Vector3.down * 5 * i;
                if (!IsInsideWall(true))
                {
                    RealPosition = transform.position;
                    return;
                }
            }

            // When no probe is free, a monster is placed one unit above its CombatPos.
            if (GetComponent<Monster>() != null)
            {
                SetPosition(GetComponent<Monster>().CombatPos + Vector3.up);
                return;
            }

            // Other objects go to the MapSettings position if one exists; the transform is then
            // put back while RealPosition keeps that point.
            PositionPlayerAtMapSettings();
            transform.position = originalPos;
        }
    }

    public void PositionPlayerAtMapSettings()
    {
        // Nothing moves when no object is tagged MapSettings.
        GameObject go = GameObject.FindWithTag("MapSettings");
        if (go != null)
        {
            MapSettings mapSettings = go.GetComponent<MapSettings>();
            SetPosition(mapSettings.transform.position.VectorChangeZ(0));
        }
    }

    private bool IsInsideWall(bool doColliderChecks)
    {
        // Without a map, nothing counts as inside a wall.
        if (CameraController.Instance.Map == null)
        {
            return false;
        }

        Vector3 center = transform.position + new Vector3(Collider.offset.x, Collider.offset.y);
        Vector3 up = center + Vector3.up * (Collider.size.y / 2f - SkinWidth);
        Vector3 down = center + Vector3.down * (Collider.size.y / 2f - SkinWidth);
        Vector3 right = center + Vector3.right * (Collider.size.x / 2f - SkinWidth);
        Vector3 left = center + Vector3.left * (Collider.size.x / 2f - SkinWidth);

        // Counts as buried only if the center and all four edge midpoints, inset by SkinWidth, are
        // inside walls according to Utils.IsInsideWall.
        if (Utils.IsInsideWall(center) && 
            Utils.IsInsideWall(up) && 
            Utils.IsInsideWall(down) && 
            Utils.IsInsideWall(right) && 
            Utils.IsInsideWall(left))
        {
            return true;
        }

        Collider2D collider = Physics2D.OverlapPoint(center, PlayerController.Instance.Physics.CollisionMask);
        // An ExplorationBlocker collider under the center counts as inside, whatever the wall test
        // said.
        if (collider != null && collider.GetComponent<ExplorationBlocker>() != null)
        {
            return true;
        }

        if (!doColliderChecks)
        {
            return false;
        }

        // With collider checks, any mask collider within half the height above or below the center
        // also counts.
        RaycastHit2D hitUp = Physics2D.Raycast(center, Vector2.up, Collider.size.y / 2 - SkinWidth, PlayerController.Instance.Physics.CollisionMask);
        RaycastHit2D hitDown = Physics2D.Raycast(center, Vector2.down, Collider.size.y / 2 - SkinWidth, PlayerController.Instance.Physics.CollisionMask);
        return hitUp || hitDown;
    }

    /// <summary>
    /// Only the collider's vertical offset is applied; horizontally the corners are centered on
    /// RealPosition.
    /// </summary>
    public void UpdateRaycastOrigins()
    {
        raycastOrigins.bottomLeft = new Vector2(RealPosition.x - col.size.x / 2 + SkinWidth,
                                                RealPosition.y - col.size.y / 2 + SkinWidth + col.offset.y);
        raycastOrigins.bottomRight = new Vector2(RealPosition.x + col.size.x / 2 - SkinWidth,
                                                 RealPosition.y - col.size.y / 2 + SkinWidth + col.offset.y);
        raycastOrigins.topLeft = new Vector2(RealPosition.x - col.size.x / 2 + SkinWidth,
                                                RealPosition.y + col.size.y / 2 - SkinWidth + col.offset.y);
        raycastOrigins.topRight = new Vector2(RealPosition.x + col.size.x / 2 - SkinWidth,
                                                 RealPosition.y + col.size.y / 2 - SkinWidth + col.offset.y);
    }

    private void HorizontalCollisions(ref Vector2 moveDelta)
    {
        float directionX = Mathf.Sign(moveDelta.x);
        float rayLength = Mathf.Abs(moveDelta.x) + SkinWidth;

        // Rays are spread evenly from the bottom to the top corner; an inner height of 1 gives a
        // spacing of 0.2.
        float verticalRaySpacing = (raycastOrigins.topLeft.y - raycastOrigins.bottomLeft.y) / (HorizontalRaycasts - 1);
        for (int i = 0; i < HorizontalRaycasts; i++)
        {
            Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (verticalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, PlayerController.Instance.Physics.CollisionMask);
            Debug.DrawRay(rayOrigin, Vector2.right * directionX * rayLength, Color.red);

            if (hit)
            {
                // Rope-bridge colliders lift the step by one unit per hitting ray instead of
                // blocking, so three hitting rays raise it by 3.
                if (hit.collider.gameObject.tag == "RopeBridgeCollider")
                {
                    moveDelta.y += 1;
                    continue;
                }

                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                // Only the lowest ray may start a climb, and only on a slope of at most 80
                // degrees.
                if (i == 0 && slopeAngle <= MaxClimbAngle)
                {
                    if (collisions.descendingSlope)
                    {
                        collisions.descendingSlope = false;
                        // A descent step switches into a climb, so the original step move is
                        // restored before it is recomputed along the new slope.
                        moveDelta = moveDeltaOld;
                    }
                    // On a new slope the step is split: x first loses the gap to the slope, the
                    // rest is climbed, then the gap is added back. With a step of 2 and a hit at
                    // 0.51, the gap is 0.5, so 1.5 is climbed and 0.5 re-added.
                    float distanceToSlopeStart = 0;
                    if (slopeAngle != collisions.slopeAngleOld)
                    {
                        distanceToSlopeStart = hit.distance - SkinWidth;
                        moveDelta.x -= distanceToSlopeStart * directionX;
                    }

                    ClimbSlope(ref moveDelta, slopeAngle, distanceToSlopeStart);
                    moveDelta.x += distanceToSlopeStart * directionX;
                }

                // A wall, or any hit while not climbing, clips x to the hit distance and shortens
                // later rays, so only closer hits can clip further.
                if (!collisions.climbingSlope || slopeAngle > MaxClimbAngle)
                {
                    moveDelta.x = (hit.distance - SkinWidth) * directionX;
                    rayLength = hit.distance;

                    if (collisions.climbingSlope)
                    {
                        // While climbing, y is recomputed from the clipped x so the object stays
                        // on the slope.
                        moveDelta.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveDelta.x);
                    }

                    collisions.left = directionX == -1;
                    collisions.right = directionX == 1;
                }
            }
        }
    }

    private void VerticalCollisions(ref Vector2 moveDelta)
    {
        float directionY = Mathf.Sign(moveDelta.y);
        float rayLength = Mathf.Abs(moveDelta.y) + SkinWidth;

        float horizontalRaySpacing = (raycastOrigins.bottomRight.x - raycastOrigins.bottomLeft.x) / (VerticalRaycasts - 1);
        for (int i = 0; i < VerticalRaycasts; i++)
        {
            Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomRight : raycastOrigins.topRight;
            // Origins are shifted by moveDelta.x, so the vertical rays are cast from where the box
            // will be after the horizontal move, spaced leftward from the right corner.
            rayOrigin += Vector2.left * (horizontalRaySpacing * i - moveDelta.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, PlayerController.Instance.Physics.CollisionMask);
            Debug.DrawRay(rayOrigin, Vector2.up * directionY * rayLength, Color.red, 20, false);
            if (hit)
            {
                moveDelta.y = (hit.distance - SkinWidth) * directionY;
                rayLength = hit.distance;

                if (collisions.climbingSlope)
                {
                    // A hit mid-climb shortens x to match the clipped y along the slope.
                    moveDelta.x = moveDelta.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(moveDelta.x);
                }

                // below is OR-ed so a ground flag set by slope handling survives, while above is
                // plainly assigned.
                collisions.below |= directionY == -1;
                collisions.above = directionY == 1;
            }
        }

        // While climbing, one more ray is cast sideways from the new height to catch a change of
        // slope; on a different angle, x is clipped to the hit and the new angle recorded.
        if (collisions.climbingSlope)
        {
            float directionX = Mathf.Sign(moveDelta.x);
            rayLength = Mathf.Abs(moveDelta.x) + SkinWidth;
            Vector2 rayOrigin = ((directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * moveDelta.y;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, PlayerController.Instance.Physics.CollisionMask);

            if (hit)
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (slopeAngle != collisions.slopeAngle)
                {
                    moveDelta.x = (hit.distance - SkinWidth) * directionX;
                    collisions.slopeAngle = slopeAngle;
                }
            }
        }
    }

    /// <summary>
    /// Casts down 16 units from 16 above the bottom middle, so it returns the first surface met
    /// going down within 16 units above the bottom edge; the origins are refreshed first.
    /// </summary>
    public RaycastHit2D CheckGroundCollision()
    {
        UpdateRaycastOrigins();
        float height = 16;
        Vector2 midPoint = (raycastOrigins.bottomRight + raycastOrigins.bottomLeft) / 2;
        midPoint.y += height;
        RaycastHit2D hit = Physics2D.Raycast(midPoint, Vector2.down, height, PlayerController.Instance.Physics.CollisionMask);
        return hit;
    }

    /// <summary>
    /// Keeps the step length but redirects it along the slope: at 45 degrees a step of 2 becomes
    /// about 1.41 across and 1.41 up. Skipped when moveDelta.y already exceeds the climb rise, as
    /// while jumping.
    /// </summary>
    private void ClimbSlope(ref Vector2 moveDelta, float slopeAngle, float distanceToSlopeStart)
    {
        float moveDistance = Mathf.Abs(moveDelta.x);
        float climbYVelocity = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;

        float directionX = Mathf.Sign(moveDelta.x);
        if (moveDelta.y <= climbYVelocity)
        {
            moveDelta.y = climbYVelocity;
            moveDelta.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(moveDelta.x);
            collisions.below = true;
            collisions.climbingSlope = true;
            collisions.slopeAngle = slopeAngle;
            // A ray down from the predicted corner looks for a surface of a different angle; if
            // found, y is lowered by the gap so the object lands on it.
            Vector2 rayOrigin = directionX == 1 ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
            rayOrigin += moveDelta + (Vector2.right * distanceToSlopeStart * directionX);
            float rayLength = Mathf.Abs(moveDelta.y) + SkinWidth;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, rayLength, PlayerController.Instance.Physics.CollisionMask);
            if (hit)
            {
                if (Vector2.Angle(hit.normal, Vector2.up) != collisions.slopeAngle)
                {
                    moveDelta.y -= hit.distance - SkinWidth;
                }
            }
        }
    }

    /// <summary>
    /// Casts an unlimited ray down from the rear bottom corner. The step is bent only when the
    /// surface slopes down in the travel direction (normal x has the same sign) and lies within
    /// tan(angle) times the step.
    /// </summary>
    private void DescendSlope(ref Vector2 moveDelta)
    {
        float directionX = Mathf.Sign(moveDelta.x);
        Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, -Vector2.up, Mathf.Infinity, PlayerController.Instance.Physics.CollisionMask);

        if (hit)
        {
            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
            if (slopeAngle != 0 && slopeAngle <= MaxDescendAngle)
            {
                if (Mathf.Sign(hit.normal.x) == directionX)
                {
                    if (hit.distance - SkinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveDelta.x))
                    {
                        // Converts the step as ClimbSlope does, but downward: at 30 degrees a step
                        // of 1 becomes 0.866 across and 0.5 down, added to any existing fall.
                        float moveDistance = Mathf.Abs(moveDelta.x);
                        float descendYVelocity = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;
                        moveDelta.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(moveDelta.x);
                        moveDelta.y -= descendYVelocity;

                        collisions.slopeAngle = slopeAngle;
                        collisions.descendingSlope = true;
                        // Setting below keeps the object grounded while it walks down the slope.
                        collisions.below = true;
                        return;
                    }
                }
            }
        }
    }
}
