using UnityEngine;
using UnityEngine.SceneManagement;


public class GameManager : MonoBehaviour
{
  public const string ObstaclesLayer = "Obstacles";

  public string GameSceneName;

  public string MenuSceneName;

  private static GameObject   _go;
  private static GameManager _instance;

  /// <summary>
  /// Falls back to the GameManager in the scene; only when none exists is a bare one created,
  /// whose scene names are empty.
  /// </summary>
  public static GameManager Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType<GameManager>();
      }

      if (_instance == null)
      {
        _go       = new GameObject("GameManager");
        _instance = _go.AddComponent<GameManager>();
        return _instance;
      }

      return _instance;
    }
  }

  public void Awake()
  {
    // Fixed portrait window of 320 by 480, windowed.
    Screen.SetResolution(320, 480, false);
  }


  public void Play()
  {
    Debug.Log(string.Format("Loading Scene <{0}>", GameSceneName));
    SceneManager.LoadScene(GameSceneName);
  }

  public void Quit()
  {
    Debug.Log("Quitting game...");
    Application.Quit();
  }

  public void QuitToMenu()
  {
    Debug.Log(string.Format("Quitting to menu <{0}>", MenuSceneName));
    SceneManager.LoadScene(MenuSceneName);
  }
}
