/*
 * Loads an arcade overlay into the game and routes a toggle hotkey to an ArcadeController that
 * lives on a GameObject kept across scene loads. On Windows a background thread polls the
 * configured key and Insert through GetAsyncKeyState and posts at most one pending toggle into an
 * integer slot with Interlocked. Main-thread pumps (the plugin's own Update and OnGUI, plus
 * Harmony postfixes on MenuManager.Update and PlayerAvatar.Update) clear that slot, recreate the
 * controller if it has vanished, forward the toggle and drive the controller. A separate creator
 * check hashes the local SteamID64, found by reflection on Steamworks, and compares it with a
 * fixed SHA-256 hex constant.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public sealed class REPOArcadePlugin : BaseUnityPlugin
    {
        /// <summary>
        /// PluginGuid also prefixes the Harmony id in InstallGameLoopPumps, so UnpatchSelf in
        /// OnDestroy removes only the patches made under that id.
        /// </summary>
        public const string PluginGuid = "zenmeren.repoarcade";
        public const string PluginName = "R.E.P.O. Arcade";
        public const string PluginVersion = "1.1.3";

        /// <summary>
        /// The watcher tests bit 0x8000 of the result, which is set while the key is physically
        /// down.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
        private static extern short NativeGetAsyncKeyState(int virtualKey);

        private static REPOArcadePlugin _instance;
        /// <summary>
        /// Kept in step with the virtual key below by ConfigureToggleKey; the virtual key is
        /// volatile because the watcher thread reads it every pass while the main thread may change
        /// it.
        /// </summary>
        private static KeyCode _configuredToggleKey = KeyCode.F8;
        private static volatile int _configuredToggleVirtualKey = 0x77; // F8
        /// <summary>
        /// Empty means not found yet; once filled it is never cleared, so later calls skip the
        /// reflection search.
        /// </summary>
        private static string _cachedLocalSteamId64 = string.Empty;

        private Harmony _harmony;
        private bool _menuUpdateHookLogged;
        private bool _playerUpdateHookLogged;
        private ArcadeController _controller;
        private bool _updatePumpLogged;
        private bool _guiPumpLogged;
        /// <summary>
        /// Mirrored from OnApplicationFocus so the watcher thread ignores presses while the game
        /// window is not focused.
        /// </summary>
        private volatile bool _applicationFocused;
        private volatile bool _stopKeyboardWatcher;
        private volatile bool _keyboardWatcherRunning;
        private Thread _keyboardWatcher;
        /// <summary>
        /// Zero means nothing queued, otherwise the virtual key of a press waiting for the main
        /// thread. The watcher only writes it through CompareExchange from zero and pumps only
        /// clear it through Exchange, so a second press before consumption is dropped rather than
        /// queued.
        /// </summary>
        private int _pendingToggleKey;
        /// <summary>
        /// Earliest Time.unscaledTime for the next reflection search, so a failing lookup runs at
        /// most once every 2 seconds.
        /// </summary>
        private static float _nextSteamIdLookupTime;

        /// <summary>
        /// Returns true only when the constant is 64 hex characters and equals the SHA-256 of the
        /// local SteamID64. Case is ignored because HashSteamId64 emits lowercase. It returns false
        /// while no ID can be found, which can change on a later call once Steamworks answers.
        /// </summary>
        public static bool IsCurrentUserCreator()
        {
            const string creatorSteamIdHash = "CREATOR_STEAMID64_SHA256_HEX";
            if (!IsSha256Hex(creatorSteamIdHash)) return false;
            string localSteamId64 = TryGetLocalSteamId64();
            if (string.IsNullOrEmpty(localSteamId64)) return false;
            string localSteamIdHash = HashSteamId64(localSteamId64);
            return string.Equals(creatorSteamIdHash, localSteamIdHash, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsSha256Hex(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length != 64) return false;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                bool isHex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
                if (!isHex) return false;
            }
            return true;
        }

        /// <summary>
        /// UTF-8 bytes of the decimal ID give a 32-byte digest, written as 64 lowercase hex
        /// characters, two per byte; "x2" turns the byte 10 into "0a".
        /// </summary>
        private static string HashSteamId64(string steamId64)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(steamId64));
                var builder = new StringBuilder(bytes.Length * 2);
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2", CultureInfo.InvariantCulture));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Scans every loaded assembly for Steamworks.SteamUser, calls its static parameterless
        /// GetSteamID, then reads the m_SteamID field of the result; if that fails it accepts the
        /// result's ToString when it is 17 digits. The first success is cached for all later calls.
        /// </summary>
        private static string TryGetLocalSteamId64()
        {
            if (!string.IsNullOrEmpty(_cachedLocalSteamId64)) return _cachedLocalSteamId64;
            float now = Time.unscaledTime;
            // Inside the 2-second wait it reports empty, so callers treat the ID as not found
            // until the next allowed search.
            if (now < _nextSteamIdLookupTime) return string.Empty;
            // Set before searching so that a failed search, including one that throws, still waits
            // 2 seconds before retrying.
            _nextSteamIdLookupTime = now + 2.0f;
            Assembly[] assemblies;
            try { assemblies = AppDomain.CurrentDomain.GetAssemblies(); }
            catch { return string.Empty; }
            for (int i = 0; i < assemblies.Length; i++)
            {
                try
                {
                    Type steamUserType = assemblies[i].GetType("Steamworks.SteamUser", false);
                    if (steamUserType == null) continue;
                    MethodInfo getSteamIdMethod = steamUserType.GetMethod("GetSteamID", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                    if (getSteamIdMethod == null) continue;
                    object steamId = getSteamIdMethod.Invoke(null, null);
                    if (steamId == null) continue;
                    FieldInfo steamIdField = steamId.GetType().GetField("m_SteamID", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (steamIdField != null)
                    {
                        object steamIdValue = steamIdField.GetValue(steamId);
                        ulong parsedSteamId;
                        // The field value goes through an invariant string and is parsed as a
                        // ulong; zero is rejected so an unset ID is never cached.
                        if (steamIdValue != null && ulong.TryParse(Convert.ToString(steamIdValue, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedSteamId) && parsedSteamId != 0)
                        {
                            _cachedLocalSteamId64 = parsedSteamId.ToString(CultureInfo.InvariantCulture);
                            return _cachedLocalSteamId64;
                        }
                    }
                    string text = steamId.ToString();
                    if (IsSteamId64Digits(text)) { _cachedLocalSteamId64 = text; return _cachedLocalSteamId64; }
                }
                catch { }
            }
            return string.Empty;
        }

        private static bool IsSteamId64Digits(string value)
        {
            // Exactly 17 decimal digits; any other length or character is rejected.
            if (string.IsNullOrEmpty(value) || value.Length != 17) return false;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] < '0' || value[i] > '9') return false;
            }
            return true;
        }

        public static KeyCode ConfiguredToggleKey { get { return _configuredToggleKey; } }
        public static string ConfiguredToggleKeyName { get { return _configuredToggleKey.ToString(); } }
        public static int ConfiguredToggleVirtualKey { get { return _configuredToggleVirtualKey; } }

        /// <summary>
        /// Keys outside the five allowed ones fall back to F8. The new virtual key is picked up by
        /// the watcher on its next pass, and the log line is written only once Awake has set
        /// _instance.
        /// </summary>
        public static void ConfigureToggleKey(KeyCode key)
        {
            if (!IsConfigurableToggleKey(key))
            {
                key = KeyCode.F8;
            }
            _configuredToggleKey = key;
            _configuredToggleVirtualKey = VirtualKeyFor(key);
            REPOArcadePlugin instance = _instance;
            if (instance != null)
            {
                instance.Logger.LogInfo("Arcade toggle key set to " + key + "; Insert remains available as the backup key.");
            }
        }

        public static bool IsConfigurableToggleKey(KeyCode key)
        {
            return key == KeyCode.F8 || key == KeyCode.Home || key == KeyCode.End || key == KeyCode.PageUp || key == KeyCode.PageDown;
        }

        /// <summary>
        /// Maps the allowed keys to Windows virtual-key codes; anything unmatched gets F8's code,
        /// matching ConfigureToggleKey's fallback.
        /// </summary>
        private static int VirtualKeyFor(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Home: return 0x24;
                case KeyCode.End: return 0x23;
                case KeyCode.PageUp: return 0x21;
                case KeyCode.PageDown: return 0x22;
                case KeyCode.F8: default: return 0x77;
            }
        }

        private static string VirtualKeyName(int virtualKey)
        {
            // The F1 to F12 range: 0x77 minus 0x6f is 8, giving "F8".
            if (virtualKey >= 0x70 && virtualKey <= 0x7b) return "F" + (virtualKey - 0x6f);
            switch (virtualKey)
            {
                case 0x24: return "Home";
                case 0x23: return "End";
                case 0x21: return "PageUp";
                case 0x22: return "PageDown";
                case 0x2d: return "Insert";
                default: return "VK_" + virtualKey;
            }
        }

        /// <summary>
        /// _instance is set before the patches are installed so the static postfixes can reach this
        /// plugin, and focus is seeded before the watcher starts reading it. The exception is
        /// rethrown after logging so the loader sees the failure.
        /// </summary>
        private void Awake()
        {
            try
            {
                _instance = this;
                _applicationFocused = Application.isFocused;
                DontDestroyOnLoad(gameObject);
                EnsureController("plugin Awake");
                StartKeyboardWatcher();
                InstallGameLoopPumps();
                Logger.LogInfo(PluginName + " " + PluginVersion + " loaded. Toggle requests are consumed by plugin callbacks and Harmony-patched game Update loops. Main key: " + ConfiguredToggleKeyName + "; backup: Insert.");
            }
            catch (Exception ex)
            {
                Logger.LogError("Failed to initialize " + PluginName + ": " + ex);
                throw;
            }
        }

        /// <summary>
        /// Does nothing while a controller is held. Otherwise it looks for a surviving host by name
        /// and reuses its component; a host without the component gets one added, and with no host
        /// a new persistent one is made. Only a newly added component gets Initialize. Either way
        /// the component is disabled, so Unity does not call its own per-frame callbacks and the
        /// plugin drives it instead.
        /// </summary>
        private void EnsureController(string reason)
        {
            if (_controller != null) return;
            GameObject existing = null;
            try
            {
                existing = GameObject.Find("Zenmeren_REPOArcade_Controller");
                if (existing != null)
                {
                    _controller = existing.GetComponent<ArcadeController>();
                    if (_controller != null)
                    {
                        _controller.enabled = false;
                        Logger.LogWarning("Recovered the existing arcade controller during " + reason + ".");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Could not inspect the previous arcade controller during " + reason + ": " + ex.GetType().Name + ".");
            }

            // Also reached when Find threw, since existing then stays null and a fresh host is
            // created.
            if (existing == null)
            {
                existing = new GameObject("Zenmeren_REPOArcade_Controller");
                DontDestroyOnLoad(existing);
            }
            _controller = existing.AddComponent<ArcadeController>();
            _controller.enabled = false;
            _controller.Initialize(Logger);
            Logger.LogWarning("Created a fresh arcade controller during " + reason + ". Controller host persists across scene changes.");
        }

        /// <summary>
        /// Each hook is installed on its own; a missing type or an abstract Update is only logged.
        /// Any exception leaves the plugin's own Update and OnGUI as the only pumps.
        /// </summary>
        private void InstallGameLoopPumps()
        {
            try
            {
                _harmony = new Harmony(PluginGuid + ".MainThreadPump");
                int patchedHookCount = 0;

                Type menuManagerType = AccessTools.TypeByName("MenuManager");
                MethodInfo menuUpdate = menuManagerType == null ? null : AccessTools.Method(menuManagerType, "Update");
                if (menuUpdate != null && !menuUpdate.IsAbstract)
                {
                    // The postfix is found by name among this class's private static methods; it
                    // takes no parameters, so it runs after every call of the patched method.
                    _harmony.Patch(menuUpdate, postfix: new HarmonyMethod(typeof(REPOArcadePlugin), "MenuManagerUpdatePostfix"));
                    patchedHookCount++;
                    Logger.LogInfo("Installed main-thread input pump on MenuManager.Update.");
                }
                else
                {
                    Logger.LogWarning("Could not find MenuManager.Update; plugin callbacks remain as input-pump fallbacks.");
                }

                Type playerAvatarType = AccessTools.TypeByName("PlayerAvatar");
                MethodInfo playerAvatarUpdate = playerAvatarType == null ? null : AccessTools.Method(playerAvatarType, "Update");
                if (playerAvatarUpdate != null && !playerAvatarUpdate.IsAbstract)
                {
                    _harmony.Patch(playerAvatarUpdate, postfix: new HarmonyMethod(typeof(REPOArcadePlugin), "PlayerAvatarUpdatePostfix"));
                    patchedHookCount++;
                    Logger.LogInfo("Installed main-thread input pump on PlayerAvatar.Update.");
                }
                else
                {
                    Logger.LogWarning("Could not find PlayerAvatar.Update; mission input pump may rely on other hooks.");
                }

                Logger.LogInfo("Arcade main-thread input pumps installed: " + patchedHookCount + ". These pumps consume queued keyboard requests and advance UI state on Unity's main thread.");
            }
            catch (Exception ex)
            {
                Logger.LogError("Failed to install optional game-loop input pumps; plugin callbacks remain available. " + ex);
            }
        }

        /// <summary>
        /// Static because Harmony calls it; it reaches the plugin through _instance and does
        /// nothing before Awake or after OnDestroy.
        /// </summary>
        private static void MenuManagerUpdatePostfix()
        {
            REPOArcadePlugin instance = _instance;
            if (instance != null) instance.PumpFromPatchedGameUpdate("MenuManager.Update");
        }

        private static void PlayerAvatarUpdatePostfix()
        {
            REPOArcadePlugin instance = _instance;
            if (instance != null) instance.PumpFromPatchedGameUpdate("PlayerAvatar.Update");
        }

        /// <summary>
        /// Logs the first call from each source once, then runs the same steps as Update.
        /// ProcessUpdate is called from every pump that fires, so it can run several times in one
        /// frame.
        /// </summary>
        private void PumpFromPatchedGameUpdate(string source)
        {
            if (source == "MenuManager.Update" && !_menuUpdateHookLogged)
            {
                _menuUpdateHookLogged = true;
                Logger.LogInfo("Main-thread pump heartbeat received from MenuManager.Update.");
            }
            else if (source == "PlayerAvatar.Update" && !_playerUpdateHookLogged)
            {
                _playerUpdateHookLogged = true;
                Logger.LogInfo("Main-thread pump heartbeat received from PlayerAvatar.Update.");
            }

            EnsureController(source);
            ConsumePendingToggle(source);
            if (_controller != null) _controller.ProcessUpdate();
        }

        private void StartKeyboardWatcher()
        {
            // GetAsyncKeyState comes from user32.dll, so the thread is started only on Windows
            // players and the Windows editor.
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                Logger.LogWarning("Windows background keyboard watcher not available on this platform; Unity input fallback will be used.");
                return;
            }

            try
            {
                _stopKeyboardWatcher = false;
                _keyboardWatcher = new Thread(KeyboardWatcherLoop);
                // A background thread does not keep the process alive if OnDestroy's join times
                // out.
                _keyboardWatcher.IsBackground = true;
                _keyboardWatcher.Name = "REPOArcade Keyboard Watcher";
                _keyboardWatcher.Start();
                // Set after Start succeeds; OnGUI checks it to decide whether the controller must
                // poll the hotkey itself.
                _keyboardWatcherRunning = true;
                Logger.LogInfo("Windows background keyboard watcher started. It polls " + ConfiguredToggleKeyName + " and backup Insert every 10 ms and queues presses for the Unity main thread.");
            }
            catch (Exception ex)
            {
                _keyboardWatcherRunning = false;
                Logger.LogWarning("Could not start Windows background keyboard watcher; Unity input fallback will be used. " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Edge-triggered: a key queues a toggle only on the pass where it goes from up to down, so
        /// holding it queues once. The primary key is re-read every pass, so ConfigureToggleKey
        /// takes effect within about 10 ms.
        /// </summary>
        private void KeyboardWatcherLoop()
        {
            const int insertVirtualKey = 0x2d;
            bool wasPrimaryDown = false;
            bool wasInsertDown = false;
            try
            {
                while (!_stopKeyboardWatcher)
                {
                    int primaryVirtualKey = ConfiguredToggleVirtualKey;
                    bool primaryDown = _applicationFocused && (NativeGetAsyncKeyState(primaryVirtualKey) & 0x8000) != 0;
                    // Skipped when the primary key is already Insert, so one press cannot be seen
                    // twice.
                    bool insertDown = primaryVirtualKey != insertVirtualKey && _applicationFocused && (NativeGetAsyncKeyState(insertVirtualKey) & 0x8000) != 0;
                    // Stores the key only if the slot is zero; if a toggle is already waiting,
                    // this press is dropped and nothing is logged.
                    if (primaryDown && !wasPrimaryDown && Interlocked.CompareExchange(ref _pendingToggleKey, primaryVirtualKey, 0) == 0)
                    {
                        string keyName = VirtualKeyName(primaryVirtualKey);
                        // Logging from this thread is wrapped so a logger failure cannot end the
                        // loop.
                        try { Logger.LogInfo("Windows background keyboard watcher detected " + keyName + " and queued an arcade toggle."); } catch { }
                    }
                    if (insertDown && !wasInsertDown && Interlocked.CompareExchange(ref _pendingToggleKey, insertVirtualKey, 0) == 0)
                    {
                        try { Logger.LogInfo("Windows background keyboard watcher detected Insert and queued an arcade toggle."); } catch { }
                    }
                    // While unfocused both states read as up, so a key still held when focus
                    // returns counts as a new press.
                    wasPrimaryDown = primaryDown;
                    wasInsertDown = insertDown;
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                _keyboardWatcherRunning = false;
                try { Logger.LogError("Windows background keyboard watcher stopped: " + ex.GetType().Name + ": " + ex.Message); } catch { }
            }
            finally
            {
                _keyboardWatcherRunning = false;
            }
        }

        /// <summary>
        /// Exchange reads and clears the slot in one step, so each queued press is handled by
        /// exactly one pump even when several fire in the same frame.
        /// </summary>
        private void ConsumePendingToggle(string source)
        {
            int pendingKey = Interlocked.Exchange(ref _pendingToggleKey, 0);
            if (pendingKey == 0) return;

            string keyName = VirtualKeyName(pendingKey);
            EnsureController("queued " + keyName + " request from " + source);
            // The slot is already cleared here, so if the controller cannot be recovered the press
            // is lost, not retried.
            Logger.LogInfo("Main-thread pump consumed queued " + keyName + " toggle via " + source + ". ControllerAvailable=" + (_controller != null) + ".");
            if (_controller == null)
            {
                Logger.LogError("Queued " + keyName + " request was consumed, but controller recovery failed.");
                return;
            }
            _controller.ToggleFromBackgroundWatcher(keyName);
        }

        private void Update()
        {
            if (!_updatePumpLogged)
            {
                _updatePumpLogged = true;
                Logger.LogInfo("Arcade plugin Update pump is running. Focused=" + Application.isFocused + "; platform=" + Application.platform + ".");
            }
            EnsureController("plugin Update");
            ConsumePendingToggle("plugin Update");
            if (_controller != null) _controller.ProcessUpdate();
        }

        /// <summary>
        /// Unity can call OnGUI several times per frame. When the watcher is not running (another
        /// platform, a failed start or a stopped thread), the controller polls the hotkey from GUI
        /// events instead; both the overlay and the fallback launcher are drawn here.
        /// </summary>
        private void OnGUI()
        {
            if (!_guiPumpLogged)
            {
                _guiPumpLogged = true;
                Logger.LogInfo("Arcade plugin OnGUI pump is running; centered launcher should be rendered while the arcade is closed.");
            }
            EnsureController("plugin OnGUI");
            if (_controller == null) return;
            ConsumePendingToggle("plugin OnGUI");
            if (!_keyboardWatcherRunning) _controller.PollHotkeyFromOnGUI();
            _controller.ProcessUpdate();
            _controller.RenderGUI();
            _controller.RenderFallbackLauncher();
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            // Updates the flag the watcher thread reads, as well as telling the controller.
            _applicationFocused = hasFocus;
            if (_controller != null) _controller.NotifyApplicationFocus(hasFocus);
        }

        /// <summary>
        /// Sets the stop flag, then waits at most 150 ms for the watcher to finish its current 10
        /// ms pass. The controller is shut down and the patches removed before _instance is
        /// cleared. _instance is cleared only if it still points here, so a newer plugin instance
        /// keeps its reference.
        /// </summary>
        private void OnDestroy()
        {
            _stopKeyboardWatcher = true;
            try { if (_keyboardWatcher != null && _keyboardWatcher.IsAlive) _keyboardWatcher.Join(150); }
            catch { }
            if (_controller != null) _controller.Shutdown();
            try { if (_harmony != null) _harmony.UnpatchSelf(); }
            catch { }
            if (_instance == this) _instance = null;
        }
    }
}
