/*
 * Draws animated preview art for premium cosmetic themes and a glossy overlay for cosmetic
 * previews, reads arrow-key movement for the escape game, and drives the challenge and
 * championship run modes. Challenge runs fill _challengeDeck with game ids (shuffled, seeded by
 * date for daily runs, or built from the week key for weekly runs) and hand off to
 * LaunchNextChallengeRound. A championship takes one game from each of five category groups,
 * shuffles them, and launches them in turn. TryResolveChampionshipRound scores each finished game,
 * and after the fifth round CompleteChampionship awards the medal, tickets and XP. Stage counters
 * and the awaiting-next and active flags keep these steps in order, and SaveStats persists each
 * state change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    public sealed partial class ArcadeController : MonoBehaviour {
        private void DrawCreatorVaultPremiumPreview(Rect inset,string id,float time){
            // Returns early when there is no solid texture or the inset is under 14 px on either
            // side, because the fixed-pixel shapes below would spill outside a smaller area.
            if(_solidTexture==null||inset.width<14.0f||inset.height<14.0f)return;
            // With reduced motion or performance mode on, m stays at 0, so every layout is drawn
            // once in its time-zero pose instead of being hidden.
            float m=(_reduceMotion||_performanceMode)?0.0f:time;
            Vector2 c=inset.center;
            Color gold=new Color(1.0f,0.79f,0.28f,0.95f);
            Color teal=new Color(0.22f,0.91f,1.0f,0.94f);
            Color purple=new Color(0.63f,0.28f,1.0f,0.94f);
            Color white=new Color(0.97f,0.99f,1.0f,0.96f);
            // Rainbow sparks drifting along the top and bottom edges.
            for(int si=0;si<6;si++){
                // Repeat wraps each spark back to the left edge within an 8 px inset margin; spark
                // 2 at m=0 sits 4+22 = 26 px from the left.
                float sx=inset.x+4.0f+Mathf.Repeat(si*11.0f+m*(4.5f+si*0.6f),Mathf.Max(1.0f,inset.width-8.0f));
                // Even-numbered sparks ride the top edge and odd-numbered ones ride the bottom
                // edge.
                float sy=(si&1)==0?inset.y+4.0f:inset.yMax-4.0f;
                // Hues are spaced 0.17 apart and drift together over time; sizes alternate between
                // 3.2 and 4.2.
                Color star=Color.HSVToRGB(Mathf.Repeat(m*0.14f+si*0.17f,1.0f),0.66f,1.0f);star.a=0.68f;DrawSparkle(new Vector2(sx,sy),3.2f+si%2,star,m*23.0f+si*29.0f);
            }
            // The id selects one of eight layouts, and any other id gets only the edge sparks
            // drawn above.
            if(id=="sovereign_eclipse_theme") {
                // Eclipsing halo rings with an orbiting spark.
                float pulse=0.65f+0.35f*(0.5f+0.5f*Mathf.Sin(m*2.2f));
                for(int ring=0; ring<3; ring++) {
                    float rx=inset.width*(0.17f+ring*0.09f), ry=inset.height*(0.10f+ring*0.075f);
                    for(int i=0; i<28; i++) {
                        // The middle ring (ring 1) turns the opposite way at -0.8 rad/s while the
                        // other two turn at 0.54, which gives the eclipsing crossover.
                        float a=i*Mathf.PI*2.0f/28.0f+m*(ring==1?-0.8f:0.54f);
                        Vector2 q=c+new Vector2(Mathf.Cos(a)*rx,Mathf.Sin(a)*ry);
                        Color haloPoint=ring==1?gold:purple; haloPoint.a*=pulse; DrawGlowQuad(new Rect(q.x-1.0f,q.y-1.0f,2.0f,2.0f),haloPoint,1);
                    }
                }
                // The near-black disc is drawn after the rings so it covers their centre as the
                // eclipse body.
                DrawGlowQuad(new Rect(c.x-5.0f,c.y-3.0f,10.0f,6.0f),new Color(0.012f,0.006f,0.04f,0.97f),2);
                float orbit=m*1.1f;
                Vector2 spark=c+new Vector2(Mathf.Cos(orbit)*inset.width*0.3f,Mathf.Sin(orbit)*inset.height*0.21f);
                DrawSparkle(spark,5.0f+Mathf.PingPong(m*2.0f,2.0f),gold,m*24.0f);
            } else if(id=="eternal_crown_theme") {
                // Crown silhouette with a pulsing jewel and sparkling tips.
                float y=inset.y+inset.height*0.63f; Vector2[] crown=new[]{new Vector2(c.x-24.0f,y),new Vector2(c.x-19.0f,y-13.0f),new Vector2(c.x-10.0f,y-3.0f),new Vector2(c.x-5.0f,y-17.0f),new Vector2(c.x,y-5.0f),new Vector2(c.x+5.0f,y-17.0f),new Vector2(c.x+10.0f,y-3.0f),new Vector2(c.x+19.0f,y-13.0f),new Vector2(c.x+24.0f,y)};
                // Joins the nine crown points with eight segments, from left base to right base.
                for(int i=0;i<crown.Length-1;i++)DrawMotionSegment(crown[i],crown[i+1],1.7f,gold,true);
                DrawGlowQuad(new Rect(c.x-24.0f,y,48.0f,2.0f),gold,2);
                DrawGlowQuad(new Rect(c.x-4.0f,y-7.0f,8.0f,7.0f),new Color(0.12f,0.62f,1.0f,0.8f+0.15f*Mathf.Sin(m*3.0f)),3);
                // Indices 1, 4 and 7 are the two outer peaks and the centre notch; the centre
                // sparkle is teal and the others are white.
                for(int i=0;i<3;i++)DrawSparkle(crown[i*3+1],4.0f+Mathf.PingPong(m*2.4f+i,2.0f),i==1?teal:white,m*22.0f);
            } else if(id=="genesis_pulse_theme") {
                // A kinetic genesis grid whose cyan pulse continually travels along the seams.
                for(int i=0;i<4;i++){
                    // u is each pulse's 0–1 progress; speeds differ by 0.035 per pulse and starts
                    // are offset by a quarter, so the pulses never line up.
                    float u=Mathf.Repeat(m*(0.28f+i*0.035f)+i*0.25f,1.0f);
                    float x=inset.x+3.0f+u*(inset.width-6.0f); Color p=Color.Lerp(teal,white,Mathf.Repeat(m*0.8f+i*0.19f,1.0f));
                    DrawGlowQuad(new Rect(x-5.0f,inset.y+3.0f+i*2.0f,10.0f,1.5f),p,2);
                    // The same u drives a matching pulse down the right edge, so the horizontal
                    // and vertical seams move in step.
                    DrawGlowQuad(new Rect(inset.xMax-4.0f-i*2.0f,inset.y+4.0f+u*(inset.height-8.0f),1.4f,7.0f),p,1);
                }
                // Five sparkles sit evenly across the top, (width-10)/4 apart, from 5 px in to 5
                // px before the right edge.
                for(int i=0;i<5;i++)DrawSparkle(new Vector2(inset.x+5.0f+i*(inset.width-10.0f)/4.0f,inset.y+5.0f),3.0f+Mathf.PingPong(m*2f+i,2f),white,m*25f);
            } else if(id=="prismatic_nexus") {
                // A double-helix prism whose spectrum loops around an orbital beam.
                for(int ring=0;ring<2;ring++){
                    float rx=inset.width*(0.21f+ring*0.13f), ry=inset.height*(0.20f+ring*0.13f); Vector2 prev=Vector2.zero;
                    // Points 0 through 32 close the loop because point 32 lands on point 0. A
                    // segment is drawn from the previous point only on even steps, which gives a
                    // dashed ellipse, and every fourth point also gets a glow dot.
                    for(int i=0;i<=32;i++){float a=i*Mathf.PI*2.0f/32.0f+m*(ring==0?0.7f:-0.45f);Vector2 q=c+new Vector2(Mathf.Cos(a)*rx,Mathf.Sin(a)*ry);if(i>0&&i%2==0){Color seg=Color.HSVToRGB(Mathf.Repeat(m*0.13f+i*0.035f+ring*0.25f,1f),0.72f,1f);seg.a=0.62f;DrawMotionSegment(prev,q,0.85f,seg,false);}if(i%4==0)DrawGlowQuad(new Rect(q.x-1.2f,q.y-1.2f,2.4f,2.4f),Color.HSVToRGB(Mathf.Repeat(m*0.15f+i*0.047f+ring*0.13f,1f),0.70f,1f),1);prev=q;}
                }
                // The white beam slides 22 px per second and wraps at the inset width, with a
                // sparkle riding at its vertical centre.
                float sweep=inset.x+Mathf.Repeat(m*22.0f,inset.width);DrawGlowQuad(new Rect(sweep,inset.y+3.0f,2.0f,inset.height-6f),white,2);DrawSparkle(new Vector2(sweep,c.y),6.0f,white,m*30f);
            } else if(id=="reality_breaker") {
                // High-frequency reality striations with occasional rainbow fracture strokes.
                float charge=Mathf.Pow(Mathf.PingPong(m*1.6f,1f),6f);
                for(int i=0;i<9;i++){
                    // Striations fall into four rows chosen by i%4; row spacing is at least 2 px
                    // so short insets still keep the rows apart.
                    float x=inset.x+4.0f+Mathf.Repeat(i*7.7f+m*(4f+i%4),inset.width-8f),y=inset.y+5.0f+i%4*Mathf.Max(2f,(inset.height-10f)/4f);
                    // charge is PingPong raised to the sixth power, so it stays near 0 and spikes
                    // briefly toward 1, pushing alpha from 0.78 up to 0.98.
                    DrawMotionSegment(new Vector2(x-5f,y+3f),new Vector2(x+2f,y-3f),1.15f,new Color(1f,0.08f,0.58f,0.78f+charge*0.2f),true);
                    DrawMotionSegment(new Vector2(x-2f,y+4f),new Vector2(x+5f,y-2f),1.2f,new Color(0.08f,0.92f,1f,0.78f+charge*0.2f),true);
                    // Only striations 0, 3 and 6 get the spinning fracture quad.
                    if(i%3==0)DrawRotatedQuad(new Rect(x-1.5f,y-4f,3f,8f),m*74f+i*36f,Color.Lerp(purple,teal,Mathf.Repeat(m*0.3f+i*0.13f,1f)));
                }
            } else if(id=="astral_sovereign") {
                // A constellation crown with synchronized orbit lattices and star voxels.
                for(int ring=0;ring<3;ring++){
                    float rx=inset.width*(0.18f+ring*0.08f),ry=inset.height*(0.12f+ring*0.08f);
                    // Dots alternate gold and teal with twinkling alpha, and every eighth dot
                    // carries a white sparkle, four per ring.
                    for(int i=0;i<32;i++){float a=i*Mathf.PI*2.0f/32.0f+m*(ring==1?-0.65f:0.43f);Vector2 q=c+new Vector2(Mathf.Cos(a)*rx,Mathf.Sin(a)*ry);Color star=i%2==0?gold:teal;star.a=0.58f+0.38f*Mathf.PingPong(m*1.4f+i*0.1f,1f);DrawGlowQuad(new Rect(q.x-1f,q.y-1f,2f,2f),star,1);if(i%8==0)DrawSparkle(q,4f,white,m*23f);}
                }
            } else if(id=="singularity_core") {
                // A collapsing starlight tunnel around a dark core with an orbiting spark.
                for(int ring=0;ring<4;ring++){
                    // These radii are fixed pixels, not scaled by the inset; the outermost ring is
                    // 17.6 by 9.1 px.
                    float rx=5.0f+ring*4.2f,ry=2.8f+ring*2.1f;
                    for(int i=0;i<28;i++){float a=i*Mathf.PI*2.0f/28.0f+m*(ring%2==0?1.25f:-0.88f);Vector2 q=c+new Vector2(Mathf.Cos(a)*rx,Mathf.Sin(a)*ry);Color edge=Color.Lerp(purple,teal,Mathf.Repeat(m*0.24f+i*0.06f+ring*0.17f,1f));edge.a=0.92f;DrawGlowQuad(new Rect(q.x-1f,q.y-1f,2f,2f),edge,1);}
                }
                // The dark core is drawn over the rings first, then a cyan bar is laid across it.
                DrawGlowQuad(new Rect(c.x-5,c.y-5,10,10),new Color(0.008f,0.004f,0.02f,0.98f),3);DrawGlowQuad(new Rect(c.x-11,c.y-1,22,2),new Color(0.25f,0.88f,1f,0.74f),2);
                DrawSparkle(c+new Vector2(Mathf.Cos(m*1.6f)*16,Mathf.Sin(m*1.6f)*6),5f,white,m*30f);
            } else if(id=="ascension_finale") {
                // Nested rainbow matter rings converge into a white summit star.
                for(int ring=0;ring<5;ring++){
                    // Each ring grows by 4.5 px horizontally and 3 px vertically, so the fifth
                    // ring is 22 by 15 px.
                    float rx=4.0f+ring*4.5f,ry=3.0f+ring*3.0f;
                    for(int i=0;i<28;i++){float a=i*Mathf.PI*2.0f/28.0f+m*(ring%2==0?0.8f:-0.55f);Vector2 q=c+new Vector2(Mathf.Cos(a)*rx,Mathf.Sin(a)*ry);Color band=Color.HSVToRGB(Mathf.Repeat(m*0.14f+i*0.025f+ring*0.12f,1f),0.68f,1f);band.a=0.8f;DrawGlowQuad(new Rect(q.x-1f,q.y-1f,2f,2f),band,1);}
                }
                // Twelve sparkles spaced PI/6 (30°) apart orbit slowly on an ellipse that scales
                // with the inset.
                for(int i=0;i<12;i++){float a=i*Mathf.PI/6.0f+m*0.32f,rx=inset.width*0.37f,ry=inset.height*0.31f;Vector2 q=c+new Vector2(Mathf.Cos(a)*rx,Mathf.Sin(a)*ry);DrawSparkle(q,4.2f+Mathf.PingPong(m*2.2f+i,2.2f),Color.Lerp(gold,white,Mathf.Repeat(m*0.2f+i*0.14f,1f)),m*25f);}
                DrawSparkle(c,8.0f+Mathf.PingPong(m*2.0f,3.0f),white,m*24f);
            }
        }
        private void DrawCosmeticPreviewGloss(Rect inset,Color primary,Color secondary,float time){
            // Needs at least 4 px on each side because the top line below is inset by 3 px on each
            // side.
            if(_solidTexture==null||inset.width<4.0f||inset.height<4.0f)return;
            Color glint=Color.Lerp(primary,Color.white,0.62f);
            // The glint is dimmer when motion is reduced, although the streak that uses it is only
            // drawn when motion is allowed.
            glint.a=_reduceMotion||_performanceMode?0.20f:0.34f;
            // The faint top highlight in the secondary colour is drawn even when motion is off.
            DrawGlowQuad(new Rect(inset.x+3.0f,inset.y+3.0f,Mathf.Max(1.0f,inset.width-6.0f),1.0f),new Color(secondary.r,secondary.g,secondary.b,0.27f),1);
            if(!_reduceMotion&&!_performanceMode){
                // The sweep repeats about every 1.6 s (1/0.62) and runs from 6 px left of the
                // inset to 6 px past its right edge, so the streak fully enters and leaves.
                float sweep=Mathf.Repeat(time*0.62f,1.0f),x=inset.x-6.0f+sweep*(inset.width+12.0f);
                DrawMotionSegment(new Vector2(x-7.0f,inset.yMax-2.0f),new Vector2(x+4.0f,inset.y+2.0f),1.1f,glint,true);
                for(int s=0;s<3;s++){
                    // Each sparkle starts 36% of the width after the previous one and moves at its
                    // own speed, wrapping within the inset width.
                    float sparkleX=inset.x+Mathf.Repeat(time*(6.0f+s*1.8f)+s*inset.width*0.36f,Mathf.Max(1.0f,inset.width));
                    float sparkleY=(s&1)==0?inset.y+4.0f:inset.yMax-4.0f;
                    DrawSparkle(new Vector2(sparkleX,sparkleY),2.8f+s%2,new Color(primary.r,primary.g,primary.b,0.54f),time*18.0f+s*21.0f);
                }
            }
        }

        private void ReadEscapeInput() {
            if(_escape.IsGameOver) return;
            // Unscaled delta time keeps the repeat timer running when the game's time scale is
            // changed.
            _escapeMoveRepeat-=Time.unscaledDeltaTime;
            Vector2Int direction=Vector2Int.zero; bool accepted=false;
            // Up is sent as Vector2Int.down (y -1) and Down as Vector2Int.up, so the grid passed
            // to MovePlayer has y growing downward. A fresh press wins over held keys.
            if(ArcadeKeyDown(KeyCode.UpArrow)){direction=Vector2Int.down;accepted=true;}
            else if(ArcadeKeyDown(KeyCode.DownArrow)){direction=Vector2Int.up;accepted=true;}
            else if(ArcadeKeyDown(KeyCode.LeftArrow)){direction=Vector2Int.left;accepted=true;}
            else if(ArcadeKeyDown(KeyCode.RightArrow)){direction=Vector2Int.right;accepted=true;}
            // Held keys only move the player again after the repeat timer has run out; a new press
            // skips the wait.
            if(!accepted&&_escapeMoveRepeat<=0f){
                if(ArcadeKeyHeld(KeyCode.UpArrow))direction=Vector2Int.down;
                else if(ArcadeKeyHeld(KeyCode.DownArrow))direction=Vector2Int.up;
                else if(ArcadeKeyHeld(KeyCode.LeftArrow))direction=Vector2Int.left;
                else if(ArcadeKeyHeld(KeyCode.RightArrow))direction=Vector2Int.right;
                accepted=direction!=Vector2Int.zero;
            }
            // Each move resets the timer to 0.12 s, so holding a key moves about eight cells per
            // second.
            if(accepted && direction!=Vector2Int.zero){ _escape.MovePlayer(direction); _escapeMoveRepeat=0.12f; }
        }

        private void ReturnHome() {
            // The abandon message is chosen before _challengeIsDaily is cleared, so the daily
            // wording still appears.
            if (_challengeActive) { _challengeActive=false; _challengeAwaitingNext=false; _challengeMessage=_challengeIsDaily?"Daily challenge abandoned. You may retry today's sequence before it is claimed.":"Challenge abandoned. Your earned tickets and scores are kept."; _challengeIsDaily=false; _challengeIsWeekly=false; SaveStats(); }
            // The run is marked complete without calling CompleteChampionship, so no medal, bonus
            // tickets, XP or completion count is granted.
            if (_championshipActive) { _championshipActive=false; _championshipAwaitingNext=false; _championshipRunComplete=true; _championshipMessage="Championship abandoned. No completion medal awarded; earned game rewards are kept."; SaveStats(); }
            _view = ArcadeView.Home;
        }
        /// <summary>
        /// The overloads below default the daily and weekly flags to false.
        /// </summary>
        private void StartChallengeRun(int difficulty) { StartChallengeRun(difficulty,false,false); }
        private void StartChallengeRun(int difficulty,bool daily) { StartChallengeRun(difficulty,daily,false); }
        private void StartChallengeRun(int difficulty,bool daily,bool weekly) {
            // The local date is formatted with invariant culture, so the key keeps the same digits
            // under any locale.
            string key=DateTime.Today.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture);
            string weekKey=CurrentWeekKey();
            // If today's daily was already completed, the screen shows a finished state without
            // building a deck or starting a round.
            if(daily&&string.Equals(_dailyLastCompletedDate,key,StringComparison.Ordinal)){
                _challengeIsDaily=true;_challengeIsWeekly=false;_challengeDailyDate=key;_challengeRunComplete=true;_challengeActive=false;
                _challengeMessage="Today's Daily Challenge is already completed. Daily rewards cannot be claimed twice.";
                _view=ArcadeView.DailyChallenge;return;
            }
            _challengeIsDaily=daily;_challengeIsWeekly=weekly;_challengeDailyDate=daily?key:string.Empty;_challengeWeeklyKey=weekly?weekKey:string.Empty;
            // Difficulty is clamped to 0–3. Weekly runs take a modifier derived from the week key,
            // daily runs use modifier 0, and free runs use the player's selection.
            _challengeDifficulty=Mathf.Clamp(difficulty,0,3); _challengeModifier=weekly?WeeklyModifierForKey(weekKey):daily?0:_selectedChallengeModifier; _challengeActive=true; _challengeAwaitingNext=false; _challengeRunComplete=false; _challengeStage=0; _challengeWins=0; _challengeStreak=0; _challengeTicketBonus=0; _challengeDailyScore=0; _challengeCurrentGame=string.Empty;
            _challengeResults.Clear(); _challengeDeck.Clear();
            if(daily){ _challengeDeck.AddRange(BuildDailyChallengeDeck(key)); _challengeMessage="Daily challenge for "+key+" started. This sequence is seeded by the local date."; }
            else if(weekly){ _challengeDeck.AddRange(BuildWeeklyGauntletDeck(weekKey)); _challengeMessage="Weekly Gauntlet for week of "+weekKey+" started with the fixed "+GetChallengeModifierName(_challengeModifier)+" modifier."; }
            else {
                _challengeDeck.AddRange(new[]{"mines","snake","escape","brick","pong","merge","blockdrop","space","dungeon","mole","turbo","tower","scrapshot","circle","putt"});
                // Fisher–Yates shuffle with the shared _challengeRng, so each free run uses all 15
                // games in a new order.
                for(int i=_challengeDeck.Count-1;i>0;i--){int j=_challengeRng.Next(i+1);string tmp=_challengeDeck[i];_challengeDeck[i]=_challengeDeck[j];_challengeDeck[j]=tmp;}
                _challengeMessage=GetChallengeDifficultyName()+" challenge started with "+GetChallengeModifierName(_challengeModifier)+".";
            }
            // State is saved before the first round launches.
            _view=ArcadeView.ChallengeMode; SaveStats(); LaunchNextChallengeRound();
        }

        private List<string> BuildChampionshipDeck() {
            // Each inner array is one category, and the deck takes exactly one game from each.
            string[][] groups={
                new[]{"mines","merge","blockdrop","memory"},
                new[]{"snake","brick","pong","space","mole","turbo"},
                new[]{"escape","dungeon"},
                new[]{"tower","circle"},
                new[]{"scrapshot","putt"}
            };
            List<string> result=new List<string>();
            // One pick per group always yields five entries, which matches the fixed 5-round
            // checks elsewhere.
            for(int i=0;i<groups.Length;i++) result.Add(groups[i][_challengeRng.Next(groups[i].Length)]);
            // Shuffling the picks varies which category comes first.
            for(int i=result.Count-1;i>0;i--){int j=_challengeRng.Next(i+1);string tmp=result[i];result[i]=result[j];result[j]=tmp;}
            return result;
        }
        private void StartChampionship() {
            // The deck is rebuilt and counters reset before the first launch, because
            // LaunchNextChampionshipRound indexes the deck by stage.
            _championshipDeck.Clear(); _championshipDeck.AddRange(BuildChampionshipDeck()); _championshipResults.Clear();
            _championshipActive=true;_championshipAwaitingNext=false;_championshipRunComplete=false;_championshipStage=0;_championshipWins=0;_championshipRunScore=0;_championshipCurrentGame=string.Empty;
            _championshipMessage="Championship started. Clear each category round to build your medal score.";
            _view=ArcadeView.ArcadeChampionship; SaveStats(); LaunchNextChampionshipRound();
        }
        private void LaunchNextChampionshipRound() {
            if(!_championshipActive) return;
            // The stage counts rounds already started, so reaching 5 ends the run instead of
            // indexing past the deck.
            if(_championshipStage>=5) { CompleteChampionship(); return; }
            // The stage is incremented first, so round N reads _championshipDeck[N-1].
            _championshipStage++; _championshipCurrentGame=_championshipDeck[_championshipStage-1]; _championshipAwaitingNext=false;
            _championshipMessage="Round "+_championshipStage+"/5: "+GetChallengeGameName(_championshipCurrentGame)+".";
            switch(_championshipCurrentGame) {
                case "mines": StartMinesweeper(1);break;case "merge":StartNumberMerge();break;case "blockdrop":StartBlockDrop();break;case "memory":StartMemoryMatch();break;
                case "snake": StartSnake();break;case "brick":StartBrickBreaker();break;case "pong":StartPong();break;case "space":StartSpaceDefender();break;case "mole":StartWhackAMole();break;case "turbo":StartTurboRun();break;
                case "escape": StartMonsterEscape();break;case "dungeon":StartDungeonDelver();break;
                case "tower": StartTowerDefense();break;case "circle":StartCircleConquest();break;case "scrapshot":StartScrapshotSiege();break;case "putt":StartScrapPutt();break;
                // An unknown id falls back to snake and rewrites the current game, so the finish,
                // success and score checks read the snake game that is actually running.
                default: StartSnake();_championshipCurrentGame="snake";break;
            }
            _championshipMessage="Round "+_championshipStage+"/5: "+GetChallengeGameName(_championshipCurrentGame)+". Finish the game to record your championship result."; SaveStats();
        }
        private bool IsChampionshipRoundFinished(string id) {
            switch(id) {
                // A round counts as finished when its game ends: a win or loss for mines, and game
                // over for most other games.
                case "mines":return _mines.IsWon||_mines.IsLost;case "snake":return _snake.IsGameOver;case "escape":return _escape.IsGameOver;
                case "brick":return _brickBreaker.IsGameOver;case "pong":return _pong.IsGameOver;case "merge":return _numberMerge.IsGameOver;case "blockdrop":return _blockDrop.IsGameOver;
                // A memory round finishes only once it is won.
                case "space":return _spaceDefender.IsGameOver;case "memory":return _memoryMatch.IsWon;case "dungeon":return _dungeonDelver.IsGameOver;
                case "mole":return _whackAMole.IsGameOver;case "turbo":return _turboRun.IsGameOver;case "tower":return _towerDefense.IsGameOver;
                // Scrapshot ends on either a game over or a cleared level.
                case "scrapshot":return _scrapshot.IsGameOver||_scrapshot.IsLevelCleared;case "circle":return _circleConquest.IsGameOver;case "putt":return _scrapPutt.IsGameOver;
                default:return false;
            }
        }
        private bool IsChampionshipRoundSuccess(string id) {
            switch(id) {
                // Success thresholds are set per game; for example, snake needs a score of at
                // least 20.
                case "mines":return _mines.IsWon;case "snake":return _snake.Score>=20;case "escape":return _escape.CompletedLevels>=1;
                case "brick":return _brickBreaker.IsWon;case "pong":return _pong.PlayerWon;case "merge":return _numberMerge.Reached2048||_numberMerge.Score>=1000;case "blockdrop":return _blockDrop.LinesCleared>=5;
                case "space":return _spaceDefender.Wave>=3||_spaceDefender.BossesDefeated>0;case "memory":return _memoryMatch.IsWon;case "dungeon":return _dungeonDelver.FloorsCleared>=1;
                case "mole":return _whackAMole.Score>=20;case "turbo":return _turboRun.DistanceMeters>=300;case "tower":return _towerDefense.HighestWave>=5||_towerDefense.IsWon;
                // Putt success needs the hole won within par+1; with par 3, 4 strokes clear and 5
                // miss.
                case "scrapshot":return _scrapshot.IsLevelCleared&&_scrapshot.LevelStars>=2;case "circle":return _circleConquest.TerritoriesCaptured>=3||_circleConquest.BossesDefeated>0;case "putt":return _scrapPutt.HoleWon&&_scrapPutt.Strokes<=_scrapPutt.Par+1;
                default:return false;
            }
        }
        private int GetChampionshipRoundScore(string id) {
            switch(id) {
                // A win is worth 600, plus a time bonus of 240 minus 3 per second; a 30 s win
                // gives 600+150 = 750, and past 80 s the bonus is 0.
                case "mines":return (_mines.IsWon?600:0)+Mathf.Max(0,240-Mathf.RoundToInt(_mines.Elapsed*3f));
                case "snake":return _snake.Score*20;case "escape":return _escape.CompletedLevels*180+_escape.Level*12;
                case "brick":return _brickBreaker.Score+(_brickBreaker.IsWon?500:0);case "pong":return _pong.PlayerScore*80+(_pong.PlayerWon?450:0);
                case "merge":return _numberMerge.Score+(_numberMerge.Reached2048?700:0);case "blockdrop":return _blockDrop.Score+_blockDrop.LinesCleared*45;
                case "space":return _spaceDefender.Score+_spaceDefender.Wave*100+_spaceDefender.BossesDefeated*220;case "memory":return _memoryMatch.PairsMatched*80+(_memoryMatch.IsWon?Mathf.Max(0,500-Mathf.RoundToInt(_memoryMatch.Elapsed*4f)):0);
                case "dungeon":return _dungeonDelver.Score+_dungeonDelver.FloorsCleared*200+_dungeonDelver.Gold*4;case "mole":return _whackAMole.Score*15;
                case "turbo":return _turboRun.DistanceMeters*2+_turboRun.Score+_turboRun.CoinsCollected*25;case "tower":return _towerDefense.Score+_towerDefense.HighestWave*100+_towerDefense.BossesDefeated*250;
                // Putt adds 60 per stroke under par+2; with par 3 and 2 strokes on a won hole,
                // that is Score+500+180.
                case "scrapshot":return _scrapshot.Score+_scrapshot.Level*100+_scrapshot.LevelStars*150;case "circle":return _circleConquest.Score+_circleConquest.TerritoriesCaptured*100+_circleConquest.BossesDefeated*300;case "putt":return _scrapPutt.Score+(_scrapPutt.HoleWon?500:0)+Mathf.Max(0,_scrapPutt.Par+2-_scrapPutt.Strokes)*60;
                default:return 0;
            }
        }
        private void TryResolveChampionshipRound() {
            // The awaiting-next flag makes any later call for the same round return here, so each
            // round is scored once.
            if(!_championshipActive||_championshipAwaitingNext||string.IsNullOrEmpty(_championshipCurrentGame)) return;
            if(!IsChampionshipRoundFinished(_championshipCurrentGame)) return;
            // Negative game scores are clamped to 0 before they are added.
            bool success=IsChampionshipRoundSuccess(_championshipCurrentGame); int score=Math.Max(0,GetChampionshipRoundScore(_championshipCurrentGame));
            // Lifetime points grow with every round and are not reset between runs.
            _championshipRunScore+=score;_championshipLifetimePoints+=score;if(success)_championshipWins++;
            _championshipResults.Add("Round "+_championshipStage+"/5 • "+GetChallengeGameName(_championshipCurrentGame)+" • "+(success?"CLEAR":"MISSED")+" • "+score+" pts");
            _championshipAwaitingNext=true;_view=ArcadeView.ArcadeChampionship;
            _championshipMessage=success?"ROUND CLEAR! +"+score+" points. Wins: "+_championshipWins+"/5.":"Round complete: "+score+" points. Keep going to improve your medal.";
            // After the fifth round, the run completes at once. SaveStats runs in either case.
            if(_championshipStage>=5) CompleteChampionship(); SaveStats();
        }
        private void CompleteChampionship() {
            // Clearing the active flag makes LaunchNextChampionshipRound return early afterwards,
            // so a run cannot complete twice.
            _championshipActive=false;_championshipAwaitingNext=false;_championshipRunComplete=true;_championshipsCompleted++;
            _championshipBestScore=Math.Max(_championshipBestScore,_championshipRunScore);_championshipBestWins=Math.Max(_championshipBestWins,_championshipWins);
            // Medals follow the win count: 5 for MASTER, 4 for GOLD, 3 for SILVER, and anything
            // lower for BRONZE.
            string medal=_championshipWins>=5?"MASTER":_championshipWins>=4?"GOLD":_championshipWins>=3?"SILVER":"BRONZE";
            // For example, 4 wins and 3000 points give 25+56+5 = 86 tickets, and a perfect run
            // with 6000 points gives 25+70+10+100 = 205.
            int bonus=25+_championshipWins*14+_championshipRunScore/600; if(_championshipWins==5){_championshipPerfectRuns++;bonus+=100;UnlockAchievement("championship_perfect");}
            // XP is 40 plus 15 per win, plus 50 for a perfect run, so 5 wins give 165.
            UnlockAchievement("championship_first");AwardTickets(bonus,"Arcade Championship "+medal+" medal");AddArcadeXp(40+_championshipWins*15+(_championshipWins==5?50:0),"Arcade Championship completed");
            _championshipMessage="CHAMPIONSHIP COMPLETE • "+medal+" MEDAL • "+_championshipWins+"/5 round wins • "+_championshipRunScore+" points • Bonus "+bonus+" tickets.";SaveStats();
        }

        private List<string> BuildDailyChallengeDeck(string dateKey) {
            DateTime parsed;
            // A key that does not parse falls back to today's date.
            if(!DateTime.TryParseExact(dateKey,"yyyy-MM-dd",CultureInfo.InvariantCulture,DateTimeStyles.None,out parsed)) parsed=DateTime.Today;
            // Year*1000+DayOfYear gives each date its own seed, so the same date reproduces the
            // same shuffle.
            System.Random daily=new System.Random(parsed.Year*1000+parsed.DayOfYear);
            List<string> pool=new List<string>{"mines","snake","escape","brick","pong","merge","blockdrop","space","dungeon","mole","turbo","tower","scrapshot","circle","putt"};
            for(int i=pool.Count-1;i>0;i--){int j=daily.Next(i+1);string tmp=pool[i];pool[i]=pool[j];pool[j]=tmp;}
            // The first three entries of the seeded shuffle become the daily deck, giving three
            // different games.
            return pool.GetRange(0,3);
        }
    }
}
