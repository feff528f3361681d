/*
 * Draws the arcade prize room with Unity IMGUI: a header, a row of filter buttons, and then either
 * a collection catalog or a scrollable list of cosmetic rows. The string field _prizeFilter
 * selects the view. Filter buttons and the catalog's view buttons write to it, and a "COLLECTION_"
 * prefix followed by a collection id narrows the list to one set. Every such write also zeroes
 * _prizeScrollPosition, which both scroll views share. CheckCollectionCompletions counts owned
 * items per set, records each newly complete set in _completedCosmeticCollections, optionally pays
 * its bonus, and saves. IsAnimatedCosmetic picks items by id for the row's ANIMATED tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// Builds the whole prize room for one GUI pass. Positions are fixed pixel offsets from the
        /// top, and width and height size the filter row, the list viewport and the message line at
        /// the bottom.
        /// </summary>
        private void DrawPrizeRoom(float width, float height)
        {
            GUI.Label(new Rect(0f, 0f, width, 34f), "ARCADE PRIZE ROOM", _titleStyle);
            GUI.Label(new Rect(2f, 35f, width - 4f, 25f), "Browse collections, preview animated cosmetics, and equip rewards. Creator Vault items are account-locked and never for sale.", _subtitleStyle);
            // Returns straight after ReturnHome, so nothing else of the prize room is drawn in
            // this pass.
            if (ArcadeButton(new Rect(0f, 68f, 78f, 30f), "BACK", _smallButtonStyle))
            {
                ReturnHome();
                return;
            }
            GUI.Label(new Rect(96f, 69f, 230f, 28f), "TICKETS: " + _tickets, _bodyStyle);
            GUI.Label(new Rect(340f, 69f, width - 340f, 28f), "Owned " + CountUnlockedCosmetics() + "/" + CountPublicCosmetics() + " • Equipped: " + GetCosmeticName(_selectedTheme) + ", " + GetCosmeticName(_selectedBoard) + ", " + GetCosmeticName(_selectedEffect), _mutedStyle);

            string[] filters = new string[] { "ALL", "THEMES", "BOARDS", "EFFECTS", "COLLECTIONS", "OWNED", "UNOWNED" };
            float filterGap = 7f;
            // Splits the width among the seven buttons after the six gaps, capped at 104 px. For
            // example, a width of 600 gives (600 - 42) / 7 ≈ 79.7 px, and a width of 800 gives
            // 108.3, which is capped to 104.
            float filterWidth = Mathf.Min(104f, (width - filterGap * (filters.Length - 1)) / filters.Length);
            float filterX = 0f;
            for (int i = 0; i < filters.Length; i++)
            {
                // Keeps COLLECTIONS lit while a single collection is open, because _prizeFilter
                // then holds "COLLECTION_<id>" rather than "COLLECTIONS".
                bool highlight = filters[i] == "COLLECTIONS" && (_prizeFilter == "COLLECTIONS" || _prizeFilter.StartsWith("COLLECTION_", StringComparison.Ordinal));
                GUIStyle style = (_prizeFilter == filters[i] || highlight) ? _buttonStyle : _smallButtonStyle;
                if (ArcadeButton(new Rect(filterX, 105f, filterWidth, 29f), filters[i], style))
                {
                    _prizeFilter = filters[i];
                    // Starting at the top stops an old scroll offset from the previous list from
                    // hiding the new one's first rows.
                    _prizeScrollPosition = Vector2.zero;
                }
                filterX += filterWidth + filterGap;
            }

            // The catalog takes the place of the item list. The message line is drawn here because
            // the return skips the one at the end of the method.
            if (_prizeFilter == "COLLECTIONS")
            {
                DrawCollectionCatalog(width, height);
                GUI.Label(new Rect(0f, height - 31f, width - 2f, 24f), _prizeMessage, _mutedStyle);
                return;
            }

            // Takes the id after the prefix, so "COLLECTION_creator_vault" gives "creator_vault".
            // Any other filter gives an empty string, which means no collection is active.
            string activeCollectionId = _prizeFilter.StartsWith("COLLECTION_", StringComparison.Ordinal) ? _prizeFilter.Substring("COLLECTION_".Length) : string.Empty;
            if (!string.IsNullOrEmpty(activeCollectionId))
            {
                string activeCollectionName = GetCollectionName(activeCollectionId);
                GUI.Label(new Rect(0f, 137f, width - 4f, 22f), "COLLECTION: " + activeCollectionName + "  •  select COLLECTIONS to return to all sets", _mutedStyle);
            }

            List<CosmeticItem> visibleItems = new List<CosmeticItem>();
            for (int i = 0; i < PrizeItems.Length; i++)
            {
                CosmeticItem it = PrizeItems[i]; bool owned = IsCosmeticUnlocked(it);
                // A collection filter matches none of the named filters, so only the last clause
                // can include items for it. Categories are compared without regard to case. A
                // filter value not handled here leaves the list empty.
                bool include = _prizeFilter == "ALL" ||
                               (_prizeFilter == "THEMES" && it.Category.Equals("Theme", StringComparison.OrdinalIgnoreCase)) ||
                               (_prizeFilter == "BOARDS" && it.Category.Equals("Board", StringComparison.OrdinalIgnoreCase)) ||
                               (_prizeFilter == "EFFECTS" && it.Category.Equals("Effect", StringComparison.OrdinalIgnoreCase)) ||
                               (_prizeFilter == "OWNED" && owned) || (_prizeFilter == "UNOWNED" && !owned) ||
                               (!string.IsNullOrEmpty(activeCollectionId) && it.CollectionId == activeCollectionId);
                if (include) visibleItems.Add(it);
            }

            // The "COLLECTION:" header line at 137 pushes the list down by 19 px.
            float listTopInset = string.IsNullOrEmpty(activeCollectionId) ? 142f : 161f;
            // Reserves 180 px, or 199 px with the header line, for the header and the message
            // line, and keeps at least 65 px. For example, a height of 500 gives a 320 px viewport
            // starting at 142.
            Rect viewport = new Rect(0f, listTopInset, width, Mathf.Max(65f, height - (string.IsNullOrEmpty(activeCollectionId) ? 180f : 199f)));
            float scrollbarWidth = 18f;
            float contentWidth = Mathf.Max(100f, width - scrollbarWidth);
            // Each row takes 66 px, a 60 px box plus a 6 px gap, so 10 items need 660 px. The
            // content is never shorter than the viewport.
            Rect content = new Rect(0f, 0f, contentWidth, Mathf.Max(viewport.height, visibleItems.Count * 66f));
            _prizeScrollPosition = GUI.BeginScrollView(viewport, _prizeScrollPosition, content);

            for (int rowIndex = 0; rowIndex < visibleItems.Count; rowIndex++)
            {
                CosmeticItem it = visibleItems[rowIndex];
                float rowTop = rowIndex * 66f;
                Rect entry = new Rect(0f, rowTop, contentWidth, 60f);
                GUI.Box(entry, GUIContent.none, _panelStyle);
                float previewSize = 44f;
                Rect preview = new Rect(entry.x + 8f, entry.y + (entry.height - previewSize) * 0.5f, previewSize, previewSize);
                // Only rows that overlap the visible band, with 2 px of slack, draw their preview.
                // For example, with a scroll y of 200 and a 320 px viewport, rowTop must lie
                // between 138 and 522, so rows 3 to 7 (tops 198 to 462) get a preview.
                bool rowVisible = rowTop + 60f >= _prizeScrollPosition.y - 2f && rowTop <= _prizeScrollPosition.y + viewport.height + 2f;
                if (rowVisible) DrawCosmeticPreview(preview, it);
                float textX = entry.x + previewSize + 18f;
                float actionWidth = 112f;
                float textWidth = Mathf.Max(100f, contentWidth - textX - actionWidth - 28f);
                string animatedLabel = IsAnimatedCosmetic(it) ? "  •  ANIMATED" : string.Empty;
                string collectionLabel = string.IsNullOrEmpty(it.CollectionId) ? string.Empty : "  ·  " + GetCollectionName(it.CollectionId);
                GUI.Label(new Rect(textX, rowTop + 5f, textWidth, 22f), it.Name + "  ·  " + it.Category + animatedLabel + collectionLabel, _bodyStyle);
                GUI.Label(new Rect(textX, rowTop + 28f, textWidth, 26f), it.CreatorOnly ? it.Description + "  •  NOT FOR SALE" : it.Description, _mutedStyle);
                bool owned = IsCosmeticUnlocked(it);
                bool equipped = IsCosmeticEquipped(it);
                bool creatorCanEquip = it.CreatorOnly && REPOArcadePlugin.IsCurrentUserCreator();
                // Creator-only items depend only on the creator check, never on ownership or cost.
                // For other items, an owned item offers EQUIP or shows EQUIPPED. An unowned item
                // with an UnlockRequirement shows LOCKED, and one without shows its price.
                string action = it.CreatorOnly
                    ? (creatorCanEquip ? (equipped ? "EQUIPPED" : "CREATOR EQUIP") : "CREATOR ONLY")
                    : (owned ? (equipped ? "EQUIPPED" : "EQUIP") : (!string.IsNullOrEmpty(it.UnlockRequirement) ? "LOCKED" : "BUY " + it.Cost));
                float buttonHeight = 32f;
                // Muted styling marks Vault items that this account cannot equip.
                GUIStyle actionStyle = it.CreatorOnly && !creatorCanEquip ? _mutedStyle : _buttonStyle;
                // Clicks are passed on for every label, including LOCKED and CREATOR ONLY, so
                // HandleCosmeticAction is where the item's state decides the outcome.
                if (ArcadeButton(new Rect(contentWidth - actionWidth - 9f, rowTop + (60f - buttonHeight) * 0.5f, actionWidth, buttonHeight), action, actionStyle))
                    HandleCosmeticAction(it);
            }
            // This label is drawn inside the scroll view, before EndScrollView, so it sits at the
            // top of the empty content area.
            if (visibleItems.Count == 0)
                GUI.Label(new Rect(8f, 8f, contentWidth - 16f, 30f), "No prizes in this category yet.", _mutedStyle);
            GUI.EndScrollView();
            GUI.Label(new Rect(0f, height - 31f, width - 2f, 24f), _prizeMessage, _mutedStyle);
        }
        /// <summary>
        /// Lists every entry of CosmeticCollections in its own 86 px slot, a 78 px box plus an 8 px
        /// gap, placed by array index. The Vault therefore keeps its position even though it is
        /// drawn differently.
        /// </summary>
        private void DrawCollectionCatalog(float width, float height)
        {
            GUI.Label(new Rect(2f, 138f, width - 4f, 22f), "Complete every cosmetic in a set to earn its collection bonus once.", _mutedStyle);
            Rect viewport = new Rect(0f, 161f, width, Mathf.Max(70f, height - 199f));
            float contentWidth = Mathf.Max(100f, width - 18f);
            Rect content = new Rect(0f, 0f, contentWidth, Mathf.Max(viewport.height, CosmeticCollections.Length * 86f));
            _prizeScrollPosition = GUI.BeginScrollView(viewport, _prizeScrollPosition, content);

            for (int collectionIndex = 0; collectionIndex < CosmeticCollections.Length; collectionIndex++)
            {
                CosmeticCollectionInfo collection = CosmeticCollections[collectionIndex];
                // The Vault entry shows no progress bar, counts or bonus. Its button opens the
                // same item list filter as the other sets.
                if (collection.Id == "creator_vault")
                {
                    float vaultTop = collectionIndex * 86f;
                    Rect vaultEntry = new Rect(0f, vaultTop, contentWidth, 78f);
                    GUI.Box(vaultEntry, GUIContent.none, _panelStyle);
                    Color vaultAccent = new Color(1f, 0.76f, 0.24f, 1f);
                    DrawGlowQuad(new Rect(vaultEntry.x + 8f, vaultTop + 8f, 3f, 60f), vaultAccent, 2);
                    GUI.Label(new Rect(vaultEntry.x + 20f, vaultTop + 6f, contentWidth - 260f, 21f), "THE CREATOR'S VAULT  •  ACCOUNT-LOCKED", _bodyStyle);
                    GUI.Label(new Rect(vaultEntry.x + 20f, vaultTop + 28f, contentWidth - 260f, 22f), "Eight showcase-grade cosmetics. Visible to everyone; not purchasable or achievement-unlockable.", _mutedStyle);
                    bool creatorVerified = REPOArcadePlugin.IsCurrentUserCreator();
                    GUI.Label(new Rect(vaultEntry.x + 20f, vaultTop + 53f, contentWidth - 260f, 18f), creatorVerified ? "Creator account verified • equip any Vault item directly." : "CREATOR ONLY • requires the creator account on the official build.", _mutedStyle);
                    if (ArcadeButton(new Rect(contentWidth - 112f, vaultTop + 30f, 102f, 30f), "VIEW VAULT", _buttonStyle))
                    {
                        _prizeFilter = "COLLECTION_creator_vault";
                        _prizeScrollPosition = Vector2.zero;
                    }
                    continue;
                }

                // Counts the items that carry this collection's id, and how many of them are
                // unlocked.
                int owned = 0; int total = 0;
                for (int i = 0; i < PrizeItems.Length; i++)
                {
                    if (PrizeItems[i].CollectionId != collection.Id) continue;
                    total++; if (IsCosmeticUnlocked(PrizeItems[i])) owned++;
                }
                // A collection with no items is never shown as complete.
                bool complete = total > 0 && owned == total;
                float entryTop = collectionIndex * 86f;
                Rect entry = new Rect(0f, entryTop, contentWidth, 78f);
                GUI.Box(entry, GUIContent.none, _panelStyle);
                // For example, 3 of 4 owned gives 0.75, so the bar fills 79.5 of its 106 px.
                float percent = total == 0 ? 0f : (float)owned / total;
                // GUI.color tints everything drawn after it, so it is saved here and restored
                // after each tinted draw.
                Color previous = GUI.color;
                GUI.color = Color.Lerp(new Color(0.14f, 0.20f, 0.25f, 1f), _themeAccent, 0.25f);
                GUI.DrawTexture(new Rect(entry.x + 8f, entryTop + 8f, 4f, 60f), _solidTexture);
                GUI.color = previous;
                GUI.Label(new Rect(entry.x + 20f, entryTop + 6f, contentWidth - 260f, 21f), collection.Name + (complete ? "  •  COMPLETE" : ""), _bodyStyle);
                GUI.Label(new Rect(entry.x + 20f, entryTop + 28f, contentWidth - 260f, 22f), collection.Description, _mutedStyle);
                GUI.Label(new Rect(entry.x + 20f, entryTop + 53f, contentWidth - 260f, 18f), "Progress: " + owned + "/" + total + "  •  Completion: +" + collection.BonusTickets + " tickets, +" + collection.BonusXp + " XP", _mutedStyle);
                Rect bar = new Rect(contentWidth - 232f, entryTop + 17f, 106f, 8f);
                GUI.color = new Color(0.08f, 0.10f, 0.12f, 1f); GUI.DrawTexture(bar, _solidTexture);
                // A complete set fills its bar in green. Otherwise the bar uses the theme accent.
                GUI.color = complete ? new Color(0.35f, 0.92f, 0.62f, 1f) : _themeAccent; GUI.DrawTexture(new Rect(bar.x, bar.y, bar.width * percent, bar.height), _solidTexture);
                GUI.color = previous;
                if (ArcadeButton(new Rect(contentWidth - 112f, entryTop + 30f, 102f, 30f), "VIEW ITEMS", _buttonStyle))
                {
                    _prizeFilter = "COLLECTION_" + collection.Id;
                    _prizeScrollPosition = Vector2.zero;
                }
            }
            GUI.EndScrollView();
        }
        /// <summary>
        /// Searches the collections in order for the id. If none matches, it falls back to the id
        /// itself, or to "Unsorted" when the id is null.
        /// </summary>
        private string GetCollectionName(string collectionId)
        {
            for (int i = 0; i < CosmeticCollections.Length; i++)
                if (CosmeticCollections[i].Id == collectionId) return CosmeticCollections[i].Name;
            return collectionId ?? "Unsorted";
        }
        /// <summary>
        /// Marks every collection whose items are all unlocked as complete. When grantRewards is
        /// false, newly complete sets are recorded but pay no tickets or XP, and because they are
        /// then in the completed set, a later call with true will not pay them either.
        /// </summary>
        private void CheckCollectionCompletions(bool grantRewards)
        {
            bool changedAnything = false;
            for (int collectionIndex = 0; collectionIndex < CosmeticCollections.Length; collectionIndex++)
            {
                CosmeticCollectionInfo collection = CosmeticCollections[collectionIndex];
                // The Vault is never counted. Sets already completed are skipped, so each bonus is
                // granted at most once.
                if (collection.Id == "creator_vault" || _completedCosmeticCollections.Contains(collection.Id)) continue;
                int total = 0; int owned = 0;
                for (int itemIndex = 0; itemIndex < PrizeItems.Length; itemIndex++)
                {
                    if (PrizeItems[itemIndex].CollectionId != collection.Id) continue;
                    total++;
                    if (IsCosmeticUnlocked(PrizeItems[itemIndex])) owned++;
                }
                // An empty set cannot complete, and a single missing item blocks completion.
                if (total == 0 || owned != total) continue;
                _completedCosmeticCollections.Add(collection.Id);
                changedAnything = true;
                if (grantRewards)
                {
                    // The bonus goes to the spendable balance, the lifetime total and the daily
                    // contract tally together.
                    _tickets += collection.BonusTickets;
                    _totalTicketsEarned += collection.BonusTickets;
                    _dailyContractTicketsEarned += collection.BonusTickets;
                    AddArcadeXp(collection.BonusXp, "completed " + collection.Name + " collection");
                    _prizeMessage = "COLLECTION COMPLETE: " + collection.Name + " • +" + collection.BonusTickets + " tickets and +" + collection.BonusXp + " XP!";
                    if (_log != null) _log.LogInfo("Cosmetic collection completed: " + collection.Id + "; reward " + collection.BonusTickets + " tickets and " + collection.BonusXp + " XP.");
                }
            }
            // Saves once after the loop, and only when at least one set was newly recorded.
            if (changedAnything) SaveStats();
        }
        /// <summary>
        /// Returns true only for the ids listed here, and false for null or any other item. A new
        /// animated cosmetic needs its id added to get the ANIMATED tag on its row.
        /// </summary>
        private bool IsAnimatedCosmetic(CosmeticItem item)
        {
            if (item == null) return false;
            switch (item.Id)
            {
                case "spark_trail": case "comet_trail": case "tidal_pulse": case "petal_drift": case "solar_surge": case "void_portal": case "treasure_glow": case "rainbow_trail": case "victory_burst":
                case "abyssal_theme": case "meteor_shower": case "blossom_burst": case "nightmare_mark": case "treasure_orbit": case "starfall_theme": case "daily_champion":
                case "aurora_theme": case "arctic_theme": case "sakura_theme": case "bubble_drift": case "carbon_theme": case "emberfall": case "confetti_finale":
                case "void_rift_theme": case "stardust_effect": case "retro_crt_theme": case "supernova_burst": case "bloodmoon_theme": case "prismatic_nexus": case "reality_breaker":
                case "holographic_theme": case "solarflare_theme": case "chromatic_glitch": case "astral_sovereign": case "singularity_core": case "ascension_finale": case "pixel_rain":
                case "rift_trail": case "neon_theme":
                case "challenge_champion": case "sovereign_eclipse_theme": case "eternal_crown_theme":
                case "genesis_pulse_theme":
                    return true;
                default: return false;
            }
        }
    }
}
