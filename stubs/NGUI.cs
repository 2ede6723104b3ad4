// Stand-in for NGUI, the UI library: only the widget type that the game's scripts look up.
using UnityEngine;

public class UIWidget : MonoBehaviour { }
