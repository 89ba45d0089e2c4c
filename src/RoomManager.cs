/*
 * Runs the game session. It spawns the player at the entry portal, gathers the Room components it
 * finds in the scene, and opens a portal's target room when an entity exits that portal. It also
 * tracks score, kills and a combo multiplier, each shown in optional UI text. Start calls Reset,
 * which destroys any old player, creates a fresh one from PlayerPrefab, zeroes the counters,
 * replays the intro story and ends with Init; Start then calls Init again. The one instance is
 * reached through Singleton, and Update redraws the UI and shows GameOverUI whenever Player is
 * null.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoomManager : MonoBehaviour
{
    /// <summary>
    /// Filled only by Init from the rooms in the scene; Awake replaces any list set in the
    /// inspector.
    /// </summary>
    public List<Room> Rooms;

    public Portal Enter;

    public Entity Player;

    /// <summary>
    /// Taken from the player object that Reset instantiates; Update reads it for the health bar and
    /// health text every frame.
    /// </summary>
    private Health _playerHealth;

    public Transform AimAt;

    public GameObject GameOverUI;
    /// <summary>
    /// Zeroed by Reset and only displayed here.
    /// </summary>
    public int ShotsFired;

    /// <summary>
    /// Combo factor kept between 1 and 1000: kills less than a second apart raise it, and Update
    /// lets it decay back to 1 once the window closes.
    /// </summary>
    public float Multiplier;
    /// <summary>
    /// Time.time up to which the next kill still counts toward the combo; each EnemiesKilled set
    /// moves it one second ahead.
    /// </summary>
    private float _multiplierTimeout;

    public int BossesKilled;

    public int DistanceCovered;

    public Text ScoreTextBox;
    public Text ShotsFiredTextBox;
    public Text EnemiesKilledTextBox;
    public Text BossesKilledTextBox;
    public Text DistanceCoveredTextBox;
    public Text MultiplierTextBox;
    public Text HealthTextBox;

    public Story IntroStory;
    public Image HealthBarImage;

    private int _enemiesKilled;
    private static RoomManager _instance;

    public GameObject PlayerPrefab;

    public int Score { get; private set; }

    public void AddScore(int value)
    {        
        // Multiplier is truncated before multiplying, so at 1.9 a value of 10 adds 10, and only
        // from 2.0 on does it add 20.
        Score += value * (int) Multiplier;
    }

    public int EnemiesKilled
    {
        get
        {
            return _enemiesKilled;
        }
        set
        {
            // Every set counts as a kill for the combo, whatever the new value. Within the window
            // the factor grows by 11%: starting from 1, seven chained kills give 1.11^7 ≈ 2.08,
            // the first point at which the displayed and scoring multiplier reaches 2.
            if (Time.time < _multiplierTimeout){
                Multiplier *= 1.11f;
                Multiplier = Mathf.Min(1000, Multiplier);
            }
            
            // The window restarts on every kill, so a steady stream of kills under a second apart
            // keeps the multiplier growing.
            _multiplierTimeout = Time.time + 1;
            _enemiesKilled = value;
        }
    }
    
    #region Singleton    
    [NotNull]
    public static RoomManager Singleton
    {
        get
        {
            // On first use this looks for an existing RoomManager and, failing that, creates a new
            // GameObject carrying one; the result is cached in _instance.
            if (_instance == null){
                _instance = FindObjectOfType<RoomManager>();

                if (_instance == null){                    
                    var member = new GameObject("RoomManager");
                    _instance = member.AddComponent<RoomManager>();
                }
            }

            return _instance;
        }
    }
    #endregion

    private void Awake()
    {
        // Awake runs before Start, so Init always fills a fresh list.
        Rooms = new List<Room>();
        Debug.Log("RoomManager Awake");
    }

    private void Start()
    {
        // Reset must come first because it creates Player, which Init requires. Reset already
        // calls Init, so this second call only re-collects the rooms and re-parents the player.
        Reset();
        Init();
    }

    void Update()
    {
        if (Time.time > _multiplierTimeout){
            // After the combo window closes, each frame multiplies the factor by 1 -
            // 0.95·deltaTime. At 50 fps that is 0.981 per frame, about 0.38 per second, so a
            // factor of 10 falls to the floor of 1 in roughly 2.4 s.
            Multiplier *= 1 - 0.95f * Time.deltaTime;
            if (Multiplier < 1){
                Multiplier = 1;
            }
        }

        // Each text box is optional, and unassigned ones are skipped.
        if (ScoreTextBox != null){
            ScoreTextBox.text = $"{Score}";
        }

        if (ShotsFiredTextBox != null)
        {
            ShotsFiredTextBox.text = $"{ShotsFired}";
        }

        if (EnemiesKilledTextBox != null)
        {
            EnemiesKilledTextBox.text = $"{EnemiesKilled}";
        }

        if (BossesKilledTextBox != null)
        {
            BossesKilledTextBox.text = $"{BossesKilled}";
        }

        if (DistanceCoveredTextBox != null)
        {
            DistanceCoveredTextBox.text = $"{DistanceCovered}km";
        }

        if (MultiplierTextBox != null)
        {
            // Shown truncated, matching the factor that AddScore uses.
            MultiplierTextBox.text = $"{(int)Multiplier}";
        }
        
        if (HealthBarImage != null)
        {
            // Only the x scale changes, so the bar shrinks horizontally with the fraction
            // CurrentHp / MaxHp. This relies on _playerHealth, which Reset sets.
            HealthBarImage.rectTransform.localScale = new Vector3(
                (_playerHealth.CurrentHp / _playerHealth.MaxHp), 
                HealthBarImage.rectTransform.localScale.y,
                HealthBarImage.rectTransform.localScale.z);
        }

        if (HealthTextBox != null)
        {
            HealthTextBox.text = $"{(int) _playerHealth.CurrentHp}";
        }
            

        // Runs every frame, so the game-over screen appears as soon as Player compares equal to
        // null, which includes after its object has been destroyed.
        GameOver();
    }

    public void Init()
    {
        // Both references must be assigned; Enter also supplies the room the player is placed in.
        if (Enter == null) { throw (new Exception("Enter portal is empty.")); }
        if (Player == null) { throw (new Exception("Character is empty.")); }

        // Rooms is cleared and rebuilt on each call, so rooms added or removed since the last call
        // are picked up.
        var rooms = FindObjectsOfType<Room>();

        if (rooms != null)
        {
            Rooms.Clear();

            foreach (var room in rooms)
            {
                // Every room found in the scene is moved under this manager and its portals are
                // wired to EntityTravel, once however often Init runs.
                room.transform.parent = transform;
                
                Rooms.Add(room);

                if (room.Portals == null) { continue; }

                foreach (var portal in room.Portals)
                {
                    portal.Exited -= EntityTravel;
                    portal.Exited += EntityTravel;
                }
            }
        }

        // The player is moved under the entry room and that room is activated, so play starts
        // there.
        Player.transform.parent = Enter.Room.transform;

        Enter.Room.gameObject.SetActive(true);
    }


    public void CreateLink([NotNull] Portal from, [NotNull] Portal to)
    {
        var link = new Link(from, to);
    }

    /// <summary>
    /// The new room is not added to Rooms; only a later Init picks it up from the scene.
    /// </summary>
    public static Room CreateRoom([NotNull] string theName)
    {
        var member = new GameObject
        {
            name = theName
        };

        var room = member.AddComponent<Room>();
        return room;
    }


    public void EntityTravel([NotNull] object sender, [NotNull] PortalEventArgs e)
    {
        // Init subscribes this to every portal's Exited event. When an entity leaves through a
        // portal, the room of that portal's target is activated, and no room is deactivated here.
        e.Portal.Target.Room.gameObject.SetActive(true);
    }

    public void GameOver()
    {
        if (GameOverUI == null) { return; }

        if (Player == null)
        {
            GameOverUI.SetActive(true);
        }
        else
        {
            GameOverUI.SetActive(false);
        }
    }

    public void Reset()
    {
        Debug.Log("RESET");
        // The old player lingers for 0.2 s before removal. Player is replaced at once below, so
        // GameOver does not show during that time.
        if (Player != null) { Destroy(Player.gameObject, 0.2f); }

        // Enter and PlayerPrefab must already be assigned here, ahead of Init's own checks. The
        // new player spawns at the entry portal's position and rotation, parented to its room.
        var player = Instantiate(PlayerPrefab, Enter.transform.position, Enter.transform.rotation, Enter.Room.transform);

        if (player != null){
            Player = player.GetComponent<Entity>();
            _playerHealth = player.GetComponent<Health>();
        }

        // Every Gun under the new player is pointed at AimAt.
        var guns = Player.GetComponentsInChildren<Gun>();
        foreach (var gun in guns){
            gun.AimAt = AimAt;
        }

        Multiplier = 1;
        Score = 0;
        // Set through the field, not the EnemiesKilled setter, so the reset neither counts as a
        // kill nor touches the combo window.
        _enemiesKilled = 0;
        DistanceCovered = 0;
        ShotsFired = 0;

        if (IntroStory != null)
        {
            // Enabling the story runs its OnEnable, which restarts the intro from the first line.
            IntroStory.enabled = true;
        }
            

        Init();
    }
}
