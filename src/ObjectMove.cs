/*
 * Shuttles an object in world space between its anchor point and a point distance along a local
 * axis, at moveSpeed units per second, flipping the target each time it reaches either end.
 */
using UnityEngine;

public class ObjectMove : MonoBehaviour
{
    public MoveDirection moveDirection;
    public float distance;
    public float moveSpeed;

    private Vector3 posFirst;
    private Vector3 target;
    
    void Start()
    {
        posFirst = transform.position;
    }

    /// <summary>
    /// Makes the current position the new anchor, so the shuttle restarts from where the object now
    /// is.
    /// </summary>
    public void RefreshAnchor()
    {
        posFirst = transform.position;
    }

    void Update()
    {
        _MoveLoop();
    }

    void _MoveLoop()
    {
        // Unity's Vector3 equality is approximate and MoveTowards lands exactly on its target, so
        // these checks catch each arrival.
        if (transform.position == posFirst + _GetMoveDirection(moveDirection) * distance)
        {
            target = posFirst;
        }

        if (transform.position == posFirst)
        {
            target = posFirst + _GetMoveDirection(moveDirection) * distance;
        }

        transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * moveSpeed);
    }

    Vector3 _GetMoveDirection(MoveDirection dir)
    {
        switch (dir)
        {
            case MoveDirection.down:
                return -transform.up;
            case MoveDirection.left:
                return -transform.right;
            case MoveDirection.up:
                return transform.up;
            case MoveDirection.right:
                return transform.right;
            default:
                return Vector3.zero;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position, transform.position + _GetMoveDirection(moveDirection) * distance);
    }
}
