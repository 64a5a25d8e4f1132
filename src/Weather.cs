/*
 * Shows at most one weather effect, chosen at random from this object's children, if the weather
 * option stored in PlayerPrefs is on. ActiveWeather only reads that option into a flag; Init uses
 * the flag to choose the effect.
 */
using UnityEngine;

public class Weather : MonoBehaviour
{
    private bool active;
    // Use this for initialization
    void Start()
    {
        ActiveWeather();
    }

    public void Init()
    {
        if (active)
        {
            // The range includes childCount, which means no weather: with 3 children each effect
            // and "none" has a 1 in 4 chance.
            int rand = Random.Range(0, transform.childCount + 1);

            if (rand < transform.childCount)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (i == rand)
                        transform.GetChild(i).gameObject.SetActive(true);
                    else
                        transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            else
            {
                DeactiveWeather();
            }
        }
    }

    public void DeactiveWeather()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void ActiveWeather()
    {
        // Changes only the flag, so the visible effects stay the same until Init or
        // DeactiveWeather runs.
        if (PlayerPrefs.GetInt(OptionUI.KEY_WEATHER) == 1)
            active = true;
        else
            active = false;
    }
}
