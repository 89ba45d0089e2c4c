/*
 * Moves entities between rooms. An exit portal's Exited event is wired to its Target's OnEnter, so
 * an entity touching the exit is switched off with its exit events, then reparented to the
 * target's room, placed on the target, switched on and told it entered. Start validates the setup
 * before Init attaches the portal to its room, connects exits and registers it in the room's list;
 * non-exit portals lose their collider and only receive.
 */
using JetBrains.Annotations;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Portal : MonoBehaviour
{
  public string Id;

  public Portal Target;
  public bool IsExit;

  public PortalEventHandler Entering;
  public PortalEventHandler Entered;
  public PortalEventHandler Exiting;
  public PortalEventHandler Exited;

  [Unity.Collections.ReadOnly]
  [NotNull] public Room    Room;

  public void Awake()
  {
    Debug.Log(string.Format("Portal created: {0}", this));
  }

  // Use this for initialization
  void Start()
  {
    if (ValidateConfiguration())
    {
      Init();
    }
  }

  public void Init()
  {
    // An assigned room becomes the parent; otherwise the room is taken from the parents, and a
    // portal with neither throws.
    if (Room != null)
    {
      transform.parent = Room.transform;
    }
    else
    {
      var r = GetComponentInParent(typeof(Room));
      if (r != null)
      {
        Room = (Room) r;
      }
      else
      {
        throw new System.Exception(string.Format("Found orpahned portal {0}", this));
      }
    }

    if (IsExit)
    {
      Connect(Target);
    }

    if (!IsExit)
    {
      var c = GetComponent<Collider2D>();
      c.enabled = false;
    }

    if (!Room.Portals.Contains(this))
    {
      Room.Portals.Add(this);
    }
  }


  
  public bool ValidateConfiguration()
  {
    var valid = true; 
    // Exits need a target and non-exits must not have one; either mistake is logged and makes
    // Start skip Init, while a missing collider throws.
    if (IsExit && Target == null)
    {
      Debug.LogError(string.Format("Portal <{0}> in <{1}> is exit but has no target.",
        this,
        Room));
      valid = false;
    }

    if (!IsExit && Target != null)
    {
      Debug.LogWarning(string.Format("Portal <{0}> in <{1}> has a target set but is no exit.",
        this,
        Room));
      valid = false;
    }

    var c = GetComponent(typeof(Collider2D));
    if (c == null)
    {
      throw new System.Exception(string.Format("Portal <{0}> in <{1}> is exit but has no collider.",
        this,
        Room));
    }

    return valid;
  }

  void OnDrawGizmos()
  {
    Gizmos.color = Color.yellow;
    Gizmos.DrawWireCube(transform.position, new Vector3(0.5f, 1.5f, 0.5f));
  }

  public void Connect([NotNull] Portal target)
  {
    Target = target;
    // Unsubscribed first so that connecting twice still moves the entity once.
    Exited -= Target.OnEnter;
    Exited += Target.OnEnter;
    Debug.Log(string.Format("Portals connected: {0} to {1}", this, target));
  }

  void OnTriggerEnter2D([NotNull] Collider2D other)
  {
    Debug.Log(string.Format("Portal Triggered by {0}", other));
    // Portals without a target, as non-exits are, ignore entities.
    if (Target == null)
    {
      return;
    }

    var entity = other.GetComponent(typeof(Entity));
    if (entity != null)
    {
      OnExit((Entity) entity);
    }
  }

  private void OnEnter([NotNull] object sender,
                       [NotNull] PortalEventArgs eIn)
  {
    Debug.Log(string.Format("Portal used by {0} to enter room",
      eIn.Entity));
    var eOut = new PortalEventArgs(eIn.Entity,
      this);

    if (Entering != null) Entering(this, eOut);

    // Position is set after reparenting, as a world position, so the entity lands exactly on this
    // portal.
    eIn.Entity.transform.parent   = Room.transform;
    eIn.Entity.transform.position = transform.position;

    eIn.Entity.gameObject.SetActive(true);

    if (Entered != null) Entered(this, eOut);

    eIn.Entity.OnEnter();
  }

  private void OnExit([NotNull] Entity entity)
  {
    if (!entity.CanTravelThroughPortals)
    {
      Debug.Log(string.Format("{0} cannot travel through portals",
        entity));
      return;
    }


    Debug.Log(string.Format("Portal {0} used by {1} to exit room",
                            this,
                            entity));
    var e = new PortalEventArgs(entity, this);

    // The entity's own OnExit runs before Exiting, and it is deactivated before Exited hands it to
    // the target portal, which reactivates it.
    entity.OnExit();

    if (Exiting != null) Exiting(this, e);

    entity.gameObject.SetActive(false);

    if (Exited != null) Exited(this, e);
  }
}
