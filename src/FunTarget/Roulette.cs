/*
 * Drives a physics wheel for each draw. Rotate gives the Rigidbody2D a fixed angular velocity, and
 * SpinThenStop lets it turn freely for three seconds. It then switches physics off and hands the
 * current angle to SmoothRotate, which eases the wheel onto the slot for TargetReward. When the
 * easing ends, the win chain plays sounds, clears or keeps bets, refreshes draw data through
 * ApiHandler and asks UIManager to blink the winning button. isSpinning is the shared guard:
 * Rotate sets it, and settling or an invalid target clears it, so a Rotate call during a spin does
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FunTarget
{
    public class Roulette : MonoBehaviour
    {
        //HOLDINGS
        Rigidbody2D rbody;
        /// <summary>
        /// Angular velocity in degrees per second given to the body when a spin starts; the
        /// negative sign makes the z angle decrease, the same direction SmoothRotate keeps when it
        /// lerps toward a negative slot angle.
        /// </summary>
        float RotatePower = -600;
        public float StopTime = 2f;
        public int TargetReward = 1;
        bool isSpinning = false;
        /// <summary>
        /// Wheel slots in order: each even index holds one number from 0 to 9 and every odd index
        /// holds -1, and each index pairs with the same index in angles.
        /// </summary>
        int[] rewards = new int[]
        {
            1, -1, 0, -1, 9, -1, 8, -1, 7, -1, 6, -1, 5, -1,
            4, -1, 3, -1, 2, -1
        };
        /// <summary>
        /// Z rotation that shows each slot, starting at -2 and stepping by -18 degrees so the 20
        /// slots cover 360 degrees; index 4, which holds reward 9, sits at -2 - 18 * 4 = -74.
        /// </summary>
        float[] angles = new float[]
        {-2, -20, -38, -56, -74, -92, -110, -128, -146, -164, -182, -200, -218, -236,
            -254, -272, -290, -308, -326, -344};
        bool showRebet = false;
 
     //LIFECYCLES
        void Start()
        {
            // Cached once; Rotate and SpinThenStop toggle its simulation to switch between physics
            // spinning and scripted easing.
            rbody = GetComponent<Rigidbody2D>();
        }
  
     //METHODS
        public void SetWheelAngle(int result)
        {
            // Snaps the wheel straight to a result's slot with no animation; -1 and any value not
            // found in rewards leave the rotation unchanged.
            int rewardValue = result;

            if (rewardValue != -1)
            {
                int rewardIndex = GetIndexForReward(rewardValue);
           
                if (rewardIndex != -1)
                {
                    float targetAngle = angles[rewardIndex];
                    transform.eulerAngles = new Vector3(0, 0, targetAngle);
                }
            }
        }


        /// <summary>
        /// Starts a spin only when none is running. It locks the betting buttons through UIManager
        /// before the wheel moves, then lets physics turn the body at RotatePower until
        /// SpinThenStop takes over.
        /// </summary>
        public void Rotate()
        {

            if (isSpinning == false)
            {
                UIManager.Instance.StopBetWinGlow();
                
                UIManager.Instance.SetButtonInteractable(false);
                if(BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    showRebet = true;
                }
                SoundManager.Instance.PlayWheelRotateSound();
                UIManager.Instance.FunTargetAnim.StartMiddleAnimation();
                isSpinning = true;
                // Physics drives only the free spin; SpinThenStop turns simulation off again so
                // the body's velocity does not fight the scripted easing.
                rbody.simulated = true;
                rbody.angularVelocity = RotatePower;
                StartCoroutine(SpinThenStop());
            }
        }

        /// <summary>
        /// TargetReward is read only after the three-second wait, so other code may set it while
        /// the wheel is still turning.
        /// </summary>
        IEnumerator SpinThenStop()
        {
            yield return new WaitForSeconds(3);
            print("Target Reward After Spin: " + TargetReward);

            // Get correct index
            int targetIndex = GetIndexForReward(TargetReward);

            // A value with no slot ends the spin on the spot: physics is off and isSpinning is
            // cleared, but no reward or glow step runs, so the buttons stay as Rotate left them.
            if (targetIndex == -1)
            {
                Debug.LogError($"Invalid Reward Value: {TargetReward}");
                isSpinning = false;
                rbody.angularVelocity = 0;
                rbody.simulated = false;
                yield break;
            }

            // Stop wheel
            rbody.simulated = false;
            rbody.angularVelocity = 0;

            // eulerAngles.z reads back in the 0 to 360 range while slot angles are negative, so
            // the lerp in SmoothRotate moves downward, the way the wheel was spinning; from 200 to
            // -74 it turns 274 degrees.
            float currentAngle = transform.eulerAngles.z;
            float targetAngle = angles[targetIndex];

            // Keep rotating in the spin direction
            if (targetAngle > currentAngle)
            {
                targetAngle -= 360f;
            }

            // Smooth rotation to correct angle
            StartCoroutine(SmoothRotate(currentAngle, targetAngle, 2.0f));
        }


      
        IEnumerator StopAtTarget(int targetIndex)
        {
            yield return new WaitForSeconds(StopTime);

            rbody.simulated = false;
            rbody.angularVelocity = 0;

            float targetAngle = angles[targetIndex];  // Get target angle
            float currentAngle = transform.eulerAngles.z;  // Get current angle

            // Ensure - 360 Style Rotation
            if (targetAngle < currentAngle)
            {
                targetAngle += 360;
            }

            // Smooth rotation to target angle
            StartCoroutine(SmoothRotate(currentAngle, targetAngle, 2.0f));
        }


        /// <summary>
        /// Eases the z angle from startAngle to targetAngle over duration seconds, one step per
        /// frame, then ends the spin and starts the reward chain.
        /// </summary>
        IEnumerator SmoothRotate(float startAngle, float targetAngle, float duration)
        {
            UIManager.Instance.FunTargetAnim.StopMiddleAnimation();
            float elapsedTime = 0f;

            while (elapsedTime < duration)
            {     
                float lerpFactor = elapsedTime / duration;
                // Cubic ease-out: at half the time, t = 0.5 gives 1 - 0.5^3 = 0.875, so the wheel
                // has covered 87.5% of the turn and slows toward the end.
                lerpFactor = 1 - Mathf.Pow(1 - lerpFactor, 3);
                float newAngle = Mathf.Lerp(startAngle, targetAngle, lerpFactor);

                transform.eulerAngles = new Vector3(0, 0, newAngle); 
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            // StopWheelRotateSound stops the shared effects source, so any effect still playing is
            // cut, not only the wheel clip. The loop can exit short of the target, so the angle is
            // set exactly below; C# % keeps the sign, so -74 % 360 stays -74.
            SoundManager.Instance.StopWheelRotateSound();
            // Ensure it stops perfectly at the target angle
            transform.eulerAngles = new Vector3(0, 0, targetAngle % 360);
            // Cleared before GetReward, so a new Rotate is accepted as soon as the result has been
            // handled.
            isSpinning = false;
            GetReward();
            UIManager.Instance.SetWinValueGlow();
        }
        #region Helper
        /// <summary>
        /// Linear search returning the first matching index, or -1 when the value is absent;
        /// because -1 also fills slots, asking for -1 returns index 1.
        /// </summary>
        int GetIndexForReward(int rewardValue)
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i] == rewardValue)
                {
                    return i;
                }
            }
            return -1; // Invalid reward value
        }
        #endregion


        public void GetReward()
        {
            Win();
        }
        /// <summary>
        /// Order matters: sounds and bet clearing run first, isSpinning is cleared, and only then
        /// does UpdateGameState refresh draw data and the win display.
        /// </summary>
        public void Win()
        {
            HandleWinSounds();
            HandleBoosterDisplay();
            CleanupAfterWin();
            UpdateGameState();
        }
        /// <summary>
        /// Branches on the win amount ApiHandler holds. A positive amount plays the win clip, opens
        /// the take popup only outside printer mode and refreshes the draw balance. Otherwise the
        /// lose clip plays and bets are dropped without refund, but only if anything was bet.
        /// </summary>
        void HandleWinSounds()
        {
            SoundManager.Instance.StopWheelRotateSound();

            // Check if win value is 0 or less than 0
            if (ApiHandler.Instance.GetWinAmountValue() > 0)
            {
                // Win value is greater than 0, braletra sound
                SoundManager.Instance.BraleTraSound();
                
                if (UIManager.Instance.m_TakeWinPopUp != null && !ApiHandler.Instance.isPrinterEnabled)
                {
                    UIManager.Instance.m_TakeWinPopUp.SetActive(true);
                }
                ApiHandler.Instance.FetchDrawBalance();
            }
            else
            {
                // Win value is 0 or less, play lose sound only if something was bet
                if (BetManager.Instance.GetTotalBetAmount() > 0)
                {
                    SoundManager.Instance.PlayLooseSound();
                    BetManager.Instance.ClearPlayerBetsAndNoReturnCoins();
                }
            }
        }
        void HandleBoosterDisplay()
        {
            
        }
        void CleanupAfterWin()
        {
            isSpinning = false;
        }
        void UpdateGameState()
        {
            // In printer mode bets are cleared with coins returned and buttons re-enabled here;
            // outside it, SetTotalWinAmountValue below sets button state from the win amount.
            if (ApiHandler.Instance.isPrinterEnabled)
            {
                BetManager.Instance.ClearAllBetAndReturnCoins();
                UIManager.Instance.SetButtonInteractable(true);
            }

            UIManager.Instance.infoPanel.CancelTicketButton.interactable = true;
            ApiHandler.Instance.GetTimer();
            ApiHandler.Instance.FetchNextDrawTime();
            ApiHandler.Instance.FetchLastDrawResults();
            UIManager.Instance.SetTotalWinAmountValue();
        }

        /// <summary>
        /// Returns the reward the last spin aimed at; UIManager.SetWinValueGlow maps it to a button
        /// to blink.
        /// </summary>
        public int GetWinNumber()
        {
            return TargetReward;
        }
    }
}
