/*
 * Spins two wheels and settles the round once both come to rest; the outer wheel's stop angles
 * carry ranks (Q, J, K) and the inner wheel's carry suits. Rotate gives the two Rigidbody2D bodies
 * opposite angular velocities. StopAtTarget freezes them after StopTime and hands each wheel to
 * SmoothRotate, which eases it onto the angle of its stop letter. The second wheel to finish calls
 * Win, which plays the outcome, shows the card, suit and booster images, clears the stop letters
 * and asks ApiHandler for the next round's data. OutterStop and InnerStop must be set before each
 * Rotate, and isSpinning blocks overlapping spins until Win ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;


namespace LuckyCards12
{
    public class Roulette : MonoBehaviour
    {
        [Header("Wheel Roullets")]
        public GameObject Out;
        public GameObject In;
        public float RotatePower = 600f;
        public float StopTime = 2f;
        /// <summary>
        /// Booster images, indexed from booster value 2 upward.
        /// </summary>
        public Sprite[] m_BossterSprites;

        [Header("Win Card Texts")]
        public Image m_CardName;
        public Image m_CardType;
        public Image m_BoosterImage;

        [Header("Card Sprites")]
        public Sprite m_Spade;
        public Sprite m_Heart;
        public Sprite m_Club;
        public Sprite m_Diamond;
        public Sprite m_King;
        public Sprite m_Queen;
        public Sprite m_Jack;
        public Sprite m_Ace;

        /// <summary>
        /// Result letters set from outside before Rotate; Win clears the two stops, so each spin
        /// needs fresh values. m_BoosterValue is parsed as an integer in Win.
        /// </summary>
        [Header("Stopping Points")]
        public string OutterStop;
        public string InnerStop;
        public string m_BoosterValue;


        private Rigidbody2D rbody1;
        private Rigidbody2D rbody2;
        private bool isSpinning = false;
        /// <summary>
        /// Map a stop letter to that wheel's z angle in degrees; Start fills them.
        /// </summary>
        private readonly Dictionary<string, float> innerRewards = new Dictionary<string, float>();
        private readonly Dictionary<string, float> outerRewards = new Dictionary<string, float>();
        public Button SpinBtton;
        /// <summary>
        /// Each SmoothRotate sets only its own flag, so only the second wheel to finish sees both
        /// set, and Win runs once per spin.
        /// </summary>
        private bool outerWheelStopped = false;
        private bool innerWheelStopped = false;

        private void Start()
        {
            m_CardName.gameObject.SetActive(false);
            m_CardType.gameObject.SetActive(false);
            m_BoosterImage.gameObject.SetActive(false);
            rbody1 = Out.GetComponent<Rigidbody2D>();
            rbody2 = In.GetComponent<Rigidbody2D>();

            // Inner angles step by -30 degrees and are all zero or below; outer angles step by
            // +30. A letter with no entry, such as A, leaves that wheel where it is.
            innerRewards["D"] = 0f;   // Diamond
            innerRewards["S"] = -30f;  // Spade
            innerRewards["H"] = -60f;  // Heart
            innerRewards["C"] = -90f;  // Club

            outerRewards["Q"] = 0f;    // Queen
            outerRewards["J"] = 30f;   // Jack
            outerRewards["K"] = 60f;   // King

            SpinBtton.onClick.AddListener(Rotate);

        }

        /// <summary>
        /// Makes SetWheelAngle take effect once; later calls return at once.
        /// </summary>
        private bool isWheelAngleSet = false;
        /// <summary>
        /// Sets both wheels straight to the angles of the first result, with no spin. An unknown
        /// letter leaves that wheel as it is, yet the call still counts as the one placement.
        /// </summary>
        public void SetWheelAngle(string firstResultCardName, string firstResultCardType)
        {
            if (isWheelAngleSet)
            {
                return;
            }

            if (outerRewards.ContainsKey(firstResultCardName))
            {
                float wheelOut = outerRewards[firstResultCardName];
                Out.transform.eulerAngles = new Vector3(0, 0, wheelOut);
            }

            if (innerRewards.ContainsKey(firstResultCardType))
            {
                float wheelIn = innerRewards[firstResultCardType];
                In.transform.eulerAngles = new Vector3(0, 0, wheelIn);
            }

            isWheelAngleSet = true;
            Debug.Log($"Wheel angles set - Outer: {firstResultCardName}, Inner: {firstResultCardType}");
        }

        public void Rotate()
        {
            // The stops are checked before isSpinning, so a call with a missing stop logs an error
            // even while a spin runs.
            if (string.IsNullOrEmpty(OutterStop) || string.IsNullOrEmpty(InnerStop))
            {
                Debug.LogError("Stopping points not set. Cannot rotate the wheels.");
                return;
            }

            if (isSpinning) return;

            outerWheelStopped = false;
            innerWheelStopped = false;
            SoundManager.Instance.PlayWheelRotateSound();
            m_CardName.gameObject.SetActive(false);
            m_CardType.gameObject.SetActive(false);
            m_BoosterImage.gameObject.SetActive(false);

            // Physics turns the wheels only during the free spin; StopAtTarget switches simulation
            // off again. The opposite signs turn the rings in opposite directions, in degrees per
            // second.
            rbody1.simulated = true;
            rbody2.simulated = true;

            rbody1.angularVelocity = RotatePower;
            rbody2.angularVelocity = -RotatePower;
            isSpinning = true;
            StartCoroutine(StopAtTarget());
        }

        private IEnumerator StopAtTarget()
        {
            yield return new WaitForSeconds(StopTime);
            rbody1.simulated = false;
            rbody2.simulated = false;
            rbody1.angularVelocity = 0f;
            rbody2.angularVelocity = 0f;

            // eulerAngles.z reads back in the 0 to 360 range.
            float currentAngle1 = Out.transform.eulerAngles.z;
            float currentAngle2 = In.transform.eulerAngles.z;

            float targetAngle1 = outerRewards.ContainsKey(OutterStop) ? outerRewards[OutterStop] : currentAngle1;
            float targetAngle2 = innerRewards.ContainsKey(InnerStop) ? innerRewards[InnerStop] : currentAngle2;

            // Keeps the outer wheel moving forward. E.g. with the outer wheel at 200 and the stop
            // J (30), the target becomes 390, a 190 degree forward turn; the inner wheel at 250
            // going to H (-60) turns 310 degrees backward.
            if (targetAngle1 < currentAngle1) targetAngle1 += 360f;
            if (targetAngle2 > currentAngle2) targetAngle2 -= 360f;

            // Both wheels ease in parallel over one second, and neither coroutine waits for the
            // other.
            StartCoroutine(SmoothRotate(Out, currentAngle1, targetAngle1, 1f));
            StartCoroutine(SmoothRotate(In, currentAngle2, targetAngle2, 1f));
        }

        private IEnumerator SmoothRotate(GameObject wheel, float startAngle, float targetAngle, float duration)
        {
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                // Cubic ease-out: fast at first, slow at the end. Halfway through the time (t =
                // 0.5) the wheel has covered 0.875 of its turn.
                t = 1f - Mathf.Pow(1f - t, 3f);
                float currentAngle = Mathf.Lerp(startAngle, targetAngle, t);
                wheel.transform.eulerAngles = new Vector3(0, 0, currentAngle);
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // The loop ends before t reaches 1, so the wheel snaps to the exact target here; 390
            // becomes 30, and -60 stays -60, the same orientation as 300.
            wheel.transform.eulerAngles = new Vector3(0, 0, targetAngle % 360f);

            // Any wheel other than Out counts as the inner one.
            if (wheel == Out)
            {
                outerWheelStopped = true;
                Debug.Log("Outer wheel stopped at: " + OutterStop);
            }
            else
            {
                innerWheelStopped = true;
                Debug.Log("Inner wheel stopped at: " + InnerStop);
            }

            if (outerWheelStopped && innerWheelStopped)
            {
                Win();
            }
        }

        /// <summary>
        /// A positive win amount from ApiHandler counts as a win. Otherwise the loss sound plays
        /// only when bets are on the table, and those bets are cleared without refund.
        /// </summary>
        public void Win()
        {
            SoundManager.Instance.StopWheelRotateSound();

            float winAmount = ApiHandler.Instance.GetWinAmountValue();
            if (winAmount > 0f)
            {
                SoundManager.Instance.BraleTraSound();
                
                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                {
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);
                }
                ApiHandler.Instance.FetchDrawBalance();
            }
            else
            {
                float totalBetAmount = BetManager.Instance.GetTotalBetAmount();
                if (totalBetAmount > 0)
                {
                    SoundManager.Instance.PlayLooseSound();
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }
            }
            
            // All three result images turn on here; the booster image may be hidden again below.
            m_CardName.gameObject.SetActive(true);
            m_CardType.gameObject.SetActive(true);
            m_BoosterImage.gameObject.SetActive(true);
            // Rebuilt on each call from the sprite fields. OutterStop picks the card-name sprite
            // and InnerStop the suit sprite; a letter not in the map keeps the previous sprite.
            var cardMap = new Dictionary<string, Sprite>{
            { "S", m_Spade},
            { "H", m_Heart},
            { "C", m_Club},
            { "D", m_Diamond},
            { "K", m_King },
            { "Q", m_Queen },
            { "J", m_Jack },
            { "A", m_Ace }
        };

            if (cardMap.ContainsKey(OutterStop))
                m_CardName.sprite = cardMap[OutterStop];

            if (cardMap.ContainsKey(InnerStop))
                m_CardType.sprite = cardMap[InnerStop];

            // A value that fails to parse, or is 1 or less, hides the booster; e.g. 3 shows
            // m_BossterSprites[1].
            if (int.TryParse(m_BoosterValue, out int boosterValue) && boosterValue > 1)
            {
                m_BoosterImage.sprite = m_BossterSprites[boosterValue-2];
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }

            // With the stops cleared, Rotate refuses to spin until new ones are set.
            InnerStop = "";
            OutterStop = "";

            // In printer mode, whether the round was won or lost, all bets are cleared with coins
            // returned and the buttons are enabled again.
            if ( ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }

            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
            // Cleared last, so Rotate refuses to spin until all the calls above have been made.
            isSpinning = false;
        }


    }
}
