/*
 * Shows health as child pips under pips, where child i stands for health point i+1, and plays a
 * low-health sound. HealthDamaged animates each active pip at or above the new health index up,
 * tilted and fading, then deactivates it. HealthAdded pops inactive pips below the new health back
 * in with a staggered scale and wobble. Both store lastHealth, which the pause and scene handlers
 * registered in Awake use to decide whether to restart the sound. UpdateView only activates the
 * first health pips, with no animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Wytchwood
{
    public class HealthBar : MonoBehaviour
    {
        public RectTransform rect;
        public RectTransform pips;
        public AudioSource LowHealthSound;

        /// <summary>
        /// Times are in seconds; pips rise 25 local units when damaged.
        /// </summary>
        const float pipAnimTime = 0.3f;
        const float pipDelayTime = 0.2f;
        const float pipAnimYDistance = 25f;

        private int lastHealth;

        #region Unity Functions

        private void Awake()
        {
            rect = GetComponent<RectTransform>();

            // Pausing or changing scenes stops the sound, while unpausing or initializing a scene
            // may restart it.
            Engine.Instance.Event_GamePaused.AddListener(OnEvent_PauseHealthLow);
            Engine.Instance.Event_GameUnpaused.AddListener(OnEvent_ResumeHealthLow);
            Engine.Instance.Event_ChangeScenes.AddListener(OnEvent_PauseHealthLow);
            Engine.Instance.Event_InitializingScene.AddListener(OnEvent_ResumeHealthLow);
        }

        private void Start()
        {
            LowHealthSound.Stop();

            // Routes the sound through the game mixer group.
            LowHealthSound.outputAudioMixerGroup = WytchAudio.Instance.GameGroup;
        }

        #endregion

        public void UpdateView(int health)
        {
            // GetChild is indexed directly, so health must not exceed pips.childCount. Pips beyond
            // health are never deactivated here.
            for (int i = 0; i < health; i++)
            {
                Transform pip = pips.GetChild(i);

                if (pip == null) continue;

                pip.gameObject.SetActive(true);
            }
        }

        public void HealthDamaged(int health)
        {
            lastHealth = health;

            // Animate each enabled pip from the right-most one leftwards until we reach the player's new health
            int loopCount = pips.childCount - 1;
            int numberCount = 0;

            // For example, with 5 pips and health dropping to 3, i runs 4 then 3, and those active
            // pips get delays of 0 and 0.2 seconds.
            for (int i = loopCount; i >= health; i--)
            {
                Transform pip = pips.GetChild(i);
                
                if (pip == null) continue;

                // Skip disabled pips
                if (pip.gameObject.activeInHierarchy == false) continue;

                // Get pip components
                RectTransform pipRect = pip.GetComponent<RectTransform>();
                Image pipImage = pip.GetComponent<Image>();

                // Calculate animation delay and direction            
                float delayTime = 0.2f * numberCount;
                float randomRotation = Random.Range(-30f, 30f);

                Vector3 originalPosition = pipRect.localPosition;

                Sequence pipSequence = DOTween.Sequence();
                // The rise and the fall back to the saved position each take pipAnimTime. The
                // prepended interval delays only these two steps.
                pipSequence.Append(pipRect.DOLocalMove(new Vector3(pipRect.localPosition.x, pipRect.localPosition.y + pipAnimYDistance, pipRect.localPosition.z), pipAnimTime).SetEase(Ease.OutCirc));
                pipSequence.Append(pipRect.DOLocalMove(originalPosition, pipAnimTime).SetEase(Ease.InCirc));
                pipSequence.PrependInterval(delayTime);

                // Rotation
                pipSequence.Insert(0f, pipRect.DORotate(new Vector3(0f, 0f, randomRotation), pipAnimTime, RotateMode.Fast));

                // Finale
                pipSequence.Insert(0f, DOTween.To(() => pipImage.color, x => pipImage.color = x, Color.clear, pipAnimTime).SetEase(Ease.InQuint).OnComplete(() => PipAnimationComplete(pip.gameObject)));

                numberCount++;
            }

            // Exactly 1 health starts the sound and 0 or less stops it; other values leave it
            // unchanged.
            if (health == 1)
            {
                LowHealthSound.Play();
            }
            else if (health <= 0)
            {
                LowHealthSound.Stop();
            }
        }

        public void HealthAdded(int health)
        {
            lastHealth = health;

            // Animate each disabled pip in from the left-most one rightwards until we reach enough pips to cover the player's new health
            int numberCount = 0;

            // For example, going from 2 to 4 health with pips 0 and 1 active, pips 2 and 3 animate
            // with delays of 0 and 0.2 seconds.
            for (int i = 0; i < health; i++)
            {
                Transform pip = pips.GetChild(i);

                if (pip == null) continue;

                // Skip enabled pips
                if (pip.gameObject.activeInHierarchy == true) continue;

                // Get pip components
                RectTransform pipRect = pip.GetComponent<RectTransform>();
                Image pipImage = pip.GetComponent<Image>();

                // Calculate animation delay and direction            
                float delayTime = 0.2f * numberCount;

                // Undoes the damage animation's fade and tilt, and starts from zero scale for the
                // pop-in.
                pip.localScale = Vector3.zero;
                pip.localRotation = Quaternion.identity;
                pipImage.color = Color.white;

                Sequence pipSequence = DOTween.Sequence();

                // Rotation

                float randomRotation = Random.Range(-15f, 15f);

                pipSequence.Append(pipRect.DORotate(new Vector3(0f, 0f, randomRotation), 0.15f, RotateMode.Fast));
                pipSequence.Append(pipRect.DORotate(new Vector3(0f, 0f, 0f), 0.15f, RotateMode.Fast));

                pipSequence.PrependInterval(delayTime);

                // Scale
                pipSequence.Insert(0f, pipRect.DOScale(Vector3.one, pipSequence.Duration(true)).SetEase(Ease.OutBack));

                pip.gameObject.SetActive(true);

                numberCount++;
            }

            // Healing to 1 health leaves the sound as it was.
            if (health > 1)
            {
                LowHealthSound.Stop();
            }
        }

        private void PipAnimationComplete(GameObject pip)
        {
            pip.SetActive(false);
        }

        #region Management functions

        private void OnEvent_PauseHealthLow()
        {
            LowHealthSound.Stop();
        }

        private void OnEvent_ResumeHealthLow()
        {
            // Restarts only at exactly 1 health while the player object is active.
            if (lastHealth == 1 && Player.Instance.gameObject.activeInHierarchy == true)
            {
                LowHealthSound.Play();
            }
        }
        #endregion
    }
}
