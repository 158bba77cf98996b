/*
 * Models a destructible prop whose Energy falls as hit messages arrive. Its handler names match
 * the messages the player sends upward, plus handlers for plasma, bird, melee, lightsaber and
 * missile hits. Each handler doubles damage on a critical hit and passes through Damage. Damage
 * swaps in the matching destruction-stage sprite; at zero energy it fires the registered
 * callbacks, plays the destruction effects and may drop a collectable. Start records the initial
 * sprite, energy and hit-animation flag so that ResetProp can restore them.
 */
using System;
using UnityEngine;

/// <summary>
/// A damage threshold and the sprite name shown once energy drops below it; the last entry doubles
/// as the destroyed sprite.
/// </summary>
[System.Serializable]
public class DestructionStage
{
    public int Energy;
    public string Image;
}

public class Prop : Entity
{
    public int Energy;
    public float TimeToDeactivateSmokeParticleSystem = 2f;
    public float TimeToDeactivatePiecesParticleSystem = 6f;
    public bool Hittable;
    public bool PlayHitAnimation;
    private bool mInitPlayHitAnimation;
    public GameObject Sprite;
    public DestructionStage[] DestructionStages;
    private int mInitialId;
    private int mInitialEnergy;
    /// <summary>
    /// The first is the chance of any drop; the other two split a second roll between valuable and
    /// ammo, and the remainder goes to food.
    /// </summary>
    public float ChanceOfCollectable = 0.3f;
    public float ChanceOfAmmoCollectable = 0.3f;
    public float ChanceOfValuableCollectable = 0.6f;
    public GameObject PiecesFlying;
    public GameObject DestructionSmoke;
    private ParticleSystem mDestructionSmoke;
    public Vector3 CollectableOffset;

    private tk2dSprite mSprite;
    private Animation mAnim;
    private Transform mTransform;

    protected override void Start()
    {
        base.Start();

        // Sprite data is cached only when Sprite is set; ResetProp and the hit animations read
        // these values.
        if(Sprite != null)
        {
            mSprite = Sprite.GetComponent<tk2dSprite>();
            mInitialId = mSprite.spriteId;
            mInitPlayHitAnimation = PlayHitAnimation;
            mInitialEnergy = Energy;
            mAnim = mSprite.animation;
            // The boing animation plays at three times normal speed; ResetProp sets this again.
            mAnim["Prop Boing"].speed = 3f;
        }

        mTransform = transform;

        if(DestructionSmoke != null)
        {
            mDestructionSmoke = DestructionSmoke.GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Restores the values captured in Start and hides and clears both particle objects. Damage
    /// re-activates those objects on destruction.
    /// </summary>
    public void ResetProp()
    {
        mSprite.spriteId = mInitialId;
        Energy = mInitialEnergy;
        mAnim = mSprite.animation;
        mAnim["Prop Boing"].speed = 3f;
        PlayHitAnimation = mInitPlayHitAnimation;

        PiecesFlying.GetComponent<ParticleSystem>().Clear(true);
        PiecesFlying.SetActive(false);

        DestructionSmoke.GetComponent<ParticleSystem>().Clear(true);
        DestructionSmoke.SetActive(false);
    }

    /// <summary>
    /// Rolls for a drop: with the defaults, 0.3 of rolls give one. Of those drops, a second roll
    /// below 0.6 gives valuable, below 0.9 gives ammo, and otherwise food, so food gets 0.1.
    /// </summary>
    private void IssueCollectable()
    {
        float roll = UnityEngine.Random.Range(0f, 1f);

        if(roll < ChanceOfCollectable)
        {
            roll = UnityEngine.Random.Range(0f, 1f);

            if(roll < ChanceOfValuableCollectable)
            {
                EnemyManagementSystem.Instance.InstantiateValuableCollectable(Sprite.transform.position + CollectableOffset);
            }
            else if(roll < ChanceOfValuableCollectable + ChanceOfAmmoCollectable)
            {
                EnemyManagementSystem.Instance.InstantiateAmmoCollectable(Sprite.transform.position + CollectableOffset);
            }
            else
            {
                EnemyManagementSystem.Instance.InstantiateFoodCollectable(Sprite.transform.position + CollectableOffset);
            }
        }
    }

    /// <summary>
    /// Receives the player's delayed bullet hits. A critical hit shows its effect and doubles
    /// info.Damage, so 15 becomes 30. The boing plays whenever PlayHitAnimation is set, even on a
    /// prop that is not Hittable.
    /// </summary>
    public void ParticleCollision(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            if(info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }

            Damage(info.Damage, true);
            GameParticleController.Instance.Sparks(info.Position);
            AudioController.Play("Ricochet");
        }

        if(PlayHitAnimation)
        {
            mAnim.Play("Prop Boing");
        }
    }

    public void WeaponCollision(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            if(info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }

            Damage(info.Damage, true);
            GameParticleController.Instance.Sparks(info.Position);
            AudioController.Play("Ricochet");
        }

        if(PlayHitAnimation)
        {
            mAnim.Play("Prop Boing");
        }
    }

    /// <summary>
    /// Same as WeaponCollision but without sparks or the ricochet sound.
    /// </summary>
    public void FlamethrowerCollision(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            if(info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }

            Damage(info.Damage, true);
        }

        if(PlayHitAnimation)
        {
            mAnim.Play("Prop Boing");
        }
    }

    /// <summary>
    /// The effects are drawn 0.6 units below the hit point.
    /// </summary>
    public void ChainsawCollision(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            if(info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position + new Vector3(0f, -.6f, 0f));
                info.Damage *= 2;
            }

            Damage(info.Damage, true);
            AudioController.Play("Chainsaw Prop Hit");
            GameParticleController.Instance.Sparks(info.Position + new Vector3(0f, -.6f, 0f));
        }

        if(PlayHitAnimation)
        {
            mAnim.Play("Prop Boing");
        }
    }

    /// <summary>
    /// Unlike the collision handlers, plasma and bird hits play the boing only on a Hittable prop.
    /// </summary>
    public void PlasmaHit(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            if(info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }

            Damage(info.Damage, true);

            if(PlayHitAnimation)
            {
                mAnim.Play("Prop Boing");
            }
        }
    }

    public void BirdHit(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            if(info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }

            Damage(info.Damage, true);

            if(PlayHitAnimation)
            {
                mAnim.Play("Prop Boing");
            }
        }
    }

    /// <summary>
    /// The effect point is raised 1 and moved 0.5 toward negative z, then lowered 0.6, ending a net
    /// 0.4 above the hit.
    /// </summary>
    public void MeleeHit(WeaponDamageInfo info)
    {
        Vector3 pos = info.Position;

        if(Hittable)
        {
            pos.y++;
            pos.z -= 0.5f;

            if(PlayHitAnimation)
            {
                mAnim.Play("Prop Boing");
            }
            AudioController.Play("Props Melee Hit");

            if(!info.CriticalHit)
            {
                GameParticleController.Instance.MeleeHit(pos + new Vector3(0f, -.6f, 0f));
            }
            else
            {
                GameParticleController.Instance.CriticalHit(pos + new Vector3(0f, -.6f, 0f));
                info.Damage *= 2;
            }

            Damage(info.Damage, true);
        }
    }

    /// <summary>
    /// The critical effect uses the raw hit point lowered 0.6. One spark is drawn at the raised
    /// point, plus three more jittered by up to 0.1 in x and y and lowered 0.6.
    /// </summary>
    public void LightsaberHit(WeaponDamageInfo info)
    {
        Vector3 pos = info.Position;

        if(Hittable)
        {
            if(info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position + new Vector3(0f, -.6f, 0f));
                info.Damage *= 2;
            }

            Damage(info.Damage, true);

            pos.y++;
            pos.z -= 0.5f;

            if(PlayHitAnimation)
            {
                mAnim.Play("Prop Boing");
            }

            AudioController.Play("Lightsaber Clash");
            GameParticleController.Instance.Sparks(pos);
            for(int i = 0; i < 3; i++)
            {
                Vector3 v = pos;
                v.x += UnityEngine.Random.Range(-.1f, .1f);
                v.y += UnityEngine.Random.Range(-.1f, .1f);
                GameParticleController.Instance.Sparks(v + new Vector3(0f, -.6f, 0f));
            }
        }
    }

    /// <summary>
    /// Splash damage shrinks with distance from the blast, from 1.5x at the blast to none at 2.25
    /// units or more. For example, 0.75 units gives 1x. It is applied even when the prop is not Hittable.
    /// </summary>
    public void MissileCollision(WeaponDamageInfo info)
    {
        float originalDistance = Vector3.Magnitude(mTransform.position - info.Position);
        float damageFactor = Mathf.Clamp(1.5f - originalDistance / 1.5f, 0f, 1.5f);
        float damage = info.Damage * damageFactor;

        // The scaled splash is applied without starting the smoke particles. A Hittable prop then
        // also takes the full unscaled damage with smoke, unless the splash already destroyed it,
        // in which case the second call returns at once.
        Damage((int)damage, false);

        if(Hittable)
        {
            Damage(info.Damage, true);
        }

        if(PlayHitAnimation)
        {
            mAnim.Play("Prop Boing");
        }
    }
            
    /// <summary>
    /// Energy 0 marks a destroyed prop, so later hits return at once; any overkill is clamped to 0.
    /// </summary>
    private void Damage(int damage, bool destructionSmoke = true)
    {
        if(Energy == 0)
            return;

        Energy -= damage;

        if(Energy <= 0)
        {
            // Callbacks run before the sprite and effects change.
            if(mDestructionCallbacks != null)
                mDestructionCallbacks();
        
            Energy = 0;

            PlayHitAnimation = false;
            // A destroyed prop shows the last stage's image and stops boinging on later hits.
            mSprite.spriteId = (mSprite).GetSpriteIdByName(DestructionStages[DestructionStages.Length - 1].Image);
            AudioController.Play("Props Destroyed");
            PiecesFlying.SetActive(true);
            DestructionSmoke.SetActive(true);
            if(destructionSmoke)
                mDestructionSmoke.Play();
            IssueCollectable();
        }
        else
        {
            // Takes the highest-index stage whose threshold is above the remaining energy. With
            // stages at 100, 50 and 20 and energy 40, index 2 fails and index 1 is chosen. With
            // energy 120 nothing matches and the sprite stays.
            for(int i = DestructionStages.Length - 1; i >= 0; i--)
            {
                if(Energy < DestructionStages[i].Energy)
                {
                    mSprite.spriteId = (mSprite).GetSpriteIdByName(DestructionStages[i].Image);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Multicast delegate, so a callback registered twice runs twice.
    /// </summary>
    private Action mDestructionCallbacks;

    public void RegisterDestructionCallback(Action callback)
    {
        mDestructionCallbacks += callback;
    }
}
