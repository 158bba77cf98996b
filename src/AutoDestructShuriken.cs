/*
 * Returns its GameObject through ObjectPoolController once the particle system and all its
 * children have finished.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AutoDestructShuriken : MonoBehaviour
{
  public AutoDestructShuriken()
  {
  }
	
  void Update()
  {
    if(!particleSystem.IsAlive(true))
    {
      ObjectPoolController.Destroy(gameObject);
    }
  }
}
