// A plain stand-in for the RCC vehicle controller asset: it keeps canControl and drives nothing.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl = true;
}
