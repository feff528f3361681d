/*
 * Holds the arcade controller's runtime state and its fixed catalogs. The state covers one
 * instance of each minigame, challenge, championship, daily and weekly progress, status messages,
 * cosmetic selections, and input and menu-navigation bookkeeping. The static tables list toggle
 * keys, brick colours, prize cosmetics, cosmetic collections and achievements, and every
 * controller instance shares them. The tables refer to each other by string id: a prize item's
 * optional sixth argument names an achievement id, and its seventh names a collection id from
 * CosmeticCollections. DestroyTextures releases the generated textures the controller keeps in
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        private void DestroyTextures()
        {
            // All 26 texture fields are gathered into one local array so that a single loop can
            // release them. A new texture field that should be freed has to be added to this list,
            // or this method will never destroy it.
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
                // UnityEngine.Object overloads !=, so this check skips fields that were never
                // assigned and also textures that are already destroyed. Destroy is therefore not
                // called on them again.
                if (textures[i] != null)
                {
                    // Object.Destroy does not free the texture immediately. Unity postpones the
                    // actual destruction until after the current Update loop, before rendering.
                    UnityEngine.Object.Destroy(textures[i]);
                }
            }
        }

        /// <summary>
        /// This field and the next start at -1, below every non-negative frame index, so neither
        /// can equal a real frame number until one is stored.
        /// </summary>
        private int _lastToggleFrame = -1;
        private int _lastProcessedFrame = -1;
        /// <summary>
        /// F8 is the starting toggle key and is also the first entry of ToggleKeyChoices, so the
        /// default is one of the selectable keys.
        /// </summary>
        private KeyCode _toggleKey = KeyCode.F8;
        private string _settingsMessage = "F8 is the default. Insert remains a fixed backup shortcut.";
        /// <summary>
        /// Gamepad input starts switched on; this flag is a plain field with no persistence in this
        /// code.
        /// </summary>
        private bool _gamepadEnabled = true;
        /// <summary>
        /// Pressed and held gamepad keys are kept in separate sets. Adding a key that is already
        /// present leaves a single entry, so repeated reports of the same key within one poll do
        /// not pile up.
        /// </summary>
        private readonly HashSet<KeyCode> _gamepadPressedKeys = new HashSet<KeyCode>();
        private readonly HashSet<KeyCode> _gamepadHeldKeys = new HashSet<KeyCode>();
        /// <summary>
        /// This value also starts at -1, below every non-negative frame index, so it cannot equal a
        /// real frame number until one is stored.
        /// </summary>
        private int _lastGamepadPollFrame = -1;
        private int _lastMenuNavigationFrame = -1;
        /// <summary>
        /// This counter starts at 1 rather than 0.
        /// </summary>
        private int _navButtonCountLastFrame = 1;
        /// <summary>
        /// Both confirm-frame fields start at -1, the same value as the other frame markers, so
        /// neither matches a real frame number until a value is stored.
        /// </summary>
        private int _navConfirmFrame = -1;
        private int _navConfirmConsumedFrame = -1;

        /// <summary>
        /// One Random is created per controller with the default seed. No seed is kept, so the
        /// sequence of draws cannot be replayed.
        /// </summary>
        private readonly System.Random _challengeRng = new System.Random();
        /// <summary>
        /// The lists are readonly only in their reference. Their contents are cleared and refilled
        /// in place, and the same list objects live as long as the controller.
        /// </summary>
        private readonly List<string> _challengeDeck = new List<string>();
        private readonly List<string> _challengeResults = new List<string>();

        /// <summary>
        /// The weekly key, daily date and contract period fields are plain strings with no format
        /// enforced here.
        /// </summary>
        private string _challengeWeeklyKey = string.Empty;
        private string _weeklyLastCompletedKey = string.Empty;
        private string _weeklyGauntletMessage = "A fixed weekly gauntlet with one rotating modifier.";
        private string _challengeDailyDate = string.Empty;
        private string _dailyLastCompletedDate = string.Empty;
        /// <summary>
        /// The arcade level counts from 1, not 0.
        /// </summary>
        private int _arcadeLevel = 1;
        private string _contractDailyDate = string.Empty;
        private string _contractWeekKey = string.Empty;
        private string _contractsMessage = "Complete contract objectives to earn XP and tickets.";
        private string _challengeCurrentGame = string.Empty;
        private string _challengeMessage = "Start a three-game arcade challenge for bonus tickets.";
        /// <summary>
        /// Championship state mirrors the challenge fields above, with its own deck, results,
        /// current game and message.
        /// </summary>
        private readonly List<string> _championshipDeck = new List<string>();
        private readonly List<string> _championshipResults = new List<string>();
        private string _championshipCurrentGame = string.Empty;
        private string _championshipMessage = "Five rounds across five arcade categories. Earn a medal based on your results.";
        /// <summary>
        /// Each minigame is constructed once, when the controller is created. These fields are not
        /// readonly, so a game can be replaced by assigning a new instance.
        /// </summary>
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
        /// <summary>
        /// This switch for Scrapshot Siege starts as true.
        /// </summary>
        private bool _scrapshotLongTrajectory = true;
        /// <summary>
        /// Best times start at int.MaxValue so that any real time compares lower. For example, a
        /// first finished run of 45000 ms is less than int.MaxValue, so it wins a less-than check
        /// and becomes the record.
        /// </summary>
        private int _bestMemoryMatchMs = int.MaxValue;
        private int _bestBeginnerMs = int.MaxValue;
        private int _bestIntermediateMs = int.MaxValue;
        private int _bestExpertMs = int.MaxValue;
        /// <summary>
        /// These three sets hold string ids. Unlocking the same id twice leaves one entry, and
        /// membership checks do not depend on how many times an id was added.
        /// </summary>
        private readonly HashSet<string> _unlockedCosmetics = new HashSet<string>();
        private readonly HashSet<string> _completedCosmeticCollections = new HashSet<string>();
        private readonly HashSet<string> _unlockedAchievements = new HashSet<string>();
        private string _achievementMessage = "Start playing to unlock achievements.";
        /// <summary>
        /// The starting theme and board are "classic" and "default_board", which are both zero-cost
        /// PrizeItems entries. "none" does not appear as an id in PrizeItems.
        /// </summary>
        private string _selectedTheme = "classic";
        private string _selectedBoard = "default_board";
        private string _selectedEffect = "none";
        /// <summary>
        /// "ALL" is not one of the category strings used in PrizeItems ("Theme", "Board",
        /// "Effect").
        /// </summary>
        private string _prizeFilter = "ALL";
        /// <summary>
        /// Each scroll view keeps its own offset. All start at Vector2.zero.
        /// </summary>
        private Vector2 _prizeScrollPosition = Vector2.zero;
        private Vector2 _libraryScrollPosition = Vector2.zero;
        private Vector2 _achievementScrollPosition = Vector2.zero;
        private Vector2 _helpScrollPosition = Vector2.zero;
        private string _libraryCategory = "ALL";
        /// <summary>
        /// The library search starts empty.
        /// </summary>
        private string _librarySearch = string.Empty;
        private string _achievementFilter = "ALL";
        private string _prizeMessage = "Earn tickets by playing games, then unlock cosmetics here.";
        private string _towerStatusMessage = "Choose a tower, then click an empty tile to build. Click an existing tower to upgrade it.";
        /// <summary>
        /// The five keys that can be chosen as the toggle key, with F8 first. Insert is not among
        /// them.
        /// </summary>
        private static readonly KeyCode[] ToggleKeyChoices = new KeyCode[]
{
    KeyCode.F8,
    KeyCode.Home,
    KeyCode.End,
    KeyCode.PageUp,
    KeyCode.PageDown
};

        /// <summary>
        /// Color(r, g, b) sets alpha to 1, so both theme colours start fully opaque.
        /// </summary>
        private Color _themeAccent = new Color(0.42f, 0.96f, 0.78f);
        private Color _themeMuted = new Color(0.66f, 0.72f, 0.76f);
        /// <summary>
        /// The last toggle time starts 100 seconds below zero. Any gap measured from a non-negative
        /// realtime is therefore at least 100 seconds before the first toggle.
        /// </summary>
        private float _lastToggleRealtime = -100f;
        private string _lastToggleKeyName = string.Empty;

        /// <summary>
        /// Five opaque colours, ordered red, orange, yellow, green, blue. Each component lies in
        /// Unity's 0 to 1 range.
        /// </summary>
        private static readonly Color[] BrickRowColors = new Color[]
        {
            new Color(1.0f, 0.30f, 0.30f),
            new Color(1.0f, 0.57f, 0.22f),
            new Color(1.0f, 0.82f, 0.25f),
            new Color(0.30f, 0.82f, 0.55f),
            new Color(0.34f, 0.66f, 1.0f)
        };

        /// <summary>
        /// Each entry takes an id, a display name, a category ("Theme", "Board" or "Effect"), a
        /// description and an integer. Some entries add an achievement id, a collection id and a
        /// flag. The integer is 0 for the two starting items, the three achievement-linked items
        /// and all eight creator_vault items. The achievement ids challenge_perfect,
        /// challenge_nightmare and daily_perfect all appear in AchievementDefinitions. The
        /// collection ids cosmic, abyss, sakura, neon_overdrive, solar, void and creator_vault all
        /// appear in CosmeticCollections. The 55 ids are distinct.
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
        /// There are seven collections, each with an id, name, description and two integers. Every
        /// collection except creator_vault groups four PrizeItems entries, and creator_vault groups
        /// eight. For example, the four cosmic items carry 145, 75, 85 and 115, which sum to 420,
        /// while the cosmic entry itself carries 220 and 120. creator_vault carries 0 and 0.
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
        /// The table holds 43 achievements, each given as an id, a title and a description. Three
        /// of the ids are referenced by PrizeItems: challenge_perfect, challenge_nightmare and
        /// daily_perfect. Renaming one of those ids means updating the matching prize entry too.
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
}
