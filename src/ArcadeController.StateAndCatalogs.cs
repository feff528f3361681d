using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Skips textures that were never created. Unity's Object.Destroy takes effect at the end
        /// of the current frame, not right away.
        /// </summary>
        private void DestroyTextures()
        {
            Texture2D[] textures = new Texture2D[]
            {
                _panelTexture,
                _panelInsetTexture,
                _solidTexture,
                _circleTexture,
                _buttonTexture,
                _buttonHoverTexture,
                _buttonActiveTexture,
                _hiddenTileTexture,
                _hiddenTileHoverTexture,
                _revealedTileTexture,
                _flagTileTexture,
                _mineTileTexture,
                _snakeBoardTexture,
                _snakeGridTexture,
                _snakeBodyTexture,
                _snakeHeadTexture,
                _snakeFoodTexture,
                _boardAltTexture,
                _sparkTexture,
                _escapeFloorTexture,
                _escapeWallTexture,
                _escapePlayerTexture,
                _escapeMonsterTexture,
                _escapeTreasureTexture,
                _escapeExitTexture,
                _escapeGlowTexture
            };

            for (int i = 0; i < textures.Length; i++)
            {
                if (textures[i] != null)
                {
                    UnityEngine.Object.Destroy(textures[i]);
                }
            }
        }

        private int _lastToggleFrame = -1;
        private int _lastProcessedFrame = -1;
        private KeyCode _toggleKey = KeyCode.F8;
        private string _settingsMessage = "F8 is the default. Insert remains a fixed backup shortcut.";
        private bool _gamepadEnabled = true;
        private readonly HashSet<KeyCode> _gamepadPressedKeys = new HashSet<KeyCode>();
        private readonly HashSet<KeyCode> _gamepadHeldKeys = new HashSet<KeyCode>();
        private int _lastGamepadPollFrame = -1;
        private int _lastMenuNavigationFrame = -1;
        private int _navButtonCountLastFrame = 1;
        private int _navConfirmFrame = -1;
        private int _navConfirmConsumedFrame = -1;

        private readonly System.Random _challengeRng = new System.Random();
        private readonly List<string> _challengeDeck = new List<string>();
        private readonly List<string> _challengeResults = new List<string>();

        private string _challengeWeeklyKey = string.Empty;
        private string _weeklyLastCompletedKey = string.Empty;
        private string _weeklyGauntletMessage = "A fixed weekly gauntlet with one rotating modifier.";
        private string _challengeDailyDate = string.Empty;
        private string _dailyLastCompletedDate = string.Empty;
        private int _arcadeLevel = 1;
        private string _contractDailyDate = string.Empty;
        private string _contractWeekKey = string.Empty;
        private string _contractsMessage = "Complete contract objectives to earn XP and tickets.";
        private string _challengeCurrentGame = string.Empty;
        private string _challengeMessage = "Start a three-game arcade challenge for bonus tickets.";
        private readonly List<string> _championshipDeck = new List<string>();
        private readonly List<string> _championshipResults = new List<string>();
        private string _championshipCurrentGame = string.Empty;
        private string _championshipMessage = "Five rounds across five arcade categories. Earn a medal based on your results.";
        private MinesweeperGame _mines = new MinesweeperGame();
        private SnakeGame _snake = new SnakeGame();
        private MonsterEscapeGame _escape = new MonsterEscapeGame();
        private BrickBreakerGame _brickBreaker = new BrickBreakerGame();
        private PongGame _pong = new PongGame();
        private NumberMergeGame _numberMerge = new NumberMergeGame();
        private BlockDropGame _blockDrop = new BlockDropGame();
        private SpaceDefenderGame _spaceDefender = new SpaceDefenderGame();
        private MemoryMatchGame _memoryMatch = new MemoryMatchGame();
        private DungeonDelverGame _dungeonDelver = new DungeonDelverGame();
        private WhackAMoleGame _whackAMole = new WhackAMoleGame();
        private TurboRunGame _turboRun = new TurboRunGame();
        private TowerDefenseGame _towerDefense = new TowerDefenseGame();
        private ScrapshotSiegeGame _scrapshot = new ScrapshotSiegeGame();
        private ScrapPuttGame _scrapPutt = new ScrapPuttGame();
        private CircleConquestGame _circleConquest = new CircleConquestGame();
        private string _circleUiMessage = "Select one of your circles, recruit troops, then attack an adjacent circle.";
        private bool _scrapshotLongTrajectory = true;
        /// <summary>
        /// These best times start at int.MaxValue, so the first recorded time is always lower.
        /// </summary>
        private int _bestMemoryMatchMs = int.MaxValue;
        private int _bestBeginnerMs = int.MaxValue;
        private int _bestIntermediateMs = int.MaxValue;
        private int _bestExpertMs = int.MaxValue;
        private readonly HashSet<string> _unlockedCosmetics = new HashSet<string>();
        private readonly HashSet<string> _completedCosmeticCollections = new HashSet<string>();
        private readonly HashSet<string> _unlockedAchievements = new HashSet<string>();
        private string _achievementMessage = "Start playing to unlock achievements.";
        private string _selectedTheme = "classic";
        private string _selectedBoard = "default_board";
        private string _selectedEffect = "none";
        private string _prizeFilter = "ALL";
        private Vector2 _prizeScrollPosition = Vector2.zero;
        private Vector2 _libraryScrollPosition = Vector2.zero;
        private Vector2 _achievementScrollPosition = Vector2.zero;
        private Vector2 _helpScrollPosition = Vector2.zero;
        private string _libraryCategory = "ALL";
        private string _librarySearch = string.Empty;
        private string _achievementFilter = "ALL";
        private string _prizeMessage = "Earn tickets by playing games, then unlock cosmetics here.";
        private string _towerStatusMessage = "Choose a tower, then click an empty tile to build. Click an existing tower to upgrade it.";
        private static readonly KeyCode[] ToggleKeyChoices = new KeyCode[]
{
    KeyCode.F8,
    KeyCode.Home,
    KeyCode.End,
    KeyCode.PageUp,
    KeyCode.PageDown
};

        private Color _themeAccent = new Color(0.42f, 0.96f, 0.78f);
        private Color _themeMuted = new Color(0.66f, 0.72f, 0.76f);
        private float _lastToggleRealtime = -100f;
        private string _lastToggleKeyName = string.Empty;

        private static readonly Color[] BrickRowColors = new Color[]
        {
            new Color(1.0f, 0.30f, 0.30f),
            new Color(1.0f, 0.57f, 0.22f),
            new Color(1.0f, 0.82f, 0.25f),
            new Color(0.30f, 0.82f, 0.55f),
            new Color(0.34f, 0.66f, 1.0f)
        };

        /// <summary>
        /// Ids are the keys kept in _unlockedCosmetics and in the _selected fields, so they must
        /// stay unique and unchanged. Items with cost 0 and a requirement name an id from
        /// AchievementDefinitions. The collection argument must match an id in CosmeticCollections.
        /// </summary>
        private static readonly CosmeticItem[] PrizeItems = new CosmeticItem[]
        {
            new CosmeticItem("classic", "Classic Arcade", "Theme", "Return to the original dark teal arcade look.", 0),
            new CosmeticItem("default_board", "Standard Board", "Board", "Restore the original dark game-board design.", 0),
            new CosmeticItem("neon_theme", "Neon Night", "Theme", "Deep purple panels with breathing neon edges, dual-color glints, and moving light streaks.", 40),
            new CosmeticItem("bloodmoon_theme", "Blood Moon", "Theme", "A dark crimson interface with a pulsing blood-red rim and drifting ember sparks.", 55),
            new CosmeticItem("arctic_theme", "Arctic Chill", "Theme", "Cool blue panels with drifting snow sparkles and icy edge glints.", 45),
            new CosmeticItem("circuit_board", "Circuit Board", "Board", "Teal circuit colors for game boards and tiles.", 25),
            new CosmeticItem("checker_board", "Checkerboard", "Board", "Alternating board cells for Snake and Monster Escape.", 25),
            new CosmeticItem("plasma_board", "Plasma Grid", "Board", "Vivid violet board lines and tiles.", 40),
            new CosmeticItem("spark_trail", "Spark Trail", "Effect", "Adds bright sparks along your Snake.", 60),
            new CosmeticItem("treasure_glow", "Treasure Glow", "Effect", "Treasure pulses with a golden glow in Monster Escape.", 50),
            new CosmeticItem("retro_crt_theme", "Retro CRT", "Theme", "Phosphor green with scanlines, a rolling phosphor sweep, and soft CRT glow.", 65),
            new CosmeticItem("carbon_theme", "Carbon Fiber", "Theme", "Graphite panels with moving amber slashes and warm industrial edge lights.", 70),
            new CosmeticItem("gold_board", "Gold Rush Board", "Board", "Golden borders and warm, high-contrast tiles.", 55),
            new CosmeticItem("rainbow_trail", "Prism Trail", "Effect", "A shifting multicolor trail follows your Snake.", 90),
            new CosmeticItem("victory_burst", "Victory Burst", "Effect", "A soft animated edge glow on winning screens.", 85),
            new CosmeticItem("challenge_champion", "Challenge Champion", "Theme", "A champion's gold theme with animated medal sparkles, earned by a flawless challenge run.", 0, "challenge_perfect"),
            new CosmeticItem("nightmare_mark", "Nightmare Mark", "Effect", "A crimson treasure aura earned by mastering Nightmare challenges.", 0, "challenge_nightmare"),
            new CosmeticItem("aurora_theme", "Aurora Drift", "Theme", "An animated aurora border shifts between teal, blue, and violet.", 110),
            new CosmeticItem("emberfall", "Emberfall", "Effect", "Animated embers drift around the arcade frame while you play.", 75),
            new CosmeticItem("comet_trail", "Comet Trail", "Effect", "A moving comet tail sparkles behind your Snake and ship.", 100),
            new CosmeticItem("treasure_orbit", "Treasure Orbit", "Effect", "Tiny golden motes orbit treasure in Monster Escape.", 95),
            new CosmeticItem("confetti_finale", "Confetti Finale", "Effect", "Animated confetti celebrates wins across arcade games.", 120),
            new CosmeticItem("daily_champion", "Daily Champion", "Theme", "A silver-blue theme with drifting starlight, earned by winning all three rounds of a Daily Challenge.", 0, "daily_perfect"),
            new CosmeticItem("starfall_theme", "Starfall", "Theme", "A midnight-blue theme with animated shooting stars around the arcade frame.", 145, null, "cosmic"),
            new CosmeticItem("nebula_board", "Nebula Board", "Board", "Deep space tiles with violet and blue highlights.", 75, null, "cosmic"),
            new CosmeticItem("stardust_effect", "Stardust", "Effect", "Twinkling stars and drifting cosmic particles along the frame.", 85, null, "cosmic"),
            new CosmeticItem("meteor_shower", "Meteor Shower", "Effect", "Fast glowing meteors streak across the upper edge of the arcade.", 115, null, "cosmic"),
            new CosmeticItem("abyssal_theme", "Abyssal Depths", "Theme", "A dark ocean theme with softly rising animated bubbles.", 140, null, "abyss"),
            new CosmeticItem("tidal_board", "Tidal Board", "Board", "Ocean-blue boards with deep teal and sea-glass tiles.", 80, null, "abyss"),
            new CosmeticItem("bubble_drift", "Bubble Drift", "Effect", "Bubbles gently float along the sides of the arcade window.", 90, null, "abyss"),
            new CosmeticItem("tidal_pulse", "Tidal Pulse", "Effect", "A soft cyan wave pulses around the arcade border.", 110, null, "abyss"),
            new CosmeticItem("sakura_theme", "Sakura Bloom", "Theme", "A warm cherry-blossom theme with drifting pink petals.", 150, null, "sakura"),
            new CosmeticItem("blossom_board", "Blossom Board", "Board", "Soft rose and plum tile colors inspired by spring blossoms.", 80, null, "sakura"),
            new CosmeticItem("petal_drift", "Petal Drift", "Effect", "Animated petals drift down the frame edges.", 100, null, "sakura"),
            new CosmeticItem("blossom_burst", "Blossom Burst", "Effect", "A shower of pink petals celebrates each game victory.", 125, null, "sakura"),
            new CosmeticItem("holographic_theme", "Holographic", "Theme", "An iridescent rainbow sheen sweeps across the arcade frame.", 155, null, "neon_overdrive"),
            new CosmeticItem("holo_grid_board", "Holo Grid", "Board", "Prismatic grid lines for game boards.", 85, null, "neon_overdrive"),
            new CosmeticItem("pixel_rain", "Pixel Rain", "Effect", "Bright digital pixels cascade along the arcade edges.", 110, null, "neon_overdrive"),
            new CosmeticItem("chromatic_glitch", "Chromatic Glitch", "Effect", "Subtle RGB scanline flickers on the arcade border.", 130, null, "neon_overdrive"),
            new CosmeticItem("solarflare_theme", "Solar Flare", "Theme", "A radiant amber theme with a breathing solar border.", 150, null, "solar"),
            new CosmeticItem("solar_board", "Solar Circuit", "Board", "Warm gold and amber game-board colors.", 85, null, "solar"),
            new CosmeticItem("solar_surge", "Solar Surge", "Effect", "Pulsating gold rays glow along the frame edges.", 105, null, "solar"),
            new CosmeticItem("supernova_burst", "Supernova Burst", "Effect", "An explosive starburst of light plays after a win.", 135, null, "solar"),
            new CosmeticItem("void_rift_theme", "Void Rift", "Theme", "Dark violet panels with animated rift particles orbiting the edges.", 165, null, "void"),
            new CosmeticItem("void_board", "Void Board", "Board", "Deep indigo tiles with electric-violet borders.", 90, null, "void"),
            new CosmeticItem("void_portal", "Void Portal", "Effect", "Purple particles orbit like a portal around the arcade frame.", 120, null, "void"),
            new CosmeticItem("rift_trail", "Rift Trail", "Effect", "Violet-blue streaks drift along the frame with a space-warp shimmer.", 140, null, "void"),
            new CosmeticItem("sovereign_eclipse_theme", "Sovereign Eclipse", "Theme", "A creator-exclusive eclipse mantle: black-chrome panels, a violet-gold corona, twin orbit rings, and crown-like corner flares. Never sold or ticket-unlocked.", 0, null, "creator_vault", true),
            new CosmeticItem("eternal_crown_theme", "Eternal Crown", "Theme", "A creator-exclusive regalia frame with animated gold filigree, floating crown points, and a pulsing sapphire centerpiece. Never sold or ticket-unlocked.", 0, null, "creator_vault", true),
            new CosmeticItem("genesis_pulse_theme", "Genesis Pulse", "Theme", "A creator-exclusive luminous interface with layered cyan-white pulse runners and refracting edge highlights. Never sold or ticket-unlocked.", 0, null, "creator_vault", true),
            new CosmeticItem("prismatic_nexus", "Prismatic Nexus", "Board", "A creator-exclusive spectral board with shifting jewel tiles and a moving prismatic glint. Never sold or ticket-unlocked.", 0, null, "creator_vault", true),
            new CosmeticItem("reality_breaker", "Reality Breaker", "Effect", "A creator-exclusive dimensional fracture: RGB split-lines, floating shard glints, and refracting border cracks. Never sold or ticket-unlocked.", 0, null, "creator_vault", true),
            new CosmeticItem("astral_sovereign", "Astral Sovereign", "Effect", "A creator-exclusive astral gyre of paired gold-cyan orbit trails, star diamonds, and cometary glints. Never sold or ticket-unlocked.", 0, null, "creator_vault", true),
            new CosmeticItem("singularity_core", "Singularity Core", "Effect", "A creator-exclusive contained singularity with a dark core, violet-cyan accretion rings, and lensing sparks around the frame. Never sold or ticket-unlocked.", 0, null, "creator_vault", true),
            new CosmeticItem("ascension_finale", "Ascension Finale", "Effect", "A creator-exclusive victory spectacle: layered supernova rings, prismatic rays, and a cascading crown of light. Never sold or ticket-unlocked.", 0, null, "creator_vault", true)
        };

        /// <summary>
        /// Ids here are the values that PrizeItems use as their collection. The bonus tickets and
        /// XP are zero for the creator vault.
        /// </summary>
        private static readonly CosmeticCollectionInfo[] CosmeticCollections = new CosmeticCollectionInfo[]
        {
            new CosmeticCollectionInfo("cosmic", "Cosmic Voyage", "Starfall, nebula tiles, stardust, and meteor streaks.", 220, 120),
            new CosmeticCollectionInfo("abyss", "Abyssal Depths", "Ocean glow, tidal boards, bubbles, and wave pulses.", 210, 110),
            new CosmeticCollectionInfo("sakura", "Sakura Festival", "Cherry-blossom colors with drifting petals and victory blooms.", 230, 120),
            new CosmeticCollectionInfo("neon_overdrive", "Neon Overdrive", "Holographic color, prismatic grids, and digital glitches.", 240, 125),
            new CosmeticCollectionInfo("solar", "Solar Dominion", "Radiant gold, solar pulses, and supernova celebrations.", 245, 130),
            new CosmeticCollectionInfo("void", "Void Rift", "Indigo tiles, violet portals, and rift trails.", 260, 135),
            new CosmeticCollectionInfo(
                "creator_vault",
                "The Creator's Vault",
                "A creator-only showcase visible in the Prize Room: Sovereign Eclipse, Eternal Crown, Genesis Pulse, Prismatic Nexus, Reality Breaker, Astral Sovereign, Singularity Core, and Ascension Finale. Only the creator account can equip these cosmetics; they are never purchasable or unlockable through the shop.",
                0,
                0)
        };

        /// <summary>
        /// Ids must stay unique and unchanged, because they are stored in _unlockedAchievements and
        /// referenced by cosmetic unlock requirements.
        /// </summary>
        private static readonly AchievementInfo[] AchievementDefinitions = new AchievementInfo[]
        {
            new AchievementInfo("first_steps", "First Steps", "Start your first arcade game."),
            new AchievementInfo("ten_runs", "Arcade Regular", "Finish 10 game runs or matches."),
            new AchievementInfo("ticket_stack", "Ticket Stack", "Earn 100 tickets over time."),
            new AchievementInfo("snake_25", "Long Snake", "Score 25 points in Snake."),
            new AchievementInfo("snake_100", "Snake Legend", "Score 100 points in Snake."),
            new AchievementInfo("expert_miner", "Expert Miner", "Win an Expert Minesweeper board."),
            new AchievementInfo("quick_sweeper", "Quick Clear", "Win Minesweeper in under 60 seconds."),
            new AchievementInfo("escape_3", "Escape Artist", "Clear 3 Monster Escape levels in one run."),
            new AchievementInfo("escape_5", "Uncatchable", "Clear 5 Monster Escape levels in one run."),
            new AchievementInfo("brick_clear", "Brick by Brick", "Clear every brick in Brick Breaker."),
            new AchievementInfo("pong_champion", "Pong Champion", "Win a Pong match."),
            new AchievementInfo("merge_2048", "Number Master", "Create a 2048 tile."),
            new AchievementInfo("blockdrop_10", "Line Clearer", "Clear 10 Block Drop lines in total."),
            new AchievementInfo("space_boss", "Boss Buster", "Defeat a Space Defender boss."),
            new AchievementInfo("memory_master", "Sharp Memory", "Match every pair in Memory Match."),
            new AchievementInfo("challenge_complete", "Challenge Accepted", "Finish all three rounds of an Arcade Challenge."),
            new AchievementInfo("challenge_perfect", "Flawless Circuit", "Win all three rounds in an Arcade Challenge."),
            new AchievementInfo("challenge_nightmare", "Nightmare Master", "Win all three rounds on Nightmare difficulty."),
            new AchievementInfo("dungeon_5", "Deep Delver", "Reach floor 5 in Dungeon Delver."),
            new AchievementInfo("mole_30", "Quick Hands", "Score 30 points in Whack-a-Mole."),
            new AchievementInfo("daily_first", "Daily Regular", "Complete a Daily Challenge."),
            new AchievementInfo("daily_streak_7", "Seven-Day Circuit", "Complete Daily Challenges on 7 consecutive dates."),
            new AchievementInfo("daily_perfect", "Daily Perfection", "Win all three rounds of a Daily Challenge."),
            new AchievementInfo("arcade_level_10", "Arcade Rising", "Reach Arcade Level 10."),
            new AchievementInfo("arcade_level_25", "Arcade Elite", "Reach Arcade Level 25."),
            new AchievementInfo("contracts_3", "Contract Closer", "Claim three arcade contracts."),
            new AchievementInfo("turbo_500", "Road Warrior", "Survive 500 meters in Turbo Run."),
            new AchievementInfo("tower_wave5", "Hold the Line", "Reach wave 5 in Mini Tower Defense."),
            new AchievementInfo("tower_boss", "Boss Buster II", "Defeat a boss in Mini Tower Defense."),
            new AchievementInfo("tower_clear", "Perfect Defense", "Clear all waves in Mini Tower Defense."),
            new AchievementInfo("scrapshot_first", "Scrapshot Rookie", "Clear your first Scrapshot Siege level."),
            new AchievementInfo("scrapshot_10", "Siege Engineer", "Clear 10 Scrapshot Siege campaign levels across all runs."),
            new AchievementInfo("scrapshot_three_star", "Precision Demolition", "Earn three stars on a Scrapshot Siege level."),
            new AchievementInfo("scrapshot_campaign", "Scrapshot Champion", "Complete all 20 Scrapshot Siege campaign levels."),
            new AchievementInfo("circle_first", "Circle Settler", "Capture your first territory in Circle Conquest."),
            new AchievementInfo("circle_territories_10", "Expanding Crown", "Capture 10 territories across Circle Conquest runs."),
            new AchievementInfo("circle_boss", "Iron Crown Breaker", "Defeat the Iron Crown boss territory."),
            new AchievementInfo("circle_victory", "Circle Conqueror", "Win a full Circle Conquest campaign."),
            new AchievementInfo("scrapputt_first", "First Tee", "Complete your first Scrap Putt hole."),
            new AchievementInfo("scrapputt_18", "Course Architect", "Complete all 18 holes in a Scrap Putt campaign."),
            new AchievementInfo("scrapputt_underpar", "Under Par", "Complete an 18-hole Scrap Putt campaign under par."),
            new AchievementInfo("championship_first", "Arcade All-Rounder", "Complete an Arcade Championship."),
            new AchievementInfo("championship_perfect", "Grand Champion", "Win all five rounds of an Arcade Championship.")
        };
    }

    /// <summary>
    /// A prize-room entry. UnlockRequirement is null for items bought with tickets, and
    /// CollectionId is null for items outside any collection.
    /// </summary>
    internal sealed class CosmeticItem
    {
        public readonly string Id;
        public readonly string Name;
        public readonly string Category;
        public readonly string Description;
        public readonly int Cost;
        public readonly string UnlockRequirement;
        public readonly string CollectionId;
        public readonly bool CreatorOnly;

        public CosmeticItem(
            string id,
            string name,
            string category,
            string description,
            int cost,
            string unlockRequirement = null,
            string collectionId = null,
            bool creatorOnly = false)
        {
            Id = id;
            Name = name;
            Category = category;
            Description = description;
            Cost = cost;
            UnlockRequirement = unlockRequirement;
            CollectionId = collectionId;
            CreatorOnly = creatorOnly;
        }
    }

    internal sealed class CosmeticCollectionInfo
    {
        public readonly string Id;
        public readonly string Name;
        public readonly string Description;
        public readonly int BonusTickets;
        public readonly int BonusXp;

        public CosmeticCollectionInfo(
            string id,
            string name,
            string description,
            int bonusTickets,
            int bonusXp)
        {
            Id = id;
            Name = name;
            Description = description;
            BonusTickets = bonusTickets;
            BonusXp = bonusXp;
        }
    }

    internal sealed class AchievementInfo
    {
        public readonly string Id;
        public readonly string Title;
        public readonly string Description;

        public AchievementInfo(string id, string title, string description)
        {
            Id = id;
            Title = title;
            Description = description;
        }
    }

    /// <summary>
    /// A falling obstacle or coin. Y runs from above the board (negative) down past the hit line at
    /// 0.81.
    /// </summary>
    internal sealed class TurboRunObject
    {
        public int Lane;
        public float Y;
        public bool IsCoin;
        public bool Resolved;

        public TurboRunObject(int lane, float y, bool isCoin)
        {
            Lane = lane;
            Y = y;
            IsCoin = isCoin;
        }
    }

    /// <summary>
    /// Lane runner with three lanes. Distance drives the scroll speed, the fall speed and the spawn
    /// rate.
    /// </summary>
    internal sealed class TurboRunGame
    {
        private readonly System.Random _rng = new System.Random();
        private readonly List<TurboRunObject> _objects = new List<TurboRunObject>();
        private float _spawnTimer;
        private float _distance;
        private float _elapsed;

        public int PlayerLane { get; private set; }
        /// <summary>
        /// Distance is floored to whole meters and never reported below zero.
        /// </summary>
        public int DistanceMeters { get { return Mathf.Max(0, Mathf.FloorToInt(_distance)); } }
        public int Score { get; private set; }
        public int CoinsCollected { get; private set; }
        public bool IsGameOver { get; private set; }
        /// <summary>
        /// This exposes the live list, not a copy. Any change made through it affects the running
        /// game.
        /// </summary>
        public IList<TurboRunObject> Objects { get { return _objects; } }

        public TurboRunGame()
        {
            Reset();
        }

        public void Reset()
        {
            _objects.Clear();
            // The first spawn comes after 0.35 s, sooner than the 0.9 s regular interval at
            // distance 0.
            _spawnTimer = 0.35f;
            _distance = 0f;
            _elapsed = 0f;
            PlayerLane = 1;
            Score = 0;
            CoinsCollected = 0;
            IsGameOver = false;
        }

        /// <summary>
        /// Advances one frame. Lanes run 0 to 2, and the player moves at most one lane per call,
        /// clamped at the edges. Once IsGameOver is set, every later call returns at once until
        /// Reset.
        /// </summary>
        public void Tick(float delta, int moveDirection)
        {
            if (IsGameOver)
            {
                return;
            }

            // The frame time is capped at 50 ms. A long frame, such as one after a hitch, then
            // moves everything by at most one normal step instead of teleporting objects far past
            // the hit line.
            float step = Mathf.Clamp(delta, 0f, 0.05f);
            if (moveDirection < 0)
            {
                PlayerLane = Mathf.Max(0, PlayerLane - 1);
            }
            else if (moveDirection > 0)
            {
                PlayerLane = Mathf.Min(2, PlayerLane + 1);
            }

            _elapsed += step;
            // Distance grows at 44 m/s plus a bonus of 1.2% of the distance covered, capped at 30.
            // So it reaches the full 74 m/s at 2500 m. At 500 m the rate is 44 + 6 = 50 m/s.
            _distance += (44f + Mathf.Min(30f, _distance * 0.012f)) * step;
            // Fall speed is in board heights per second, from 0.44 up to a cap of 0.82. The cap is
            // reached at about 633 m, so an object then needs about 1 s from the spawn line to the
            // hit line.
            float speed = 0.44f + Mathf.Min(0.38f, _distance * 0.0006f);
            _spawnTimer -= step;
            if (_spawnTimer <= 0f)
            {
                int obstacleLane = _rng.Next(3);
                _objects.Add(new TurboRunObject(obstacleLane, -0.06f, false));
                if (_rng.NextDouble() < 0.36)
                {
                    // A coin is drawn from the two lanes the obstacle leaves free, so a coin never
                    // shares a lane with the obstacle spawned with it. With the obstacle in lane
                    // 1, draws 0 and 1 map to lanes 0 and 2.
                    int coinLane = _rng.Next(2);
                    if (coinLane >= obstacleLane)
                    {
                        coinLane++;
                    }
                    // The coin starts higher than its obstacle (-0.27 against -0.06), so it
                    // reaches the hit line about 0.21 board heights later.
                    _objects.Add(new TurboRunObject(coinLane, -0.27f, true));
                }
                // The spawn interval shrinks from 0.9 s toward a 0.42 s floor, which is reached at
                // 864 m. At 450 m it is 0.9 - 0.25 = 0.65 s.
                _spawnTimer = Mathf.Max(0.42f, 0.9f - _distance / 1800f);
            }

            // The loop runs backwards so that RemoveAt does not skip the element that moves into
            // the freed index.
            for (int i = _objects.Count - 1; i >= 0; i--)
            {
                TurboRunObject obj = _objects[i];
                obj.Y += speed * step;
                // Each object is checked against the player's lane only once, on the first frame
                // it reaches 0.81. Resolved stops a second hit or a second coin pickup, and
                // changing lanes after that point has no effect.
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
                            IsGameOver = true;
                        }
                    }
                }

                // Objects stay in the list for a while after they resolve, until they pass 1.12,
                // so the drawing code can still show them leaving the board.
                if (obj.Y > 1.12f)
                {
                    _objects.RemoveAt(i);
                }
            }

            Score += Mathf.FloorToInt(step * 4f);
            if (DistanceMeters > 0)
            {
                // Score never drops below one point per 5 m plus 15 per coin. At 500 m with 3
                // coins the floor is 100 + 45 = 145. Coin points already added above count toward
                // this floor, so they are not added twice.
                Score = Math.Max(Score, DistanceMeters / 5 + CoinsCollected * 15);
            }
        }
    }

    /// <summary>
    /// Minesweeper board stored as three parallel Width x Height bool grids indexed [x, y].
    /// </summary>
    internal sealed class MinesweeperGame
    {
        private bool[,] _mines;
        private bool[,] _revealed;
        private bool[,] _flagged;
        private bool _placed;
        private int _revealedSafe;
        private float _elapsed;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int MineCount { get; private set; }
        public int Difficulty { get; private set; }
        public bool IsWon { get; private set; }
        public bool IsLost { get; private set; }
        public float Elapsed { get { return _elapsed; } }

        /// <summary>
        /// This scans the whole board on every read, so it costs Width * Height each time.
        /// </summary>
        public int FlagCount
        {
            get
            {
                int count = 0;
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        if (_flagged[x, y])
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// The default board is 9x9 with 10 mines at difficulty 0.
        /// </summary>
        public MinesweeperGame()
        {
            Reset(9, 9, 10, 0);
        }

        /// <summary>
        /// Each call allocates fresh arrays and clears the mines. The next Reveal therefore places
        /// a new layout around its own cell.
        /// </summary>
        public void Reset(int width, int height, int mines, int difficulty)
        {
            Width = width;
            Height = height;
            MineCount = mines;
            Difficulty = difficulty;
            _mines = new bool[Width, Height];
            _revealed = new bool[Width, Height];
            _flagged = new bool[Width, Height];
            _placed = false;
            _revealedSafe = 0;
            _elapsed = 0f;
            IsWon = false;
            IsLost = false;
        }

        public void Tick(float delta)
        {
            // The clock starts with the first reveal and stops as soon as the game is won or lost.
            if (_placed && !IsWon && !IsLost)
            {
                _elapsed += delta;
            }
        }

        /// <summary>
        /// These accessors do no bounds checking. Coordinates must lie in 0..Width-1 and
        /// 0..Height-1, or the array throws.
        /// </summary>
        public bool IsMine(int x, int y)
        {
            return _mines[x, y];
        }

        public bool IsRevealed(int x, int y)
        {
            return _revealed[x, y];
        }

        public bool IsFlagged(int x, int y)
        {
            return _flagged[x, y];
        }

        /// <summary>
        /// Neighbours off the board are skipped, so edge cells count fewer than eight neighbours.
        /// </summary>
        public int NeighboringMines(int x, int y)
        {
            int count = 0;
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }
                    int nx = x + dx;
                    int ny = y + dy;
                    if (InBounds(nx, ny) && _mines[nx, ny])
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Flags can only go on closed cells. There is no limit tied to MineCount, so FlagCount can
        /// exceed the number of mines.
        /// </summary>
        public void ToggleFlag(int x, int y)
        {
            if (!InBounds(x, y) || IsWon || IsLost || _revealed[x, y])
            {
                return;
            }
            _flagged[x, y] = !_flagged[x, y];
        }

        /// <summary>
        /// Revealing ignores cells that are out of range, flagged or already open, and it ignores
        /// every reveal once the game has ended.
        /// </summary>
        public void Reveal(int x, int y)
        {
            if (!InBounds(x, y) || IsWon || IsLost || _flagged[x, y] || _revealed[x, y])
            {
                return;
            }

            // Mines are placed only on the first reveal. Every cell in the 3x3 around that cell is
            // kept free of mines, so the first click can never lose and always opens a zero cell
            // when enough room is left.
            if (!_placed)
            {
                PlaceMinesAwayFromFirstClick(x, y);
                _placed = true;
            }

            // Stepping on a mine ends the game without marking the cell as revealed.
            if (_mines[x, y])
            {
                IsLost = true;
                return;
            }

            // Cells are queued as y * Width + x and decoded with % and / Width. On a 9-wide board,
            // cell (4, 2) becomes 22.
            Queue<int> queue = new Queue<int>();
            queue.Enqueue(y * Width + x);
            while (queue.Count > 0)
            {
                int current = queue.Dequeue();
                int cx = current % Width;
                int cy = current / Width;
                // A cell can be queued by several neighbours before it is dequeued. This check
                // keeps it from being revealed or counted in _revealedSafe more than once.
                if (_revealed[cx, cy] || _flagged[cx, cy] || _mines[cx, cy])
                {
                    continue;
                }

                _revealed[cx, cy] = true;
                _revealedSafe++;
                // Numbered cells open but do not spread. Only cells with zero adjacent mines push
                // their neighbours onto the queue.
                if (NeighboringMines(cx, cy) != 0)
                {
                    continue;
                }

                for (int dy = -1; dy <= 1; dy++)
                {
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        if (dx == 0 && dy == 0)
                        {
                            continue;
                        }
                        int nx = cx + dx;
                        int ny = cy + dy;
                        // Flagged cells block the flood fill. They stay closed even when they are
                        // next to a zero cell.
                        if (InBounds(nx, ny) && !_revealed[nx, ny] && !_flagged[nx, ny] && !_mines[nx, ny])
                        {
                            queue.Enqueue(ny * Width + nx);
                        }
                    }
                }
            }

            // Win means every non-mine cell is open. On the default 9x9 board with 10 mines, that
            // is 71 safe cells.
            if (_revealedSafe >= Width * Height - MineCount)
            {
                IsWon = true;
            }
        }

        /// <summary>
        /// The candidates are all cells outside the 3x3 around the first click. On a 9x9 board, a
        /// centre click leaves 72 candidates and a corner click leaves 77.
        /// </summary>
        private void PlaceMinesAwayFromFirstClick(int firstX, int firstY)
        {
            List<int> candidates = new List<int>();
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    if (Math.Abs(x - firstX) > 1 || Math.Abs(y - firstY) > 1)
                    {
                        candidates.Add(y * Width + x);
                    }
                }
            }

            // Mixing a GUID hash into the tick count means two boards created in the same
            // millisecond still get different layouts. The multiplication wraps silently because
            // C# arithmetic is unchecked by default.
            System.Random rng = new System.Random(
                Environment.TickCount * 397
                ^ Guid.NewGuid().GetHashCode());

            // This is a Fisher-Yates shuffle. Taking the first mineCount entries afterwards gives
            // a uniform choice of mine cells with no duplicates.
            for (int i = candidates.Count - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                int temp = candidates[i];
                candidates[i] = candidates[j];
                candidates[j] = temp;
            }

            // The mine count is clamped so a very small board cannot index past the candidate
            // list.
            int mineCount = Math.Min(MineCount, candidates.Count);
            for (int i = 0; i < mineCount; i++)
            {
                int index = candidates[i];
                _mines[index % Width, index / Width] = true;
            }
        }

        private bool InBounds(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height;
        }
    }
}
