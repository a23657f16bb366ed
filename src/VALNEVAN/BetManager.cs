/*
 * Keeps the player's bets for the current round and the chip value that each click adds. Button
 * presses build up in playerBets, with one BetData per BetAmount button. CheckPlayerPlacedBets
 * turns those entries into one draw per covered number, sends them through ApiHandler.CreateBet,
 * and keeps a copy in playerRebetsBets. Rebet later replays that copy as a batch after checking
 * coins. The clear methods reset buttons, chip stacks and highlights, with or without refunding
 * stakes. Bets are also written to PlayerPrefs as JSON together with their round id, and
 * GetLocalBetsData discards that store unless the saved round id matches the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VALNEVAN
{
    public class BetManager : MonoBehaviour
    {
        /// <summary>
        /// Chip value that each bet click adds. It starts at 5 in Awake and is shown abbreviated
        /// through FormatAmount.
        /// </summary>
        public float currentBetAmount;
        /// <summary>
        /// Live bets of this round, keyed by button reference when built through UpdateBetAmount or
        /// SetBetAmountExact; each amount is the stake recorded for that button.
        /// </summary>
        public List<BetData> playerBets = new List<BetData>();
        /// <summary>
        /// Snapshot of playerBets, filled by AddPlayerPrevBet or CheckPlayerPlacedBets just before
        /// StoreRebet copies it; CheckPlayerPlacedBets empties it again afterwards.
        /// </summary>
        public List<BetData> playerPlacedBets = new List<BetData>();

        /// <summary>
        /// Bets that Rebet replays; only StoreRebet rebuilds this list, and it clears the list
        /// first.
        /// </summary>
        public List<BetData> playerRebetsBets = new List<BetData>();

        public static BetManager Instance { get; private set; }

        /// <summary>
        /// A second BetManager destroys its GameObject and returns before it can reset
        /// currentBetAmount or overwrite the shared bet text, so the first instance's state stays
        /// in place.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            currentBetAmount = 5f;
            SetCurrentBetAmountUI();
            // The default chip starts at the same 1.2 scale that SetBetGlow gives a selected chip,
            // so picking another chip first tweens this one back to 1.
            lastSelectedGlow = DefaultLastSelectedGlow;
            if (DefaultLastSelectedGlow != null)
            {
                DefaultLastSelectedGlow.transform.localScale = Vector3.one * 1.2f;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
        }


        /// <summary>
        /// Used by the chip buttons; unlike the plus and minus buttons it plays the coin sound and
        /// applies no bounds to the value.
        /// </summary>
        public void SetCurrentBet(float value)
        {
            SoundManager.Instance.PlayCoinSelectSound();
            currentBetAmount = value;
            print("OG ..... Current Bet Value : " + currentBetAmount.ToString());
            SetCurrentBetAmountUI();
        }

        /// <summary>
        /// Raises the chip value by one with no upper limit and no sound.
        /// </summary>
        public void OnPlusCurrentBetButtonClicked()
        {
            currentBetAmount += 1;
            print("Current Bet Value : " + currentBetAmount.ToString());
            SetCurrentBetAmountUI();
        }

        /// <summary>
        /// Steps down only while the value is above 1, so from 3 two presses give 2 and then 1, and
        /// any further press changes nothing.
        /// </summary>
        public void OnMinusCurrentBetButtonClicked()
        {
            if (currentBetAmount > 1)
            {
                currentBetAmount -= 1;
                print("Current Bet Value : " + currentBetAmount.ToString());
                SetCurrentBetAmountUI();
            }
        }

        /// <summary>
        /// Does nothing when no UIManager exists yet, as can happen in Awake, and leaves the text
        /// to be set by a later call.
        /// </summary>
        public void SetCurrentBetAmountUI()
        {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.m_CurrentBetAmount.text = FormatAmount(currentBetAmount);
            }
        }

        /// <summary>
        /// Divides by 10,000,000, 100,000 or 1,000 and keeps at most one decimal: 25,000,000 gives
        /// "2.5Cr", 1,500,000 gives "15L", 1,234 gives "1.2K", and 999.6 falls to the plain branch
        /// and rounds to "1000".
        /// </summary>
        private string FormatAmount(float amount)
        {
            if (amount >= 10000000) // ≥ 1 Crore
                return (amount / 10000000f).ToString("0.#") + "Cr";
            else if (amount >= 100000) // ≥ 1 Lakh
                return (amount / 100000f).ToString("0.#") + "L";
            else if (amount >= 1000) // ≥ 1 Thousand
                return (amount / 1000f).ToString("0.#") + "K";
            else
                return amount.ToString("0"); // plain number
        }

        /// <summary>
        /// Adds to the stake of the entry that holds this exact button, or creates an entry with
        /// its own copy of the button's BetValues. Two clicks of 5 on one button leave a single
        /// entry of 10. The values are copied only when the entry is created, so later changes to
        /// the button's list don't reach it.
        /// </summary>
        public void UpdateBetAmount(BetAmount bet, float betAmount)
        {
            var existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount += betAmount;
            }
            else
            {
                var newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount,
                    betValues = new List<float>(bet.BetValues) // COPY the bet values FROM the BetAmount itself
                };
                playerBets.Add(newBet);
            }
        }

        /// <summary>
        /// Chip that is currently enlarged; SetBetGlow shrinks it when a different chip is picked.
        /// </summary>
        private GameObject lastSelectedGlow;
        /// <summary>
        /// Chip assigned in the inspector that counts as selected at start.
        /// </summary>
        public GameObject DefaultLastSelectedGlow;

        /// <summary>
        /// Both tweens last 0.15 seconds. Picking the same object again only re-tweens it to 1.2,
        /// because the inequality check keeps it from being shrunk.
        /// </summary>
        public void SetBetGlow(GameObject selectedObject)
        {
            // Reset the previous selected object's scale
            if (lastSelectedGlow != null && lastSelectedGlow != selectedObject)
                lastSelectedGlow.transform.DOScale(Vector3.one, 0.15f);

            // Scale up the newly selected object
            selectedObject.transform.DOScale(Vector3.one * 1.2f, 0.15f);

            // Store the currently selected object for the next interaction
            lastSelectedGlow = selectedObject;
        }

        /// <summary>
        /// Button that CancelSpecificBet acts on. It is set through SetLastSelectedBet and nulled
        /// after each cancel, so a second cancel does nothing.
        /// </summary>
        private BetAmount lastSelectedBet;

        /// <summary>
        /// Each bet is taken off as its right click takes it off (a special with its shares), from a
        /// copy of the list, since each removal drops its own entries.
        /// </summary>
        public void ClearAllBetAndReturnCoins()
        {
            foreach (BetData betData in playerBets.ToArray())
            {
                betData.bet.ClearBetAmount(); // returns amount & updates UI
            }

            playerBets.Clear(); // clear all stored bets
            UIManager.Instance.SetTotalBetPlacedValue(); // refresh total bet UI
        }
        /// <summary>
        /// Removes all bets without refunding any coins. Each button's chip stack is destroyed, its
        /// stake and special share are set to zero, and its markers are hidden. Special buttons
        /// also have their targets zeroed through ClearBetVisuals. The indexed loop only reads the
        /// list; the list is emptied after the loop, and the total text is refreshed after that.
        /// </summary>
        public void ClearPlayerBetsAndNoReturnCoins()
        {
            for (int i = 0; i < playerBets.Count; i++)
            {
                BetAmount bet = playerBets[i].bet;

                if (bet == null)
                    continue;

                // Remove stacked chips
                if (bet.currentChips != null)
                {
                    Destroy(bet.currentChips.gameObject);
                    bet.currentChips = null;
                }

                // Reset values
                bet.betAmount = 0;
                bet.specialBetShare = 0;

                // Hide UI states
                ClearBetVisuals(bet);
            }

            playerBets.Clear();
            UIManager.Instance.SetTotalBetPlacedValue();
        }
        /// <summary>
        /// Hides the glow, info panel, tick and special highlight of one button. For a special
        /// button it also zeroes the stake and share of each non-null target and hides that
        /// target's markers.
        /// </summary>
        private static void ClearBetVisuals(BetAmount bet)
        {
            if (bet == null)
                return;

            if (bet.m_GreenGlow != null)
                bet.m_GreenGlow.SetActive(false);

            if (bet.m_BetInfo != null)
                bet.m_BetInfo.SetActive(false);

            if (bet.m_Tick != null)
                bet.m_Tick.SetActive(false);

            if (bet.specialBetHighlightObjects != null)
                bet.specialBetHighlightObjects.SetActive(false);

            // Reset special bet targets if any
            if (bet.isSpecialBet && bet.specialBetTargets != null)
            {
                foreach (var targetBet in bet.specialBetTargets)
                {
                    if (targetBet == null)
                        continue;

                    targetBet.betAmount = 0;
                    targetBet.specialBetShare = 0;

                    if (targetBet.m_GreenGlow != null)
                        targetBet.m_GreenGlow.SetActive(false);

                    if (targetBet.m_BetInfo != null)
                        targetBet.m_BetInfo.SetActive(false);

                    if (targetBet.m_Tick != null)
                        targetBet.m_Tick.SetActive(false);

                    if (targetBet.specialBetHighlightObjects != null)
                        targetBet.specialBetHighlightObjects.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Replays the stored bets as one batch. The amounts are summed first and the whole rebet
        /// stops if coins fall short, so either every bet is placed or none is. For example, stored
        /// bets of 10 and 15 need 25; with 20 coins nothing changes and the not-enough-coins notice
        /// is shown.
        /// </summary>
        public void Rebet()
        {
            if (playerRebetsBets.Count == 0)
            {
                Debug.LogWarning("No previous bets found for rebetting!");
                return;
            }

            float totalRequired = 0f;

            // Calculate total required for the rebet
            foreach (var betData in playerRebetsBets)
            {
                totalRequired += betData.amount;
            }

            if (PlayerData.Instance.GetTotalCoins() < totalRequired)
            {
                Debug.Log("Not enough coins to rebet!");
                UIManager.Instance.ShowNotEnoughCoins();
                return;
            }

            // Each stored bet is appended as a new playerBets entry without merging into an
            // existing one. Its coins are subtracted, the button's betAmount is raised, and its
            // chips are restacked.
            foreach (var betData in playerRebetsBets)
            {
                var newBet = new BetData
                {
                    bet = betData.bet,
                    amount = betData.amount,
                    betValues = new List<float>(betData.betValues)
                };

                playerBets.Add(newBet);

                PlayerData.Instance.SubtractCoins(betData.amount);
                betData.bet.betAmount += betData.amount;
                betData.bet.SetCurrentBetAmountOnChips();
            }

            Debug.Log("Rebet successful!");
        }

        /// <summary>
        /// Rebuilds the rebet list from playerPlacedBets, copying each betValues list so that later
        /// edits to one list don't reach the other. Callers fill playerPlacedBets first; if it is
        /// empty, the rebet list ends empty.
        /// </summary>
        public void StoreRebet()
        {
            playerRebetsBets.Clear();
            foreach (var bet in playerPlacedBets)
            {
                var rebet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };
                playerRebetsBets.Add(rebet);
            }
        }

        /// <summary>
        /// Sums the stakes of all entries in playerBets and returns 0 when the list is empty.
        /// </summary>
        public float GetTotalBetAmount()
        {
            float totalAmount = 0;

            foreach (var bet in playerBets)
            {
                // This adds the bet amount to the total
                totalAmount += bet.amount;
            }

            return totalAmount;
        }

        /// <summary>
        /// Gives the total as plain float text for CreateBet: 25 gives "25", and 12.5 gives "12.5".
        /// </summary>
        public string TotalBetToString()
        {
            return (GetTotalBetAmount()).ToString();
        }

        /// <summary>
        /// Copies playerBets into playerPlacedBets so that StoreRebet, which SetPreviousBetData
        /// calls next, sees the restored bets.
        /// </summary>
        public void AddPlayerPrevBet()
        {
            playerPlacedBets.Clear();
            foreach (var bet in playerBets)
            {
                var newBet = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };
                playerPlacedBets.Add(newBet);
            }
        }
        /// <summary>
        /// Sends the round's bets to the server. Each entry's stake is split evenly over the
        /// numbers it covers, and each number becomes one draw. Once CreateBet has been called, the
        /// snapshot is kept as the next rebet source.
        /// </summary>
        public void CheckPlayerPlacedBets()
        {
            playerPlacedBets.Clear();

            List<string> formattedBets = new List<string>();
            List<ApiHandler.SimpleDraw> drawsForAPI = new List<ApiHandler.SimpleDraw>();

            foreach (var bet in playerBets)
            {
                BetData pb = new BetData
                {
                    bet = bet.bet,
                    amount = bet.amount,
                    betValues = new List<float>(bet.betValues)
                };
                playerPlacedBets.Add(pb);

                int numGroups = bet.betValues.Count;
                // Share per number, with 0 instead of a division when no numbers are listed. A
                // stake of 20 over 1, 2, 3 and 37 gives 5 each.
                float perQty = numGroups > 0 ? (bet.amount / numGroups) : 0f;

                List<string> numberStrings = new List<string>();
                foreach (float val in bet.betValues)
                {
                    // The value 37 is written as "00" here, in each draw's drawno and in its
                    // label. Other values use float text in this summary but an integer cast in
                    // the draws.
                    if (Mathf.Approximately(val, 37f))
                        numberStrings.Add("00");
                    else
                        numberStrings.Add(val.ToString());
                }
                string groupNumbers = string.Join("-", numberStrings);
                // Yields, for example, "1-2-3-00x5"; these strings are joined only for the log
                // below.
                formattedBets.Add($"{groupNumbers}x{perQty}");

                foreach (float number in bet.betValues)
                {
                    // drawqty and drawtotal both carry the per-number share, and the label groups
                    // the draws that came from the same button.
                    ApiHandler.SimpleDraw draw = new ApiHandler.SimpleDraw
                    {
                        drawno = Mathf.Approximately(number, 37f) ? "00" : ((int)number).ToString(),
                        drawqty = perQty,
                        drawtotal = perQty,
                        label = groupNumbers
                    };
                    drawsForAPI.Add(draw);
                }
            }

            // Debug
            string combinedFormattedBets = string.Join(",", formattedBets);
            Debug.Log("Formatted Bets: " + combinedFormattedBets);
            Debug.Log("=== DRAWS BEFORE CREATE BET ===");
            foreach (var draw in drawsForAPI)
            {
                var matchingBet = playerBets.Find(b =>
                    b.betValues.Count > 0 &&
                    string.Join("-", b.betValues.ConvertAll(v => Mathf.Approximately(v, 37f) ? "00" : ((int)v).ToString())) == draw.label
                );

                bool isSpecial = matchingBet != null && matchingBet.bet != null ? matchingBet.bet.isSpecialBet : false;
                string betName = matchingBet != null && matchingBet.bet != null ? matchingBet.bet.name : "Unknown";
            }

            ApiHandler.Instance.CreateBet(TotalBetToString(), drawsForAPI);

            // StoreRebet reads playerPlacedBets, so it must run before the clear below; the bets
            // sent this round become what the next Rebet replays.
            StoreRebet();

            playerPlacedBets.Clear();
        }

        /// <summary>
        /// Restores one button's bet from previous data. The entry's amount is set, not added, so
        /// repeated restores don't double it. The button's betAmount also adds its special share:
        /// an amount of 10 with a share of 4 gives an entry of 10 and a button total of 14. Each
        /// call then rebuilds the rebet list from all bets restored so far.
        /// </summary>
        public void SetPreviousBetData(BetAmount chip, float amount)
        {
            if (chip == null)
            {
                Debug.LogWarning("⚠️ SetPreviousBetData: BetAmount is null.");
                return;
            }

            // Set total bet amount from previous round
            SetBetAmountExact(chip, amount);

            chip.betAmount = amount + chip.specialBetShare;

            // IMPORTANT: This visually stacks the chips and restores the state
            chip.SetCurrentBetAmountOnChips();

            AddPlayerPrevBet();
            StoreRebet();
        }

        /// <summary>
        /// Works like UpdateBetAmount but overwrites the stake: an entry of 10 given 6 ends at 6.
        /// </summary>
        public void SetBetAmountExact(BetAmount bet, float betAmount)
        {
            var existingBet = playerBets.Find(b => b.bet == bet);
            if (existingBet != null)
            {
                existingBet.amount = betAmount;
            }
            else
            {
                var newBet = new BetData
                {
                    bet = bet,
                    amount = betAmount,
                    betValues = new List<float>(bet.BetValues)
                };
                playerBets.Add(newBet);
            }
        }

        public void SetLastSelectedBet(BetAmount bet)
        {
            lastSelectedBet = bet;
        }

        /// <summary>
        /// Takes the selected button's bet off as its right click does: its own stake is refunded,
        /// a special's shares leave its targets, and its entries leave playerBets.
        /// </summary>
        public void CancelSpecificBet()
        {
            if (lastSelectedBet != null)
            {
                lastSelectedBet.ClearBetAmount();

                lastSelectedBet = null;
            }
        }

        /// <summary>
        /// Resets every bet after the win animation without refunding coins, using the same
        /// per-button reset as ClearPlayerBetsAndNoReturnCoins written inline. ClearWinAnimButtons
        /// then resets the buttons listed on UIManager whether or not they held bets, the win
        /// animation's values are cleared, and the total text is refreshed last.
        /// </summary>
        public void ClearAllBetsAnimComplete()
        {
           
            foreach (var betData in playerBets)
            {
                BetAmount bet = betData.bet;

                if (bet == null)
                    continue;

                // Remove stacked chips
                if (bet.currentChips != null)
                {
                    Destroy(bet.currentChips.gameObject);
                    bet.currentChips = null;
                }

                // Reset values
                bet.betAmount = 0;
                bet.specialBetShare = 0;

                // Hide UI states
                if (bet.m_GreenGlow != null)
                    bet.m_GreenGlow.SetActive(false);

                if (bet.m_BetInfo != null)
                    bet.m_BetInfo.SetActive(false);

                if (bet.m_Tick != null)
                    bet.m_Tick.SetActive(false);

                // Reset special bet highlighting
                if (bet.specialBetHighlightObjects != null)
                    bet.specialBetHighlightObjects.SetActive(false);

                // Also reset special bet targets, if any
                if (bet.isSpecialBet && bet.specialBetTargets != null)
                {
                    foreach (var targetBet in bet.specialBetTargets)
                    {
                        if (targetBet == null)
                            continue;

                        targetBet.betAmount = 0;
                        targetBet.specialBetShare = 0;

                        if (targetBet.m_GreenGlow != null)
                            targetBet.m_GreenGlow.SetActive(false);

                        if (targetBet.m_BetInfo != null)
                            targetBet.m_BetInfo.SetActive(false);

                        if (targetBet.m_Tick != null)
                            targetBet.m_Tick.SetActive(false);

                        if (targetBet.specialBetHighlightObjects != null)
                            targetBet.specialBetHighlightObjects.SetActive(false);
                    }
                }
            }

            // Clear list & update UI

            playerBets.Clear();
            ClearWinAnimButtons();
            if (UIManager.Instance.m_winAnimation != null)
                UIManager.Instance.m_winAnimation.ClearWinAnimBetValues();

            UIManager.Instance.SetTotalBetPlacedValue();
        }

        /// <summary>
        /// Shape of one saved bet in the PlayerPrefs JSON. The field names are the JSON keys, so
        /// renaming one makes existing saved data load with that field at its default.
        /// </summary>
        [System.Serializable]
        public class LocalBetData
        {
            public string BetNumber;      // Button name
            public float BetTotalAmount;  // Amount placed
            public string BetType;        // Bet type
            public List<float> BetValues = new List<float>();
        }

        /// <summary>
        /// JsonUtility needs an object at the top level, so the list sits inside this wrapper.
        /// </summary>
        [System.Serializable]
        public class LocalssBetData
        {
            public List<LocalBetData> bets = new List<LocalBetData>();
        }


        /// <summary>
        /// Decides whether saved bets belong to this round; -1 stands for an id missing from
        /// ApiHandler or from PlayerPrefs. A missing or different id clears the store and
        /// playerBets through ClearSavedBets, while a matching id hands the saved bets to
        /// RebuildLocalBetsUI. Every path ends with HideLoadingWithMinDelay, so the loading screen
        /// closes in each case.
        /// </summary>
        public void GetLocalBetsData()
        {
            int currentRoundId = ApiHandler.Instance != null ? ApiHandler.Instance.CurrentRoundId : -1;
            int savedRoundId = PlayerPrefs.GetInt(BET_ROUND_ID_KEY, -1);

            Debug.Log($"[GetLocalBetsData] Current roundId = {currentRoundId}, Saved roundId = {savedRoundId}");

            // If anything is missing → clear saved bets
            if (currentRoundId < 0 || savedRoundId < 0)
            {
                Debug.LogWarning("[GetLocalBetsData] Missing roundId (saved or current). Clearing saved bets.");
                ClearSavedBets();
                ApiHandler.Instance.HideLoadingWithMinDelay();
                return;
            }

            if (currentRoundId != savedRoundId)
            {
                Debug.Log($"[GetLocalBetsData] RoundId mismatch (saved {savedRoundId} != current {currentRoundId}). Clearing saved bets, not loading chips.");
                ClearSavedBets();
                ApiHandler.Instance.HideLoadingWithMinDelay();
                return;
            }

            // ✅ Same round → safe to load their own placed chips
            var savedBets = GetSavedBets();
            Debug.Log($"[GetLocalBetsData] RoundId match. Restoring {savedBets.bets.Count} saved bet(s).");

            RebuildLocalBetsUI(savedBets);
            ApiHandler.Instance.HideLoadingWithMinDelay();
        }


        public void RebuildLocalBetsUI(LocalssBetData savedBets)
        {
        }

        /// <summary>
        /// Writes one button's bet into the stored JSON. The round id is saved first, even when
        /// nothing else gets written afterwards. The stored data is read, the entries matching
        /// betNumber are updated or added, and the whole store is written back. An updated entry
        /// keeps its earlier BetType and BetValues.
        /// </summary>
        public void SaveBet(string betNumber, float totalAmount, string betType)
        {
            // ✅ Get current round
            int currentRoundId = ApiHandler.Instance != null ? ApiHandler.Instance.CurrentRoundId : -1;
            if (currentRoundId >= 0)
            {
                PlayerPrefs.SetInt(BET_ROUND_ID_KEY, currentRoundId);
                Debug.Log($"[SaveBet] Storing bets for roundId = {currentRoundId}");
            }

            if (playerBets.Count == 0)
            {
                Debug.LogWarning("[SaveBet] No bets found in playerBets list to save.");
                return;
            }

            var savedData = GetSavedBets();

            // Only entries whose button name equals betNumber are written. When a saved entry for
            // that name already exists, its amount is set to the live total.
            foreach (var fruitBet in playerBets.Where(b => b.bet != null && b.bet.name == betNumber))
            {
                if (fruitBet.bet == null)
                    continue;

                string buttonName = fruitBet.bet.name; // e.g. "KING"
                float betAmount = fruitBet.amount;     // actual placed bet
                string betType1 = betType;
                List<float> betValues = new List<float>(fruitBet.bet.BetValues);

                var existingBet = savedData.bets.Find(x => x.BetNumber == betNumber);
                if (existingBet != null)
                {
                    existingBet.BetTotalAmount = betAmount;
                }
                else
                {
                    savedData.bets.Add(new LocalBetData
                    {
                        BetNumber = buttonName,
                        BetTotalAmount = betAmount,
                        BetType = betType1,
                        BetValues = new List<float>(fruitBet.bet.BetValues)
                    });
                }

                Debug.Log($"[SaveBet] Saved Fruit {buttonName} with amount {betAmount}");
            }

            // The pretty-printed JSON replaces the whole "BET_DATA" value, and Save flushes
            // PlayerPrefs to disk right away.
            string json = JsonUtility.ToJson(savedData, true);
            PlayerPrefs.SetString("BET_DATA", json);
            PlayerPrefs.Save();

            Debug.Log($"[SaveBet] {playerBets.Count} fruit bets saved. JSON: {json}");
        }


        /// <summary>
        /// Returns an empty wrapper rather than null when nothing is stored, so callers can read
        /// bets.Count directly.
        /// </summary>
        public LocalssBetData GetSavedBets()
        {
            string json = PlayerPrefs.GetString("BET_DATA", "");
            if (string.IsNullOrEmpty(json))
            {
                Debug.Log("[GetSavedBets] No saved bets found.");
                return new LocalssBetData();
            }
            return JsonUtility.FromJson<LocalssBetData>(json);
        }

        private const string BET_ROUND_ID_KEY = "BET_ROUND_ID";
        /// <summary>
        /// Deleting both keys makes the next GetLocalBetsData read a saved round id of -1. The
        /// in-memory playerBets is also emptied, but the buttons themselves are not reset.
        /// </summary>
        public void ClearSavedBets()
        {
            PlayerPrefs.DeleteKey("BET_DATA");
            PlayerPrefs.DeleteKey(BET_ROUND_ID_KEY);
            PlayerPrefs.Save();

            playerBets.Clear();
            Debug.Log("[ClearSavedBets] All saved bets removed.");
        }

        /// <summary>
        /// Resets every button in UIManager's win-animation list, whether or not it holds a bet.
        /// Entries that are null or have no BetAmount are skipped, and a null list returns at once.
        /// Special buttons also have their targets zeroed and hidden.
        /// </summary>
        public void ClearWinAnimButtons()
        {
            if (UIManager.Instance.m_BetDataWinAnimButton == null)
            {
                return;
            }

            foreach (var btn in UIManager.Instance.m_BetDataWinAnimButton)
            {
                if (btn == null)
                    continue;

                BetAmount amount = btn.GetComponent<BetAmount>();
                if (amount == null)
                    continue;

                // 🔥 REMOVE stacked chips from THIS button
                if (amount.currentChips != null)
                {
                    Destroy(amount.currentChips.gameObject);
                    amount.currentChips = null;
                }

                // 🔥 RESET visual states
                amount.betAmount = 0;
                amount.specialBetShare = 0;

                if (amount.m_GreenGlow != null)
                    amount.m_GreenGlow.SetActive(false);

                if (amount.m_BetInfo != null)
                    amount.m_BetInfo.SetActive(false);

                if (amount.m_Tick != null)
                    amount.m_Tick.SetActive(false);

                if (amount.specialBetHighlightObjects != null)
                    amount.specialBetHighlightObjects.SetActive(false);

                // 🔥 If THIS is a special bet button, clear targets too
                if (amount.isSpecialBet && amount.specialBetTargets != null)
                {
                    foreach (var targetBet in amount.specialBetTargets)
                    {
                        if (targetBet == null)
                            continue;

                        targetBet.betAmount = 0;
                        targetBet.specialBetShare = 0;

                        if (targetBet.m_GreenGlow != null)
                            targetBet.m_GreenGlow.SetActive(false);

                        if (targetBet.m_BetInfo != null)
                            targetBet.m_BetInfo.SetActive(false);

                        if (targetBet.m_Tick != null)
                            targetBet.m_Tick.SetActive(false);

                        if (targetBet.specialBetHighlightObjects != null)
                            targetBet.specialBetHighlightObjects.SetActive(false);
                    }
                }
            }
        }


        private string GetHierarchyPath(Transform t)
        {
            if (t == null) return "null";
            string path = t.name;
            Transform parent = t.parent;
            while (parent != null)
            {
                path = parent.name + "/" + path;
                parent = parent.parent;
            }
            return path;
        }

        public void CheckWin(float winValue)
        {
            print("Checkiing Win Value: "+winValue.ToString());
        }

        private Color HexToColor(string hex)
        {
            Color color;
            ColorUtility.TryParseHtmlString(hex, out color);
            return color;
        }
    }

    /// <summary>
    /// One bet: the button, the stake on it, and an owned copy of the numbers it covers, which
    /// CheckPlayerPlacedBets splits into draws.
    /// </summary>
    [Serializable]
    public class BetData
    {
        public BetAmount bet;
        public float amount;
        public List<float> betValues = new List<float>();
    }
}
