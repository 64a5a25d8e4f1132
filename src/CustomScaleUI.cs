/*
 * Picks the CanvasScaler match at start. Screens taller than 1.4 times their width, such as
 * 1920×1080 portrait at 1.78, get 0.1; others get 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomScaleUI : MonoBehaviour
{
    void Start()
    {
        var canvasScaler = GetComponent<CanvasScaler>();
        if (GetRatio() > 1.4f)
        {
            if (canvasScaler != null)
                canvasScaler.matchWidthOrHeight = 0.1f;
        }
        else if (canvasScaler != null)
            canvasScaler.matchWidthOrHeight = 0;
    }
    public float GetRatio()
    {
        float aspectHeight = Screen.height;
        float aspectWidth = Screen.width;
        return aspectHeight / aspectWidth;
    }
}
