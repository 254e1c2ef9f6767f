using UnityEngine;

public class CranController : MonoBehaviour
{
    // Set by Hook when it picks its load on level 14: the crane stops moving.
    public bool stopMove;
}
