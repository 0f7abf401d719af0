/*
 * Runs the in-game store. BuyItem starts a purchase through the billing facade on Android, or
 * grants it directly on other platforms, and Update polls the shared BillingFacadeObject status
 * and its purchased and refunded lists while processList is set. Each purchase is mapped from its
 * store ID to an ItemToBuy, applied by ProcessItemBought to MainScript's coins, unlock flags and
 * part arrays, saved to PlayerPrefs and announced on the EARNED COINS panel. Refunds go through
 * ProcessRefund, which reverses the grant and calls TakeItemsBack to reclaim parts when the
 * balance cannot cover a coin pack; Update then saves and reloads the Loading scene.
 */
using System;
using UnityEngine;

public class MenuStore : MonoBehaviour
{
    /// <summary>
    /// Numbering starts at 1, so the 0 that GetItemIDByName returns for an unknown store ID matches
    /// no member and fails both the grant and the refund switches. GetPackName and the range checks
    /// in ProcessItemBought rely on these exact numbers, so a new member must be added to them in
    /// step.
    /// </summary>
    public enum ItemToBuy
    {
        BasicCoinsPack = 1,
        GreatCoinsPack,
        RichCoinsPack,
        MillionaireCoinsPack,
        PresidentialCoinsPack,
        SupremeCoinsPack,
        AdvancedLevelUnlock,
        ProLevelUnlock,
        TrackSet1,
        SpecialCar1,
        SpecialCar2,
        SpecialCar3,
        SpecialCar4,
        TestePack = 100,
        SampleCoinsPack = 101
    }

    /// <summary>
    /// Store IDs passed to BillingFacade.buy and compared against the purchased and refunded lists;
    /// GetPackName maps enum values to them and GetItemIDByName maps them back, so each string must
    /// be identical in both.
    /// </summary>
    private const string BASIC_COINS_PACK = "com.galbelor.htr.basic_coins_pack";
    private const string GREAT_COINS_PACK = "com.galbelor.htr.great_coins_pack";
    private const string RICH_COINS_PACK = "com.galbelor.htr.rich__coins_pack";
    private const string MILLIONAIRE_COINS_PACK = "com.galbelor.htr.millionaire_coins_pack";
    private const string PRESIDENTIAL_COINS_PACK = "com.galbelor.htr.presidential_coins_pack";
    private const string SUPREME_COINS_PACK = "com.galbelor.htr.supreme_coins_pack";
    private const string UNLOCK_ADVANCED_LEVEL = "com.galbelor.htr.unlock_advanced_level";
    private const string UNLOCK_PRO_LEVEL = "com.galbelor.htr.unlock_pro_level";

    private const string EXTRA_TRACK_SET_1 = "com.galbelor.htr.trackset1";

    private const string TESTE_PACK = "com.galbelor.htr.test002";
    private const string SAMPLE_COINS_PACK = "com.galbelor.htr.sample_coinpack";

    private const string SPECIAL_CAR_1 = "com.galbelor.htr.special_car_1";
    private const string SPECIAL_CAR_2 = "com.galbelor.htr.special_car_2";
    private const string SPECIAL_CAR_3 = "com.galbelor.htr.special_car_3";
    private const string SPECIAL_CAR_4 = "com.galbelor.htr.special_car_4";

    /// <summary>
    /// Item being granted: set by BuyItem for a direct purchase, or from the head of the purchased
    /// list in Update, then read by ProcessItemBought.
    /// </summary>
    private ItemToBuy itemToBuy;
    /// <summary>
    /// Set by BuyItem and cleared by Update after it handles the purchase, so the grant runs once
    /// for each BuyItem call.
    /// </summary>
    private bool checkTransaction = false;
    private float time;
    private float timeout;

    /// <summary>
    /// Element 0 is the lock object for the extra track set: it is deactivated when the set is
    /// granted and reactivated on refund; the Length checks let the array be empty.
    /// </summary>
    public GameObject[] locks;

    public UIPanelManager panelManager;
    public SpriteText earnedMessage;


    /// <summary>
    /// Receives every message text written to earnedMessage, through msgTk2dtexto.
    /// </summary>
    public tk2dTextMesh mensagemCompra;
    /// <summary>
    /// Gate for Update: purchases and refunds are handled only while this is true, and Start clears
    /// it.
    /// </summary>
    public bool processList;

    private void confirmarCompra()
    {
        // Shows the FEATURED OFFER panel.
        panelManager.BringIn("FEATURED OFFER");
    }

    /// <summary>
    /// Clears the flags at scene start so that no purchase or error state carries over and nothing
    /// is processed until processList is set.
    /// </summary>
    private void Start()
    {
        checkTransaction = false;
        errorProblemItunes = false;
        timerToShowErrorMessage = 0f;
        processList = false;
    }

    /// <summary>
    /// Set when a transaction ends as CANCELADO or FALHA and cleared after a successful grant.
    /// </summary>
    private bool errorProblemItunes = false;
    private float timerToShowErrorMessage = 0f;
    /// <summary>
    /// Polls the billing state once per frame. Nothing happens while EARNED COINS is the current
    /// panel, so each result is shown before the next is handled. The order is: a pending purchase
    /// first, which returns; otherwise a finished transaction status; then at most one refund per
    /// frame.
    /// </summary>
    private void Update()
    {
        if (processList && panelManager.CurrentPanel.name != "EARNED COINS")
        {
            // Entered after BuyItem set checkTransaction or when the billing layer has queued a
            // purchased ID. A queued ID overrides itemToBuy, so the head of the list wins over the
            // item that BuyItem recorded.
            if (checkTransaction || BillingFacadeObject.purchasedList.Count > 0)
            {
                if (BillingFacadeObject.purchasedList.Count > 0)
                {
                    itemToBuy = GetItemIDByName(BillingFacadeObject.purchasedList[0]);
                }
                // The queued ID is removed and the status returned to IDLE only when the grant
                // succeeds.
                if (ProcessItemBought())
                {
                    errorProblemItunes = false;

                    if (BillingFacadeObject.purchasedList.Count > 0)
                    {
                        BillingFacadeObject.purchasedList.RemoveAt(0);
                    }
                    BillingFacadeObject.status = BillingFacadeObject.Estado.IDLE;
                }
                checkTransaction = false;
                // Shown whatever the outcome, since ProcessItemBought has already written either
                // the success text or the invalid-item text; the return also leaves refunds for a
                // later frame.
                panelManager.BringIn("EARNED COINS");
                return;
            }
            else if (BillingFacadeObject.status == BillingFacadeObject.Estado.SUCESSO ||
                BillingFacadeObject.status == BillingFacadeObject.Estado.CANCELADO ||
                BillingFacadeObject.status == BillingFacadeObject.Estado.FALHA ||
                BillingFacadeObject.purchasedList.Count > 0)
            {

                if (BillingFacadeObject.status == BillingFacadeObject.Estado.SUCESSO ||
                    BillingFacadeObject.purchasedList.Count > 0)
                {
                    // Entries equal to this test ID are dropped without granting anything.
                    if ("com.galbelor.htr.test" == BillingFacadeObject.purchasedList[0])
                    {
                        BillingFacadeObject.purchasedList.RemoveAt(0);
                        return;
                    }
                    itemToBuy = GetItemIDByName(BillingFacadeObject.purchasedList[0]);
                    if (ProcessItemBought())
                    {
                        errorProblemItunes = false;
                        BillingFacadeObject.purchasedList.RemoveAt(0);
                    }
                }
                else
                {
                    // CANCELADO and FALHA both land here and show the same error text; no item is
                    // granted.
                    errorProblemItunes = true;
                    timerToShowErrorMessage = 0f;
                    earnedMessage.Text = "AN ERROR OCCURED WHILE\nPROCESSING YOUR PURCHASE.";
                    msgTk2dtexto(earnedMessage.Text);
                }

                // Resetting to IDLE is what stops this branch from firing again on the next frame,
                // whatever the outcome.
                BillingFacadeObject.status = BillingFacadeObject.Estado.IDLE;
                checkTransaction = false;
                panelManager.BringIn("EARNED COINS");
            }

            // Refunds are taken one per frame from the head of the list; entries matching the test
            // ID are discarded.
            if (BillingFacadeObject.refundedList.Count > 0)
            {
                if ("com.galbelor.htr.test" == BillingFacadeObject.refundedList[0])
                {
                    BillingFacadeObject.refundedList.RemoveAt(0);
                    return;
                }

                Debug.Log("refund count: " + BillingFacadeObject.refundedList.Count);

                ItemToBuy refundItemId = MenuStore.GetItemIDByName(BillingFacadeObject.refundedList[0]);

                // On success the whole save state is written and the Loading scene loaded, so
                // every screen rebuilds from the reduced inventory and balance. Coin and part
                // changes made by ProcessRefund and TakeItemsBack exist only in memory until these
                // calls.
                if (ProcessRefund(refundItemId))
                {
                    BillingFacadeObject.refundedList.RemoveAt(0);

                    PlayerPrefsX.SetIntArray("Equipamentos", MainScript.Equipamentos);
                    PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                    PlayerPrefsX.SetBoolArray("Chassi", MainScript.Chassi);
                    PlayerPrefsX.SetBoolArray("Roda", MainScript.Roda);
                    PlayerPrefsX.SetBoolArray("Motor", MainScript.Motor);
                    PlayerPrefs.SetInt("grana", (int)MainScript.getGrana());
                    Application.LoadLevel("Loading");
                }
                else
                {
                    // A refund that cannot be mapped stays at the head of the list and is tried
                    // again on later frames.
                    Debug.Log("failed refund " + BillingFacadeObject.refundedList[0]);
                }

            }
        }
    }

    /// <summary>
    /// Mirrors a message onto the tk2d text mesh; Commit applies the new text to the mesh.
    /// </summary>
    private void msgTk2dtexto(string texto)
    {
        mensagemCompra.text = texto;
        mensagemCompra.Commit();
    }

    /// <summary>
    /// Applies itemToBuy to the player's state and writes the matching message. Any value not in
    /// the switch, such as the 0 for an unknown ID, returns false with the invalid-item text. Coin
    /// packs only set grana here and are credited after the switch; every other item is applied and
    /// saved inside its own case.
    /// </summary>
    private bool ProcessItemBought()
    {
        uint grana = 0;
        bool validItem = false;
        switch (itemToBuy)
        {
            case ItemToBuy.BasicCoinsPack:
                grana = 30000;
                validItem = true;
                break;
            case ItemToBuy.GreatCoinsPack:
                grana = 70000;
                validItem = true;
                break;

            case ItemToBuy.RichCoinsPack:
                grana = 160000;
                validItem = true;
                break;
            case ItemToBuy.MillionaireCoinsPack:
                grana = 350000;
                validItem = true;
                break;
            case ItemToBuy.PresidentialCoinsPack:
                grana = 1000000;
                validItem = true;
                break;
            case ItemToBuy.SupremeCoinsPack:
                grana = 2000000;
                validItem = true;
                break;
            case ItemToBuy.SampleCoinsPack:
                grana = 500000;
                validItem = true;
                break;

            // Unlocks are written both to PlayerPrefs and to MainScript's runtime flag, so they
            // take effect at once and persist.
            case ItemToBuy.AdvancedLevelUnlock:
                PlayerPrefs.SetInt("UnlockAdvancedLevel", 1);
                MainScript.UnlockedAdvancedLevel = 1;
                validItem = true;
                break;
            case ItemToBuy.ProLevelUnlock:
                PlayerPrefs.SetInt("UnlockProLevel", 1);
                MainScript.UnlockedProLevel = 1;
                validItem = true;
                break;
            case ItemToBuy.TrackSet1:
                PlayerPrefs.SetInt("editorExtraSet1", 1);
                // The track set is saved, its lock object hidden and the editor flag set, so the
                // set is usable without reloading.
                if (locks.Length >= 1)
                    locks[0].SetActiveRecursively(false);
                TrackEditor.extraSetUnlocked[0] = true;
                validItem = true;
                break;
            // TestePack grants the same extra track set as TrackSet1.
            case ItemToBuy.TestePack:
                PlayerPrefs.SetInt("editorExtraSet1", 1);
                if (locks.Length >= 1)
                    locks[0].SetActiveRecursively(false);
                TrackEditor.extraSetUnlocked[0] = true;
                validItem = true;
                break;
            case ItemToBuy.SpecialCar1:
                // Special cars are Carenagem entries 16 to 19; the array is saved as soon as the
                // entry is set.
                MainScript.Carenagem[16] = true;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
            case ItemToBuy.SpecialCar2:
                MainScript.Carenagem[17] = true;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
            case ItemToBuy.SpecialCar3:
                MainScript.Carenagem[18] = true;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
            case ItemToBuy.SpecialCar4:
                MainScript.Carenagem[19] = true;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
        }

        if (validItem)
        {
            // Only coin packs have a nonzero grana. For example, SupremeCoinsPack adds 2000000 and
            // stores the new total, cast to int, under the grana key.
            if (grana > 0)
            {
                MainScript.addToGrana(grana);
                PlayerPrefs.SetInt("grana", (int)MainScript.getGrana());
                earnedMessage.Text = "CONGRATULATIONS! YOU\nEARNED " + grana + " COINS!";
                msgTk2dtexto(earnedMessage.Text);
            }
            else if (itemToBuy == ItemToBuy.AdvancedLevelUnlock)
            {
                earnedMessage.Text = "CONGRATULATIONS! THE\nADVANCED LEVELS\nARE UNLOCKED!";
                msgTk2dtexto(earnedMessage.Text);
            }
            else if (itemToBuy == ItemToBuy.ProLevelUnlock)
            {
                earnedMessage.Text = "CONGRATULATIONS! THE\nPRO LEVELS\nARE UNLOCKED!";
                msgTk2dtexto(earnedMessage.Text);
            }
            else if (itemToBuy >= ItemToBuy.TrackSet1 && itemToBuy < ItemToBuy.SpecialCar1)
            {
                // Only TrackSet1 (9) lies in the range from 9 up to SpecialCar1 (10), so trackSet
                // is 1 + 0 = 1.
                int trackSet = 1 + (itemToBuy - ItemToBuy.TrackSet1);
                earnedMessage.Text = "CONGRATULATIONS! THE\nTRACK PIECE SET " + trackSet + "\nIS AVAILABLE IN EDITOR!";
                msgTk2dtexto(earnedMessage.Text);
            }
            else if (itemToBuy >= ItemToBuy.SpecialCar1 && itemToBuy <= ItemToBuy.SpecialCar4)
            {
                string car = string.Empty;
                // The offset from SpecialCar1 picks the label: SpecialCar3 gives 12 - 10 = 2,
                // which is SPECIAL CAR 3.
                switch ((int)itemToBuy - (int)ItemToBuy.SpecialCar1)
                {
                    case 0:
                        car = "SPECIAL CAR 1";
                        break;

                    case 1:
                        car = "SPECIAL CAR 2";
                        break;

                    case 2:
                        car = "SPECIAL CAR 3";
                        break;

                    case 3:
                        car = "SPECIAL CAR 4";
                        break;
                }
                earnedMessage.Text = "CONGRATULATIONS! THE\n" + car + "\nIS AVAILABLE IN GARAGE!";
                msgTk2dtexto(earnedMessage.Text);
            }
            // Reported for every valid item, using the store ID from GetPackName.
            SendStatistics.send(GetPackName((int)itemToBuy));
        }
        else
        {
            earnedMessage.Text = "AN ERROR OCCURED WHILE\nPROCESSING YOUR PURCHASE.\nINVALID ITEM.";
            msgTk2dtexto(earnedMessage.Text);
        }
        return validItem;
    }

    /// <summary>
    /// Reverses what ProcessItemBought granted for the refunded item and reports it. Anything
    /// outside the switch returns false, so Update keeps the entry queued. Unlock keys are deleted
    /// rather than set to 0, and special-car entries are cleared and saved at once.
    /// </summary>
    private bool ProcessRefund(ItemToBuy refundedItem)
    {
        bool validItem = false;
        uint grana = 0;
        switch (refundedItem)
        {
            case ItemToBuy.BasicCoinsPack:
                grana = 30000;
                validItem = true;
                break;
            case ItemToBuy.GreatCoinsPack:
                grana = 70000;
                validItem = true;
                break;
            case ItemToBuy.RichCoinsPack:
                grana = 160000;
                validItem = true;
                break;
            case ItemToBuy.MillionaireCoinsPack:
                grana = 350000;
                validItem = true;
                break;
            case ItemToBuy.PresidentialCoinsPack:
                grana = 1000000;
                validItem = true;
                break;
            case ItemToBuy.SupremeCoinsPack:
                grana = 2000000;
                validItem = true;
                break;
            case ItemToBuy.SampleCoinsPack:
                grana = 500000;
                validItem = true;
                break;

            case ItemToBuy.AdvancedLevelUnlock:
                PlayerPrefs.DeleteKey("UnlockAdvancedLevel");
                MainScript.UnlockedAdvancedLevel = 0;
                validItem = true;
                break;
            case ItemToBuy.ProLevelUnlock:
                PlayerPrefs.DeleteKey("UnlockProLevel");
                MainScript.UnlockedProLevel = 0;
                validItem = true;
                break;
            case ItemToBuy.TrackSet1:
                PlayerPrefs.DeleteKey("editorExtraSet1");
                if (locks.Length >= 1)
                    locks[0].SetActiveRecursively(true);
                TrackEditor.extraSetUnlocked[0] = false;
                validItem = true;
                break;
            case ItemToBuy.TestePack:
                PlayerPrefs.DeleteKey("editorExtraSet1");
                if (locks.Length >= 1)
                    locks[0].SetActiveRecursively(true);
                TrackEditor.extraSetUnlocked[0] = false;
                validItem = true;
                break;
            case ItemToBuy.SpecialCar1:
                MainScript.Carenagem[16] = false;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
            case ItemToBuy.SpecialCar2:
                MainScript.Carenagem[17] = false;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
            case ItemToBuy.SpecialCar3:
                MainScript.Carenagem[18] = false;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
            case ItemToBuy.SpecialCar4:
                MainScript.Carenagem[19] = false;
                PlayerPrefsX.SetBoolArray("Carenagem", MainScript.Carenagem);
                validItem = true;
                break;
        }

        if (validItem)
        {
            if (grana > 0)
            {
                // The balance must strictly exceed the pack; an equal or smaller balance goes to
                // TakeItemsBack. For example, a 30000 basic pack refunded with exactly 30000 coins
                // takes parts first and then coins.
                if (MainScript.getGrana() > grana)
                {
                    MainScript.subFromGrana(grana);
                }
                else
                {
                    TakeItemsBack(grana);
                }
            }

            // Refund statistics use the store ID with a Refunded_ prefix.
            SendStatistics.send("Refunded_" + GetPackName((int)refundedItem));
            Debug.Log("Refunded: " + GetPackName((int)refundedItem));
        }

        return validItem;
    }

    /// <summary>
    /// Starts a purchase of packID and returns whether it started. On Android the facade is asked
    /// to buy the store ID and the shared status is set to PROCESSANDO; if the request is refused
    /// it returns false and leaves itemToBuy and checkTransaction unchanged. On other platforms
    /// billing is skipped and checkTransaction makes the next Update grant the item directly.
    /// </summary>
    public bool BuyItem(int packID)
    {
        string packName = string.Empty;

        packName = GetPackName(packID);

        if (Application.platform == RuntimePlatform.Android)
        {
            SendStatistics.send("TryBuy_" + packName);

            BillingFacadeObject.status = BillingFacadeObject.Estado.PROCESSANDO;

            time = 0f;
            timeout = 15f;

            if (!BillingFacade.getInstance().buy(packName))
            {
                return false;
            }
        }

        // packID is cast without a check; an ID outside the enum reaches ProcessItemBought and
        // fails as an invalid item.
        itemToBuy = (ItemToBuy)packID;
        checkTransaction = true;

        return true;
    }

    /// <summary>
    /// Maps an ItemToBuy number to its store ID; the cases mirror the enum values, and any other
    /// number gives null.
    /// </summary>
    public string GetPackName(int packID)
    {
        string packName = string.Empty;

        switch (packID)
        {
            case 1:
                packName = BASIC_COINS_PACK;
                break;
            case 2:
                packName = GREAT_COINS_PACK;
                break;
            case 3:
                packName = RICH_COINS_PACK;
                break;
            case 4:
                packName = MILLIONAIRE_COINS_PACK;
                break;
            case 5:
                packName = PRESIDENTIAL_COINS_PACK;
                break;
            case 6:
                packName = SUPREME_COINS_PACK;
                break;
            case 7:
                packName = UNLOCK_ADVANCED_LEVEL;
                break;
            case 8:
                packName = UNLOCK_PRO_LEVEL;
                break;
            case 9:
                packName = EXTRA_TRACK_SET_1;
                break;
            case 10:
                packName = SPECIAL_CAR_1;
                break;
            case 11:
                packName = SPECIAL_CAR_2;
                break;
            case 12:
                packName = SPECIAL_CAR_3;
                break;
            case 13:
                packName = SPECIAL_CAR_4;
                break;
            case 100:
                packName = TESTE_PACK;
                break;
            case 101:
                packName = SAMPLE_COINS_PACK;
                break;
            default:
                return null;
        }

        return packName;
    }

    /// <summary>
    /// Reclaims value worth amountSum when the coins cannot cover a refund. It removes owned
    /// Carenagem entries and Roda, Motor and Chassi parts greedily from most to least valuable,
    /// subtracting each item's price, then takes any remainder from the coins and unequips whatever
    /// was removed. Nothing is saved here; Update saves after ProcessRefund succeeds.
    /// </summary>
    private void TakeItemsBack(uint amountSum)
    {
        // Price of each Carenagem entry, indexed 0 to 15. Entries 0 to 2 are worth nothing and are
        // never taken, and the special-car entries 16 to 19 are not in the table.
        uint[] itemsVal = new uint[] {
            0,
            0,
            0,
            40000,
            60000,
            70000,
            90000,
            200000,
            300000,
            500000,
            500000,
            500000,
            500000,
            500000,
            500000,
            500000
        };

        // Price of a Roda, Motor or Chassi part at levels 1 to 5, shared by all three arrays.
        uint[] mechPartsVal = new uint[] {
            0,      //level 0 value = 0
            3000,   //level 1 value = 3,000
            10000,   //level 2 value = 10,000
            25000,  //level 3 value = 25,000
            50000,  //level 4 value = 50,000
            55000,  //level 5 value = 55,000
        };

        // Each removal subtracts exactly the threshold tested before it, so amountSum never drops
        // below zero. The loop ends below 3000, the cheapest price, or through the break when no
        // level-1 part is left.
        while (amountSum >= 3000)
        {
            // Carenagem 15 down to 9 all cost 500000, so the highest owned index goes first.
            if (amountSum >= 500000)
            {
                if (MainScript.Carenagem[15])
                {
                    MainScript.Carenagem[15] = false;
                    amountSum -= itemsVal[15];
                    Debug.Log("take back carenagem" + 15);
                    continue;
                }
                else if (MainScript.Carenagem[14])
                {
                    MainScript.Carenagem[14] = false;
                    amountSum -= itemsVal[14];
                    Debug.Log("take back carenagem" + 14);
                    continue;
                }
                else if (MainScript.Carenagem[13])
                {
                    MainScript.Carenagem[13] = false;
                    amountSum -= itemsVal[13];
                    Debug.Log("take back carenagem" + 13);
                    continue;
                }
                else if (MainScript.Carenagem[12])
                {
                    MainScript.Carenagem[12] = false;
                    amountSum -= itemsVal[12];
                    Debug.Log("take back carenagem" + 12);
                    continue;
                }
                else if (MainScript.Carenagem[11])
                {
                    MainScript.Carenagem[11] = false;
                    amountSum -= itemsVal[11];
                    Debug.Log("take back carenagem" + 11);
                    continue;
                }
                else if (MainScript.Carenagem[10])
                {
                    MainScript.Carenagem[10] = false;
                    amountSum -= itemsVal[10];
                    Debug.Log("take back carenagem" + 10);
                    continue;
                }
                else if (MainScript.Carenagem[9])
                {
                    MainScript.Carenagem[9] = false;
                    amountSum -= itemsVal[9];
                    Debug.Log("take back carenagem" + 9);
                    continue;
                }
            }

            // Next come single Carenagem entries 8 down to 4, in falling price, each taken only
            // while the remainder still covers its full price.
            if (amountSum >= 300000 && MainScript.Carenagem[8])
            {
                MainScript.Carenagem[8] = false;
                amountSum -= itemsVal[8];
                Debug.Log("take back carenagem" + 8);
                continue;
            }
            if (amountSum >= 200000 && MainScript.Carenagem[7])
            {
                MainScript.Carenagem[7] = false;
                amountSum -= itemsVal[7];
                Debug.Log("take back carenagem" + 7);
                continue;
            }
            if (amountSum >= 90000 && MainScript.Carenagem[6])
            {
                MainScript.Carenagem[6] = false;
                amountSum -= itemsVal[6];
                Debug.Log("take back carenagem" + 6);
                continue;
            }
            if (amountSum >= 70000 && MainScript.Carenagem[5])
            {
                MainScript.Carenagem[5] = false;
                amountSum -= itemsVal[5];
                Debug.Log("take back carenagem" + 5);
                continue;
            }
            if (amountSum >= 60000 && MainScript.Carenagem[4])
            {
                MainScript.Carenagem[4] = false;
                amountSum -= itemsVal[4];
                Debug.Log("take back carenagem" + 4);
                continue;
            }

            // Within a level, Roda goes before Motor and Motor before Chassi. Example: with
            // amountSum 70000, no Carenagem 4 to 8 and Roda[5] owned, Roda[5] is taken to leave
            // 15000, a level-2 part leaves 5000, a level-1 part leaves 2000, and the loop ends.
            if (amountSum >= 55000)
            {
                if (MainScript.Roda[5])
                {
                    MainScript.Roda[5] = false;
                    amountSum -= mechPartsVal[5];
                    Debug.Log("take back roda" + 5);
                    continue;
                }
                else if (MainScript.Motor[5])
                {
                    MainScript.Motor[5] = false;
                    amountSum -= mechPartsVal[5];
                    Debug.Log("take back motor" + 5);
                    continue;
                }
                else if (MainScript.Chassi[5])
                {
                    MainScript.Chassi[5] = false;
                    amountSum -= mechPartsVal[5];
                    Debug.Log("take back chassi" + 5);
                    continue;
                }
            }

            if (amountSum >= 50000)
            {
                if (MainScript.Roda[4])
                {
                    MainScript.Roda[4] = false;
                    amountSum -= mechPartsVal[4];
                    Debug.Log("take back roda" + 4);
                    continue;
                }
                else if (MainScript.Motor[4])
                {
                    MainScript.Motor[4] = false;
                    amountSum -= mechPartsVal[4];
                    Debug.Log("take back motor" + 4);
                    continue;
                }
                else if (MainScript.Chassi[4])
                {
                    MainScript.Chassi[4] = false;
                    amountSum -= mechPartsVal[4];
                    Debug.Log("take back chassi" + 4);
                    continue;
                }
            }

            // Carenagem 3, at 40000, falls between level-4 and level-3 parts in price order.
            if (amountSum >= 40000 && MainScript.Carenagem[3])
            {
                MainScript.Carenagem[3] = false;
                amountSum -= itemsVal[3];
                Debug.Log("take back carenagem" + 3);
                continue;
            }

            if (amountSum >= 25000)
            {
                if (MainScript.Roda[3])
                {
                    MainScript.Roda[3] = false;
                    amountSum -= mechPartsVal[3];
                    Debug.Log("take back roda" + 3);
                    continue;
                }
                else if (MainScript.Motor[3])
                {
                    MainScript.Motor[3] = false;
                    amountSum -= mechPartsVal[3];
                    Debug.Log("take back motor" + 3);
                    continue;
                }
                else if (MainScript.Chassi[3])
                {
                    MainScript.Chassi[3] = false;
                    amountSum -= mechPartsVal[3];
                    Debug.Log("take back chassi" + 3);
                    continue;
                }
            }

            if (amountSum >= 10000)
            {
                if (MainScript.Roda[2])
                {
                    MainScript.Roda[2] = false;
                    amountSum -= mechPartsVal[2];
                    Debug.Log("take back roda" + 2);
                    continue;
                }
                else if (MainScript.Motor[2])
                {
                    MainScript.Motor[2] = false;
                    amountSum -= mechPartsVal[2];
                    Debug.Log("take back motor" + 2);
                    continue;
                }
                else if (MainScript.Chassi[2])
                {
                    MainScript.Chassi[2] = false;
                    amountSum -= mechPartsVal[2];
                    Debug.Log("take back chassi" + 2);
                    continue;
                }
            }

            // This block has no continue, but the loop condition checks the remainder again
            // anyway.
            if (amountSum >= 3000)
            {
                if (MainScript.Roda[1])
                {
                    MainScript.Roda[1] = false;
                    amountSum -= mechPartsVal[1];
                    Debug.Log("take back roda" + 1);
                }
                else if (MainScript.Motor[1])
                {
                    MainScript.Motor[1] = false;
                    amountSum -= mechPartsVal[1];
                    Debug.Log("take back motor" + 1);
                }
                else if (MainScript.Chassi[1])
                {
                    MainScript.Chassi[1] = false;
                    amountSum -= mechPartsVal[1];
                    Debug.Log("take back chassi" + 1);
                }
                else
                {
                    break;
                }
            }
        }

        // Any remainder comes out of the coin balance, capped so that at most the whole balance is
        // removed.
        if (amountSum > MainScript.getGrana())
        {
            MainScript.subFromGrana(MainScript.getGrana());
            Debug.Log("take back all coins");
        }
        else
        {
            MainScript.subFromGrana(amountSum);
            Debug.Log("take back coins" + amountSum);
        }

        // Equipamentos holds the index of the equipped item for each Partes slot; if that item was
        // just taken back, the slot is set to index 0.
        if (!MainScript.Carenagem[MainScript.Equipamentos[(int)MainScript.Partes.Carenagem]])
        {
            MainScript.Equipamentos[(int)MainScript.Partes.Carenagem] = 0;
        }
        if (!MainScript.Motor[MainScript.Equipamentos[(int)MainScript.Partes.Motor]])
        {
            MainScript.Equipamentos[(int)MainScript.Partes.Motor] = 0;
        }
        if (!MainScript.Roda[MainScript.Equipamentos[(int)MainScript.Partes.Roda]])
        {
            MainScript.Equipamentos[(int)MainScript.Partes.Roda] = 0;
        }
        if (!MainScript.Chassi[MainScript.Equipamentos[(int)MainScript.Partes.Chassi]])
        {
            MainScript.Equipamentos[(int)MainScript.Partes.Chassi] = 0;
        }
    }

    /// <summary>
    /// Inverse of GetPackName. An unrecognised ID returns 0, which is not an ItemToBuy member, so
    /// ProcessItemBought and ProcessRefund both reject it.
    /// </summary>
    public static ItemToBuy GetItemIDByName(string packName)
    {
        switch (packName)
        {
            case BASIC_COINS_PACK:
                return ItemToBuy.BasicCoinsPack;
            case GREAT_COINS_PACK:
                return ItemToBuy.GreatCoinsPack;
            case RICH_COINS_PACK:
                return ItemToBuy.RichCoinsPack;
            case MILLIONAIRE_COINS_PACK:
                return ItemToBuy.MillionaireCoinsPack;
            case PRESIDENTIAL_COINS_PACK:
                return ItemToBuy.PresidentialCoinsPack;
            case SUPREME_COINS_PACK:
                return ItemToBuy.SupremeCoinsPack;
            case UNLOCK_ADVANCED_LEVEL:
                return ItemToBuy.AdvancedLevelUnlock;
            case UNLOCK_PRO_LEVEL:
                return ItemToBuy.ProLevelUnlock;
            case EXTRA_TRACK_SET_1:
                return ItemToBuy.TrackSet1;
            case SPECIAL_CAR_1:
                return ItemToBuy.SpecialCar1;
            case SPECIAL_CAR_2:
                return ItemToBuy.SpecialCar2;
            case SPECIAL_CAR_3:
                return ItemToBuy.SpecialCar3;
            case SPECIAL_CAR_4:
                return ItemToBuy.SpecialCar4;
            case TESTE_PACK:
                return ItemToBuy.TestePack;
            case SAMPLE_COINS_PACK:
                return ItemToBuy.SampleCoinsPack;
            default:
                return 0;
        }
    }
}
