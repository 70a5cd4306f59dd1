/*
 * Slides the ball in one of four directions from touch drags: each drag becomes an axis direction,
 * a raycast finds the first collider that way, and a coroutine moves the ball to one unit short of
 * it. Every frame, and around each slide step, an overlap probe splats any Block it touches. The
 * isMoving flag set by the coroutine keeps Update from reading input until a slide ends.
 */
using System.Collections;
using UnityEngine;
using ZALVALIX;
public class Ball : MonoBehaviour
{

    public float minSwipeDistance = 1;
    public float moveSpeed = 2.5f;
    float overlapFrequency = 0.05f;
    Vector3 lastPos;

    [SerializeField, ReadOnly]
    bool isMoving = false;

    float lastOverlapTime;

    public void TouchMove()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            switch (touch.phase)
            {
                case TouchPhase.Moved:
                    var move = touch.deltaPosition;

                    Move(move);

                    break;


            }
        }
    }

    /// <summary>
    /// A 0.1 radius probe one unit along +z, the same z step that separates Moveable blocks (z 1)
    /// from Unmoveable ones (z 0).
    /// </summary>
    void ApplyPhysics()
    {
        var position = transform.position + Vector3.forward;
        var cols = Physics.OverlapSphere(position, 0.1f);

        if (cols != null && cols.Length > 0)
        {
            cols.forEach(ol =>
            {
                var block = ol.GetComponent<Block>();

                if (block == null) return;

                block.TrySplat();
            });
        }
    }


    void EditorMove()
    {
        if (Input.GetMouseButtonDown(0))
            lastPos = Vector3.zero;

        if (Input.GetMouseButton(0))
        {
            if (lastPos == Vector3.zero)
            {
                lastPos = Input.mousePosition;
                return;
            }

            var move = (Vector2)(Input.mousePosition - lastPos);
            lastPos = Input.mousePosition;

            Move(move);

        }

    }

    /// <summary>
    /// Picks the dominant axis of the drag; for (3, -5) the y part wins and the ball tries down.
    /// Equal magnitudes, including a zero drag, pick nothing.
    /// </summary>
    void Move(Vector2 dir)
    {
        if (dir.x.abs() > dir.y.abs())
        {
            if (dir.x > 0) //Right
            {
                TryMove(Vector2.right);
            }
            else
            {
                TryMove(Vector2.left);
            }
        }
        else if (dir.y.abs() > dir.x.abs())
        {
            if (dir.y > 0)
            {
                TryMove(Vector3.up);
            }
            else
            {
                TryMove(Vector3.down);
            }
        }
    }

    void TryMove(Vector2 direction)
    {
        var ray = new Ray(transform.position, direction);

        var hits = Physics.Raycast(ray, out RaycastHit hit);

        if (hits)
        {
            var target = hit.collider.transform.position;

            ZALVALIX.Corountine.Invoke(MoveToCollider(target, direction), this);
        }

    }

    IEnumerator MoveToCollider(Vector3 target, Vector2 direction)
    {
        isMoving = true;

        var velocity = Vector3.zero;

        var dir = target - transform.position;

        // The duration scale uses the clamped distance to the collider, measured before the offset
        // below: a clamped distance of 4 with moveSpeed 2.5 makes t rise 0.625 per second, a slide
        // of about 1.6 seconds.
        var dist = dir.magnitude.clamp(GameConfig.instance.data.ballMinSpeed, GameConfig.instance.data.ballMaxSpeed);

        var start = transform.position;

        // Stops one unit short of the hit collider, on the cell before it.
        target += -(Vector3)direction;

        float t = 0;

        while (t < 1)
        {
            ApplyPhysics();
            t += Time.deltaTime / dist * moveSpeed;
            transform.position = Vector3.Lerp(start, target, t);

            ApplyPhysics();
            yield return new WaitForEndOfFrame();
        }

        transform.position = target;

        yield return new WaitForEndOfFrame();

        isMoving = false;
    }

    private void Update()
    {

        ApplyPhysics();
        if (isMoving || GameManager.instance.isVictory || GameManager.instance.isGameOver) return;

        TouchMove();
    }
}
