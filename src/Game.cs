/*
 * Keeps one persistent Game object that publishes its serialized helicopter and level settings,
 * the monetization component and the button click sound through static members. It also routes
 * every scene change through the loading screen. The first instance to run Awake claims the static
 * slot and survives scene loads, and any later copy destroys itself. The static load methods go
 * through that instance, so they need its Awake to have run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class Game : MonoBehaviour
{
    private const string LOADING_SCREEN = "LoadingScreen";
    private const string MAIN_MENU = "MainMenu";

    [SerializeField, HideInInspector] private HeliSettings[] m_HeliSettings;
    [SerializeField, HideInInspector] private LevelSettings[] m_LevelSettings;
    [SerializeField] private AudioClip m_ButtonClicked;


    public static ReadOnlyCollection<HeliSettings> HeliSettings;
    public static ReadOnlyCollection<LevelSettings> LevelSettings;

    public static MonetizationManager Monetization { get; private set; }
    public static AudioClip ButtonClicked { get; private set; }
    public static LevelInfo LevelInfo;

    private static Game m_Instance = null;

    private void Awake()
    {
        // A second Game that arrives with a reloaded scene is removed, so the static data and the
        // coroutines stay with the first one.
        if (m_Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        m_Instance = this;

        HeliSettings = new ReadOnlyCollection<HeliSettings>(m_HeliSettings);
        LevelSettings = new ReadOnlyCollection<LevelSettings>(m_LevelSettings);

        Monetization = GetComponent<MonetizationManager>();
        ButtonClicked = m_ButtonClicked;
        // Result None with Index -1 marks that no level has been played yet; the main menu checks
        // Result to pick its opening screen.
        LevelInfo.Result = LevelResult.None;
        LevelInfo.Index = -1;

        Application.targetFrameRate = 30;
        QualitySettings.vSyncCount = 0;

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Linear search by ID; returns null when no entry matches.
    /// </summary>
    public static HeliSettings GetHeliSettings(string guid)
    {
        for (int i = 0; i < HeliSettings.Count; i++)
        {
            var currHeliSettings = HeliSettings[i];
            if (currHeliSettings.ID != guid)
                continue;

            return currHeliSettings;
        }

        return null;
    }

    /// <summary>
    /// Same search as GetHeliSettings, but returns the position, or -1 when no ID matches.
    /// </summary>
    public static int GetHeliIndex(string guid)
    {
        for (int i = 0; i < HeliSettings.Count; i++)
        {
            var currHeliSettings = HeliSettings[i];
            if (currHeliSettings.ID != guid)
                continue;

            return i;
        }

        return -1;
    }

    public static void LoadLevel(string sceneName)
    {
        m_Instance.StartCoroutine(m_Instance.LoadLevel_Corutine(sceneName));
    }

    public static void LoadMainMenu()
    {
        m_Instance.StartCoroutine(m_Instance.LoadLevel_Corutine(MAIN_MENU));
    }

    public static void RestartLevel()
    {
        m_Instance.StartCoroutine(m_Instance.LoadLevel_Corutine(SceneManager.GetActiveScene().name));
    }

    /// <summary>
    /// The loading scene is loaded first and kept for one frame before the target scene loads. The
    /// coroutine survives both loads because this object is not destroyed on load.
    /// </summary>
    private IEnumerator LoadLevel_Corutine(string sceneName)
    {
        SceneManager.LoadScene(LOADING_SCREEN);

        yield return null;

        SceneManager.LoadScene(sceneName);
    }

}
