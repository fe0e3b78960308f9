/*
 * Moves its object to the levelStart object's position on Awake and on each Move call.
 */
using UnityEngine;

public class MovePlayerOnAwake : MonoBehaviour
{
    [SerializeField]
    private GameObject levelStart;

    void Awake()
    {
        Move();
    }

    public void Move()
    {
        transform.position = levelStart.transform.position;
    }
}
