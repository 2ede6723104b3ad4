/*
 * Starts the game. On Awake it reads the Settings text asset into the settings context, copies
 * currency constants out of it, loads definitions, makes the camera, sets up currencies and
 * billing, and then opens the home level. The order matters: anything that reads settings must run
 * after the parse loop. Each frame, Update refills energy and lives. LoadScene switches the
 * current scene, drops the level outside the level scene and swaps the UI handlers.
 */
using UnityEngine;
using BrataRen.Framework.Context;

public enum SceneID
{
    Scene_Loading,
    Scene_WorldMap,
    Scene_InLevel,
}

public enum GameStateID
{
    Loading,
    WorldMap,
    InLevel,
}

//================================================
/// <summary> The start. Unity creates it with the first scene, calls its Awake once and its
/// Update every frame. </summary>
public class Game : MonoBehaviour
{
    public const string k_homeLevelID = "home";

    public static Game Instance;

    /// <summary> Gems can be neither bought nor spent (a child's account). </summary>
    public static bool NoPurchaseModeOn;

    public Level CurrentLevel;
    public SceneID m_currentScene = SceneID.Scene_Loading;

    /// <summary>
    /// True in any level scene, the home level included. InAHomeArea narrows this to the home
    /// level. Both need Instance to be set and throw a NullReferenceException before Awake has run.
    /// </summary>
    public static bool InLevelOrHome { get { return Instance.m_currentScene == SceneID.Scene_InLevel; } }
    public static bool InAHomeArea { get { return InLevelOrHome && Instance.CurrentLevel.IsHomeLevel(); } }
    public static bool InWorld { get { return Instance.m_currentScene == SceneID.Scene_WorldMap; } }
    public static GameStateID GameState
    {
        // The world map is checked first, then the level scene, and anything else counts as
        // Loading. For example, Scene_Loading gives GameStateID.Loading.
        get { return InWorld ? GameStateID.WorldMap : ( InLevelOrHome ? GameStateID.InLevel : GameStateID.Loading ); }
    }

    //================================================
    void Awake()
    {
        Instance = this;

        // Settings file: one "name value" pair a line.
        foreach( string line in Resources.Load<TextAsset>( "Settings" ).text.Split( '\n' ) )
        {
            // Lines without exactly two fields, such as blank lines, are skipped, and a value that
            // is not an integer makes int.Parse throw. For example, "campcells 20" stores 20 under
            // "sttg/campcells".
            string[] setting = line.Split( ' ', System.StringSplitOptions.RemoveEmptyEntries );
            if( setting.Length == 2 )
            {
                Context.GetInstance().SetData( "mdsettingsctx", "sttg/" + setting[0], int.Parse( setting[1] ) );
            }
        }
        // Each of these lookups throws if its setting line was missing from the file, which stops
        // Awake before currencies and billing are set up.
        Currencies.k_energyCostInPremium = GetSetting( "energycostinpremium" );
        Currencies.k_energyEveryNSeconds = GetSetting( "energyeverynseconds" );
        Currencies.k_lifeEveryNSeconds = GetSetting( "lifeeverynseconds" );
        Currencies.k_Booster_Initial_Value_Shovel = GetSetting( "boostershovel" );
        Currencies.k_Booster_Initial_Value_Bomb = GetSetting( "boosterbomb" );
        Currencies.k_Booster_Initial_Value_Swapper = GetSetting( "boosterswapper" );

        MatchObjectDefinition.LoadDefinitions();
        new GameObject( "Main Camera" ).AddComponent<CameraManager>();

        Currencies.Init();
        Currencies.SetNewGameData();
        Billing.Initialize();
        Request_LoadHome();
    }

    /// <summary>
    /// Reads one parsed setting and throws KeyNotFoundException when the name was not in the file.
    /// </summary>
    static int GetSetting( string name )
    {
        return (int)Context.GetInstance().GetData( "mdsettingsctx", "sttg/" + name );
    }

    //================================================
    void Update()
    {
        Currencies.UpdateEnergyFromAppointment();
        Currencies.UpdateLifeFromAppointment();
    }

    //================================================
    public void Request_LoadHome()
    {
        CurrentLevel = new Level( k_homeLevelID );
        LoadScene( SceneID.Scene_InLevel );
    }

    //================================================
    /// <summary> Opens a scene: its UI handler comes up and the other scene's goes. A level is
    /// only current in the level scene. </summary>
    public void LoadScene( SceneID scene )
    {
        m_currentScene = scene;
        // Leaving the level scene clears CurrentLevel, so InAHomeArea is only evaluated while a
        // level exists.
        if( scene != SceneID.Scene_InLevel )
        {
            CurrentLevel = null;
        }

        // Any existing handler of either kind is destroyed first; then the handler for the new
        // scene is fetched and activated. The loading scene activates neither.
        if( Singleton<InLevel_UIEventHandler>.Exists )
        {
            Destroy( Singleton<InLevel_UIEventHandler>.Instance.gameObject );
        }
        if( Singleton<WorldMap_UIEventHandler>.Exists )
        {
            Destroy( Singleton<WorldMap_UIEventHandler>.Instance.gameObject );
        }

        if( scene == SceneID.Scene_InLevel )
        {
            Singleton<InLevel_UIEventHandler>.Instance.gameObject.SetActive( true );
        }
        else if( scene == SceneID.Scene_WorldMap )
        {
            Singleton<WorldMap_UIEventHandler>.Instance.gameObject.SetActive( true );
        }
    }
}
