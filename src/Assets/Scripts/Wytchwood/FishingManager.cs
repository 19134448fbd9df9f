/*
 * Runs the fishing minigame from cast to catch. StartFishing takes a cast bait, points the camera
 * and ground renderer at its underwater eye, freezes time and flags a spring joint to be built on
 * the next Update. While a bait is set, each Update keeps the player locked in place. Once
 * IsHooked is true, Update turns the joint's stretch into a tension value, drains or restores the
 * fish's stamina, and marks the fish caught at a stamina threshold. Interact on a caught fish in
 * range lands it and spawns a loot-table fish. Cancel, or tension held too high, ends the session
 * through StopFishing. IsHooked, FishBody, FishCharacter and FishStamina are only cleared here, so
 * they must be set before the hooked path runs.
 */
using System.Collections;
using UnityEngine;
using Rewired;
using UnityDebugHelper;

namespace Wytchwood
{
    public class FishingManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance that is enabled; any later instance leaves it unchanged.
        /// </summary>
        public static FishingManager Instance;

        /// <summary>
        /// A joint stretch below this gives a curve input of 0 and above TensionMaxDistance gives
        /// 1, with a linear ramp in between; for example, a stretch of 2.45 gives (2.45 - 2) / 0.9
        /// = 0.5.
        /// </summary>
        public float TensionMinDistance = 2f;
        public float TensionMaxDistance = 2.9f;

        /// <summary>
        /// Both are applied once per frame with no deltaTime scaling: Lower while the stretch is
        /// inside the tension band, and Raise otherwise.
        /// </summary>
        public float StaminaLowerRate = 0.1f;
        public float StaminaRaiseRate = 0.01f;

        public float LineJointSpring = 3f;

        [LargeCurveEditor]
        public AnimationCurve TensionCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [LargeCurveEditor]
        public AnimationCurve TensionSfxCurve = AnimationCurve.Linear(0, 0, 1, 1);

        /// <summary>
        /// The fish becomes caught once FishStamina.Percent falls to this value or below.
        /// </summary>
        public float StaminaCatchThreshold = 0.25f;

        /// <summary>
        /// Seconds between tension ticks; these ticks also drive the line-snap counter.
        /// </summary>
        public float TensionSfxRate = 1f;

        /// <summary>
        /// With the default of 4, the line snaps on the fifth tick in a row above
        /// MaxCurrentTension, because the counter counts 0 to 4 before the check passes.
        /// </summary>
        public float NumLineSnapTicks = 4f;
        public float MaxCurrentTension = 0.95f;

        /// <summary>
        /// Fraction of the gap closed each frame; moving from 0 toward a target of 1 gives 0.075
        /// after one frame.
        /// </summary>
        public float TensionLerpRate = .075f;

        public FishTarget FishTargetPrefab;
        public GameObject FishingSplashPrefab;
        public CameraTarget CameraTarget;
        public GroundRenderer GroundRenderer;

        public bool LineIsCast { get; set; }
        public FishBait FishBait { get; private set; }
        public Stamina FishStamina { get; set; }
        public Rigidbody FishBody { get; set; }
        public FishCharacter FishCharacter { get; set; }
        public SpringJoint LineTensionJoint { get; private set; }

        public bool IsFishing { get { return FishBait != null; } }
        public float RealTension { get; private set; }
        public float CurrentTension { get; private set; }

        public Color NoTensionColor;
        public Color TensionColor;
        public Color MaxTensionColor;
        /// <summary>
        /// Gates all tension, stamina and catch logic in Update.
        /// </summary>
        public bool IsHooked;
        private Rewired.Player input;
        private GameObject camFollowObj;

        private PlayerCharacter player;
        /// <summary>
        /// Set by StartFishing and consumed once by the next Update, which adds the joint there.
        /// </summary>
        private bool createNonBuggedSpringJoint;
        private GameObject splashObj;
        private float destroySplashAt;
        private float nextTensionSfxAt;
        /// <summary>
        /// Latch that is set on the first caught frame and cleared only after the fish is no longer
        /// caught and nextCanCatchSfxAt has passed.
        /// </summary>
        private bool playedCanCatchSfx;
        private float nextCanCatchSfxAt;
        /// <summary>
        /// Counts consecutive tension ticks above MaxCurrentTension; any tick at or below that
        /// value resets it to 0.
        /// </summary>
        private int currentSnapTick;
        private GameObject currConsoleMessage;
        /// <summary>
        /// Whether the caught fish was within MinFishDistFromPlayer at the last check; prompts are
        /// reposted only when this changes.
        /// </summary>
        private bool prevInFishingArea;

        /// <summary>
        /// Reads FishCharacter directly, so FishCharacter must be set before this is used.
        /// </summary>
        public bool IsFishCaught { get { return FishCharacter.IsCaught; } }
        /// <summary>
        /// The distance is measured from the bait's underwater eye to the player.
        /// </summary>
        public const float MinFishDistFromPlayer = 10f;

        void OnEnable()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Polls every 0.01 s until the Engine is ready, then caches the player, the Rewired player
        /// 0 input and the scene singletons that Update and StartFishing use.
        /// </summary>
        IEnumerator Start()
        {
            while (!Engine.Instance.IsReady)
            {
                yield return new WaitForSeconds(.01f);
            }

            this.player = Player.Instance.Character;

            this.input = ReInput.players.GetPlayer(0);

            this.CameraTarget = Wytchwood.CameraTarget.Instance;
            this.GroundRenderer = global::GroundRenderer.Instance;
        }

        /// <summary>
        /// Loads the bait prefab by name from Resources and gives it to the body of water of the
        /// first FishingBench whose activeBench is true.
        /// </summary>
        public void SetBait(string baitName)
        {
            GameObject myFishBaitPrefab = Resources.Load<GameObject>("Entities/items/Fishing/Bait/" + baitName);
            object[] allFishingAreas = FindObjectsOfType(typeof(FishingBench));
            FishingBench myFishingArea = new FishingBench();
            foreach (FishingBench area in allFishingAreas)
            {
                if (area.activeBench)
                {
                    myFishingArea = area;
                    break;
                }
            }
            myFishingArea.bodyOfWater.currentBait = myFishBaitPrefab;
            print("Used " + baitName + " on water");
        }

        void Update()
        {
            bool playTensionSfx = false;

            if (createNonBuggedSpringJoint)
            {
                // Anchors the joint on the eye and connects it to the hook's origin with a max
                // distance of 2, so the stretch measured below grows as the two separate.
                LineTensionJoint = FishBait.UnderwaterEyeObj.AddComponent<SpringJoint>();
                LineTensionJoint.autoConfigureConnectedAnchor = false;
                LineTensionJoint.connectedBody = FishBait.UnderwaterHookObj.GetComponent<Rigidbody>();
                LineTensionJoint.connectedAnchor = Vector3.zero;
                LineTensionJoint.minDistance = 0;
                LineTensionJoint.maxDistance = 2;
                LineTensionJoint.spring = LineJointSpring;
                createNonBuggedSpringJoint = false;
            }

            // The splash is removed 0.2 s after StartFishing created it.
            if (splashObj != null && destroySplashAt < Time.time)
            {
                Destroy(splashObj);
                splashObj = null;
            }

            if (IsFishing)
            {
                // Pushed one second ahead on every frame, so the lock holds while fishing;
                // StopFishing zeroes both fields so the lock ends at once.
                player.LockTargetFacingUntil = Time.time + 1f;
                player.StallMovementUntil = Time.time + 1f;

                if (IsHooked)
                {

                    bool isFishShaking = false;
                    bool addTension = false;

                    // World positions of both joint anchors; their distance is the line stretch.
                    Vector3 one = LineTensionJoint.transform.TransformPoint(LineTensionJoint.anchor);
                    Vector3 other = LineTensionJoint.connectedBody.transform.TransformPoint(LineTensionJoint.connectedAnchor);
                    float dist = Vector3.Distance(one, other);
                    float dt;
                    if (dist < TensionMinDistance)
                    {
                        dt = 0f;
                    }
                    else if (dist > TensionMaxDistance)
                    {
                        dt = 1f;
                    }
                    else
                    {
                        dt = (dist - TensionMinDistance) / (TensionMaxDistance - TensionMinDistance);
                        addTension = true;
                        isFishShaking = true;
                    }
                    RealTension = TensionCurve.Evaluate(dt);
                    // Smoothing keeps the bar and the sound from jumping when the stretch changes
                    // suddenly.
                    CurrentTension = Mathf.Lerp(CurrentTension, RealTension, TensionLerpRate);
                    Color color;
                    // Below 0.4 shows no tension; from 0.4 to under 0.75 shows tension; 0.75 and
                    // above shows max. Both of the upper two bands request a tension tick.
                    if (CurrentTension < 0.4f)
                    {
                        color = NoTensionColor;
                    }
                    else if (CurrentTension < 0.75f)
                    {
                        color = TensionColor;
                        playTensionSfx = true;
                    }
                    else
                    {
                        color = MaxTensionColor;
                        playTensionSfx = true;
                    }
                    // Above this value, rumble and the tick are forced even when the stretch is
                    // outside the band.
                    if (CurrentTension > MaxCurrentTension)
                    {
                        addTension = true;
                        playTensionSfx = true;
                    }
                    // The bar is drawn midway between the eye and the hook.
                    Vector3 center = (one + other) * .5f;
                    DebugHelper.Instance.ShowProgressBar(FishBait.gameObject, CurrentTension, 1f, color, center);
                    if (addTension)
                    {
                        Player.Instance.PlayerInput.Rumble(CurrentTension, CurrentTension, .1f, .1f);
                    }


                    bool fishWasCaught = false;

                    //The hook reached the fish, so reel it in!
                    bool isCaughtThreshold = FishStamina.Percent <= StaminaCatchThreshold;
                    // IsCaught stays true until StopFishing resets it; fishWasCaught marks only
                    // the frame where it turns true, so a prompt is posted then even if the range
                    // state did not change.
                    if (!FishCharacter.IsCaught && isCaughtThreshold)
                    {
                        FishCharacter.IsCaught = true;
                        fishWasCaught = true;
                    }

                    // Replaces the console message only when the fish crosses the range boundary
                    // or has just been caught, which avoids reposting it every frame.
                    if (FishCharacter.IsCaught)
                    {
                        float fishDistanceFromPlayer = Vector3.Distance(FishBait.UnderwaterEyeObj.transform.position, player.transform.position);
                        bool isWithinFishingArea = false;
                        if (fishDistanceFromPlayer <= MinFishDistFromPlayer)
                        {
                            isWithinFishingArea = true;
                        }
                        if (isWithinFishingArea == false)
                        {
                            if (prevInFishingArea || fishWasCaught)
                            {
                                if (currConsoleMessage != null)
                                {
                                    Destroy(currConsoleMessage);
                                }
                                currConsoleMessage = UIGame.AddConsoleMessageGetObj("Reel it in!", ConsoleMessageType.Default);
                            }
                        }
                        else
                        {
                            if (!prevInFishingArea || fishWasCaught)
                            {
                                if (currConsoleMessage != null)
                                {
                                    Destroy(currConsoleMessage);
                                }
                                currConsoleMessage = UIGame.AddConsoleMessageGetObj("Press <sprite=0> to catch the fish!", ConsoleMessageType.Default);
                            }
                        }
                        prevInFishingArea = isWithinFishingArea;
                    }

                    // Only a stretch strictly inside the band tires the fish; a slack or
                    // overstretched line lets it recover.
                    if (isFishShaking)
                    {
                        FishStamina.Lower(StaminaLowerRate);
                    }
                    else
                    {
                        FishStamina.Raise(StaminaRaiseRate);
                    }

                    // Shows full stamina in green once the fish is caught, and the live stamina in
                    // yellow before that.
                    DebugHelper.Instance.ShowProgressBar(FishBody.gameObject,
                    FishCharacter.IsCaught ? FishStamina.MaxStamina : FishStamina.Current,
                    FishStamina.MaxStamina,
                    FishCharacter.IsCaught ? Color.green : Color.yellow);
                }

                // Uses prevInFishingArea as updated this frame; this check runs even when the fish
                // is not hooked.
                bool hasCaughtFish = FishCharacter != null && FishCharacter.IsCaught && prevInFishingArea && input.GetButtonDown(RewiredActions.INTERACT);
                if (hasCaughtFish)
                {
                    // The fish is destroyed and FishBody cleared before StopFishing, so
                    // StopFishing skips rebuilding its Rigidbody.
                    GameObject fish = FishBody.gameObject;
                    Debug.Log("You caught it!");
                    Destroy(fish);
                    FishBody = null;
                    StopFishing();

                    //Grab the fish from the loottable and spawn it in a rand position
                    GameObject fishToSpawn = Engine.Instance.CurrentSceneProperties.GetFishFromTable();

                    // Takes the first fishable area the player is in and gets a spawn point from
                    // it relative to the player's position.
                    InArea[] areas = Player.Instance.GetComponents<InArea>();

                    Area fishableArea = null;

                    foreach(InArea area in areas)
                    {
                        if(area.Area.Tags.Contains("fishable"))
                        {
                            fishableArea = area.Area;
                            break;
                        }
                    }

                    Vector3 spawnPos = fishableArea.GetRandomPoint(Player.Instance.transform.position);   

                    // A null result from the loot table spawns nothing.
                    if(fishToSpawn != null)
                    {
                        Instantiate(fishToSpawn, spawnPos, new Quaternion(0, 0, 0, 0));
                    }

                    if (currConsoleMessage != null)
                    {
                        Destroy(currConsoleMessage);
                    }
                }
                //If we didn't catch the fish, pull the rod out early
                else if (input.GetButtonDown(RewiredActions.CANCEL))
                {
                    StopFishing();
                }
            }

            // Runs at most once per TensionSfxRate, only while hooked, only when a tick was
            // requested, and only before the fish is caught.
            if ((FishCharacter == null || !FishCharacter.IsCaught) && playTensionSfx && IsHooked && nextTensionSfxAt < Time.time)
            {
                bool snapLine = false;
                if (CurrentTension > MaxCurrentTension)
                {
                    if (currentSnapTick >= NumLineSnapTicks)
                    {
                        snapLine = true;
                        currentSnapTick = 0;
                    }
                    else
                    {
                        currentSnapTick++;
                    }
                }
                else
                {
                    currentSnapTick = 0;
                }

                if (snapLine)
                {
                    StopFishing();
                }

                nextTensionSfxAt = Time.time + TensionSfxRate;
            }

            if (FishCharacter != null && FishCharacter.IsCaught && !playedCanCatchSfx)
            {
                playedCanCatchSfx = true;
                // Keeps the latch set for at least one second, so a catch that ends quickly cannot
                // trigger it again right away.
                nextCanCatchSfxAt = Time.time + 1f; //Length of audio clip
            }
            else if (playedCanCatchSfx)
            {
                if ((FishCharacter == null || !FishCharacter.IsCaught) && nextCanCatchSfxAt < Time.time)
                {
                    playedCanCatchSfx = false;
                }
            }
        }

        /// <summary>
        /// Saves the current camera target so StopFishing can restore it. Swaps the bait graphic
        /// for its underwater eye and hook, places the hook 0.2 units along x, and spawns a
        /// short-lived splash at the bait.
        /// </summary>
        public void StartFishing(FishBait bait)
        {
            FishBait = bait;
            camFollowObj = CameraTarget.ObjectToFollow;
            CameraTarget.ObjectToFollow = FishBait.UnderwaterEyeObj;
            WytchCamera.Instance.characterToFollow = FishBait.UnderwaterEyeObj.transform;
            GroundRenderer.SetFollowObject(FishBait.UnderwaterEyeObj);
            bait.GraphicsObj.SetActive(false);
            bait.UnderwaterEyeObj.SetActive(true);
            bait.UnderwaterHookObj.SetActive(true);
            bait.EyeBody.gameObject.transform.position = bait.transform.position;
            bait.UnderwaterHookObj.transform.position = bait.transform.position + new Vector3(.2f, 0f, 0f);

            splashObj = Instantiate(FishingSplashPrefab);
            splashObj.transform.position = bait.transform.position;
            destroySplashAt = Time.time + .2f;

            createNonBuggedSpringJoint = true;
            UIGame.Instance.EnableRemoteControl();
            TimeManager.Instance.FreezeTime();
        }

        /// <summary>
        /// Requires a bait to be set, since the bait's object is destroyed. If a fish body is
        /// present, its hook joints and IsHooked component are removed and its Rigidbody is
        /// replaced with a new one that keeps the mass and drag values. DestroyImmediate is needed
        /// because Unity allows one Rigidbody per GameObject, so a deferred Destroy would make
        /// AddComponent fail.
        /// </summary>
        public void StopFishing()
        {
            if (FishBody != null)
            {
                FishBody.GetComponent<IsHooked>().DestroyJoints();
                Destroy(FishBody.gameObject.GetComponent<IsHooked>());
                var go = FishBody.gameObject;
                var mass = FishBody.mass;
                var drag = FishBody.drag;
                var angDrag = FishBody.angularDrag;
                DestroyImmediate(FishBody);
                FishBody = go.AddComponent<Rigidbody>();
                FishBody.mass = mass;
                FishBody.drag = drag;
                FishBody.angularDrag = angDrag;
                FishCharacter.IsCaught = false;
            }

            CameraTarget.ObjectToFollow = camFollowObj;
            WytchCamera.Instance.characterToFollow = Player.Instance.transform;
            GroundRenderer.SetFollowObject(camFollowObj);
            Destroy(FishBait.gameObject);

            UIGame.Instance.DisableRemoteControl();

            LineIsCast = false;

            TimeManager.Instance.UnfreezeTime();

            // Clears every session reference, which ends IsFishing and the hooked branch on the
            // next Update.
            IsHooked = false;
            FishCharacter = null;
            FishBody = null;
            FishBait = null;

            player.LockTargetFacingUntil = 0f;
            player.StallMovementUntil = 0f;
            LineTensionJoint = null;
        }
    }
}
