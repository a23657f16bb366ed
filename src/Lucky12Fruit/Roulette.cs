/*
 * Spins two physics-driven wheels in opposite directions, then eases each wheel onto the angle for
 * the result keys held in OutterStop and InnerStop, and shows the matching card and booster
 * sprites. Rotate starts the free spin and a coroutine. After StopTime seconds that coroutine
 * hands both wheels to SmoothRotate. Each SmoothRotate run sets its own stopped flag, and the run
 * that finishes second calls Win. Win settles the round through the shared manager singletons,
 * clears both stop strings and releases isSpinning. The stop strings must therefore be filled
 * again before the next Rotate does anything.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace Lucky12Fruit
{
    public class Roulette : MonoBehaviour
    {
       

        /// <summary>
        /// Angular velocity in degrees per second given to both wheel bodies, positive for the
        /// outer wheel and negative for the inner one.
        /// </summary>
        public float RotatePower = 600f;
        /// <summary>
        /// Seconds of free physics spin before the scripted settle begins.
        /// </summary>
        public float StopTime = 2f;

        [Header("Wheel Roullets")]
        public GameObject Out;
        public GameObject In;

        /// <summary>
        /// Indexed by booster multiplier minus one, so a multiplier of 2 reads element 1 and
        /// element 0 is never read by Win.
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
        [Header("Stopping Points")]
        public string OutterStop;
        public string InnerStop;
        /// <summary>
        /// Parsed as an integer in Win; only values above 1 show a booster sprite.
        /// </summary>
        public string m_BoosterValue;

        private Rigidbody2D rbody1, rbody2;
        private bool isSpinning;

        public Button SpinBtton;

        private Dictionary<string, float> innerRewards = new Dictionary<string, float>();
        private Dictionary<string, float> outerRewards = new Dictionary<string, float>();

        /// <summary>
        /// SmoothRotate sets each flag when its wheel lands. Win runs only once both flags are
        /// true, and Rotate resets them.
        /// </summary>
        private bool outerWheelStopped = false;
        private bool innerWheelStopped = false;
        /// <summary>
        /// Nothing in this class resets this flag, so SetWheelAngle takes effect at most once per
        /// component.
        /// </summary>
        private bool isWheelAngleSet = false;



        private void Start()
        {
            // The result images stay hidden until the first Win.
            m_CardName.gameObject.SetActive(false);
            m_CardType.gameObject.SetActive(false);
            m_BoosterImage.gameObject.SetActive(false);


            rbody1 = Out.GetComponent<Rigidbody2D>();
            rbody2 = In.GetComponent<Rigidbody2D>();

            // Set initial wheel angles
            innerRewards["D"] = 0f;     // Diamond
            innerRewards["S"] = -30f;   // Spade
            innerRewards["H"] = -60f;  // Heart
            innerRewards["C"] = -90f;  // Club

            // Outer angles rise in 30-degree steps while inner angles fall, matching the opposite
            // spin directions. A key that is absent here, such as "A" for the outer wheel, leaves
            // that wheel where the physics left it.
            outerRewards["Q"] = 0f;    // Queen
            outerRewards["J"] = 30f;  // Jack
            outerRewards["K"] = 60f;   // King

            // Every click passes through Rotate's guards, so clicks during a spin are ignored.
            SpinBtton.onClick.AddListener(Rotate);
        }




        /// <summary>
        /// Set the Wheel angle of Inner and Outer Wheels at start of the game
        /// </summary>
        /// <param name="firstResultCardName"></param>
        /// <param name="firstResultCardType"></param>
        public void SetWheelAngle(string firstResultCardName, string firstResultCardType)
        {
            if (isWheelAngleSet == true)
                return;

            // The outer wheel is keyed by card name and the inner wheel by card type. An unknown
            // key leaves that wheel unchanged, but the flag is still set. If this runs before
            // Start fills the dictionaries, neither wheel moves.
            if (outerRewards.ContainsKey(firstResultCardName))
            {
                float outerAngle = outerRewards[firstResultCardName];
                Out.transform.eulerAngles = new Vector3(0f, 0f, outerAngle);
            }

            if (innerRewards.ContainsKey(firstResultCardType))
            {
                float innerAngle = innerRewards[firstResultCardType];
                In.transform.eulerAngles = new Vector3(0f, 0f, innerAngle);
            }
            isWheelAngleSet = true;
            Debug.Log($"Wheel angles set - Outer: {firstResultCardName}, Inner: {firstResultCardType}");
        }
        /// <summary>
        /// Function to rotate wheel on Call Results and set result points on wheel 
        /// </summary>
        public void Rotate()
        {
            // Clears the shown win before any guard, so the text resets even when the spin is
            // refused.
            UIManager.Instance.m_TotalWinAmount.text = "0";

            if (string.IsNullOrEmpty(OutterStop) || string.IsNullOrEmpty(InnerStop))
            {
                Debug.LogError("Stopping points not set. Cannot rotate the wheels.");
                return;
            }

            // Blocks a second spin, and with it a second StopAtTarget coroutine, while one is
            // running.
            if (isSpinning)
                return;

            // Reset wheel flags when starting a new spin
            outerWheelStopped = false;
            innerWheelStopped = false;

            SoundManager.Instance.PlayWheelRotateSound();

            m_CardName.gameObject.SetActive(false);
            m_CardType.gameObject.SetActive(false);
            m_BoosterImage.gameObject.SetActive(false);


            // Physics was switched off at the end of the previous spin, so it must be turned back
            // on before the velocities take effect.
            rbody1.simulated = true;
            rbody2.simulated = true;

            rbody1.angularVelocity = RotatePower;
            rbody2.angularVelocity = -RotatePower;

            isSpinning = true;
            StartCoroutine(StopAtTarget());
        }

        /// <summary>
        /// Returns Cooutine to stop the wheels at fetched result from API
        /// </summary>
        /// <returns></returns>
        private IEnumerator StopAtTarget()
        {
            
            yield return new WaitForSeconds(StopTime);

            // With simulation off, the bodies stop writing rotation, which leaves the transforms
            // free for SmoothRotate.
            rbody1.simulated = false;
            rbody2.simulated = false;

            rbody1.angularVelocity = 0f;
            rbody2.angularVelocity = 0f;

            float outerCurrentZ = Out.transform.eulerAngles.z;
            float innerCurrentZ = In.transform.eulerAngles.z;

            // A missing key makes the target equal to the current angle, so that wheel does not
            // move during the settle.
            float outerTargetZ = outerRewards.ContainsKey(OutterStop) ? outerRewards[OutterStop] : outerCurrentZ;
            float innerTargetZ = innerRewards.ContainsKey(InnerStop) ? innerRewards[InnerStop] : innerCurrentZ;

            // Adjust target angle to prevent full rotation glitch
            if (outerTargetZ < outerCurrentZ)
                outerTargetZ += 360f;
            
            // Keeps each wheel turning in its spin direction: the outer target is raised above the
            // current angle and the inner target is kept below it. Example: an outer wheel at 200
            // with target K (60) gets 420, turns 220 degrees forward and lands at 60 after the
            // final modulo.
            if (innerTargetZ > innerCurrentZ)
                innerTargetZ -= 360f;

            // Both coroutines run at the same time for one second, and whichever finishes last
            // triggers Win.
            StartCoroutine(SmoothRotate(Out, outerCurrentZ, outerTargetZ, 1f));
            StartCoroutine(SmoothRotate(In, innerCurrentZ, innerTargetZ, 1f));
        }
        /// <summary>
        /// Returns Coroutine to rotate the wheels in smooth motion and ease out for defining stopping angle and points of won game
        /// </summary>
        /// <param name="wheel"></param>
        /// <param name="startAngle"></param>
        /// <param name="targetAngle"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        private IEnumerator SmoothRotate(GameObject wheel, float startAngle, float targetAngle, float duration)
        {
            // Eases from startAngle to targetAngle over duration seconds, then marks its wheel as
            // stopped.
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;
                // Example: halfway through (t = 0.5) this gives 1 - 0.125 = 0.875, so most of the
                // travel happens early and the wheel slows into its target.
                t = 1 - Mathf.Pow(1 - t, 3); // Ease Out Cubic

                float newZ = Mathf.Lerp(startAngle, targetAngle, t);
                wheel.transform.eulerAngles = new Vector3(0, 0, newZ);

                // Time is added after the write, so the first frame shows startAngle and the loop
                // can end short of t = 1. The assignment after the loop sets the exact final
                // angle.
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // C# modulo keeps the sign, so -30 stays -30 and 420 becomes 60, placing the wheel
            // exactly on its table angle.
            wheel.transform.eulerAngles = new Vector3(0, 0, targetAngle % 360); // Ensuring a clean final angle
            // Any wheel other than Out is counted as the inner one.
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

            // Both flags stay true until the next Rotate resets them.
            if (outerWheelStopped && innerWheelStopped)
            {
                // Both wheels have stopped, invoke win
                Win();
            }
        }

        /// <summary>
        /// Function to set the visuals if the game won or not and make win request to API
        /// </summary>
        public void Win()
        {
            SoundManager.Instance.StopWheelRotateSound();

            // A positive win plays the win sound, opens the take-win popup only when there is no
            // printer, and refreshes the draw balance. Otherwise, if bets were placed, they are
            // cleared without returning coins.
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

            // Rebuilt on every call. A single lookup serves both wheels because the suit keys and
            // rank keys do not overlap.
            Dictionary<string, Sprite> images = new Dictionary<string, Sprite>();

            images.Add("S", m_Spade);
            images.Add("H", m_Heart);
            images.Add("C", m_Club);
            images.Add("D", m_Diamond);

            images.Add("K", m_King);
            images.Add("Q", m_Queen);
            images.Add("J", m_Jack);
            images.Add("A", m_Ace);

            if (images.ContainsKey(OutterStop))
            {
                m_CardName.sprite = images[OutterStop];
            }
            if (images.ContainsKey(InnerStop))
            {
                m_CardType.sprite = images[InnerStop];
            }

            // A non-numeric or empty value, or any value up to 1, hides the booster image.
            if (int.TryParse(m_BoosterValue, out int multiplier) && multiplier > 1)
            {
                // Set the sprite based on the multiplier
                m_BoosterImage.sprite = m_BossterSprites[multiplier - 1];
                m_BoosterImage.gameObject.SetActive(true);
            }
            else
            {
                // If multiplier is invalid or less than or equal to 1, don't show the booster image
                m_BoosterImage.gameObject.SetActive(false);
            }

            // Clearing the stops makes Rotate refuse until new results are assigned.
            InnerStop = "";
            OutterStop = "";

            // With a printer, the remaining bets are cleared with coins returned, and the bet
            // controls are re-enabled here.
            if(ApiHandler.Instance.isPrinterEnabled == true)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();

                UIManager.Instance.SetButtonInteractable(true);
            }

            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
            ApiHandler.Instance.FetchNextDrawTime();
            // Released last, after all follow-up requests are issued, so a new spin can start only
            // from this point.
            isSpinning = false;
        }

     




    }
}
