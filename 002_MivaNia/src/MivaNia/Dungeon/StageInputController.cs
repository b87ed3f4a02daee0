/*
 * Turns touch drags into grid moves and short presses into taps. Update feeds each touch phase to
 * handlers that track one finger at a time. OnTouch sums recent movement deltas until they cross a
 * threshold along a clearly dominant axis, firing the first move at once and queueing later turns.
 * While the finger stays down, Update repeats the current move every repeatInterval and switches
 * to a queued direction when CanMove allows it. After release the move state lingers briefly,
 * which blocks a new touch from starting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
    public class StageInputController : MonoBehaviour
    {
        public Camera stageCam;

        private int currentTouchId;
        /// <summary>
        /// Holds turns requested during a drag, taken one per repeat; the enqueue rule never places
        /// two equal turns next to each other.
        /// </summary>
        private Queue<Direction> queuedDirections = new Queue<Direction>();
        private Direction prevQueuedDirection;
        private float moveStartTime;
        private Vector3 prevMousePosition;
        /// <summary>
        /// Screen position where the tracked touch began; null when no finger is tracked.
        /// </summary>
        private Vector2? touchPosition;
        /// <summary>
        /// Direction of the move in progress; it survives the finger lifting until the release
        /// timeout in Update.
        /// </summary>
        private Direction? moveDirection;
        /// <summary>
        /// Pixel sums that lock a direction: the first applies to a new move, and the larger
        /// secondary one applies to turning during a move.
        /// </summary>
        public float alignmentLockThreshold = 5.0f;
        public float alignmentLockThresholdSecondary = 20.0f;

        public float repeatInterval = 0.25f;
        public float repeatDelay = 0.15f;
        public float keyboardRepeatDelay = 0.25f;
        public float keyboardRepeatInterval = 0.12f;

        public float tapThreshold = 4.0f;
        /// <summary>
        /// Queried before switching to a queued direction; the default allows every turn.
        /// </summary>
        public Func<Direction, bool> CanMove = _ => true;
        public event Action<Direction, bool> OnMove = (a, b) => { };
        public event Action<Vector3> OnTap = _ => { };

        void Awake()
        {
            // The thresholds are in pixels, so lower-density screens use smaller ones. At 200 dpi
            // or less they are halved (5 becomes 2.5), up to 300 dpi they are scaled by 0.7, and
            // above that they are kept. Screen.dpi is 0 when unknown, which takes the halving
            // branch.
            if (Screen.dpi <= 200)
            {
                alignmentLockThreshold *= 0.5f;
                alignmentLockThresholdSecondary *= 0.5f;
                tapThreshold *= 0.5f;
            }
            else if (Screen.dpi <= 300)
            {
                alignmentLockThreshold *= 0.7f;
                alignmentLockThresholdSecondary *= 0.7f;
                tapThreshold *= 0.7f;
            }
        }
        
        public void Reset()
        {
            // This does not clear samples; OnTouchBegan does that when the next touch starts.
            touchPosition = null;
            moveDirection = null;
            queuedDirections.Clear();
        }
        
        void OnEnable()
        {
            Reset();
        }

        void OnDisable()
        {
            Reset();
        }

        struct Sample
        {
            public float t;
            public Vector2 d;
        }
        private List<Sample> samples = new List<Sample>();

        private void OnTouchBegan(int id, Vector2 position)
        {
            if (EventSystemExt.IsPointerOverGameObject(id))
                return;
            // A second finger, or a new touch before a released move has timed out, is ignored.
            if (touchPosition.HasValue || moveDirection.HasValue)
                return;

            currentTouchId = id;
            touchPosition = position;
            queuedDirections.Clear();
            samples.Clear();
        }

        private void OnTouch(int id, Vector2 position, Vector2 deltaPosition)
        {
            if (!touchPosition.HasValue || id != currentTouchId)
                return;
            // Drags that started in the top 10% of the screen never produce moves, though they can
            // still end as taps.
            if (touchPosition.Value.y > 0.90f * Screen.height)
                return;

            var t = Time.time;
            samples.Add(new Sample { t = t, d = deltaPosition });
            // Keeps only the last second of deltas.
            while (samples.Count > 0 && samples[0].t < t - 1.0f)
            {
                samples.RemoveAt(0);
            }
            var s = Vector2.zero;
            // Sums from the newest sample backwards, so the shortest recent stretch that crosses
            // the threshold decides the direction.
            for (var i = samples.Count - 1; i >= 0; --i)
            {
                s = s + samples[i].d;
                var threshold = !moveDirection.HasValue ? alignmentLockThreshold : alignmentLockThresholdSecondary;
                if (Math.Abs(s.x) >= threshold || Math.Abs(s.y) >= threshold)
                {
                    Direction? dir = null;
                    // A direction needs one axis at least twice the other. Example with threshold
                    // 5: deltas (3,0) and then older (4,1) sum to (7,1), giving E. A sum of (8,6)
                    // gives no direction, so older samples are added.
                    if (Math.Abs(s.x) >= Math.Abs(s.y) * 2)
                    {
                        dir = (s.x > 0) ? Direction.E : Direction.W;
                    }
                    else if (Math.Abs(s.y) >= Math.Abs(s.x) * 2)
                    {
                        dir = (s.y > 0) ? Direction.N : Direction.S;
                    }
                    if (dir.HasValue)
                    {
                        if (!moveDirection.HasValue)
                        {
                            OnMove(dir.Value, false);
                            moveStartTime = t;
                            moveDirection = dir.Value;
                        }
                        else if (queuedDirections.Count == 0 && dir.Value != moveDirection.Value || queuedDirections.Count > 0 && dir.Value != prevQueuedDirection)
                        {
                            queuedDirections.Enqueue(dir.Value);
                            prevQueuedDirection = dir.Value;
                        }
                        // Clears the samples so the next direction is measured from fresh
                        // movement.
                        samples.Clear();
                        break;
                    }
                }
            }
        }

        private void OnTouchEnded(int id, Vector2 position)
        {
            if (!touchPosition.HasValue || id != currentTouchId)
                return;
            // A tap needs the finger to end within tapThreshold pixels of its start, compared
            // squared (4 gives 16), and off the UI. OnTap receives the start position.
            if (!EventSystem.current.IsPointerOverGameObject() && !EventSystem.current.IsPointerOverGameObject(id) && (position - touchPosition.Value).sqrMagnitude <= tapThreshold * tapThreshold)
            {
                OnTap(touchPosition.Value);
            }
            // moveDirection is left set, so repeats stop but the release timeout in Update still
            // applies.
            touchPosition = null;
        }

        private void OnTouchCancelled(int id)
        {
            if (!touchPosition.HasValue || id != currentTouchId)
                return;
            touchPosition = null;
        }

        void Update()
        {
            var touches = Input.touches;
            for (var i = 0; i < touches.Length; ++i)
            {
                var touch = touches[i];
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        OnTouchBegan(touch.fingerId, touch.position);
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        OnTouch(touch.fingerId, touch.position, touch.deltaPosition);
                        break;
                    case TouchPhase.Ended:
                        // Ended also runs OnTouch, so the last delta can still produce a move
                        // before release.
                        OnTouch(touch.fingerId, touch.position, touch.deltaPosition);
                        OnTouchEnded(touch.fingerId, touch.position);
                        break;
                    case TouchPhase.Canceled:
                        OnTouchCancelled(touch.fingerId);
                        break;
                }
            }

            if (moveDirection.HasValue)
            {
                var dt = Time.time - moveStartTime;
                if (!touchPosition.HasValue)
                {
                    // After release the move clears repeatInterval - repeatDelay after its last
                    // start, which is 0.25 - 0.15 = 0.1 s with the defaults.
                    if (dt >= repeatInterval - repeatDelay)
                    {
                        moveDirection = null;
                    }
                }
                else
                {
                    if (dt >= repeatInterval)
                    {
                        // A blocked turn stays queued, and the current direction repeats instead.
                        if (queuedDirections.Count > 0 && CanMove(queuedDirections.Peek()))
                        {
                            moveDirection = queuedDirections.Dequeue();
                        }
                        OnMove(moveDirection.Value, true);
                        // Advancing by the interval keeps a steady cadence. If the timer falls
                        // more than half an interval behind, it resyncs to now instead of firing
                        // catch-up moves.
                        moveStartTime += repeatInterval;
                        if (Time.time - moveStartTime > 0.5f * repeatInterval)
                            moveStartTime = Time.time;
                    }
                }
            }
        }
    }
}
