// Stand-in for NGUI, not NGUI: the widgets whose values the game's scripts set, as plain components.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public string spriteName;
	public Color color = new Color(1, 1, 1, 1);
}

public class UIInput : MonoBehaviour
{
	public string defaultText;
}

/// <summary>Blinks its widget while enabled.</summary>
public class TweenColor : MonoBehaviour { }
