/*
 * Runs a three-lane endless runner: the player switches between lanes 0 to 2 while obstacles and
 * coins fall down the screen in Y, starting just above 0. Each Tick grows the distance, speeds up
 * the fall, spawns an obstacle whenever the spawn timer runs out, and moves every object. An
 * object is judged once, when it first reaches Y 0.81: in the player's lane, a coin adds 15 points
 * and an obstacle ends the game. Objects are removed after passing Y 1.12.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    internal sealed class TurboRunGame
    {
        private readonly System.Random _rng = new System.Random();
        private readonly List<TurboRunObject> _objects = new List<TurboRunObject>();
        private float _spawnTimer;
        private float _distance;
        private float _elapsed;

        public int PlayerLane { get; private set; }
        public int DistanceMeters { get { return Mathf.Max(0, Mathf.FloorToInt(_distance)); } }
        public int Score { get; private set; }
        public int CoinsCollected { get; private set; }
        public bool IsGameOver { get; private set; }
        public IList<TurboRunObject> Objects { get { return _objects; } }

        public TurboRunGame()
        {
            Reset();
        }

        public void Reset()
        {
            _objects.Clear();
            _spawnTimer = 0.35f;
            _distance = 0f;
            _elapsed = 0f;
            PlayerLane = 1;
            Score = 0;
            CoinsCollected = 0;
            IsGameOver = false;
        }

        public void Tick(float delta, int moveDirection)
        {
            if (IsGameOver)
            {
                return;
            }

            float step = Mathf.Clamp(delta, 0f, 0.05f);
            // Each call with a non-zero direction moves one lane, clamped to 0 to 2, so the caller
            // decides how often a held key moves the player.
            if (moveDirection < 0)
            {
                PlayerLane = Mathf.Max(0, PlayerLane - 1);
            }
            else if (moveDirection > 0)
            {
                PlayerLane = Mathf.Min(2, PlayerLane + 1);
            }

            _elapsed += step;
            // Distance grows at 44 m/s, plus 0.012 for every metre already run, up to 74 m/s from
            // 2500 m on.
            _distance += (44f + Mathf.Min(30f, _distance * 0.012f)) * step;
            // Objects fall 0.44 Y units per second at the start, rising to 0.82 from about 633 m.
            float speed = 0.44f + Mathf.Min(0.38f, _distance * 0.0006f);
            _spawnTimer -= step;
            if (_spawnTimer <= 0f)
            {
                int obstacleLane = _rng.Next(3);
                _objects.Add(new TurboRunObject(obstacleLane, -0.06f, false));
                if (_rng.NextDouble() < 0.36)
                {
                    // A coin never shares the obstacle's lane: it draws from two lanes, and any
                    // lane at or past the obstacle's shifts up one, so an obstacle in lane 1 gives
                    // a coin in lane 0 or 2.
                    int coinLane = _rng.Next(2);
                    if (coinLane >= obstacleLane)
                    {
                        coinLane++;
                    }
                    // The coin starts higher than the obstacle, at -0.27, so it reaches the player
                    // line later.
                    _objects.Add(new TurboRunObject(coinLane, -0.27f, true));
                }
                // The spawn gap is 0.9 s at first, shrinking by 1 s per 1800 m down to 0.42 s from
                // 864 m on.
                _spawnTimer = Mathf.Max(0.42f, 0.9f - _distance / 1800f);
            }

            for (int i = _objects.Count - 1; i >= 0; i--)
            {
                TurboRunObject obj = _objects[i];
                obj.Y += speed * step;
                // Resolved makes each object count only once, using the lane the player is in on
                // the tick the object crosses 0.81.
                if (!obj.Resolved && obj.Y >= 0.81f)
                {
                    obj.Resolved = true;
                    if (obj.Lane == PlayerLane)
                    {
                        if (obj.IsCoin)
                        {
                            CoinsCollected++;
                            Score += 15;
                        }
                        else
                        {
                            // The loop still finishes this tick after a crash, so later objects
                            // keep moving and may still resolve.
                            IsGameOver = true;
                        }
                    }
                }

                if (obj.Y > 1.12f)
                {
                    _objects.RemoveAt(i);
                }
            }

            Score += Mathf.FloorToInt(step * 4f);
            if (DistanceMeters > 0)
            {
                // The score never drops below distance / 5 plus 15 per coin, so 500 m and 2 coins
                // give at least 130.
                Score = Math.Max(Score, DistanceMeters / 5 + CoinsCollected * 15);
            }
        }
    }
}
