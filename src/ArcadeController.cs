/*
 * Runs the arcade overlay's per-frame input and drawing as a Unity MonoBehaviour under BepInEx.
 * Initialize sets the logger and stats path, calls LoadStats, and then derives the level,
 * contract, collection and toggle-key settings. Update and OnGUI both call ProcessUpdate, and
 * OnGUI also polls the toggle hotkey first and then renders. Hotkey polling reads Windows key
 * state through GetAsyncKeyState and turns it into single presses by comparing each reading with
 * the previous poll. When no native press is seen, it falls back to Unity's Input. While the
 * arcade is hidden, a centered launcher button is drawn above other IMGUI and opens the arcade
 * when clicked.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Win32 call that returns a short whose high bit (0x8000) is set while the key is down at
        /// the moment of the call, independent of Unity's input system.
        /// </summary>
        [DllImport("user32.dll")] private static extern short GetAsyncKeyState(int virtualKey);

        private ManualLogSource _log;
        private bool _visible;
        private bool _savedCursor;
        /// <summary>
        /// Key states seen on the previous PollHotkeyFromOnGUI call; comparing against them turns a
        /// continuously true "held" reading into a single press event per hold.
        /// </summary>
        private bool _nativeToggleWasDown;
        private bool _nativeInsertWasDown;
        /// <summary>
        /// Latched true after the first failed native call, so the P/Invoke is not retried and its
        /// warning is logged once; nothing here ever clears it.
        /// </summary>
        private bool _nativeKeyboardApiUnavailable;
        /// <summary>
        /// One-shot flags so the heartbeat messages in Update and OnGUI are logged only once rather
        /// than every frame.
        /// </summary>
        private bool _controllerUpdateLogged;
        private bool _controllerGuiLogged;
        private CursorLockMode _previousLockState;
        private bool _previousCursorVisible;
        private ArcadeView _view;
        private Rect _windowRect;
        private bool _highContrast;
        private bool _reduceMotion;
        private bool _largeText;
        private bool _performanceMode;
        private bool _confirmRestoreBackup;
        private int _controlLayout;
        private int _navButtonIndex;
        private int _navSelectedIndex;
        private bool _padLeftWasDown;
        private bool _padRightWasDown;
        private bool _padUpWasDown;
        private bool _padDownWasDown;
        private bool _padAWasDown;
        private bool _padBWasDown;
        private bool _padStartWasDown;
        private float _padLeftRepeatAt;
        private float _padRightRepeatAt;
        private float _padUpRepeatAt;
        private float _padDownRepeatAt;
        private bool _challengeActive;
        private bool _challengeIsDaily;
        private bool _challengeIsWeekly;
        private int _weeklyGauntletRunsCompleted;
        private int _weeklyGauntletBestWins;
        private int _weeklyGauntletPerfectRuns;
        private int _selectedChallengeModifier;
        private int _challengeModifier;
        private int _dailyRunsCompleted;
        private int _dailyCurrentStreak;
        private int _dailyBestStreak;
        private int _dailyBestScore;
        private int _challengeDailyScore;
        private bool _challengeAwaitingNext;
        private int _arcadeXp;
        private int _totalContractsCompleted;
        private int _dailyContractGamesFinished;
        private int _dailyContractTicketsEarned;
        private int _dailyContractTurboDistance;
        private bool _dailyGamesContractClaimed;
        private bool _dailyTicketsContractClaimed;
        private bool _dailyTurboContractClaimed;
        private int _weeklyContractGamesFinished;
        private bool _weeklyContractClaimed;
        private bool _suppressContractTicketProgress;
        private bool _challengeRunComplete;
        private int _challengeDifficulty;
        private int _challengeStage;
        private int _challengeWins;
        private int _challengeStreak;
        private int _challengeTicketBonus;
        private int _challengeRunsCompleted;
        private int _challengePerfectRuns;
        private int _challengeRoundsWon;
        private int _bestChallengeWins;
        private int _totalChallengeTickets;
        private bool _championshipActive;
        private bool _championshipAwaitingNext;
        private bool _championshipRunComplete;
        private int _championshipStage;
        private int _championshipWins;
        private int _championshipRunScore;
        private int _championshipBestScore;
        private int _championshipBestWins;
        private int _championshipsCompleted;
        private int _championshipPerfectRuns;
        private int _championshipLifetimePoints;
        private bool _circleConquestResultRecorded;
        /// <summary>
        /// Starts true; it is the only field here given a non-default initial value.
        /// </summary>
        private bool _circleSendAll = true;
        private bool _circleMoveMode;
        private bool _towerDefenseResultRecorded;
        private bool _scrapshotResultRecorded;
        private bool _scrapshotLevelRewardRecorded;
        private bool _scrapshotFinishTracked;
        private bool _scrapshotAiming;
        private Vector2 _scrapshotDragPoint;
        private Vector2 _scrapshotAimStartPoint;
        private bool _scrapPuttResultRecorded;
        private bool _scrapPuttHoleRewardRecorded;
        private bool _scrapPuttAiming;
        private Vector2 _scrapPuttDragPoint;
        private Vector2 _scrapPuttAimStartPoint;
        private bool _mineResultRecorded;
        private bool _snakeResultRecorded;
        private bool _escapeResultRecorded;
        private bool _brickResultRecorded;
        private bool _pongResultRecorded;
        private bool _mergeResultRecorded;
        private bool _blockDropResultRecorded;
        private bool _spaceDefenderResultRecorded;
        private bool _memoryMatchResultRecorded;
        private bool _dungeonResultRecorded;
        private bool _moleResultRecorded;
        private bool _turboRunResultRecorded;
        private int _dungeonRewardedFloors;
        private int _bestDungeonFloor;
        private int _bestMoleScore;
        private int _bestTurboScore;
        private int _bestTurboDistance;
        private int _bestTowerDefenseWave;
        private int _bestTowerDefenseScore;
        private int _totalTowerEnemiesDefeated;
        private int _bestScrapshotLevel;
        private int _bestScrapshotScore;
        private int _totalScrapshotTargetsDestroyed;
        private int _totalScrapshotLevelsCleared;
        private int _totalScrapshotStarsEarned;
        private int _startsScrapshotSiege;
        private int _bestCircleConquestTerritories;
        private int _bestCircleConquestScore;
        private int _bestScrapPuttHoles;
        private int _bestScrapPuttScore;
        private int _totalScrapPuttHolesCompleted;
        private int _startsScrapPutt;
        private int _totalCircleConquestCaptures;
        private int _totalCircleConquestBossesDefeated;
        private int _startsCircleConquest;
        private int _startsTowerDefense;
        private int _totalTurboCoins;
        private int _startsTurboRun;
        private int _totalDungeonFloorsCleared;
        private int _totalDungeonGoldCollected;
        private int _totalMoleHits;
        private int _startsDungeonDelver;
        private int _startsWhackAMole;
        private int _bestSnakeScore;
        private int _bestEscapeLevel;
        private int _bestBrickScore;
        private int _bestPongScore;
        private int _bestMergeScore;
        private int _bestBlockDropScore;
        private int _bestBlockDropLines;
        private int _bestSpaceDefenderScore;
        private int _bestSpaceDefenderWave;
        private int _tickets;
        private int _gamesStarted;
        private int _gamesFinished;
        private int _totalTicketsEarned;
        private int _totalTicketsSpent;
        private int _totalEscapeLevelsCleared;
        private int _totalBlockLinesCleared;
        private int _totalSpaceEnemiesDefeated;
        private int _totalSpaceBossesDefeated;
        private int _totalMemoryPairsMatched;
        private int _startsMinesweeper;
        private int _startsSnake;
        private int _startsMonsterEscape;
        private int _startsBrickBreaker;
        private int _startsPong;
        private int _startsNumberMerge;
        private int _startsBlockDrop;
        private int _startsSpaceDefender;
        private int _startsMemoryMatch;
        private int _escapeRewardedLevels;
        private float _escapeMoveRepeat;
        /// <summary>
        /// Full path of the stats file, assigned in Initialize before LoadStats runs.
        /// </summary>
        private string _statsPath;
        private int _towerSelectedType;
        private bool _stylesReady;
        private Texture2D _panelTexture;
        private Texture2D _panelInsetTexture;
        private Texture2D _solidTexture;
        private Texture2D _circleTexture;
        private Texture2D _buttonTexture;
        private Texture2D _buttonHoverTexture;
        private Texture2D _buttonActiveTexture;
        private Texture2D _hiddenTileTexture;
        private Texture2D _hiddenTileHoverTexture;
        private Texture2D _revealedTileTexture;
        private Texture2D _flagTileTexture;
        private Texture2D _flagTileHoverTexture;
        private Texture2D _mineTileTexture;
        private Texture2D _snakeBoardTexture;
        private Texture2D _snakeGridTexture;
        private Texture2D _snakeBodyTexture;
        private Texture2D _snakeHeadTexture;
        private Texture2D _snakeFoodTexture;
        private Texture2D _boardAltTexture;
        private Texture2D _sparkTexture;
        private Texture2D _escapeFloorTexture;
        private Texture2D _escapeWallTexture;
        private Texture2D _escapePlayerTexture;
        private Texture2D _escapeMonsterTexture;
        private Texture2D _escapeTreasureTexture;
        private Texture2D _escapeExitTexture;
        private Texture2D _escapeGlowTexture;
        private GUIStyle _escapeLabelStyle;
        private GUIStyle _panelStyle;
        private GUIStyle _titleStyle;
        private GUIStyle _subtitleStyle;
        private GUIStyle _bodyStyle;
        private GUIStyle _mutedStyle;
        private GUIStyle _buttonStyle;
        private GUIStyle _cardStyle;
        private GUIStyle _tileStyle;
        private GUIStyle _revealedStyle;
        private GUIStyle _numberStyle;
        private GUIStyle[] _numberStyles;
        private GUIStyle _mineStyleCache;
        private GUIStyle _flagStyleCache;
        private GUIStyle _smallButtonStyle;
        private GUIStyle _mergeTileStyle;
        private GUIStyle _memoryTileStyle;
        private GUIStyle _memoryHiddenStyle;
        private GUIStyle _launcherStyle;
        /// <summary>
        /// One-shot flags so the launcher's first-draw message and its null-event skip warning are
        /// each logged at most once.
        /// </summary>
        private bool _launcherDrawLogged;
        private bool _launcherNullEventLogged;
        private bool _gamepadPollWarningLogged;

        /// <summary>
        /// Assigns the logger and stats path before LoadStats runs. The arcade level is recomputed
        /// from _arcadeXp only after loading, and the contract-period and collection checks follow
        /// it, so each of these steps sees the loaded values.
        /// </summary>
        public void Initialize(ManualLogSource log)
        {
            _log = log;
            // Paths.ConfigPath is the BepInEx config directory, so the stats file sits beside the
            // plugin's config files.
            _statsPath = Path.Combine(Paths.ConfigPath, "REPOArcade.stats");
            LoadStats();
            _arcadeLevel = CalculateArcadeLevel(_arcadeXp);
            EnsureContractPeriods();
            CheckCollectionCompletions(true);
            // Hands the stored toggle key to the plugin before the log line below reads
            // ConfiguredToggleKeyName, so the message names the key as just configured.
            REPOArcadePlugin.ConfigureToggleKey(_toggleKey);
            if (_log != null)
                _log.LogInfo("Arcade controller state initialized. Toggle: " + REPOArcadePlugin.ConfiguredToggleKeyName + "; backup: Insert. Challenge Mode and arcade settings are ready.");
        }

        /// <summary>
        /// Returns true while the given Windows virtual key is held. On any platform other than the
        /// Windows player or editor it returns false without touching user32, and after one
        /// exception it keeps returning false.
        /// </summary>
        private bool ReadNativeKeyDown(int virtualKey)
        {
            if (Application.platform != RuntimePlatform.WindowsPlayer
                && Application.platform != RuntimePlatform.WindowsEditor)
                return false;
            if (_nativeKeyboardApiUnavailable)
                return false;
            try
            {
                // Masking with 0x8000 keeps only the "currently down" bit. The low bit, which
                // reports a press since an earlier call, is ignored.
                return (GetAsyncKeyState(virtualKey) & 0x8000) != 0;
            }
            catch (Exception exception)
            {
                _nativeKeyboardApiUnavailable = true;
                if (_log != null)
                    _log.LogWarning("Windows native keyboard fallback is unavailable; using Unity input only. " + exception.GetType().Name);
                return false;
            }
        }


        private bool ReadNativeToggleDown()
        {
            return ReadNativeKeyDown(REPOArcadePlugin.ConfiguredToggleVirtualKey);
        }

        private bool ReadNativeInsertDown()
        {
            // Virtual key 45 is Insert, matching the KeyCode.Insert check in the Unity fallback.
            // When the configured toggle is already Insert, the backup check is skipped, so one
            // press is not handled as both toggle and backup.
            return REPOArcadePlugin.ConfiguredToggleVirtualKey != 45
                && ReadNativeKeyDown(45);
        }


        /// <summary>
        /// Unity calls this once per frame. It logs a one-time heartbeat with focus and platform,
        /// then hands off to ProcessUpdate.
        /// </summary>
        private void Update()
        {
            if (!_controllerUpdateLogged)
            {
                _controllerUpdateLogged = true;
                if (_log != null)
                    _log.LogInfo("ArcadeController.Update heartbeat is running. Focused=" + Application.isFocused + "; platform=" + Application.platform + ".");
            }

            ProcessUpdate();
        }

        /// <summary>
        /// Unity can call OnGUI several times per frame, once per IMGUI event, so the hotkey poll,
        /// ProcessUpdate and drawing all run on each of those events.
        /// </summary>
        private void OnGUI()
        {
            if (!_controllerGuiLogged)
            {
                _controllerGuiLogged = true;
                if (_log != null)
                    _log.LogInfo("ArcadeController.OnGUI is running; direct controller input/render path active.");
            }

            // Polling first means a toggle handled here takes effect before ProcessUpdate and
            // RenderGUI run in the same event.
            PollHotkeyFromOnGUI();
            ProcessUpdate();
            RenderGUI();
        }

        /// <summary>
        /// Makes at most one HandleToggleHotkey call per poll. The toggle key wins over Insert, and
        /// native Windows readings win over Unity input, because each handled case returns
        /// immediately.
        /// </summary>
        public void PollHotkeyFromOnGUI()
        {
            bool nativeToggleDown = ReadNativeToggleDown();
            bool nativeInsertDown = ReadNativeInsertDown();
            // A rising edge means the key is down now but was up on the last poll. Example:
            // holding the key over three polls reads down=true each time, but gives an edge only
            // on the first, since wasDown is true afterwards.
            bool toggleRisingEdge = nativeToggleDown && !_nativeToggleWasDown;
            bool insertRisingEdge = nativeInsertDown && !_nativeInsertWasDown;
            // The previous-state fields are stored before either early return, so a press that was
            // just handled is not seen again on the next poll.
            _nativeToggleWasDown = nativeToggleDown;
            _nativeInsertWasDown = nativeInsertDown;

            if (toggleRisingEdge)
            {
                HandleToggleHotkey("OnGUI Windows keyboard poll", REPOArcadePlugin.ConfiguredToggleKeyName);
                return;
            }

            if (insertRisingEdge)
            {
                HandleToggleHotkey("OnGUI Windows keyboard poll", "Insert");
                return;
            }

            // Unity Input is the fallback, used when no native edge occurred, including off
            // Windows where the native reads always return false. It applies the same Insert
            // exclusion as ReadNativeInsertDown. Exceptions are logged as a warning and swallowed
            // so the rest of OnGUI still runs.
            try
            {
                if (Input.GetKeyDown(REPOArcadePlugin.ConfiguredToggleKey))
                    HandleToggleHotkey("OnGUI Unity input poll", REPOArcadePlugin.ConfiguredToggleKeyName);
                else if (REPOArcadePlugin.ConfiguredToggleVirtualKey != 45
                    && Input.GetKeyDown(KeyCode.Insert))
                    HandleToggleHotkey("OnGUI Unity input poll", "Insert");
            }
            catch (Exception exception)
            {
                if (_log != null)
                    _log.LogWarning("Unity input poll from OnGUI failed: " + exception.GetType().Name);
            }
        }

        /// <summary>
        /// Draws the open-arcade button only while _visible is false. It requires a current IMGUI
        /// event, since GUI calls are only meaningful during OnGUI event processing.
        /// </summary>
        public void RenderFallbackLauncher()
        {
            if (_visible)
                return;
            // With no current event there is nothing to draw into, so the method returns, logging
            // the skip only the first time.
            if (Event.current == null)
            {
                if (!_launcherNullEventLogged)
                {
                    _launcherNullEventLogged = true;
                    if (_log != null)
                        _log.LogWarning("Arcade launcher skipped because Event.current is null inside RenderFallbackLauncher.");
                }
                return;
            }

            // Depth and colours are saved here and restored in finally, so the launcher's settings
            // do not carry over to later GUI code, even if drawing throws.
            int previousDepth = GUI.depth;
            Color previousBackground = GUI.backgroundColor;
            Color previousContent = GUI.contentColor;
            try
            {
                // In Unity a lower GUI.depth draws on top, so -30000 places the launcher above
                // other OnGUI content.
                GUI.depth = -30000;

                // Width is 34% of the screen, clamped to 300–390 px and centered 12 px from the
                // top. Example: at 1920 wide, 652.8 clamps to 390 and x is (1920-390)/2 = 765; at
                // 800 wide, 272 rises to 300 and x is 250.
                float launcherWidth = Mathf.Clamp(Screen.width * 0.34f, 300f, 390f);
                Rect launcherRect = new Rect((Screen.width - launcherWidth) * 0.5f, 12f, launcherWidth, 58f);
                // The style is built lazily on first draw, because GUI.skin is only usable inside
                // OnGUI. Its fixedHeight of 58 matches the rect height.
                if (_launcherStyle == null)
                {
                    _launcherStyle = new GUIStyle(GUI.skin.button);
                    _launcherStyle.fontSize = 21;
                    _launcherStyle.fontStyle = FontStyle.Bold;
                    _launcherStyle.alignment = TextAnchor.MiddleCenter;
                    _launcherStyle.wordWrap = false;
                    _launcherStyle.fixedHeight = 58f;
                    _launcherStyle.padding = new RectOffset(14, 14, 8, 8);
                    _launcherStyle.normal.textColor = Color.white;
                    _launcherStyle.hover.textColor = Color.white;
                    _launcherStyle.active.textColor = Color.white;
                }

                GUI.backgroundColor = new Color(0.06f, 0.52f, 0.40f, 1f);
                GUI.contentColor = Color.white;
                if (!_launcherDrawLogged)
                {
                    _launcherDrawLogged = true;
                    if (_log != null)
                        _log.LogInfo("Arcade launcher draw executed. Screen=" + Screen.width + "x" + Screen.height + "; button rect=" + launcherRect + ".");
                }
                // A true result from ArcadeButton opens the arcade through OpenArcade and logs
                // that the launcher button was used.
                if (ArcadeButton(
                    launcherRect,
                    "OPEN ARCADE  [" + REPOArcadePlugin.ConfiguredToggleKeyName + "]  •  BACKUP [INSERT]",
                    _launcherStyle))
                {
                    OpenArcade();
                    if (_log != null)
                        _log.LogInfo("Arcade opened using the centered on-screen launcher button.");
                }
            }
            finally
            {
                GUI.backgroundColor = previousBackground;
                GUI.contentColor = previousContent;
                GUI.depth = previousDepth;
            }
        }
    }
}
