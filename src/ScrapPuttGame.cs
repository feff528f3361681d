/*
 * Simulates a mini-golf course in a fixed 1000 by 560 world, played as one hole or an 18-hole run.
 * StartCampaign and AdvanceHole call ResetHole, which derives par, course name, tee, cup and a
 * seeded obstacle layout from the hole number alone. The caller shoots with Launch and then calls
 * Tick each frame to move the ball, bounce it off walls and obstacles, apply water penalties and
 * detect the cup. FinishHole records totals and score once per hole. AdvanceHole only moves on
 * after a hole has completed, whether it was won or lost.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    internal sealed class ScrapPuttGame
    {
        public const float WorldWidth = 1000f;
        public const float WorldHeight = 560f;
        /// <summary>
        /// A launch speed is at most 105 × 7.6 = 798 world units per second.
        /// </summary>
        public const float MaxPullDistance = 105f;
        public const float LaunchStrength = 7.6f;
        public const float BallRadius = 9f;

        private readonly List<ScrapPuttObstacle> _obstacles = new List<ScrapPuttObstacle>();
        /// <summary>
        /// Reseeded per hole in ResetHole, so a given hole number always gets the same layout.
        /// </summary>
        private System.Random _rng = new System.Random();
        /// <summary>
        /// Time the ball has spent at rest since the last stroke; the out-of-strokes loss waits
        /// until it passes 0.28 s.
        /// </summary>
        private float _settleTimer;
        private bool _singleHoleMode;
        /// <summary>
        /// Makes FinishHole run once per hole, so totals and score are not added twice.
        /// </summary>
        private bool _holeFinalized;
        private int _courseSeed;

        public int CurrentHole { get; private set; }
        public int Par { get; private set; }
        public int Strokes { get; private set; }
        public int TotalStrokes { get; private set; }
        public int TotalPar { get; private set; }
        public int HolesCompleted { get; private set; }
        public int Score { get; private set; }
        public bool IsHoleComplete { get; private set; }
        public bool HoleWon { get; private set; }
        public bool IsGameOver { get; private set; }
        public bool IsCampaignComplete { get; private set; }
        public Vector2 TeePosition { get; private set; }
        public Vector2 BallPosition { get; private set; }
        public Vector2 HolePosition { get; private set; }
        public Vector2 Velocity { get; private set; }
        public string Message { get; private set; }
        public string CourseName { get; private set; }
        public IList<ScrapPuttObstacle> Obstacles => _obstacles;
        /// <summary>
        /// Speeds below 15 count as at rest, the same threshold Tick uses to stop the ball.
        /// </summary>
        public bool CanShoot => !IsGameOver && !IsHoleComplete && Velocity.sqrMagnitude < 15f * 15f;

        public void StartCampaign(bool singleHole)
        {
            _singleHoleMode = singleHole;
            CurrentHole = 1;
            Strokes = 0;
            TotalStrokes = 0;
            TotalPar = 0;
            HolesCompleted = 0;
            Score = 0;
            IsHoleComplete = false;
            HoleWon = false;
            IsGameOver = false;
            IsCampaignComplete = false;
            _holeFinalized = false;
            ResetHole();
        }

        public void RetryCampaign()
        {
            StartCampaign(_singleHoleMode);
        }

        /// <summary>
        /// Fails during a hole, after the game ends, in single-hole mode, or from hole 18, so a
        /// lost hole still allows advancing.
        /// </summary>
        public bool AdvanceHole()
        {
            if (!IsHoleComplete || IsGameOver || _singleHoleMode || CurrentHole >= 18)
                return false;
            CurrentHole += 1;
            ResetHole();
            return true;
        }

        private void ResetHole()
        {
            _settleTimer = 0f;
            _holeFinalized = false;
            IsHoleComplete = false;
            HoleWon = false;
            Velocity = Vector2.zero;
            Strokes = 0;
            // Par rises every four holes: holes 1–4 are par 3 and holes 17–18 are par 7.
            Par = 3 + (CurrentHole - 1) / 4;
            CourseName = CourseNameFor(CurrentHole);
            _courseSeed = CurrentHole * 911 + 37;
            _rng = new System.Random(_courseSeed);

            // Hole 1 puts the tee at y 162 and the cup at y 246; tee y stays in 95–444 and cup y
            // in 92–451.
            TeePosition = new Vector2(72f, 95f + (CurrentHole * 67) % 350);
            HolePosition = new Vector2(916f, 92f + (CurrentHole * 113 + 41) % 360);
            BallPosition = TeePosition;
            Message = "Hole " + CurrentHole + ": aim for the cup. Par " + Par + ".";
            BuildObstacles();
        }

        private static string CourseNameFor(int hole)
        {
            // Names repeat every six holes, so holes 1, 7 and 13 are all JUNKYARD GREEN.
            switch ((hole - 1) % 6)
            {
                case 0: return "JUNKYARD GREEN";
                case 1: return "HAUNTED LINKS";
                case 2: return "NEON DOCKS";
                case 3: return "COSMIC PIER";
                case 4: return "FROSTY YARD";
                default: return "SCRAP CANYON";
            }
        }

        private void BuildObstacles()
        {
            _obstacles.Clear();

            // Four obstacles spaced 155 apart from about x 225 to x 690, each jittered by −20 to
            // +20.
            int obstacleCount = 4;
            for (int i = 0; i < obstacleCount; i++)
            {
                float x = 225f + i * 155f + _rng.Next(-20, 21);
                // Fraction of the way from tee to cup at this x; the Max guards against dividing
                // by zero.
                float progress = (x - TeePosition.x) / Mathf.Max(1f, HolePosition.x - TeePosition.x);
                float centerY = Mathf.Lerp(TeePosition.y, HolePosition.y, progress) +
                                _rng.Next(-100, 101) + Mathf.Sin((CurrentHole + i) * 0.63f) * 45f;
                centerY = Mathf.Clamp(centerY, 48f, WorldHeight - 48f);

                int type;
                // Type 2 is water, type 1 a round deflector, types 0 and 3 solid blocks. Hole 6,
                // for example, gets water at index 1 and a round deflector at index 2.
                if (i == 1 && CurrentHole % 3 == 0) type = 2;
                else if (i == 2 && CurrentHole % 2 == 0) type = 1;
                else if (i == 3 && CurrentHole % 5 == 0) type = 3;
                else type = 0;

                if (type == 1)
                {
                    // The rect is square so Tick can treat it as a circle of half its side.
                    float radius = 34f + _rng.Next(0, 20);
                    _obstacles.Add(new ScrapPuttObstacle(
                        new Rect(x - radius * .5f, centerY - radius * .5f, radius, radius), type));
                }
                else if (type == 2)
                {
                    float width = 95f + _rng.Next(0, 36);
                    float height = 54f + _rng.Next(0, 28);
                    _obstacles.Add(new ScrapPuttObstacle(
                        new Rect(x - width * .5f, centerY - height * .5f, width, height), type));
                }
                else
                {
                    // The conditional binds looser than +, so type 3 is exactly 38 wide and skips
                    // this random draw, which shifts every later draw for the hole.
                    float width = type == 3 ? 38f : 26f + _rng.Next(0, 18);
                    float height = 68f + _rng.Next(0, 48);
                    // Odd-indexed blocks are reshaped from their drawn size; for example, 30 by 90
                    // becomes 54 by 43.5.
                    if (i % 2 == 1)
                    {
                        float swap = width;
                        width = height * 0.6f;
                        height = swap * 1.45f;
                    }
                    _obstacles.Add(new ScrapPuttObstacle(
                        new Rect(x - width * .5f, centerY - height * .5f, width, height), type));
                }
            }

            // Odd holes add a fixed 40 by 40 round deflector at mid-course. It sits 46 above the
            // tee–cup midpoint on hole 1 and 46 below it on hole 3.
            if (CurrentHole % 2 == 1)
            {
                float x = 525f;
                float y = Mathf.Clamp((TeePosition.y + HolePosition.y) * .5f + (CurrentHole % 4 - 2) * 46f, 55f, WorldHeight - 55f);
                _obstacles.Add(new ScrapPuttObstacle(new Rect(x - 20f, y - 20f, 40f, 40f), 1));
            }
        }

        /// <summary>
        /// The ball travels opposite the pull vector. Pulls under 6 are rejected without costing a
        /// stroke.
        /// </summary>
        public bool Launch(Vector2 pullWorld)
        {
            if (!CanShoot) return false;
            float pull = pullWorld.magnitude;
            if (pull < 6f)
            {
                Message = "Pull back a little farther to take a shot.";
                return false;
            }

            if (pull > MaxPullDistance)
                pullWorld = pullWorld.normalized * MaxPullDistance;

            Velocity = -pullWorld * LaunchStrength;
            Strokes += 1;
            _settleTimer = 0f;
            // Power uses the unclamped pull, so a pull of 52.5 reads 50% and anything past 105
            // reads 100%.
            Message = "Stroke " + Strokes + " • power " +
                      Mathf.RoundToInt(Mathf.Clamp01(pull / MaxPullDistance) * 100f) + "%";
            return true;
        }

        public void Tick(float delta)
        {
            if (IsGameOver || IsHoleComplete) return;
            // Capping the step at 0.05 s limits how far the ball moves per frame, which keeps
            // collision checks from skipping thin obstacles.
            delta = Mathf.Clamp(delta, 0f, 0.05f);

            if (Velocity.sqrMagnitude < 15f * 15f)
            {
                Velocity = Vector2.zero;
                if (Strokes > 0) _settleTimer += delta;
                // A ball that rests at or beyond par plus 3 strokes loses the hole; on par 3 that
                // means resting without sinking after the sixth stroke.
                if (_settleTimer > 0.28f && Strokes >= Par + 3)
                    FinishHole(false);
                return;
            }

            Vector2 previous = BallPosition;
            BallPosition += Velocity * delta;
            // Exponential drag roughly halves the speed each second (e^−0.72 ≈ 0.49).
            Velocity *= Mathf.Exp(-0.72f * delta);
            _settleTimer = 0f;

            // Walls sit 13 units in from each edge and keep 72% of the bouncing speed component.
            if (BallPosition.x < 13f)
            {
                BallPosition = new Vector2(13f, BallPosition.y);
                Velocity = new Vector2(Mathf.Abs(Velocity.x) * .72f, Velocity.y);
            }
            else if (BallPosition.x > WorldWidth - 13f)
            {
                BallPosition = new Vector2(WorldWidth - 13f, BallPosition.y);
                Velocity = new Vector2(-Mathf.Abs(Velocity.x) * .72f, Velocity.y);
            }
            if (BallPosition.y < 13f)
            {
                BallPosition = new Vector2(BallPosition.x, 13f);
                Velocity = new Vector2(Velocity.x, Mathf.Abs(Velocity.y) * .72f);
            }
            else if (BallPosition.y > WorldHeight - 13f)
            {
                BallPosition = new Vector2(BallPosition.x, WorldHeight - 13f);
                Velocity = new Vector2(Velocity.x, -Mathf.Abs(Velocity.y) * .72f);
            }

            for (int i = 0; i < _obstacles.Count; i++)
            {
                ScrapPuttObstacle obstacle = _obstacles[i];
                Rect r = obstacle.Bounds;
                // Water is checked against the ball centre only. The ball returns to the tee with
                // a penalty stroke, and the rest of the frame is skipped.
                if (obstacle.Type == 2 && r.Contains(BallPosition))
                {
                    BallPosition = TeePosition;
                    Velocity = Vector2.zero;
                    Strokes += 1;
                    _settleTimer = 0f;
                    Message = "WATER HAZARD! +1 penalty stroke. Try a different angle.";
                    return;
                }

                if (obstacle.Type == 1)
                {
                    Vector2 center = r.center;
                    // Collision radius is half the smaller side plus the ball radius. The ball is
                    // pushed onto that circle, reflected and kicked 55 outward, then capped at
                    // 1.25 × max(210, 1.04 × incoming speed).
                    float radius = Mathf.Min(r.width, r.height) * .5f + BallRadius;
                    Vector2 fromCenter = BallPosition - center;
                    if (fromCenter.sqrMagnitude < radius * radius)
                    {
                        // Avoids normalising a zero vector when the ball sits on the centre.
                        Vector2 normal = fromCenter.sqrMagnitude < .01f ? Vector2.up : fromCenter.normalized;
                        float speed = Mathf.Max(210f, Velocity.magnitude * 1.04f);
                        BallPosition = center + normal * radius;
                        Velocity = Vector2.Reflect(Velocity, normal) + normal * 55f;
                        if (Velocity.magnitude > speed * 1.25f)
                            Velocity = Velocity.normalized * speed * 1.25f;
                    }
                }
                else if (obstacle.Type != 2)
                {
                    Rect ball = new Rect(BallPosition.x - BallRadius, BallPosition.y - BallRadius, BallRadius * 2f, BallRadius * 2f);
                    if (r.Overlaps(ball))
                    {
                        // Whichever face the pre-move position is nearest decides the bounce axis.
                        // That component reverses at 78% and the other keeps 90%.
                        float left = Mathf.Abs(previous.x - r.xMin);
                        float right = Mathf.Abs(previous.x - r.xMax);
                        float top = Mathf.Abs(previous.y - r.yMin);
                        float bottom = Mathf.Abs(previous.y - r.yMax);
                        float hit = Mathf.Min(left, right);
                        float other = Mathf.Min(top, bottom);
                        if (hit < other)
                            Velocity = new Vector2(-Velocity.x * .78f, Velocity.y * .9f);
                        else
                            Velocity = new Vector2(Velocity.x * .9f, -Velocity.y * .78f);
                        // Restoring the pre-move position keeps the ball from ending the frame
                        // inside the block.
                        BallPosition = previous;
                    }
                }
            }

            // The cup catches a ball within 18 units, but only below speed 205; faster balls roll
            // over it.
            if (Vector2.Distance(BallPosition, HolePosition) <= 18f)
            {
                if (Velocity.magnitude <= 205f)
                {
                    BallPosition = HolePosition;
                    Velocity = Vector2.zero;
                    FinishHole(true);
                    return;
                }
            }

            if (Velocity.magnitude < 15f)
            {
                Velocity = Vector2.zero;
                // Setting the timer just past 0.28 lets the next at-rest Tick apply the stroke
                // limit at once.
                _settleTimer = .29f;
                if (Strokes >= Par + 3)
                    FinishHole(false);
            }
        }

        private void FinishHole(bool won)
        {
            if (_holeFinalized) return;
            _holeFinalized = true;
            IsHoleComplete = true;
            HoleWon = won;
            TotalStrokes += Strokes;
            TotalPar += Par;
            if (won)
            {
                HolesCompleted += 1;
                // A sunk hole scores at least 50, otherwise 100 per stroke under par plus 2. Par 4
                // in 3 earns 300, while par 3 in 6 would be −100 and is raised to 50.
                Score += Mathf.Max(50, ((Par + 2) - Strokes) * 100);
                string parResult = Strokes < Par ? (Par - Strokes) + " under par" :
                                     Strokes == Par ? "par" : "+" + (Strokes - Par);
                Message = "HOLE SUNK! " + parResult + ".";
            }
            else
            {
                Message = "OUT OF STROKES. " + Strokes + " strokes on a par " + Par + " hole.";
            }

            // The run ends after the only hole in single-hole mode or after hole 18. It counts as
            // complete only if all 18 holes were sunk.
            if (_singleHoleMode || CurrentHole >= 18)
            {
                IsGameOver = true;
                IsCampaignComplete = !_singleHoleMode && CurrentHole >= 18 && HolesCompleted >= 18;
                if (IsCampaignComplete)
                    Message = "18-HOLE CAMPAIGN COMPLETE! " + TotalStrokes + " strokes against par " + TotalPar + ".";
            }
        }
    }
}
