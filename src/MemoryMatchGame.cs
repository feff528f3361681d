/*
 * Runs a 16-card memory game of eight letter pairs that are shuffled on each Reset. Choose flips
 * cards one at a time. A second card that does not match arms a 0.75-second timer that blocks
 * further picks until Tick counts it down and hides every unmatched card. Matched pairs stay
 * visible, and eight matches set IsWon, which freezes both Tick and Choose. Tick must be called
 * every frame, or a mismatched pair never turns back over.
 */
using System;
using UnityEngine;

namespace Zenmeren.REPOArcade;

internal sealed class MemoryMatchGame
{
    private readonly System.Random _rng = new System.Random();
    private readonly int[] _cards = new int[16];
    private readonly bool[] _revealed = new bool[16];
    private readonly bool[] _matched = new bool[16];
    private int _firstCard = -1;
    private float _hideTimer;

    public int PairsMatched { get; private set; }
    public float Elapsed { get; private set; }
    public bool IsWon { get; private set; }

    public MemoryMatchGame() => Reset();

    public void Reset()
    {
        for (var index = 0; index < 8; index++)
        {
            _cards[index] = index;
            _cards[index + 8] = index;
        }

        // Fisher–Yates shuffle: each position, going from the end, swaps with a random index at or
        // below it, so every arrangement of the 16 cards can occur.
        for (var index = _cards.Length - 1; index > 0; index--)
        {
            var pick = _rng.Next(index + 1);
            var temp = _cards[index];
            _cards[index] = _cards[pick];
            _cards[pick] = temp;
        }

        Array.Clear(_revealed, 0, _revealed.Length);
        Array.Clear(_matched, 0, _matched.Length);
        _firstCard = -1;
        _hideTimer = 0f;
        PairsMatched = 0;
        Elapsed = 0f;
        IsWon = false;
    }

    public bool IsMatched(int index) => index >= 0 && index < 16 && _matched[index];
    public bool IsVisible(int index) => index >= 0 && index < 16 && (_matched[index] || _revealed[index]);
    /// <summary>
    /// Card values 0–7 map to the letters A–H, and an out-of-range index gives an empty label.
    /// </summary>
    public string GetCardLabel(int index) => index < 0 || index >= 16 ? "" : ((char)('A' + _cards[index])).ToString();

    public void Tick(float delta)
    {
        if (IsWon) return;

        // Negative deltas count as zero, so neither the clock nor the hide timer runs backward.
        Elapsed += Mathf.Max(0f, delta);
        if (_hideTimer > 0f)
        {
            _hideTimer -= Mathf.Max(0f, delta);
            if (_hideTimer <= 0f)
            {
                for (var index = 0; index < _revealed.Length; index++)
                {
                    if (!_matched[index])
                        _revealed[index] = false;
                }

                _firstCard = -1;
                _hideTimer = 0f;
            }
        }
    }

    public void Choose(int index)
    {
        // Clicking the first card again is ignored because it is already revealed, and any pick
        // while the mismatch timer runs is dropped.
        if (IsWon || index < 0 || index >= 16 || _hideTimer > 0f || _matched[index] || _revealed[index])
            return;

        _revealed[index] = true;

        if (_firstCard < 0)
        {
            _firstCard = index;
            return;
        }

        if (_cards[index] == _cards[_firstCard])
        {
            _matched[index] = true;
            _matched[_firstCard] = true;
            _revealed[index] = true;
            _revealed[_firstCard] = true;
            PairsMatched++;
            _firstCard = -1;

            if (PairsMatched >= 8)
                IsWon = true;
        }
        else
        {
            // Both mismatched cards stay revealed and _firstCard stays set until Tick expires this
            // timer and clears them together.
            _hideTimer = 0.75f;
        }
    }
}
