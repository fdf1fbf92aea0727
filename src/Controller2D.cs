using UnityEngine;

/// <summary>
/// Raycast mover for every body of the game. Move casts rays from the collider's edges (inset by
/// skinWidth) first along x, then along y, shortens the move at the first hit and sets the
/// collision flags, then translates the transform. Slopes up to maxSlopeAngle are climbed and
/// descended, steeper ones are slid down. Platforms on whatIsThrough are passed from below and
/// dropped through while the input points fully down.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class Controller2D : MonoBehaviour
{
    [Header("Collision")]
    public LayerMask collisionMask;
    public LayerMask whatIsThrough;
    public float skinWidth = .015f;
    public int horizontalRayCount = 4;
    public int verticalRayCount = 4;

    [Header("Slopes")]
    public float maxSlopeAngle = 60f;

    [Header("Through Platforms")]
    public float fallThroughTime = .5f;
    float fallThroughTimer;

    [HideInInspector] public new BoxCollider2D collider;
    [HideInInspector] public RaycastOrigins raycastOrigins;
    [HideInInspector] public CollisionInfo collisions;

    float horizontalRaySpacing;
    float verticalRaySpacing;
    Vector2 playerInput;

    void Awake()
    {
        collider = GetComponent<BoxCollider2D>();
        collisions.faceDir = 1;
    }

    void Start()
    {
        CalculateRaySpacing();
    }

    void Update()
    {
        if (collisions.fallingThroughPlatform)
        {
            fallThroughTimer -= Time.deltaTime;
            if (fallThroughTimer <= 0)
            {
                collisions.fallingThroughPlatform = false;
            }
        }
    }

    public void Move(Vector2 moveAmount, bool standingOnPlatform = false)
    {
        Move(moveAmount, Vector2.zero, standingOnPlatform);
    }

    public void Move(Vector2 moveAmount, Vector2 input, bool standingOnPlatform = false)
    {
        UpdateRaycastOrigins();
        collisions.Reset();
        collisions.moveAmountOld = moveAmount;
        playerInput = input;

        if (moveAmount.y < 0)
        {
            DescendSlope(ref moveAmount);
        }

        if (moveAmount.x != 0)
        {
            collisions.faceDir = (int)Mathf.Sign(moveAmount.x);
        }

        // Always cast sideways (at least two skins long) so a wall right beside the body is
        // reported even when standing still.
        HorizontalCollisions(ref moveAmount);

        if (moveAmount.y != 0)
        {
            VerticalCollisions(ref moveAmount);
        }

        transform.Translate(moveAmount);

        if (standingOnPlatform)
        {
            collisions.below = true;
        }
    }

    void HorizontalCollisions(ref Vector2 moveAmount)
    {
        float directionX = collisions.faceDir;
        float rayLength = Mathf.Max(Mathf.Abs(moveAmount.x), skinWidth) + skinWidth;

        for (int i = 0; i < horizontalRayCount; i++)
        {
            Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            // A hit at distance 0 is something the body already overlaps: let it move out.
            if (!hit || hit.distance == 0)
            {
                continue;
            }

            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);

            // Only the lowest ray decides whether the body walks up a slope.
            if (i == 0 && slopeAngle <= maxSlopeAngle)
            {
                if (collisions.descendingSlope)
                {
                    // Coming down one slope straight into the next: climb with the whole move.
                    collisions.descendingSlope = false;
                    moveAmount = collisions.moveAmountOld;
                }

                // On a new slope, first close the gap to it, then climb with the rest.
                float distanceToSlopeStart = 0;
                if (slopeAngle != collisions.slopeAngleOld)
                {
                    distanceToSlopeStart = hit.distance - skinWidth;
                    moveAmount.x -= distanceToSlopeStart * directionX;
                }
                ClimbSlope(ref moveAmount, slopeAngle, hit.normal);
                moveAmount.x += distanceToSlopeStart * directionX;
            }

            if (!collisions.climbingSlope || slopeAngle > maxSlopeAngle)
            {
                moveAmount.x = (hit.distance - skinWidth) * directionX;
                rayLength = hit.distance;

                // A wall on the slope: the height climbed must match the shortened x.
                if (collisions.climbingSlope)
                {
                    moveAmount.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x);
                }

                collisions.left = directionX == -1;
                collisions.right = directionX == 1;
            }
        }
    }

    void VerticalCollisions(ref Vector2 moveAmount)
    {
        float directionY = Mathf.Sign(moveAmount.y);
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;

        for (int i = 0; i < verticalRayCount; i++)
        {
            Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
            rayOrigin += Vector2.right * (verticalRaySpacing * i + moveAmount.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, collisionMask | whatIsThrough);

            if (!hit)
            {
                continue;
            }

            // Through platforms only hold a body that comes down onto them from above.
            if ((whatIsThrough & (1 << hit.collider.gameObject.layer)) != 0)
            {
                if (directionY == 1 || hit.distance == 0 || collisions.fallingThroughPlatform)
                {
                    continue;
                }
                if (playerInput.y == -1)
                {
                    collisions.fallingThroughPlatform = true;
                    fallThroughTimer = fallThroughTime;
                    continue;
                }
            }

            moveAmount.y = (hit.distance - skinWidth) * directionY;
            rayLength = hit.distance;

            // A ceiling above a slope: the x moved must match the shortened height.
            if (collisions.climbingSlope)
            {
                moveAmount.x = moveAmount.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(moveAmount.x);
            }

            collisions.below = directionY == -1;
            collisions.above = directionY == 1;
        }

        // While climbing, look ahead at the new height for a change of slope.
        if (collisions.climbingSlope)
        {
            float directionX = Mathf.Sign(moveAmount.x);
            rayLength = Mathf.Abs(moveAmount.x) + skinWidth;
            Vector2 rayOrigin = ((directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * moveAmount.y;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            if (hit)
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (slopeAngle != collisions.slopeAngle)
                {
                    moveAmount.x = (hit.distance - skinWidth) * directionX;
                    collisions.slopeAngle = slopeAngle;
                    collisions.slopeNormal = hit.normal;
                }
            }
        }
    }

    void ClimbSlope(ref Vector2 moveAmount, float slopeAngle, Vector2 slopeNormal)
    {
        float moveDistance = Mathf.Abs(moveAmount.x);
        float climbAmountY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;

        // A jump already rising faster than the slope is left alone.
        if (moveAmount.y <= climbAmountY)
        {
            moveAmount.y = climbAmountY;
            moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(moveAmount.x);
            collisions.below = true;
            collisions.climbingSlope = true;
            collisions.slopeAngle = slopeAngle;
            collisions.slopeNormal = slopeNormal;
        }
    }

    void DescendSlope(ref Vector2 moveAmount)
    {
        // Only one foot on a too-steep slope: slide down it.
        RaycastHit2D maxSlopeHitLeft = Physics2D.Raycast(raycastOrigins.bottomLeft, Vector2.down, Mathf.Abs(moveAmount.y) + skinWidth, collisionMask);
        RaycastHit2D maxSlopeHitRight = Physics2D.Raycast(raycastOrigins.bottomRight, Vector2.down, Mathf.Abs(moveAmount.y) + skinWidth, collisionMask);
        if (maxSlopeHitLeft ^ maxSlopeHitRight)
        {
            SlideDownMaxSlope(maxSlopeHitLeft, ref moveAmount);
            SlideDownMaxSlope(maxSlopeHitRight, ref moveAmount);
        }

        if (collisions.slidingDownMaxSlope)
        {
            return;
        }

        // Walking down a slope: cast from the back foot and stick to the slope instead of
        // stepping off it into the air.
        float directionX = Mathf.Sign(moveAmount.x);
        Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, Mathf.Infinity, collisionMask);

        if (!hit)
        {
            return;
        }

        float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
        if (slopeAngle != 0 && slopeAngle <= maxSlopeAngle && Mathf.Sign(hit.normal.x) == directionX &&
            hit.distance - skinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveAmount.x))
        {
            float moveDistance = Mathf.Abs(moveAmount.x);
            float descendAmountY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;
            moveAmount.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * directionX;
            moveAmount.y -= descendAmountY;

            collisions.below = true;
            collisions.descendingSlope = true;
            collisions.slopeAngle = slopeAngle;
            collisions.slopeNormal = hit.normal;
        }
    }

    void SlideDownMaxSlope(RaycastHit2D hit, ref Vector2 moveAmount)
    {
        if (!hit)
        {
            return;
        }

        float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
        if (slopeAngle > maxSlopeAngle)
        {
            moveAmount.x = Mathf.Sign(hit.normal.x) * (Mathf.Abs(moveAmount.y) - hit.distance) / Mathf.Tan(slopeAngle * Mathf.Deg2Rad);

            collisions.slidingDownMaxSlope = true;
            collisions.slopeAngle = slopeAngle;
            collisions.slopeNormal = hit.normal;
        }
    }

    void UpdateRaycastOrigins()
    {
        Bounds bounds = collider.bounds;

        raycastOrigins.bottomLeft = new Vector2(bounds.min.x + skinWidth, bounds.min.y + skinWidth);
        raycastOrigins.bottomRight = new Vector2(bounds.max.x - skinWidth, bounds.min.y + skinWidth);
        raycastOrigins.topLeft = new Vector2(bounds.min.x + skinWidth, bounds.max.y - skinWidth);
        raycastOrigins.topRight = new Vector2(bounds.max.x - skinWidth, bounds.max.y - skinWidth);
    }

    public void CalculateRaySpacing()
    {
        Bounds bounds = collider.bounds;

        horizontalRaySpacing = (bounds.size.y - 2 * skinWidth) / (horizontalRayCount - 1);
        verticalRaySpacing = (bounds.size.x - 2 * skinWidth) / (verticalRayCount - 1);
    }

    public struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;

        public bool climbingSlope;
        public bool descendingSlope;
        public bool slidingDownMaxSlope;

        public float slopeAngle, slopeAngleOld;
        public Vector2 slopeNormal;
        public Vector2 moveAmountOld;
        public int faceDir;
        public bool fallingThroughPlatform;

        public void Reset()
        {
            above = below = false;
            left = right = false;
            climbingSlope = false;
            descendingSlope = false;
            slidingDownMaxSlope = false;
            slopeNormal = Vector2.zero;

            slopeAngleOld = slopeAngle;
            slopeAngle = 0;
        }
    }
}
