/*
 * Keeps the coin balance in PlayerPrefs under COIN_KEY and drives the on-screen counter. CanBuy
 * deducts and AddCoin credits; both animate the counter from the old to the new value through
 * NumberChange. The stored value changes at once while the display catches up.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SellCoin
{
    public int cost;
    public int coin;

    public SellCoin(int cost, int coin)
    {
        this.cost = cost;
        this.coin = coin;
    }
}

public class CoinTable : MonoBehaviour
{

    public readonly static string COIN_KEY = "Coin";
    public static int SaveMeCost = 5;
    /// <summary>
    /// Each entry pairs a cost with the number of coins it grants.
    /// </summary>
    public static SellCoin[] sellCoin = new SellCoin[3] { new SellCoin(1, 100), new SellCoin(2, 500), new SellCoin(3, 1000) };
    public static int SendMailCoin = 25;
    public static int coinFree = 10;
    public static CoinTable instance;
    bool isShake;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        int coin = PlayerPrefs.GetInt(COIN_KEY);
        UIManager.instance.UpdateCoin(coin);
    }

    /// <summary>
    /// With enough coins, this deducts cost, saves the balance and returns true. Otherwise it
    /// returns false and shakes the object named CoinUImain; isShake blocks a second shake while
    /// one is still running.
    /// </summary>
    public bool CanBuy(int cost)
    {
        int coin = PlayerPrefs.GetInt(COIN_KEY);

        if (coin >= cost)
        {
            CoinChange(coin, coin - cost, 0.5f);
            coin -= cost;
            PlayerPrefs.SetInt(COIN_KEY, coin);
            return true;
        }
        else
        {
            if (!isShake)
            {
                Transform coinControl = GameObject.Find("CoinUImain").transform;

                StartCoroutine(AnimationScript.Shake(coinControl, 0.05f, delegate
                {
                    SoundManager.instance.NotEnoughCoin();
                    isShake = true;
                }, delegate
                {
                    isShake = false;
                }));
            }
        }
        return false;
    }

    /// <summary>
    /// Does the same jitter as AnimationScript.Shake, but without callbacks.
    /// </summary>
    IEnumerator EffectNotEnough(Transform obj, float offset)
    {
        float time = 0.3f;

        Vector3 trs = obj.position;

        while (time > 0f)
        {
            time -= Time.deltaTime;

            yield return null;

            obj.position = trs + new Vector3(Random.RandomRange(-offset, offset), Random.RandomRange(-offset, offset), Random.RandomRange(-offset, offset));
        }

        obj.position = trs;
    }

    /// <summary>
    /// Animates from the saved balance to the saved balance plus cost, then stores the new total.
    /// </summary>
    public void AddCoin(int cost)
    {
        int coin = PlayerPrefs.GetInt(COIN_KEY);
        coin += cost;
        CoinChange(PlayerPrefs.GetInt(COIN_KEY), coin, 0.5f);
        SaveCoin(coin);
    }

    public void SaveCoin(int coin)
    {
        PlayerPrefs.SetInt(COIN_KEY, coin);
    }

    public void Change()
    {
        AddCoin(1000);
    }

    /// <summary>
    /// Each step updates the UI and plays the coin sound; with the 0.5 s used here that is about
    /// five steps.
    /// </summary>
    void CoinChange(int coinStart, int coinEnd, float time)
    {
        StartCoroutine(AnimationScript.NumberChange(coinStart, coinEnd, time, delegate (int data)
        {
            UIManager.instance.UpdateCoin(data);
            SoundManager.instance.PlayEatCoin();
        }));
    }
}
