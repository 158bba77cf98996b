/*
 * Deactivates its GameObject 0.3 seconds after Start, which runs as a coroutine.
 */
using UnityEngine;
using System.Collections;

public class Deactivator : MonoBehaviour
{

  // Use this for initialization
  private IEnumerator Start()
  {
    yield return new WaitForSeconds(0.3f);
    gameObject.SetActive(false);
  }
}
