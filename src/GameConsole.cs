using UnityEngine;

public class GameConsole : MonoBehaviour
{
  public KeyCode ToggleKey = KeyCode.Caret;

  private bool _toggle;

  // Use this for initialization
  void Awake()
  {
  }

  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
    if (!Input.GetKeyDown(ToggleKey)) return;
    // Includes inactive children so hidden ones can be switched back on; the console object itself
    // stays active to keep polling the key.
    foreach (var w in GetComponentsInChildren<Transform>(true))
    {
      if (w.gameObject.Equals(gameObject)) continue;
      w.gameObject.SetActive(!_toggle);
    }

    // Flag flips after the loop, so the first press activates children that were set from the
    // initial false state.
    _toggle = !_toggle;
    Debug.Log(_toggle);
  }
}
