/*
 * Empty component; it declares no fields or methods, only an empty region.
 */
using UnityEngine;

public class AttackButton : MonoBehaviour
{
    #region MonoBehaviour

    #endregion
}
