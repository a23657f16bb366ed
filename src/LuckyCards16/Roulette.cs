/*
 * Drives a two-ring card wheel where the outer ring lands on a rank and the inner ring on a suit,
 * both chosen beforehand through OutterStop and InnerStop. Rotate spins the rings in opposite
 * directions with 2D physics. StopAtTarget halts them after StopTime and eases each ring to its
 * slot angle, and the second ring to finish calls Win. Win settles the round through BetManager
 * and shows the rank, suit and booster images. It also clears the stop keys and asks ApiHandler to
 * refresh the timer, the results and the next draw time. isSpinning blocks a new spin until Win
 * runs.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using DG.Tweening.Core;

namespace LuckyCards16
{
    public class Roulette : MonoBehaviour
    {

        [Header("Wheel Roullets")]
        public GameObject Out;
        public GameObject In;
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

        [Header("Stopping Points")]
        public string OutterStop;
        public string InnerStop;
        public string m_BoosterValue;

        public float RotatePower = 600f;
        public float StopTime = 2f;

        Rigidbody2D rbody1;
        Rigidbody2D rbody2;

        bool isSpinning = false;
        public Button SpinBtton;

        // Slot keys mapped directly to wheel angles
        private Dictionary<string, float> innerRewards = new Dictionary<string, float>();
        private Dictionary<string, float> outerRewards = new Dictionary<string, float>();
        private bool outerWheelStopped = false;
        private bool innerWheelStopped = false;
        private bool isWheelAngleSet = false;
        void Start()
        {
            m_CardName.gameObject.SetActive(false);
            m_CardType.gameObject.SetActive(false);
            m_BoosterImage.gameObject.SetActive(false);

            rbody1 = Out.GetComponent<Rigidbody2D>();
            rbody2 = In.GetComponent<Rigidbody2D>();

            innerRewards["C"] = 0f;      // Clubs
            innerRewards["D"] = -22f;    // Diamonds
            innerRewards["S"] = -45f;    // Spades
            innerRewards["H"] = -67.6f;  // Hearts

            outerRewards["Q"] = 0f;      // Queen
            outerRewards["J"] = 22f;     // Jack
            outerRewards["A"] = 44.5f;   // Ace
            outerRewards["K"] = 67.4f;   // King

            SpinBtton.onClick.AddListener(Rotate);
        }
        public void SetWheelAngle(string firstResultCardName, string firstResultCardType)
        {
            // isWheelAngleSet is only ever set to true, so only the first call has effect. That
            // call snaps both rings straight to the given keys with no animation, and an unknown
            // key leaves its ring where it is.
            if (isWheelAngleSet)
                return;

            // Set outer wheel (card name)
            if (outerRewards.ContainsKey(firstResultCardName))
            {
                float targetAngle = outerRewards[firstResultCardName];
                Out.transform.eulerAngles = new Vector3(0f, 0f, targetAngle);
            }

            // Set inner wheel (card type/suit)
            if (innerRewards.ContainsKey(firstResultCardType))
            {
                float targetAngle = innerRewards[firstResultCardType];
                In.transform.eulerAngles = new Vector3(0f, 0f, targetAngle);
            }

            isWheelAngleSet = true;
            Debug.Log($"Wheel angles set - Outer: {firstResultCardName}, Inner: {firstResultCardType}");
        }
        public void Rotate()
        {
            // The stop keys must be set before a spin. Win clears them, so each spin needs fresh
            // keys.
            if (string.IsNullOrEmpty(OutterStop) || string.IsNullOrEmpty(InnerStop))
            {
                Debug.LogError("Stopping points not set. Cannot rotate the wheels.");
                return;
            }

            if (isSpinning)
                return;

            outerWheelStopped = false;
            innerWheelStopped = false;

            SoundManager.Instance.PlayWheelRotateSound();

            m_CardName.gameObject.SetActive(false);
            m_CardType.gameObject.SetActive(false);
            m_BoosterImage.gameObject.SetActive(false);

            // Physics is on only during the free spin. The outer ring turns at +RotatePower
            // degrees per second and the inner ring at -RotatePower, so they turn opposite ways.
            rbody1.simulated = true;
            rbody2.simulated = true;

            rbody1.angularVelocity = RotatePower;
            rbody2.angularVelocity = -RotatePower;

            isSpinning = true;

            StartCoroutine(StopAtTarget());
        }

        IEnumerator StopAtTarget()
        {
            yield return new WaitForSeconds(StopTime);

            // Turning physics off stops the rigidbodies from driving the transforms, so the eased
            // rotation below takes over.
            rbody1.simulated = false;
            rbody2.simulated = false;

            rbody1.angularVelocity = 0;
            rbody2.angularVelocity = 0;

            // eulerAngles.z reads back between 0 and 360. A key missing from the table makes the
            // target equal to the current angle, so that ring does not move.
            float outerStartAngle = Out.transform.eulerAngles.z;
            float innerStartAngle = In.transform.eulerAngles.z;

            // Direct slot key lookup
            float outerTargetAngle = outerRewards.ContainsKey(OutterStop) ? outerRewards[OutterStop] : outerStartAngle;
            float innerTargetAngle = innerRewards.ContainsKey(InnerStop) ? innerRewards[InnerStop] : innerStartAngle;

            // Adding 360 keeps the outer ring moving forward in its spin direction. Example:
            // stopped at 300 with target K at 67.4, the target becomes 427.4 and the ring turns
            // 127.4 degrees on. The inner ring moves toward lower angles, for example from 200
            // down to S at -45.
            if (outerTargetAngle < outerStartAngle)
            {
                outerTargetAngle += 360f;
            }
            if (innerTargetAngle > innerStartAngle)
            {
                innerTargetAngle -= 360f;
            }

            // Both eases run together for one second. Each sets its own flag, and the last one to
            // finish triggers Win.
            StartCoroutine(SmoothRotate(Out, outerStartAngle, outerTargetAngle, 1f));
            StartCoroutine(SmoothRotate(In, innerStartAngle, innerTargetAngle, 1f));
        }

        IEnumerator SmoothRotate(GameObject wheel, float startAngle, float targetAngle, float duration)
        {
            float elapsedTime = 0;

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                // Cubic ease-out, 1-(1-t)^3, fast at first and slowing into the stop; t = 0.5
                // gives 0.875 of the way.
                t = 1 - Mathf.Pow(1 - t, 3);
                float currentAngle = Mathf.Lerp(startAngle, targetAngle, t);
                wheel.transform.eulerAngles = new Vector3(0f, 0f, currentAngle);

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // The loop can end short of t = 1, so this final write lands exactly on the target.
            // Reducing modulo 360 stores 427.4 as 67.4.
            wheel.transform.eulerAngles = new Vector3(0f, 0f, targetAngle % 360f);
            if (wheel == Out)
            {
                outerWheelStopped = true;
                Debug.Log($"Outer wheel stopped at: {OutterStop}");
            }
            else
            {
                innerWheelStopped = true;
                Debug.Log($"Inner wheel stopped at: {InnerStop}");
            }

            // Rotate resets both flags, so Win runs once per spin and only after both rings have
            // stopped.
            if (outerWheelStopped && innerWheelStopped)
            {
                Win();
            }
        }

        public void Win()
        {
            // The wheel sound is stopped before the win or loss sound starts, because stopping the
            // source would also cut those sounds.
            SoundManager.Instance.StopWheelRotateSound();
            // A positive win amount takes precedence. The loss branch runs only when there was a
            // bet, so a round with no bet plays no result sound.
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                SoundManager.Instance.BraleTraSound();
                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                {
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);
                }
                ApiHandler.Instance.FetchDrawBalance();
            }
            else if (BetManager.Instance.GetTotalBetAmount() > 0)
            {
                SoundManager.Instance.PlayLooseSound();
                BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
            }


            m_CardName.gameObject.SetActive(true);
            m_CardType.gameObject.SetActive(true);
            m_BoosterImage.gameObject.SetActive(true);

            // One table holds both suits and ranks, so the same lookup serves either ring's key.
            var cardSpriteMap = new Dictionary<string, Sprite>
            {
                {"S", m_Spade}, {"H", m_Heart}, {"C", m_Club}, {"D", m_Diamond},
                {"K", m_King}, {"Q", m_Queen}, {"J", m_Jack}, {"A", m_Ace}
            };

            if (cardSpriteMap.ContainsKey(OutterStop))
            {
                m_CardName.sprite = cardSpriteMap[OutterStop];
            }

            if (cardSpriteMap.ContainsKey(InnerStop))
            {
                m_CardType.sprite = cardSpriteMap[InnerStop];
            }

            // Parse m_BoosterValue as an integer
            if (int.TryParse(m_BoosterValue, out int Bvalue) && Bvalue > 1)
            {
                m_BoosterImage.sprite = m_BossterSprites[Bvalue - 1];

                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }

            // Clearing the keys makes Rotate refuse to spin until new stop points are set.
            InnerStop = "";
            OutterStop = "";

            // With the printer enabled, this clears the bets, returns their coins and re-enables
            // the betting buttons.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }

            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();

            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
            // Cleared last, after every refresh request is sent, so Rotate stays blocked until the
            // round has been handled.
            isSpinning = false;
        }

    }
}
