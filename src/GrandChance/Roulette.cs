using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GrandChance
{
    /// <summary>
    /// Drives the digit wheel on a Rigidbody2D: it spins, then eases onto the slot of InnerStop and
    /// shows the booster of m_BoosterValue, then settles the round. ApiHandler sets InnerStop and
    /// m_BoosterValue from winresult before each Rotate call; Win empties InnerStop again.
    /// </summary>
    public class Roulette : MonoBehaviour
    {
        /// <summary>
        /// Angular velocity in degrees per second; the wheel turns in the negative direction.
        /// </summary>
        public float RotatePower = 600f;
        public float StopTime = 2f;

        [Header("Wheel")]
        public GameObject In;

        [Header("Booster")]
        public Sprite[] m_BossterSprites;
        public Image m_BoosterImage;

        [Header("Stopping Points")]
        public string InnerStop;
        public string m_BoosterValue;

        private Rigidbody2D rbody;
        private bool isSpinning;
        private bool isWheelAngleSet = false;

        /// <summary>
        /// Resting z angle for each digit: the ten digits sit 36 degrees apart, 0 at the top.
        /// </summary>
        private Dictionary<string, float> rewards = new Dictionary<string, float>();

        private void Start()
        {
            m_BoosterImage.gameObject.SetActive(false);

            rbody = In.GetComponent<Rigidbody2D>();

            for (int digit = 0; digit <= 9; digit++)
            {
                rewards[digit.ToString()] = -36f * digit;
            }
        }

        /// <summary>
        /// Sets the wheel to the last draw at the start of the game, once.
        /// </summary>
        public void SetWheelAngle(string drawNo)
        {
            if (isWheelAngleSet == true)
                return;

            if (rewards.ContainsKey(drawNo))
            {
                In.transform.eulerAngles = new Vector3(0f, 0f, rewards[drawNo]);
            }
            isWheelAngleSet = true;
            Debug.Log($"Wheel angle set - {drawNo}");
        }

        /// <summary>
        /// Spins the wheel for the result in InnerStop.
        /// </summary>
        public void Rotate()
        {
            UIManager.Instance.m_TotalWinAmount.text = "0";

            if (string.IsNullOrEmpty(InnerStop))
            {
                Debug.LogError("Stopping point not set. Cannot rotate the wheel.");
                return;
            }

            if (isSpinning)
                return;

            SoundManager.Instance.PlayWheelRotateSound();
            m_BoosterImage.gameObject.SetActive(false);

            rbody.simulated = true;
            rbody.angularVelocity = -RotatePower;

            isSpinning = true;
            StartCoroutine(StopAtTarget());
        }

        private IEnumerator StopAtTarget()
        {
            yield return new WaitForSeconds(StopTime);

            rbody.simulated = false;
            rbody.angularVelocity = 0f;

            float currentZ = In.transform.eulerAngles.z;
            float targetZ = rewards.ContainsKey(InnerStop) ? rewards[InnerStop] : currentZ;

            // The wheel keeps turning backward, so the target is kept at or below the current
            // angle.
            if (targetZ > currentZ)
                targetZ -= 360f;

            yield return StartCoroutine(SmoothRotate(currentZ, targetZ, 1f));

            Win();
        }

        private IEnumerator SmoothRotate(float startAngle, float targetAngle, float duration)
        {
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                t = 1 - Mathf.Pow(1 - t, 3); // Ease Out Cubic

                In.transform.eulerAngles = new Vector3(0, 0, Mathf.Lerp(startAngle, targetAngle, t));

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            In.transform.eulerAngles = new Vector3(0, 0, targetAngle % 360);
            Debug.Log("Wheel stopped at: " + InnerStop);
        }

        /// <summary>
        /// Shows the booster and settles the round: win or loss sounds, the take popup and draw
        /// balance, then the timer re-sync, last results, win total and next draw.
        /// </summary>
        public void Win()
        {
            SoundManager.Instance.StopWheelRotateSound();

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

            // A multiplier of n shows sprite n - 1, so the array needs at least n entries; 1 or
            // less, or no number, shows none.
            if (int.TryParse(m_BoosterValue, out int multiplier) && multiplier > 1)
            {
                m_BoosterImage.sprite = m_BossterSprites[multiplier - 1];
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                m_BoosterImage.gameObject.SetActive(false);
            }

            InnerStop = "";

            if (ApiHandler.Instance.isPrinterEnabled == true)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();

                UIManager.Instance.SetButtonInteractable(true);
            }

            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
            isSpinning = false;
        }
    }
}
