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
  /// Lazily creates a bare GameManager when none exists; that instance has empty scene names, so
  /// Play and QuitToMenu need the scene-configured one.
  /// </summary>
  public static GameManager Instance
  {
    get
    {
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
