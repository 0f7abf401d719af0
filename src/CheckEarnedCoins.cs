/*
 * Polls the Tapjoy manager to turn earned points into in-game coins: Start asks for the point
 * balance, Update waits for that response, then spends the whole balance and, once the spend is
 * confirmed, adds it to the coin total, saves it and shows a message panel. About every five real
 * seconds the balance is requested again, so points earned later are picked up too.
 */
using UnityEngine;

public class CheckEarnedCoins : MonoBehaviour
{
    private TapjoyManager manager;
    private bool requestedGetPoints;
    private bool requestedSpentPoints;
    private float elapsedTime;
    private int userBalance;
    public SpriteText earnedMsg;
    public UIPanelManager panelManager;

    public void Start()
    {
        this.manager = TapjoyManager.GetInstance();
        TapjoyManager.GetInstance().EnableLogging(false);
        TapjoyManager.GetInstance().RequestGetTapPoints();
        this.requestedGetPoints = true;
        TapjoyManager.GetInstance().RequestGetFeaturedApp();
    }

    public void Update()
    {
        // While a positive balance is pending, a spend is requested; if the request cannot be
        // sent, the flag stays false and the next frame tries again.
        if (this.userBalance > 0)
        {
            if (this.requestedSpentPoints)
            {
                if (this.manager.DidResponseReceived(8))
                {
                    this.requestedSpentPoints = false;
                    this.elapsedTime = 0f;
                    MainScript.addToGrana((uint)this.userBalance);
                    Debug.Log("Earned Coins: " + this.userBalance);
                    this.earnedMsg.Text = "CONGRATULATIONS! YOU\nEARNED " + this.userBalance + " COINS!";
                    this.panelManager.BringIn("EARNED COINS");
                    // Zeroing the balance stops the spend path until a later poll brings a new
                    // positive balance.
                    this.userBalance = 0;
                    PlayerPrefs.SetInt("grana", (int)MainScript.getGrana());
                }
                else if (this.manager.DidRequestFailed(8))
                {
                    Debug.Log("An error ocurred in the network connection.\nPlease try again later");
                    // The balance stays positive, so the next frame issues a fresh spend request.
                    this.requestedSpentPoints = false;
                }
            }
            else
            {
                this.requestedSpentPoints = this.manager.RequestSpendTapPoints(this.userBalance);
            }
        }
        if (this.requestedGetPoints)
        {
            if (this.manager.DidResponseReceived(4))
            {
                this.userBalance = this.manager.GetTotalTapPoints();
                this.requestedGetPoints = false;
                this.elapsedTime = 0f;
            }
            else if (this.manager.DidRequestFailed(4))
            {
                // A failed balance request only restarts the wait before the next poll; the
                // request flag stays set.
                this.elapsedTime = 0f;
            }
        }
        this.elapsedTime += Time.deltaTime;
        // Comparing scaled deltaTime against 5 × timeScale gives about five real seconds: at
        // timeScale 0.5 frames add half their real length and the limit drops to 2.5.
        if (this.elapsedTime > (5f * Time.timeScale))
        {
            this.requestedGetPoints = this.manager.RequestGetTapPoints();
            this.elapsedTime = 0f;
            // When request 1 reports failure, the featured-app request is sent again on this poll.
            if (this.manager.DidRequestFailed(1))
            {
                this.manager.RequestGetFeaturedApp();
            }
        }
    }
}
