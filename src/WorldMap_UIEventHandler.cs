/*
 * Builds the world map's UI objects in code on Awake: a chalice icon object carrying a UIWidget,
 * plus the two modal components, each on its own new object.
 */
using UnityEngine;

/// <summary> The UI of the world map scene. </summary>
public class WorldMap_UIEventHandler : MonoBehaviour
{
    public GameObject ChaliceObj;
    public Modal_TimedBundle ModalTimedBundle;
    public Modal_BoughtGems BoughtGemsModal;

    void Awake()
    {
        ChaliceObj = new GameObject( "ChaliceIcon" );
        ChaliceObj.AddComponent<UIWidget>();
        // Adding the component runs Modal_TimedBundle.Awake, which looks up baby_dragon_pack_2, so
        // the pack definitions must be loaded before this scene starts.
        ModalTimedBundle = new GameObject( "ModalTimedBundle" ).AddComponent<Modal_TimedBundle>();
        BoughtGemsModal = new GameObject( "BoughtGemsModal" ).AddComponent<Modal_BoughtGems>();
    }
}
