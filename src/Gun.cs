/*
 * Turret-like gun that shows and fires only while RoomManager's multiplier exceeds
 * ActivationMultiplier. Shoot gates shots by a burst timer and a per-shot timer, then spawns
 * projectiles from a reused pool, aimed at AimAt with random scatter or, without a target, at a
 * random-walking angle. Each bullet raises the room's shot count.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Gun : MonoBehaviour
{
  public GameObject      ProjectilePrefab;

  public float           RateOfFire                  = 0.5f;
  public float           RateOfBurst                 = 1f;
  public int             NumberOfBulletsPerTrigger   = 1;
  public int             NumberOfShotsPerBurst       = 3;
  public float           SpreadBetweenProjectiles    = 10f;
  public KeyCode         TriggerKey                  = KeyCode.Space;

  public int             ActivationMultiplier        = 1;

  public float           Gundistance                 = 0.5f;
  public float           Gunoffset                   = 0.5f;

  private                float _nextSpread;
  private                float _nextShotPossible;
  private                float _nextBurstPossible;
  private                int   _remainingBurstShots;

  public                 bool       Autofire;

  public                 Transform  AimAt;

  [NotNull]
  public                 Transform  Spawn;

  private                SpriteRenderer _sprite;

  [NotNull]
  private                List<Projectile>       projectiles = new List<Projectile>();

  // Use this for initialization
  void Start()
  {
    if (Spawn == null) Spawn = transform;
    _sprite = GetComponent<SpriteRenderer>();
  }

  // Update is called once per frame
  void Update()
  {
    if (ActivationMultiplier < RoomManager.Singleton.Multiplier)
    {
      _sprite.enabled = true;
      Shoot();
    }
    else
    {
      _sprite.enabled = false;
    }

    if (AimAt != null)
    {
      // Places the gun Gundistance from its parent toward the target, then shifts it sideways:
      // distance 0.5 to a target on +x gives (0.5, 0), and Gunoffset 0.5 adds the perpendicular
      // (0, 0.5) times 0.5, ending at (0.5, 0.25).
      transform.localPosition = ( AimAt.position - transform.parent.position).normalized* Gundistance;
      transform.localPosition += (Vector3) (Vector2.Perpendicular((Vector2) transform.localPosition) *Gunoffset);

      transform.up = AimAt.position - transform.position;
    }
  }

  private void Shoot()
  {
    // When a burst is used up, a new one is armed and delayed: shots wait until 1/RateOfBurst
    // seconds later (1 s at rate 1), then come 1/RateOfFire apart (2 s at rate 0.5).
    if (_remainingBurstShots == 0 && Time.time > _nextBurstPossible)
    {
      _nextBurstPossible = Time.time + 1f/RateOfBurst;
      _remainingBurstShots = NumberOfShotsPerBurst;
      return;
    }
    if (Time.time < _nextBurstPossible) return;
    if (Time.time < _nextShotPossible) return;
    
    if (Input.GetKey(TriggerKey) || Autofire || Input.GetMouseButton(0))
    {
      if (AimAt != null)
      {
        Spawn.transform.LookAt(AimAt);
      }

      _nextSpread = Spawn.transform.rotation.eulerAngles.z;

      // Counts one burst shot per trigger, however many bullets it spawns.
      _remainingBurstShots--;
      for (var i = 0; i < NumberOfBulletsPerTrigger; i++)
      {
        // Reuses the first inactive projectile; Projectile deactivates itself when its life ends,
        // so the list acts as a pool and only grows when every pooled one is active.
        var go = projectiles.FirstOrDefault(item => item != null && !item.gameObject.activeSelf);
        Projectile projectile;
        if( go != null)
        {
          projectile = go;
          projectile.gameObject.SetActive(true);
        }
        else
        {
          var prefab = Instantiate(ProjectilePrefab);
          projectile = prefab.GetComponent<Projectile>();
          projectiles.Add(projectile);
        }

        projectile.transform.position = Spawn.position;

        _nextSpread += SpreadBetweenProjectiles * Random.Range(-1f,1f);

        if (AimAt != null)
        {
          projectile.transform.up = AimAt.position + ((Vector3)Random.insideUnitCircle *SpreadBetweenProjectiles) - transform.position;
        }
        else
        {
          projectile.transform.rotation = Quaternion.AngleAxis(_nextSpread, Vector3.forward);
        }

        RoomManager.Singleton.ShotsFired++;
      }

      _nextShotPossible = Time.time + 1f/RateOfFire;
      
    }
  }
}
