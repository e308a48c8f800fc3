/*
 * OnEnable copies GameManager.Instance's Player_Money into Balance, Show writes the signed change
 * into Added, and Blink hides Balance for the given seconds through a coroutine; Instance is the
 * most recently awoken one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's money and each change to it.
/// </summary>
public class BalanceAdd : MonoBehaviour
{
    public static BalanceAdd Instance;
    public Text Balance;
    public Text Added;

    void Awake()
    {
        Instance = this;
    }

    public void OnEnable()
    {
        Balance.text = GameManager.Instance.Player_Money.ToString();
    }

    /// <summary>
    /// Zero shows "+0"; a fall of 200 shows "-200".
    /// </summary>
    public void Show(int from, int to)
    {
        // For example, 1000 to 1500 shows "+500".
        Added.text = (to - from).ToString("+0;-0");
    }

    public void Blink(float seconds)
    {
        StartCoroutine(Hide(seconds));
    }

    IEnumerator Hide(float seconds)
    {
        Balance.gameObject.SetActive(false);
        yield return new WaitForSeconds(seconds);
        Balance.gameObject.SetActive(true);
    }
}
