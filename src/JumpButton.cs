/*
 * Empty marker component that declares no fields, methods or behaviour.
 */
using UnityEngine;

public class JumpButton : MonoBehaviour
{
}
